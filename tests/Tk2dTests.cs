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
}
