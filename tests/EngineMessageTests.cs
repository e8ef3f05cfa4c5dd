/*
 * Builds two small scenes with Engine.Build, steps frames, and checks what the game's scripts did,
 * reading a private field by reflection where nothing public shows it. Engine.Reset in the
 * constructor gives each test an empty engine.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// What the game's scripts get from the engine: trigger messages to disabled scripts
// and OnRenderImage on the camera.
public class EngineMessageTests
{
	public EngineMessageTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void TheTutorialIsBackOnWhenTheHeroLeavesItsZoneAndEntersAgain()
	{
		CharacterController hero = null;
		TutorialScript tutorial = null;
		Engine.Build(delegate
		{
			GameObject player = new GameObject("Hero");
			player.tag = "Player";
			hero = player.AddComponent<CharacterController>();
			GameObject zone = new GameObject("Tutorial");
			zone.AddComponent<BoxCollider>().isTrigger = true;
			tutorial = zone.AddComponent<TutorialScript>();
			TutorialScript.TutorialEvent first = new TutorialScript.TutorialEvent();
			first.minimumCondition = new TutorialScript.Condition();
			first.moveOnCondition = new TutorialScript.Condition();
			tutorial.events = new TutorialScript.TutorialEvent[] { first };
		});
		// The first frames let the scripts start; the move of 10 then takes the hero out of the
		// zone's trigger box, after which the tutorial is off.
		Engine.RunFrames(3);
		hero.Move(new Vector3(10f, 0f, 0f));
		Engine.RunFrames(3);
		Assert.False(tutorial.enabled);

		// Moving back by the same 10 returns the hero to the zone, and the disabled TutorialScript
		// is expected to get that trigger message and turn itself back on.
		hero.Move(new Vector3(-10f, 0f, 0f));
		Engine.RunFrames(3);
		Assert.True(tutorial.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void APostProcessScriptOnTheMainCameraSetsItsMaterialEachFrame()
	{
		CRT8BitPostProcessScript crt = null;
		Engine.Build(delegate
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			crt = camera.AddComponent<CRT8BitPostProcessScript>();
			crt.shader = Shader.Find("Custom/CRT");
			crt.verts_force = 0.25f;
		});
		Engine.Frame();
		// mat is private, so it is read by reflection after one frame has rendered.
		Material mat = (Material)typeof(CRT8BitPostProcessScript).GetField("mat", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(crt);
		// 0.75 is the value expected from verts_force set to 0.25; _ScansColour gets no field
		// here.
		Assert.Equal(0.75f, mat.GetFloat("_VertsColor"));
		Assert.Equal(0.5f, mat.GetFloat("_ScansColour"));
	}
}
