using UnityEngine;
using Xunit;

// Issue 23: platforms that wait for their partners, and a turret sequence that repeats.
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
}
