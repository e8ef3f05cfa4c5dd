using SmoothMoves;
using UnityEngine;
using Xunit;

// The gen3 hero: Animations plays its states on the SmoothMoves BoneAnimation of its model and chains a
// one-shot clip into the next state when the clip's "EndOfAnim" user trigger fires.
public class BoneAnimationTests
{
	public BoneAnimationTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void TheGen3HeroLandsAndGoesToIdleOnlyWhenTheLandClipReachesItsEndOfAnimTrigger()
	{
		BoneAnimation bones = null;
		PlayerController hero = null;
		Engine.Build(delegate
		{
			// What the hero reaches: input, and the stats with the interface (inactive: only members are called).
			TestScene.Set(TestScene.InactiveStats(), "newlyCollectedCoinsText", new GameObject("Newly Collected Coin Text").AddComponent<tk2dTextMesh>());
			TestScene.Ground(20f);

			// The hero 1.5 above the ground, its bone model a child.
			GameObject go = new GameObject("Hero");
			go.tag = "Player";
			go.transform.position = new Vector3(0f, 1.5f, 0f);
			go.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
			GameObject model = new GameObject("Model");
			model.transform.SetParent(go.transform, false);
			bones = model.AddComponent<BoneAnimation>();
			bones.AddClip("idleHatless", 30, 30f, WrapMode.Loop);
			bones.AddClip("fallHatless", 10, 30f, WrapMode.Loop);
			bones.AddClip("landHatless", 15, 30f, WrapMode.Once);
			bones.AddUserTrigger("landHatless", 9, "EndOfAnim");   // 0.3 s into a 0.5 s clip
			go.AddComponent<PlayerAudio>();
			go.AddComponent<PlayerMechanics>().characterGen = PlayerMechanics.CharacterGenerations.gen3;
			go.AddComponent<Animations>();
			hero = go.AddComponent<PlayerController>();
		});

		for (int i = 0; i < 120 && !hero.Grounded; i++) Engine.Frame();
		Assert.True(hero.Grounded);
		Assert.Equal("landHatless", bones.CurrentClip().name);

		// The land clip plays on while the controller asks for idle every frame, until its clock passes frame 9.
		float landTime = 0f;
		int frames = 0;
		while (bones.CurrentClip().name == "landHatless" && frames < 60)
		{
			landTime = bones["landHatless"].time;
			Assert.True(landTime < 0.3f, "still on the land clip past its trigger: " + landTime);
			Engine.Frame();
			frames++;
		}
		Assert.Equal("idleHatless", bones.CurrentClip().name);
		Assert.Equal(Animations.animationState.idle, hero.GetComponent<Animations>().CurrentAnim);
		Assert.True(landTime + Time.deltaTime >= 0.3f - 0.0001f, "idle came before the trigger: " + landTime);
		Assert.InRange(frames, 16, 19);
		Assert.Empty(Engine.exceptions);
	}
}
