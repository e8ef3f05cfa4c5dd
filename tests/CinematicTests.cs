using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Cutscenes: a CinematicManager with its step components on one object, as a level holds them.
public class CinematicTests
{
	public CinematicTests()
	{
		Engine.Reset();
	}

	// What the hero reaches (input, the stats with the interface, kept inactive), the main camera, and the hero.
	static void HeroAndCamera()
	{
		new GameObject("Input").AddComponent<GameInputManager>();
		GameObject stats = new GameObject("GameStats");
		stats.SetActive(false);
		GameStats.stats = stats.AddComponent<GameStats>();
		GameStats.stats.UI = stats.AddComponent<Interface>();
		typeof(Interface).GetField("newlyCollectedCoinsText", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(GameStats.stats.UI, new GameObject("Newly Collected Coin Text").AddComponent<tk2dTextMesh>());
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		hero.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.CreateBlank(hero,
			tk2dSpriteAnimationClip.Blank("idleHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop));
		hero.AddComponent<PlayerAudio>();
		hero.AddComponent<PlayerMechanics>();
		hero.AddComponent<Animations>();
		hero.AddComponent<PlayerController>();
	}

	static List<CinematicManager.ObjectInfo> Steps(params CinematicManager.eventTypes[] types)
	{
		List<CinematicManager.ObjectInfo> steps = new List<CinematicManager.ObjectInfo>();
		foreach (CinematicManager.eventTypes type in types) steps.Add(new CinematicManager.ObjectInfo { eventType = type });
		return steps;
	}

	static void Press(KeyCode key)
	{
		Input.Press(key);
		Engine.RunFrames(3);
	}

	[Fact]
	public void EachWaitForInputWaitsOnItsOwnInputAndAReplayRunsTheStatsWriteAgain()
	{
		CinematicManager manager = null;
		MapManager map = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			// The phone, inactive: the StatsWrite command only sets its GotMap.
			GameObject phone = new GameObject("MapManager");
			phone.SetActive(false);
			map = phone.AddComponent<MapManager>();

			GameObject scene = new GameObject("Cutscene");
			manager = scene.AddComponent<CinematicManager>();
			manager.calledByEvent = true;
			manager.events = Steps(CinematicManager.eventTypes.WaitForInput, CinematicManager.eventTypes.WaitForInput, CinematicManager.eventTypes.StatsWriteCommand);
			manager.cineInput = scene.AddComponent<CinematicInput>();
			manager.cineInput.instances = new[] { new CinematicInput.ObjectInfo { input = CinematicInput.InputCommand.Cache }, new CinematicInput.ObjectInfo { input = CinematicInput.InputCommand.Jump } };
			manager.statsWrite = scene.AddComponent<CinematicStatsWrite>();
			manager.statsWrite.mapManager = phone;
			manager.statsWrite.commands = new[] { CinematicStatsWrite.CommandType.DisableMap };
		});
		// The hero's controls unlock a second after it spawns.
		Engine.RunSeconds(1.1f);
		int completed = 0;
		manager.OnCinematicComplete += () => { completed++; };

		for (int run = 1; run <= 2; run++)
		{
			map.GotMap = true;
			manager.StartCinematic();
			Press(KeyCode.C);
			Assert.Equal(1, manager.eventCounter);
			// The second wait is for Jump: Cache does nothing.
			Press(KeyCode.C);
			Assert.Equal(1, manager.eventCounter);
			Press(KeyCode.Space);
			Assert.Equal(run, completed);
			Assert.False(map.GotMap);
		}
		Assert.Empty(Engine.exceptions);
	}
}
