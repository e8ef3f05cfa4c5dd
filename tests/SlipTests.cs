using UnityEngine;
using Xunit;

// A camera with no bounds, looping parallax wraps, and LightFlicker running without hanging.
public class SlipTests
{
	public SlipTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void TheCameraFollowsTheHeroInALevelWithNoBounds()
	{
		Transform hero = null;
		Cam cam = null;
		Engine.Build(delegate
		{
			GameObject stats = new GameObject("GameStats");
			stats.SetActive(false);
			GameStats.stats = stats.AddComponent<GameStats>();
			GameStats.stats.UI = stats.AddComponent<Interface>();
			GameObject player = new GameObject("Hero");
			player.tag = "Player";
			player.AddComponent<PlayerController>().enabled = false;   // the test moves the hero
			hero = player.transform;
			cam = TestScene.MainCamera().gameObject.AddComponent<Cam>();
		});
		for (int i = 0; i < 60; i++)
		{
			hero.position += new Vector3(0.3f, 0f, 0f);
			Engine.Frame();
		}
		Assert.Equal(18f, hero.position.x, 2);
		Assert.Equal(18f, cam.transform.position.x, 2);
		Assert.Empty(Engine.exceptions);
	}

	// A looping layer of one cloud moving at the given speed inside a band of +-10 by +-5.
	static Transform Layer(Vector3 movement)
	{
		Transform cloud = null;
		Engine.Build(delegate
		{
			ParallaxLoopingMovement layer = new GameObject("Clouds").AddComponent<ParallaxLoopingMovement>();
			layer.myLoopType = ParallaxLoopingMovement.LoopType.ResetPosition;
			layer.movement = movement;
			layer.extents = new Vector3(10f, 5f, 0f);
			cloud = new GameObject("Cloud").transform;
			cloud.SetParent(layer.transform, false);
		});
		return cloud;
	}

	[Fact]
	public void LoopingLayersMovingLeftDownOrUpKeepTheirPlaceInTheBand()
	{
		Transform left = Layer(new Vector3(-60f, 0f, 0f));
		Transform down = Layer(new Vector3(0f, -45f, 0f));
		Transform up = Layer(new Vector3(0f, 45f, 0f));
		up.parent.GetComponent<ParallaxLoopingMovement>().myLoopType = ParallaxLoopingMovement.LoopType.LoopingSegments;
		up.localPosition = new Vector3(3f, 0f, 0f);
		// 40 frames take them 40 and 30 units along: whole laps of their 20- and 10-unit bands.
		Engine.RunFrames(40);
		Assert.Equal(0f, left.localPosition.x, 2);
		Assert.Equal(0f, down.localPosition.y, 2);
		// A segmented layer wraps on y and keeps its x.
		Assert.Equal(3f, up.localPosition.x, 2);
		Assert.Equal(0f, up.localPosition.y, 2);
	}

	[Fact]
	public void ALightWithAHangFlickersAgainAfterTheHang()
	{
		Light light = null;
		Engine.Build(delegate
		{
			light = new GameObject("Lamp").AddComponent<Light>();
			light.intensity = 1f;
			LightFlicker flicker = light.gameObject.AddComponent<LightFlicker>();
			flicker.Variation = 0.5f;
			flicker.ChangeSpeed = 100f;
			flicker.HangAtTarget = 0.5f;
		});
		int changes = 0;
		float last = light.intensity;
		for (int i = 0; i < 600; i++)
		{
			Engine.Frame();
			if (light.intensity != last) changes++;
			last = light.intensity;
		}
		Assert.InRange(changes, 10, 30);
	}
}
