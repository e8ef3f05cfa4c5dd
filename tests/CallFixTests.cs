using UnityEngine;
using Xunit;

// Jobs that run through one script calling a method of another.
public class CallFixTests
{
	Cam cam;
	Transform player;

	public CallFixTests()
	{
		Engine.Reset();
	}

	void BuildCameraAndPlayer()
	{
		Engine.Build(() =>
		{
			GameObject p = new GameObject("Player");
			p.tag = "Player";
			p.AddComponent<PlayerController>();
			p.transform.position = new Vector3(10f, 0f, 0f);
			player = p.transform;

			cam = TestScene.MainCamera().gameObject.AddComponent<Cam>();
		});
		// What Cam.Start does first; the frames themselves need the whole level around them.
		cam.FindPlayer();
	}

	[Fact]
	public void HatKeepsTheCameraViewItWasPlacedInAndReturningToItRestoresThatView()
	{
		BuildCameraAndPlayer();
		HatScript hat = null;
		Engine.Build(() => { hat = new GameObject("Hat").AddComponent<HatScript>(); });
		CameraBounds room = new CameraBounds(50f, -50f, -100f, 100f);

		// A room's camera trigger: follow the player across, 2 units ahead; height fixed at 5.
		cam.SetCameraTarget(new Vector3(2f, 5f, -10f), 4f, 16f, 9f, 3f, true, false, room, new GameObject("Room1Trigger"));
		// The player places the hat there (PlayerMechanics.PlaceCache).
		hat.StoreCameraView();
		// Next room locks the camera on a fixed point with other bounds and zoom.
		cam.SetCameraTarget(new Vector3(40f, 12f, -10f), 0f, 20f, 15f, new CameraBounds(30f, 0f, 20f, 60f), new GameObject("Room2Trigger"));
		Assert.False(cam.followPlayerX);

		// Returning to the hat hands its stored view back to the camera (PlayerMechanics.CancelCache).
		hat.Delete(true, false, null);

		Assert.True(cam.followPlayerX);
		Assert.False(cam.followPlayerY);
		Assert.Equal(2f, cam.xOffset);
		Assert.Equal(12f, cam.cameraTarget.x);
		Assert.Equal(5f, cam.cameraTarget.y);
		Assert.Equal(9f, cam.ZoomTarget);
		Assert.Equal(16f, cam.cameraMoveSpeedMax.x);
		Assert.Equal(0f, cam.overrideSpeed);
		Assert.Same(room, cam.bounds);
		Assert.Same(hat.gameObject, cam.controllingPan);
	}
}
