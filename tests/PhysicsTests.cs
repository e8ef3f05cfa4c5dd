using UnityEngine;
using Xunit;

// The hero (PlayerController with its PlayerMechanics on a CharacterController) on box colliders, and coins
// it runs into: what the physics stand-in carries for the game's own scripts.
public class PhysicsTests
{
	public PhysicsTests()
	{
		Engine.Reset();
	}

	// The managers the hero and a coin reach: input, and the stats with their save and the coin counter
	// of the interface (kept inactive: only their members are called here).
	static void Managers()
	{
		TestScene.Set(TestScene.InactiveStats(), "newlyCollectedCoinsText", new GameObject("Newly Collected Coin Text").AddComponent<tk2dTextMesh>());
	}

	// A solid box whose top face is at y = top.
	static BoxCollider Box(string name, float x, float top, float width, float height)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, top - height / 2f, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1f);
		return box;
	}

	// The hero as the levels hold it: feet at its position, a 2-high controller above them.
	static PlayerController Hero(float x, float y)
	{
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.transform.position = new Vector3(x, y, 0f);
		CharacterController controller = hero.AddComponent<CharacterController>();
		controller.center = new Vector3(0f, 1f, 0f);
		tk2dSpriteAnimator sprite = hero.AddComponent<tk2dSpriteAnimator>();
		sprite.Library = tk2dSpriteAnimation.CreateBlank(hero,
			tk2dSpriteAnimationClip.Blank("idleHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("runHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("jumpHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Once),
			tk2dSpriteAnimationClip.Blank("fallHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("landHatless", 2, 10f, tk2dSpriteAnimationClip.WrapMode.Once));
		hero.AddComponent<PlayerAudio>();
		hero.AddComponent<PlayerMechanics>();
		hero.AddComponent<Animations>();
		return hero.AddComponent<PlayerController>();
	}

	static Coin PlacedCoin(float x, float y)
	{
		GameObject coin = new GameObject("Coin");
		coin.transform.position = new Vector3(x, y, 0f);
		coin.AddComponent<SphereCollider>().isTrigger = true;
		GameObject look = new GameObject("Sprite");
		look.transform.SetParent(coin.transform, false);
		look.AddComponent<MeshRenderer>();
		tk2dSpriteAnimator anim = look.AddComponent<tk2dSpriteAnimator>();
		anim.Library = tk2dSpriteAnimation.CreateBlank(look,
			tk2dSpriteAnimationClip.Blank("Coin1", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("Coin2", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("Coin3", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("CoinCollect", 5, 10f, tk2dSpriteAnimationClip.WrapMode.Once));
		return coin.AddComponent<Coin>();
	}

	[Fact]
	public void ACoinIsCollectedByTheHeroRunningIntoIt()
	{
		PlayerController hero = null;
		Coin coin = null;
		Engine.Build(delegate
		{
			Managers();
			Box("Ground", 0f, 0f, 40f, 1f);
			hero = Hero(0f, 0f);
			coin = PlacedCoin(4f, 1f);
		});
		Engine.RunSeconds(1.1f);   // the hero's controls are locked for a second after it spawns
		Assert.Empty(GameStats.stats.tempCoinsCollected);

		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.8f);
		Input.Hold(KeyCode.RightArrow, false);

		Assert.True(hero.transform.position.x > 5f, "the hero ran through the coin: x = " + hero.transform.position.x);
		Assert.Contains(coin, GameStats.stats.tempCoinsCollected);
		Assert.Single(GameStats.stats.tempCoinsCollected);
		Assert.False(coin.collider.enabled);
		Engine.RunSeconds(1.5f);
		Assert.False(coin.GetComponentInChildren<Renderer>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheHeroStandsOnABoxThenJumpsAndLandsOnItAgain()
	{
		PlayerController hero = null;
		Engine.Build(delegate
		{
			Managers();
			Box("Ground", 0f, 0f, 20f, 1f);
			hero = Hero(0f, 0.5f);
		});
		Engine.RunSeconds(1.5f);
		Assert.True(hero.Grounded);
		Assert.Equal(0f, hero.transform.position.y, 3);

		Input.Press(KeyCode.Space);
		float highest = 0f;
		for (int i = 0; i < 30; i++)
		{
			Engine.Frame();
			highest = Mathf.Max(highest, hero.transform.position.y);
		}
		Assert.True(hero.HasJumped);
		Assert.False(hero.Grounded);
		Assert.True(highest > 1.5f, "jump height " + highest);

		Engine.RunSeconds(1f);
		Assert.True(hero.Grounded);
		Assert.False(hero.HasJumped);
		Assert.Equal(0f, hero.transform.position.y, 3);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ALockingLauncherCarriesTheHeroOnThenHandsBackTheControlsAfterItLeaves()
	{
		PlayerController hero = null;
		Engine.Build(delegate
		{
			Managers();
			Box("Ground", 0f, 0f, 40f, 1f);
			hero = TestScene.Hero(0f, "idleHatless", "runHatless", "jumpHatless", "fallHatless", "landHatless");
			GameObject launcher = new GameObject("Launcher");
			launcher.transform.position = new Vector3(2f, 1f, 0f);
			launcher.AddComponent<BoxCollider>().isTrigger = true;
			launcher.AddComponent<Animation>();
			CrossGenParticle particle = launcher.AddComponent<CrossGenParticle>();
			particle.particle1 = particle.particle2 = new GameObject("Spark");
			particle.doLockingAndMimic = true;
		});
		Engine.RunSeconds(1.1f);
		Input.Hold(KeyCode.RightArrow, true);
		for (int i = 0; i < 120 && GameObject.Find("Spark(Clone)") == null; i++) Engine.Frame();
		Input.Hold(KeyCode.RightArrow, false);
		Input.Hold(KeyCode.LeftArrow, true);

		// Launched to the right and held there against the key: the controls stay locked while it flies.
		Engine.RunFrames(10);
		Assert.True(hero.GetLockControlsTime > 0f);
		// Ten frames after it has left the trigger the controls are its own again: it walks back left.
		Engine.RunFrames(30);
		Assert.Equal(0f, hero.GetLockControlsTime);
		float x = hero.transform.position.x;
		Engine.RunFrames(5);
		Assert.True(hero.transform.position.x < x, "the hero walks left: " + x + " to " + hero.transform.position.x);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AJumpUnderACeilingStopsAtItAndFallsBackAtOnce()
	{
		PlayerController hero = null;
		Engine.Build(delegate
		{
			Managers();
			Box("Ground", 0f, 0f, 20f, 1f);
			Box("Ceiling", 0f, 4f, 20f, 1f);   // its underside 1 above the head
			hero = Hero(0f, 0f);
		});
		Engine.RunSeconds(1.2f);
		Input.Press(KeyCode.Space);
		float highest = 0f;
		int landedAfter = -1;
		for (int i = 0; i < 60 && landedAfter < 0; i++)
		{
			Engine.Frame();
			highest = Mathf.Max(highest, hero.transform.position.y);
			if (i > 2 && hero.Grounded) landedAfter = i;
		}
		// The head (2 above the feet) stops at the ceiling's underside and the rise ends there: back on the
		// ground after about 0.3 s, where a rise held against the ceiling would take 0.5 s.
		Assert.Equal(1f, highest, 3);
		Assert.InRange(landedAfter, 1, 25);
	}

	[Fact]
	public void ACoinTheSaveHoldsStartsHiddenAndIsNotCollectedAgain()
	{
		Coin coin = null;
		Engine.Build(delegate
		{
			Managers();
			string savedName = Application.loadedLevelName + ",Coin,4,1,0";
			GameStats.stats.save.CheckIfCollected(savedName);
			GameStats.stats.save.Collected(savedName);
			Box("Ground", 0f, 0f, 40f, 1f);
			Hero(0f, 0f);
			coin = PlacedCoin(4f, 1f);
		});
		Engine.RunSeconds(1.1f);
		Assert.False(coin.collider.enabled);
		Assert.False(coin.GetComponentInChildren<Renderer>().enabled);

		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.8f);
		Assert.Empty(GameStats.stats.tempCoinsCollected);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ACoinWithNoSpriteAnimatorIsCollectedAndHidden()
	{
		Coin coin = null;
		Engine.Build(delegate
		{
			Managers();
			Box("Ground", 0f, 0f, 40f, 1f);
			Hero(0f, 0f);
			// A coin where the hero stands, its look a plain renderer with no animator.
			GameObject go = new GameObject("Coin");
			go.transform.position = new Vector3(0f, 1f, 0f);
			go.AddComponent<SphereCollider>().isTrigger = true;
			new GameObject("Sprite").AddComponent<MeshRenderer>().transform.SetParent(go.transform, false);
			coin = go.AddComponent<Coin>();
		});
		Engine.RunSeconds(1.5f);
		Assert.Contains(coin, GameStats.stats.tempCoinsCollected);
		Assert.False(coin.GetComponentInChildren<Renderer>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheHeroEnteringAPortalAboveItsCentreLeavesTheOtherAtTheSameHeight()
	{
		PlayerController hero = null;
		Engine.Build(delegate
		{
			Managers();
			Box("Ground", 0f, 0f, 60f, 1f);
			hero = Hero(0f, 0f);
			TestScene.MainCamera().gameObject.AddComponent<Cam>();
			// Two coupled portals, their centres 1 below the floor's top; the hero walks into the one at 3.
			Portal[] portals = new Portal[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject go = new GameObject("Portal" + i);
				go.transform.position = new Vector3(3f + 17f * i, -1f, 0f);
				BoxCollider trigger = go.AddComponent<BoxCollider>();
				trigger.isTrigger = true;
				trigger.size = new Vector3(0.5f, 4f, 1f);
				portals[i] = go.AddComponent<Portal>();
			}
			portals[0].coupledPortal = portals[1];
			portals[1].coupledPortal = portals[0];
		});
		Engine.RunSeconds(1.1f);
		Input.Hold(KeyCode.RightArrow, true);
		for (int i = 0; i < 60 && hero.transform.position.x < 10f; i++) Engine.Frame();
		Input.Hold(KeyCode.RightArrow, false);
		// Out beside the portal at 20, feet 1 above its centre as they went in: on the floor.
		Assert.InRange(hero.transform.position.x, 21f, 22f);
		Assert.Equal(0f, hero.transform.position.y, 3);
		Assert.Empty(Engine.exceptions);
	}
}
