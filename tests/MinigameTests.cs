using UnityEngine;
using Xunit;
using static TestScene;

// The hero walks into a minigame's trigger and presses Interact (E).
public class MinigameTests
{
	PlayerController hero;
	Camera mainCam, gameCam;

	public MinigameTests()
	{
		Engine.Reset();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static tk2dSpriteAnimator Animator(GameObject go, params string[] clips)
	{
		go.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator anim = go.AddComponent<tk2dSpriteAnimator>();
		tk2dSpriteAnimationClip[] blank = new tk2dSpriteAnimationClip[clips.Length];
		for (int i = 0; i < clips.Length; i++) blank[i] = tk2dSpriteAnimationClip.Blank(clips[i], 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop);
		anim.Library = tk2dSpriteAnimation.CreateBlank(go, blank);
		return anim;
	}

	// Input, stats and interface (inactive: only members are called), fadebox, main camera, ground, the
	// hero at x 0, and the minigame's trigger at x 5 with its own camera (off).
	GameObject Level(string name)
	{
		Set(InactiveStats(), "uiCamera", new GameObject("UICamera").AddComponent<tk2dCamera>());
		Fadebox();
		mainCam = MainCamera();
		Ground(40f);
		hero = Hero(0f, "idleHatless", "runHatless", "jumpHatless", "fallHatless", "landHatless");

		GameObject game = new GameObject(name);
		game.transform.position = new Vector3(5f, 1f, 0f);
		BoxCollider area = game.AddComponent<BoxCollider>();
		area.size = new Vector3(4f, 2f, 1f);
		area.isTrigger = true;
		gameCam = Child(game, "Camera").AddComponent<Camera>();
		gameCam.enabled = false;
		return game;
	}

	// Walks in, sees the game's prompt come up, presses Interact.
	void WalkInAndInteract(tk2dSpriteAnimator prompt)
	{
		Engine.RunSeconds(1.1f);   // the hero's controls are locked for a second after it spawns
		Assert.False(prompt.renderer.enabled);
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.4f);
		Input.Hold(KeyCode.RightArrow, false);
		Engine.RunSeconds(0.5f);
		Assert.True(prompt.renderer.enabled);
		Input.Press(KeyCode.E);
		Engine.Frame();
		Assert.True(hero.PlayerLocked);
	}

	[Fact]
	public void ThePigRideStartsWhenTheHeroWalksUpAndInteracts()
	{
		BuckingBacon pig = null;
		tk2dSpriteAnimator button = null;
		Engine.Build(delegate
		{
			GameObject game = Level("BuckingBacon");
			GameObject meter = Child(game, "MeterLeft");
			meter.AddComponent<tk2dSprite>();
			Child(meter, "MeterRight").AddComponent<tk2dSprite>();
			Child(meter, "Dial").AddComponent<tk2dSprite>();
			Animator(Child(game, "Pig"), "bucking1");
			button = Animator(Child(game, "Button"));
			Child(game, "PigIntroAnims").AddComponent<Animation>();
			pig = game.AddComponent<BuckingBacon>();
			pig.pigInLevel = Animator(new GameObject("PigInLevel"), "pigIdle");
		});
		WalkInAndInteract(button);
		Assert.False(pig.bucking);

		Engine.RunSeconds(4.1f);   // the fade and the three-second intro
		Assert.True(pig.bucking);
		Assert.False(mainCam.enabled);
		Assert.True(gameCam.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WhackAMushroomStopsAfterThirtySecondsAndHandsThePlayerBack()
	{
		tk2dSpriteAnimator button = null;
		Engine.Build(delegate
		{
			GameObject game = Level("WhackAMushroom");
			game.AddComponent<WhackAMushroomManager>().button = button = Animator(Child(game, "Button"));
		});
		WalkInAndInteract(button);
		Engine.RunSeconds(30.5f);
		Assert.True(hero.PlayerLocked);
		Assert.True(gameCam.enabled);
		Assert.False(mainCam.enabled);

		Engine.RunSeconds(1f);
		Assert.False(hero.PlayerLocked);
		Assert.False(gameCam.enabled);
		Assert.Same(mainCam, Camera.main);

		// The hero is still in the zone: a second game runs its own thirty seconds.
		Assert.True(button.renderer.enabled);
		Input.Press(KeyCode.E);
		Engine.RunSeconds(30.5f);
		Assert.True(hero.PlayerLocked);
		Assert.True(gameCam.enabled);
		Engine.RunSeconds(1f);
		Assert.False(hero.PlayerLocked);
		Assert.Same(mainCam, Camera.main);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AWhackedMushroomDucksAndHidesItsPrompt()
	{
		tk2dSpriteAnimator button = null, mushroomButton = null;
		Engine.Build(delegate
		{
			GameObject game = Level("WhackAMushroom");
			game.AddComponent<WhackAMushroomManager>().button = button = Animator(Child(game, "Button"));
			GameObject mushroom = Child(game, "Mushroom");
			Child(mushroom, "Model").AddComponent<SmoothMoves.BoneAnimation>();
			mushroomButton = Animator(Child(mushroom, "Button"));
			mushroom.AddComponent<WhackAMushroom>();
		});
		WalkInAndInteract(button);

		// The game ducks the mushroom; it pops up within eleven seconds and shows its prompt, and a whack ducks it.
		for (int i = 0; i < 60 * 12 && !mushroomButton.renderer.enabled; i++) Engine.Frame();
		Assert.True(mushroomButton.renderer.enabled);
		Press(KeyCode.E);
		Assert.False(mushroomButton.renderer.enabled);
		Assert.Empty(Engine.exceptions);
	}
}
