using UnityEngine;
using Xunit;

public class Tk2dTests
{
	public Tk2dTests()
	{
		Engine.Reset();
	}

	// A tk2d sprite with an animator whose library (a prefab, as in the game) holds these clips; the first is the default.
	static tk2dSpriteAnimator AnimatedSprite(GameObject go, params tk2dSpriteAnimationClip[] clips)
	{
		go.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
		animator.Library = tk2dSpriteAnimation.CreateBlank(Engine.NewPrefab(go.name + "Animations"), clips);
		return animator;
	}

	static tk2dSpriteAnimationClip Once(string name, int frames)
	{
		return tk2dSpriteAnimationClip.Blank(name, frames, 12f, tk2dSpriteAnimationClip.WrapMode.Once);
	}

	[Fact]
	public void TriggerAnimationPlaysAgainOnlyOnceItsClipHasCompleted()
	{
		tk2dSpriteAnimator animator = null;
		GameObject player = null;
		Engine.Build(() =>
		{
			TestScene.MainCamera();

			GameObject pad = new GameObject("BouncePad");
			pad.AddComponent<BoxCollider>().isTrigger = true;
			animator = AnimatedSprite(pad, Once("Bounce", 6));   // 0.5 s
			pad.AddComponent<PlayAnimation>().playCondition = PlayAnimation.PlayConditions.AnimateOnTriggerEnter;

			player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<CharacterController>();
			player.transform.position = new Vector3(10f, 0f, 0f);
		});
		Engine.RunFrames(2);
		Assert.False(animator.Playing);

		player.transform.position = Vector3.zero;
		Engine.RunSeconds(0.2f);
		Assert.True(animator.IsPlaying("Bounce"));
		int frame = animator.CurrentFrame;
		Assert.True(frame >= 2);

		// Stepping out and back in while the clip runs leaves it running on.
		player.transform.position = new Vector3(10f, 0f, 0f);
		Engine.RunFrames(3);
		player.transform.position = Vector3.zero;
		Engine.RunFrames(3);
		Assert.True(animator.CurrentFrame > frame);

		// The one-shot clip ends on its last frame and stops; the next entry plays it from the start.
		Engine.RunSeconds(0.4f);
		Assert.False(animator.Playing);
		Assert.Equal(5, animator.Sprite.spriteId);
		player.transform.position = new Vector3(10f, 0f, 0f);
		Engine.RunFrames(3);
		player.transform.position = Vector3.zero;
		Engine.RunFrames(3);
		Assert.True(animator.IsPlaying("Bounce"));
		Assert.True(animator.CurrentFrame <= 1);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DoorOpensWithItsOpenClipAndCloseWithoutAnimationShowsTheClosedFrameAtOnce()
	{
		DoorScript door = null;
		tk2dSpriteAnimator animator = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Door");
			go.AddComponent<BoxCollider>();
			GameObject sprite = new GameObject("DoorSprite");
			sprite.transform.parent = go.transform;
			animator = AnimatedSprite(sprite, Once("GateClose", 4), Once("GateOpen", 6));
			animator.playAutomatically = true;
			door = go.AddComponent<DoorScript>();
		});
		Engine.RunSeconds(0.5f);
		Assert.False(animator.Playing);

		// As a switch does: the door swaps its current "...Close" clip for "...Open".
		door.Open(true);
		Assert.True(animator.IsPlaying("GateOpen"));
		Engine.RunSeconds(0.3f);
		Assert.True(door.collider.enabled);
		Engine.RunSeconds(0.3f);
		Assert.False(door.collider.enabled);
		Assert.False(animator.Playing);
		Assert.Equal(5, animator.Sprite.spriteId);

		door.Close(false);
		Assert.False(animator.Playing);
		Assert.Equal("GateClose", animator.CurrentClip.name);
		Assert.Equal(3, animator.Sprite.spriteId);
		Assert.True(door.collider.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BothSwitchesOfADoubleDoorHearItOpenAndAreFreeAgain()
	{
		DoorScript door = null;
		SwitchAction2[] actions = new SwitchAction2[2];
		Engine.Build(() =>
		{
			TestScene.Stats();
			TestScene.Ground(40f);
			TestScene.Hero(0f, "idleHatless", "runHatless");
			TestScene.MainCamera();
			new GameObject("LevelManager") { tag = "LevelManager" }.AddComponent<LevelManager>();

			// The double door at 12: its frame shows how many of its two switches are pulled.
			GameObject go = new GameObject("Door");
			go.transform.position = new Vector3(12f, 2f, 0f);
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
			tk2dSpriteCollectionData frames = TestScene.Part<tk2dSpriteCollectionData>(go.transform, "Sprite0");
			frames.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "GEN3_DOORFRAME_01" }, new tk2dSpriteDefinition { name = "GEN3_DOORFRAME_02" }, new tk2dSpriteDefinition { name = "GEN3_DOORFRAME_04" } };
			frames.gameObject.AddComponent<tk2dSprite>().SetSprite(frames, 1);
			AnimatedSprite(TestScene.Part<Transform>(go.transform, "DoorSprite").gameObject, Once("GateClose", 4), Once("GateOpen", 6));
			door = go.AddComponent<DoorScript>();
			door.doubleSwitch = true;

			// Its two switches, invisible pads the hero runs over (at 3 and 4), each with an action opening it.
			for (int i = 0; i < 2; i++)
			{
				GameObject pad = new GameObject("Pad" + i);
				pad.transform.position = new Vector3(3f + i, 1f, 0f);
				pad.AddComponent<BoxCollider>().isTrigger = true;
				Switch pull = pad.AddComponent<Switch>();
				pull.ActivatedOnMovement = true;
				pull.switchEra = Switch.SwitchType.InvisibleSwitch;
				actions[i] = TestScene.Part<SwitchAction2>(pad.transform, "Action");
				actions[i].type = SwitchAction2.SwitchType.openDoor;
				actions[i].MovedObjects.Add(go.transform);
			}
		});
		Engine.RunSeconds(1.1f);
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.6f);
		Input.Hold(KeyCode.RightArrow, false);
		Engine.RunSeconds(0.5f);
		Assert.True(door.open);
		Assert.False(door.collider.enabled);
		// Each switch has the door's answer and is done, ready for its next pull.
		foreach (SwitchAction2 action in actions)
		{
			Assert.True(action.doorOpen);
			Assert.False(action.IsInAction());
		}
		Assert.Empty(Engine.exceptions);
	}
}
