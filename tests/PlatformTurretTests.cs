using UnityEngine;
using Xunit;
using static TestScene;

// Platforms that wait for their partners, a turret sequence that repeats, riders on resets and on
// several decks, and the cannonball's explosion.
public class PlatformTurretTests
{
	public PlatformTurretTests()
	{
		Engine.Reset();
	}

	static AutoPlatforms2 Platform(GameObject parent, float x, float seconds)
	{
		GameObject go = new GameObject("Platform");
		go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, 0f, 0f);
		AutoPlatforms2 p = go.AddComponent<AutoPlatforms2>();
		p.Forward = true;
		p.Movement = new Vector3(2f, 0f, 0f);
		p.TimeForFwd = p.TimeForBkwd = seconds;
		p.waitForPartnersHalfWay = p.waitForPartnersAtEnd = true;
		return p;
	}

	[Fact]
	public void TheFasterPlatformWaitsAtEachEndForItsPartnerThenBothGoOn()
	{
		Transform fast = null, slow = null;
		Engine.Build(delegate
		{
			new GameObject("LevelManager") { tag = "LevelManager" }.AddComponent<LevelManager>();
			GameObject synch = new GameObject("Synch");
			fast = Platform(synch, 0f, 1f).transform;
			slow = Platform(synch, 10f, 2f).transform;
			synch.AddComponent<AutoPlatFormSynchParent>();
		});
		// Fast out in 1 s, slow in 2 s; back likewise. x offsets: fast from 0, slow from 10.
		float[] at = { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f };
		float[] fastX = { 2f, 1f, 0f, 1f, 2f };
		float[] slowX = { 11.5f, 11.5f, 10.5f, 10.5f, 11.5f };
		float time = 0f;
		for (int i = 0; i < at.Length; i++)
		{
			Engine.RunSeconds(at[i] - time);
			time = at[i];
			Assert.InRange(fast.position.x, fastX[i] - 0.1f, fastX[i] + 0.1f);
			Assert.InRange(slow.position.x, slowX[i] - 0.1f, slowX[i] + 0.1f);
		}
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ARepeatsSequenceOfThreeFiresItsTurretsInEachOfThreeLoopsThenStops()
	{
		TurretSynchroniser synch = null;
		Engine.Build(delegate
		{
			GameObject player = new GameObject("Player") { tag = "Player" };
			player.AddComponent<PlayerMechanics>().enabled = false;   // the bullet pool only hooks its respawn
			GameObject ball = Engine.NewPrefab("Cannonball");
			ball.AddComponent<tk2dSprite>();
			ball.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.CreateBlank(ball,
				tk2dSpriteAnimationClip.Blank("Cannonball", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop));
			ball.AddComponent<SphereCollider>();
			ball.AddComponent<FireBallScript>();
			new GameObject("Bullets").AddComponent<BulletManager>().bulletPrefabs.Add(ball);

			synch = new GameObject("Synch").AddComponent<TurretSynchroniser>();
			synch.playType = TurretSynchroniser.PlayType.Repeats;
			synch.numberOfRepeats = 3;
			synch.ticksPerLoop = 2;
			synch.secondsPerTick = 0.5f;
			for (int i = 0; i < 2; i++)
			{
				GameObject go = new GameObject("Turret");
				go.transform.position = new Vector3(i * 10f, 0f, 0f);
				new GameObject("FirePoint").transform.SetParent(go.transform, false);
				Turrets turret = go.AddComponent<Turrets>();
				turret.isSynchronised = true;
				turret.useCannon = false;
				turret.bullet.bulletDuration = 100f;   // each shot a bullet of its own, none back in the pool
				synch.myTurrets.Add(turret);
				// Turret 0 fires on a loop's first tick, turret 1 on its second.
				TurretSynchroniser.Shots shots = new TurretSynchroniser.Shots();
				shots.timings.Add(i == 0);
				shots.timings.Add(i == 1);
				synch.shotTimings.Add(shots);
			}
		});
		Engine.Frame();
		synch.Play();
		for (int loop = 1; loop <= 4; loop++)
		{
			Engine.RunSeconds(loop == 1 ? 0.75f : 1f);   // between a loop's last tick and the next loop's first
			int first = 0, second = 0;
			foreach (FireBallScript b in Object.FindObjectsOfType<FireBallScript>())
				if (b.transform.position.x < 5f) first++; else second++;
			Assert.Equal(Mathf.Min(loop, 3), first);
			Assert.Equal(Mathf.Min(loop, 3), second);
		}
		Assert.False(synch.playing);
		Assert.Empty(Engine.exceptions);
	}

	// A deck to stand on (top at y 0 where the object stands), tagged as the levels tag it.
	static GameObject Deck(string name, float x, float width)
	{
		GameObject go = new GameObject(name) { tag = "Platform" };
		go.transform.position = new Vector3(x, 0f, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, 1f, 1f);
		box.center = new Vector3(0f, -0.5f, 0f);
		go.AddComponent<Platform>();
		return go;
	}

	[Fact]
	public void ALevelResetPutsItsPlatformsBackWithoutShovingTheirRiders()
	{
		PlayerController autoRider = null, pushupRider = null;
		LevelManager levels = null;
		Engine.Build(delegate
		{
			InactiveStats();
			levels = new GameObject("LevelManager") { tag = "LevelManager" }.AddComponent<LevelManager>();
			// A wide platform that moves 4 right in 4 s, with its rider.
			AutoPlatforms2 auto = Deck("AutoPlatform", 0f, 6f).AddComponent<AutoPlatforms2>();
			auto.Forward = true;
			auto.Movement = new Vector3(4f, 0f, 0f);
			auto.TimeForFwd = auto.TimeForBkwd = 4f;
			autoRider = Hero(0f, "landHatless");
			// A pushup platform that launches its rider 3 up at 1.2 s and holds it there till 2.2 s.
			GameObject area = new GameObject("Pushup Area");
			PushupPlatform pushup = Part<PushupPlatform>(area.transform, "Pushup");
			pushup.transform.position = new Vector3(20f, 0f, 0f);
			Part<ParticleSystem>(pushup.transform, "Particle System");
			pushup.platform = Deck("Platform", 20f, 2f).transform;
			pushup.platform.parent = pushup.transform;
			pushup.platform.gameObject.AddComponent<StandardPlatform>();
			pushup.launchPower = new AnimationCurve { keys = new[] { new Keyframe { value = 1f }, new Keyframe { time = 1f, value = 1f } } };
			pushup.topBob = new AnimationCurve();
			pushup.targetHeight = 3f;
			pushup.launchDuration = 1f;
			pushup.timeBetweenLaunches = 2f;
			pushup.startDelay = 1.2f;
			pushupRider = Hero(20f, "landHatless");
		});
		Engine.RunSeconds(2f);   // the platform 2 right, the pushup at its top
		Vector3 auto0 = autoRider.transform.position, pushup0 = pushupRider.transform.position;
		levels.DoReset();   // as a respawn does
		Engine.RunFrames(2);
		// The platforms jump back, their riders stay where they were (only falling).
		Assert.InRange(autoRider.transform.position.x, auto0.x - 0.1f, auto0.x + 0.1f);
		Assert.InRange(pushupRider.transform.position.y, pushup0.y - 0.2f, pushup0.y + 0.1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EveryRiderOfAPlatformsDecksMovesWithItOnce()
	{
		Transform platform = null;
		PlayerController alone = null, onSeam = null;
		Engine.Build(delegate
		{
			InactiveStats();
			platform = new GameObject("Platform").transform;
			// Three decks: one at -4, two meeting at 3.
			foreach (float x in new[] { -4f, 2f, 4f })
				Deck("Deck", x, 2f).transform.parent = platform;
			platform.gameObject.AddComponent<StandardPlatform>().independant = true;
			alone = Hero(-4f, "landHatless");
			onSeam = Hero(3f, "landHatless");
		});
		Engine.RunSeconds(1.2f);
		for (int i = 0; i < 20; i++)   // as its animation moves it: 2 right
		{
			platform.position += new Vector3(0.1f, 0f, 0f);
			Engine.Frame();
		}
		// Each rider 2 right: neither left behind nor moved twice.
		Assert.InRange(alone.transform.position.x, -2.05f, -1.95f);
		Assert.InRange(onSeam.transform.position.x, 4.95f, 5.05f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ACannonballThatHitsAWallIsPutAwayWhenItsExplosionClipEnds()
	{
		Engine.Build(delegate
		{
			new GameObject("LevelManager") { tag = "LevelManager" }.AddComponent<LevelManager>();
			GameObject player = new GameObject("Player") { tag = "Player" };
			player.AddComponent<PlayerMechanics>().enabled = false;   // the bullet pool only hooks its respawn
			GameObject ball = Engine.NewPrefab("Cannonball");
			ball.AddComponent<tk2dSprite>();
			ball.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.CreateBlank(ball,
				tk2dSpriteAnimationClip.Blank("Cannonball", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
				tk2dSpriteAnimationClip.Blank("CannonballExplosion", 6, 12f, tk2dSpriteAnimationClip.WrapMode.Once));
			ball.AddComponent<SphereCollider>();
			ball.AddComponent<Rigidbody>().isKinematic = true;
			ball.AddComponent<FireBallScript>();
			new GameObject("Bullets").AddComponent<BulletManager>().bulletPrefabs.Add(ball);
			// A turret firing right at 10 a second, once, at a wall 3 away.
			GameObject turret = new GameObject("Turret");
			new GameObject("FirePoint").transform.SetParent(turret.transform, false);
			Turrets turrets = turret.AddComponent<Turrets>();
			turrets.useCannon = false;
			turrets.timeBetweenShots = 100f;
			turrets.bullet.bulletLaunchVelocity = new Vector3(10f, 0f, 0f);
			turrets.bullet.bulletDuration = 100f;
			GameObject wall = new GameObject("Wall") { tag = "BulletDestroy" };
			wall.transform.position = new Vector3(3f, 0f, 0f);
			wall.AddComponent<BoxCollider>().isTrigger = true;
		});
		Engine.RunSeconds(0.6f);   // fired, on the wall at 0.2 s, still exploding
		FireBallScript shot = Assert.Single(Object.FindObjectsOfType<FireBallScript>());
		Assert.True(shot.renderer.enabled);
		Engine.RunSeconds(0.4f);   // six frames at 12 fps: put away half a second after the hit
		Assert.False(shot.renderer.enabled);
		Assert.Empty(Engine.exceptions);
	}
}
