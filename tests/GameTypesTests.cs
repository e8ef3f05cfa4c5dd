/*
 * Drives the game's own components in built scenes the way play reaches them: a tagged hero moved
 * onto a FloorCrumbleTrigger, then LevelManager.DoReset, and a CinematicManager whose Animate step
 * plays a clip on the Animation beside its CinematicAnimationTriggers. Each test checks
 * Engine.exceptions last, so a script error in any frame fails it even when the other asserts
 * pass.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's own types, reached the way the game's scripts reach them.
public class GameTypesTests
{
	public GameTypesTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void RespawnResetMakesACrumbledFloorWholeAndAbleToCrumbleAgain()
	{
		LevelManager levelManager = null;
		GameObject tile = null;
		Transform player = null;
		Engine.Build(() =>
		{
			GameObject manager = new GameObject("LevelManager");
			manager.tag = "LevelManager";
			levelManager = manager.AddComponent<LevelManager>();

			// A floor as a level holds it: tiles and the trigger under one parent, each put back by its
			// own ResetableObject.
			GameObject floor = new GameObject("Floor");
			tile = new GameObject("Tile");
			tile.transform.parent = floor.transform;
			tile.transform.position = new Vector3(0f, 0f, 0f);
			tile.AddComponent<FloorCrumble>();
			tile.AddComponent<ResetableObject>();

			GameObject trigger = new GameObject("Trigger");
			trigger.transform.parent = floor.transform;
			trigger.transform.position = new Vector3(0f, 1f, 0f);
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			FloorCrumbleTrigger crumble = trigger.AddComponent<FloorCrumbleTrigger>();
			crumble.maxSpeed = 10f;
			crumble.minAcceleration = 20f;
			crumble.maxAcceleration = 20f;
			crumble.destroyTime = 0.5f;
			crumble.playAudio = false;
			trigger.AddComponent<ResetableObject>();

			GameObject hero = new GameObject("Player");
			hero.tag = "Player";
			hero.transform.position = new Vector3(20f, 0f, 0f);
			hero.AddComponent<CharacterController>();
			player = hero.transform;
		});
		// Two frames let both ResetableObject components register, and the manager's IDList is
		// expected to hold two entries, matching the tile and the trigger.
		Engine.RunFrames(2);
		Assert.Equal(2, levelManager.IDList.Count);

		// Stepping on it: the tile falls and is gone after destroyTime.
		player.position = new Vector3(0f, 0.5f, 0f);
		// With destroyTime at 0.5, one second is long enough for the tile to be switched off.
		Engine.RunSeconds(1f);
		Assert.False(tile.activeSelf);
		// The hero is moved away before the reset, so the restored floor is first checked with
		// nobody on it.
		player.position = new Vector3(20f, 0f, 0f);
		Engine.RunFrames(2);

		// What PlayerMechanics.Respawn calls.
		levelManager.DoReset();
		Assert.True(tile.activeSelf);
		Assert.Equal(0f, tile.transform.position.y);
		// The trigger's reset, reached through its ResetableObject's ExternalReset, stopped the tile.
		Engine.RunSeconds(0.25f);
		Assert.Equal(0f, tile.transform.position.y);

		// And it can crumble again.
		player.position = new Vector3(0f, 0.5f, 0f);
		// A quarter second, well under destroyTime, is enough to see the tile drop past -0.1 while
		// it is still active.
		Engine.RunSeconds(0.25f);
		Assert.True(tile.transform.position.y < -0.1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AOneShotLevelAnimationHoldsItsCutsceneStepUntilTheClipEnds()
	{
		CinematicManager manager = null;
		Animation levelAnimation = null;
		Engine.Build(() =>
		{
			TestScene.MainCamera();

			GameObject level = new GameObject("LevelAnimation");
			levelAnimation = level.AddComponent<Animation>();
			// The clip is 1 s long and carries the name CraneDrop that the CinematicAnimation
			// instance asks for.
			levelAnimation.AddClip(new AnimationClip { name = "CraneDrop", length = 1f }, "CraneDrop");
			CinematicAnimationTriggers triggers = level.AddComponent<CinematicAnimationTriggers>();

			GameObject scene = new GameObject("Cutscene");
			manager = scene.AddComponent<CinematicManager>();
			manager.calledByEvent = true;
			manager.animTriggers = triggers;
			manager.events = new List<CinematicManager.ObjectInfo>();
			manager.events.Add(new CinematicManager.ObjectInfo { eventType = CinematicManager.eventTypes.Animate });
			// A Nothing step follows the Animate step, so the cutscene can only complete once the
			// Animate step lets it move on.
			manager.events.Add(new CinematicManager.ObjectInfo { eventType = CinematicManager.eventTypes.Nothing });
			CinematicAnimation anim = scene.AddComponent<CinematicAnimation>();
			anim.instances.Add(new CinematicAnimation.ObjectInfo { eventNumber = 1, animType = CinematicAnimation.AnimType.UnityAnimation, animationName = "CraneDrop" });
		});
		// One frame lets the manager start before the completion handler is attached and the
		// cinematic begins.
		Engine.RunFrames(1);
		bool complete = false;
		manager.OnCinematicComplete += () => { complete = true; };

		// StartCinematic plays CraneDrop at once; at 0.8 s the 1 s clip is still running and the
		// cutscene is not complete, by 1.2 s it has ended and OnCinematicComplete has fired.
		manager.StartCinematic();
		Assert.True(levelAnimation.IsPlaying("CraneDrop"));
		Engine.RunSeconds(0.8f);
		Assert.False(complete);

		Engine.RunSeconds(0.4f);
		Assert.True(complete);
		// CurrentManager back at null shows the triggers let go of the manager when the cutscene
		// finished.
		Assert.Null(manager.animTriggers.CurrentManager);
		Assert.Empty(Engine.exceptions);
	}
}
