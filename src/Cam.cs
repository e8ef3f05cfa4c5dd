using UnityEngine;

//linearly moving towards the target
//threw away the idea of using a rigidbody for acceleration - want (some) control over how quickly the camera moves, etc. Don't know enough about creating smooth feel
public class Cam : MonoBehaviour
{
	/// <summary>
	/// Only the object stored here can later move the camera through UpdateCameraTarget;
	/// SetCameraTarget and ForceCameraTarget replace it.
	/// </summary>
	public GameObject controllingPan;
	private Camera myCam;
	
	public Vector3 cameraTarget;
	public float cameraZoomTarget;
	public Vector2 cameraMoveSpeedMin;
	public Vector2 cameraMoveSpeedMax;
	public AnimationCurve speedDistCurve;
	public float cameraZoomSpeed;
	
	public bool followPlayerX = true;
	public bool followPlayerY;
	public CameraBounds bounds;
	
	private Vector3 currentOffset; //camera position relative to cameratarget
	private Vector3 lastPlayerVel = Vector3.zero;
	private Vector3 lastPos;
	private Vector3 cameraPosBeforePan;
	
	public Vector2 normalisedViewBounds = new Vector2(0.8f, 0.8f); //determine size of viewport, in which point cannot be reached, start panning immediately
	public float minOffsetAcc = 0.9f;
	public float maxOffsetAcc = 90f;
	[Range(0f, 1f)]
	public float playSphere = 0.5f;//camera panning properties don't change within a certain radius of the player
	
	public float yOffset;
	public float xOffset;
	private float instantPanBoundaryY = 2f;
	private float instantPanBoundaryX = 1f;
	public float zoomBeforePan;
	private int gamepadRumbleMultiplier = 3;
	private float newTargetY;
	private int instantNextPan;
	private int firstTimeInLevelPan = 10;
	private bool updating;
	private bool zoomingOverDistance;
	private bool isInstantPanning;
	public bool oldStylePans;
	
	private Transform player;
	private PlayerController playerController;
	private Transform myTransform;
	private Parallax parallax;
	
	public bool cinematicControl;
	public Vector2 normalisedOffset;
	public Vector3 targetOffset;
	public Vector3 actualOffset;
	public float overrideSpeed;
	
	void Awake ()
	{
		// A level with no bounds set gets a 2000-unit box, so the clamps below still work.
		if(bounds.isEmpty)
		{
			bounds = new CameraBounds(1000f, -1000f, -1000f, 1000f);
		}
		myCam = camera;
		myTransform = transform;
	}

	void Start ()
	{
		FindPlayer();
		if(GameObject.Find("Parallax"))
		{
			parallax = GameObject.Find("Parallax").GetComponent<Parallax>();
		}
		// Removes the "hatCam" layer from this camera's culling mask.
		myCam.cullingMask &= ~(1 << LayerMask.NameToLayer("hatCam"));
		if(Application.loadedLevelName.Contains("Chal"))
		{
			if(GameStats.stats.save.CheckSolve("Store_InvertedScreen"))
			{
				// Scaling the projection by (-1,-1,1) flips the screen both horizontally and
				// vertically in challenge levels once the store item is solved.
				Matrix4x4 newProjMatrix = myCam.projectionMatrix;
				newProjMatrix *= Matrix4x4.Scale(new Vector3(-1,-1,1));
				myCam.projectionMatrix = newProjMatrix;
			}
		}
	}

	void FixedUpdate ()
	{
		if(!Pause.gamePaused)
		{
			if(!cinematicControl)
			{
				// Must be stored before moving so Parallax gets this step's displacement.
				lastPos = myTransform.position;
				UpdateCamera6();
				Parallax();
			}
			// These countdowns tick only while unpaused, so a pause does not use up the
			// instant-pan frames.
			if(firstTimeInLevelPan > 0)
			{
				firstTimeInLevelPan--;
			}
			if(instantNextPan > 0)
			{
				instantNextPan--;
			}
		}
	}
	
	void LateUpdate()
	{
		if(!Pause.gamePaused)
		{
			// Under cinematic control the camera is moved by something else; here the script only
			// reports stillness, drives parallax and applies shake.
			if(cinematicControl)
			{
				// Compares against the position stored last LateUpdate, before it is overwritten
				// below.
				if(lastPos - myTransform.position == Vector3.zero)
				{
					GameStats.stats.UI.CameraStationary();
				}
				Parallax();
				lastPos = myTransform.position;
				Shake();
				if(shakeTarget != Vector3.zero)
				{
					myTransform.localPosition = new Vector3(shakeTarget.x, shakeTarget.y, myTransform.localPosition.z);
				}
			}
		}
	}
	
	void Parallax()
	{
		if(parallax)
		{
			parallax.ParallaxUpdate(new Vector2(myTransform.position.x - lastPos.x, myTransform.position.y - lastPos.y));
		}
	}
	
	
	//camera movement properties using properties
	public Vector3 Target//we will be generally setting the z distance of this property through SetCameraTarget (and not in UpdateCameraTarget); however, obviously the raw field can be changed directly
	{
		get
		{
			return cameraTarget;
		}
		set
		{
			cameraTarget = value;
		}
	}
	public float ZoomTarget
	{
		get
		{
			return cameraZoomTarget;
		}
	}
	
	//camera properties
	private void UpdateCamera6()//using speedDistCurve
	{
		// A positive overrideSpeed comes from the fixed-target SetCameraTarget; zero falls back to
		// 10 units per second.
		float MAX_SPEED = overrideSpeed > 0f ? overrideSpeed : 10f;
		float maxOffsetX = 2f;
		float maxOffsetY = 1f;
		
		// The copy keeps the z from cameraTarget and the fixed axis for any axis not following the
		// player.
		Vector3 target = cameraTarget;//conserve original camera position so that we can be sure the camera doesn't move past those positions
		if(followPlayerX)
		{
			target.x = player.position.x + xOffset;
		}
		if(followPlayerY)
		{
			target.y = player.position.y + yOffset;
		}
		//keep the camera in bounds
		target.x = Mathf.Clamp ( target.x, bounds.leftWall, bounds.rightWall );
		target.y = Mathf.Clamp ( target.y, bounds.floor, bounds.roof );
		
		//next, make sure the camera is looking ahead of the player, not just on them
		float targetZoom = myCam.orthographicSize;
		Vector3 playerVelocity = playerController.characterMovement.velocity;
		
		Vector3 horizontalOffset = Vector3.zero;
		float halfViewportWidth = 30;//this is to make it easier to make the camera predict the player
		// Vertical look-ahead starts at 17 units/s of vertical speed and is full at 30; e.g. 23.5
		// gives 0.5, so with an orthographic size of 8 the offset is 0.5 * 8/2 = 2 units in the
		// direction of motion.
		float lerpVal = Mathf.InverseLerp(17f, halfViewportWidth, Mathf.Abs(playerVelocity.y));
		horizontalOffset.y = lerpVal * (targetZoom/maxOffsetX) * Mathf.Sign(playerVelocity.y);
		// Falling while grounded means walking off a drop, which should not pull the view down.
		if(!followPlayerY || (playerVelocity.y < 0 && playerController.Grounded)) //don't worry about vertical offset if the camera won't follow the player down drops
		{
			horizontalOffset.y = 0;
		}
		
		
		//we want to detect change in y-vel as during quick moves like ledge cancels and dives, don't want the player to get left behind while the offset slowly kicks in
		//but I'd like to pause panning while dives and jumps come to an end (line this up with how the new stuff on the player decelerates up to the dive apex)
		//another consideration: clings
		//rather than have some proper fancy code for this, I'm going to have to use timers
		if(Mathf.Abs(lastPlayerVel.y - playerVelocity.y) > playerController.characterMovement.jumpPower && playerVelocity.y != 0)//ignore ground collisions, i.e. when y-velocity falls to zero
		{
			newTargetY = 1f;
		}
		lastPlayerVel = playerVelocity;
		if(newTargetY > 0)
		{
			newTargetY -= Time.fixedDeltaTime * maxOffsetY;
			newTargetY = Mathf.Clamp01(newTargetY);
		}
		
		//movement aspect
		//variables established; now some calculations
		float maxDistance = new Vector3 ( 0, targetZoom / (maxOffsetX*2) ).magnitude;
		float currentDistance = (horizontalOffset-currentOffset).magnitude;
		float lerpActual = Mathf.InverseLerp(0f, maxDistance, currentDistance);
		float speedMultiplier = speedDistCurve.Evaluate(lerpActual);
		
		//masssive correction
		Vector3 originalPosition = myTransform.position;
		float playerOffsetY;
		if(followPlayerY)
		{
			playerOffsetY = Mathf.Abs(player.position.y - myTransform.position.y);
		}
		else
		{
			playerOffsetY = Mathf.Abs(horizontalOffset.y - myTransform.position.y);
		}
		float playerOffsetX;
		if(followPlayerX)
		{
			playerOffsetX = Mathf.Abs(player.position.x - myTransform.position.x);
		}
		else
		{
			playerOffsetX = Mathf.Abs(horizontalOffset.x - myTransform.position.x);
		}
		// For the first 10 fixed steps of a level the camera snaps to its target instead of easing
		// in.
		if(firstTimeInLevelPan > 0)
		{
			PerformInstantPan();
		}
		else if(instantNextPan > 0 || (playerController.HasJustCached > 0 && (playerOffsetY > cameraZoomTarget - instantPanBoundaryY || playerOffsetX > (cameraZoomTarget/9)*16 - instantPanBoundaryX) ))
		{
			PerformInstantPan();
		}
		else if(oldStylePans)
		{
			currentOffset.x = Mathf.MoveTowards(currentOffset.x, horizontalOffset.x, MAX_SPEED*speedMultiplier*Time.fixedDeltaTime);
			currentOffset.y = Mathf.MoveTowards(currentOffset.y, horizontalOffset.y, MAX_SPEED*speedMultiplier*(1 - newTargetY)*Time.fixedDeltaTime);
		}
		else
		{
			float distance = Vector3.Distance(currentOffset, horizontalOffset);
			// Within 3 units the offset moves a fixed 0.1 per step so it arrives; farther it eases
			// by 4% per step.
			if(distance < 3f)
			{
				currentOffset = Vector3.MoveTowards(currentOffset, horizontalOffset, 0.1f);
			}
			else
			{
				currentOffset = Vector3.Lerp(currentOffset,horizontalOffset, 0.04f);
			}
			
		}
		
		// Must run before the position is written so this step's shakeTarget is added below.
		Shake();
		myTransform.position = target + currentOffset;
		float xPosition = myTransform.position.x;
		float yPosition = myTransform.position.y;
		if(isInstantPanning)
		{
			xPosition = Mathf.Clamp(xPosition, bounds.leftWall, bounds.rightWall);
			yPosition = Mathf.Clamp(yPosition, bounds.floor, bounds.roof);
		}
		else
		{
			// Clamps only when this step crosses a wall; a camera already outside stays out and
			// eases back through the offset instead of jumping.
			if((originalPosition.x >= bounds.leftWall && xPosition < bounds.leftWall) || (xPosition > bounds.rightWall && originalPosition.x <= bounds.rightWall))//if this is accomplished, we are somehow going out of bounds. Use this to slowly bring the camera back in
			{
				xPosition = Mathf.Clamp ( xPosition, bounds.leftWall, bounds.rightWall );
			}
			if((originalPosition.y >= bounds.floor && yPosition < bounds.floor) || (yPosition > bounds.roof && originalPosition.y <= bounds.roof))
			{
				yPosition = Mathf.Clamp ( yPosition, bounds.floor, bounds.roof );
			}
		}
		myTransform.position = new Vector3(xPosition, yPosition, -10);
		// Shake is added after bounds clamping, so it can push the view slightly past the bounds.
		myTransform.position = myTransform.position + shakeTarget;
		// Forces z to -10 again in case the shake carries a z component.
		myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, -10);
		
		//there is no need to scale linearly here; if we decide the camera, due to whatever, has to move faster, fine. 
		if(myCam.orthographicSize != cameraZoomTarget)
		{
			if(zoomingOverDistance)
			{
				target.z = -10f;
				// Zoom follows travel progress: with the lerp bounds reversed, 0 at the pan start
				// distance and 1 on arrival, so zoom finishes with the move.
				float zoomLerp = Mathf.InverseLerp((target - cameraPosBeforePan).sqrMagnitude, 0f, (myTransform.position-target).sqrMagnitude);
				myCam.orthographicSize = Mathf.Lerp(zoomBeforePan, cameraZoomTarget, zoomLerp);
			}
			else if(oldStylePans)
			{
				myCam.orthographicSize = Mathf.MoveTowards(myCam.orthographicSize, cameraZoomTarget, cameraZoomSpeed * Time.fixedDeltaTime);
			}
			else if(Mathf.Abs(cameraZoomTarget-myCam.orthographicSize) < 1f)
			{
				myCam.orthographicSize = Mathf.MoveTowards(myCam.orthographicSize, cameraZoomTarget, 0.1f);
			}
			else
			{
				myCam.orthographicSize = Mathf.Lerp(myCam.orthographicSize, cameraZoomTarget, 0.04f);
			}	
		}
		if(originalPosition - myTransform.position == Vector3.zero)
		{
			GameStats.stats.UI.CameraStationary();
		}
		// The instant-pan flag lasts for this step only.
		isInstantPanning = false;
	}
	void PerformInstantPan()
	{
		isInstantPanning = true;
		currentOffset = Vector3.zero;
		myCam.orthographicSize = cameraZoomTarget;
	}
	public void PerformCatchup()
	{
		float playerOffsetY = Mathf.Abs(player.position.y - myTransform.position.y);
		float playerOffsetX = Mathf.Abs(player.position.x - myTransform.position.x);
		if(instantNextPan > 0 || (playerController.HasJustCached > 0 && (playerOffsetY > cameraZoomTarget - instantPanBoundaryY || playerOffsetX > (cameraZoomTarget/9)*16 - instantPanBoundaryX) ))
		{
			PerformInstantPan();
		}
		else
		{
			if(followPlayerX)
			{
				cameraTarget.x = player.position.x + xOffset;
			}
			if(followPlayerY)
			{
				cameraTarget.y = player.position.y + yOffset;
			}
			// Sets the offset so target plus offset equals the present position, letting the
			// camera ease from where it is instead of jumping.
			currentOffset.x = (myTransform.position.x + 0) - Mathf.Clamp (cameraTarget.x, bounds.leftWall, bounds.rightWall);
			currentOffset.y = (myTransform.position.y + 0) - Mathf.Clamp (cameraTarget.y, bounds.floor, bounds.roof);
		}
	}
	
	private void OnDrawGizmosSelected ()
	{
		Gizmos.DrawWireSphere( this.transform.position, this.camera.orthographicSize * playSphere );
	}
	
	
	//public property functions
	
	//at the moment, we will always be zoomed in to the main player, so zoomTarget is to do with the main player, not the camera target
	public void SetCameraTarget ( Vector3 targetPosition, float minSpeed, float maxSpeed, float zoomTarget, float zoomSpeed, bool followX, bool followY, CameraBounds bound, GameObject caller )
	{
		overrideSpeed = 0;
		controllingPan = caller;
		if(!bound.isEmpty)
		{
			bounds = bound;
		}
		// Only z is taken here; x and y are set below per axis depending on whether it follows the
		// player.
		cameraTarget = new Vector3(cameraTarget.x, cameraTarget.y, targetPosition.z);
		cameraZoomTarget = ChangeIfNotZero(cameraZoomTarget, zoomTarget);
		cameraMoveSpeedMin.x = ChangeIfNotZero(cameraMoveSpeedMin.x, minSpeed);
		cameraMoveSpeedMax.x = ChangeIfNotZero(cameraMoveSpeedMax.x, maxSpeed);
		cameraZoomSpeed = ChangeIfNotZero(cameraZoomSpeed, zoomSpeed);
		zoomingOverDistance = false;
		cameraPosBeforePan = myTransform.position;
		zoomBeforePan = myCam.orthographicSize;
		followPlayerX = followX;
		if(followX)
		{
			xOffset = targetPosition.x;
			if(myTransform.position.x != player.position.x + xOffset)
			{
				zoomingOverDistance = true;
			}
		}
		else
		{
			xOffset = 0;
			cameraTarget = new Vector3(targetPosition.x, cameraTarget.y, cameraTarget.z);
			if(myTransform.position.x != cameraTarget.x)
			{
				zoomingOverDistance = true;
			}
		}
		followPlayerY = followY;
		if(followY)
		{
			yOffset = targetPosition.y;
			if(myTransform.position.y != player.position.y + yOffset)
			{
				zoomingOverDistance = true;
			}
		}
		else
		{
			yOffset = 0;
			cameraTarget = new Vector3(cameraTarget.x, targetPosition.y, cameraTarget.z);
			if(myTransform.position.y != cameraTarget.y)
			{
				zoomingOverDistance = true;
			}
		}
		
		PerformCatchup();
	}
	//hands back the present view in the form SetCameraTarget (above) takes, so it can be restored later
	public void StoreCameraView ( out Vector3 targetPosition, out float minSpeed, out float maxSpeed, out float zoomTarget, out float zoomSpeed, out bool followX, out bool followY, out CameraBounds bound )
	{
		targetPosition = new Vector3(followPlayerX ? xOffset : cameraTarget.x, followPlayerY ? yOffset : cameraTarget.y, cameraTarget.z);
		minSpeed = cameraMoveSpeedMin.x;
		maxSpeed = cameraMoveSpeedMax.x;
		zoomTarget = cameraZoomTarget;
		zoomSpeed = cameraZoomSpeed;
		followX = followPlayerX;
		followY = followPlayerY;
		bound = bounds;
	}
	
	//fixed camera approach introduced
	//used by cinematics and some locked boss camera (camz = 4) approaches
	public void SetCameraTarget ( Vector3 targetPosition, float minSpeed, float maxSpeed, float zoomTarget, CameraBounds bound, GameObject caller )
	{
		overrideSpeed = maxSpeed;
		controllingPan = caller;
		if(!bound.isEmpty)
		{
			bounds = bound;
		}
		cameraTarget = new Vector3(targetPosition.x, targetPosition.y, targetPosition.z);
		// The shake is subtracted so a shaking camera already on target does not count as a pan
		// needing zoom over distance.
		if(!Mathf.Approximately((myTransform.position.x-shakeTarget.x), cameraTarget.x) || !Mathf.Approximately((myTransform.position.y-shakeTarget.y), cameraTarget.y))
		{
			zoomingOverDistance = true;
		}
		else
		{
			zoomingOverDistance = false;
		}
		cameraZoomTarget = ChangeIfNotZero(cameraZoomTarget, zoomTarget);
		cameraMoveSpeedMin.x = ChangeIfNotZero(cameraMoveSpeedMin.x, minSpeed);
		cameraMoveSpeedMax.x = ChangeIfNotZero(cameraMoveSpeedMax.x, maxSpeed);//will scale speed with distance, so don't flood camera speed
		cameraPosBeforePan = myTransform.position;
		zoomBeforePan = myCam.orthographicSize;
		followPlayerX = false;
		followPlayerY = false;
		xOffset = 0;
		yOffset = 0;
		
		PerformCatchup();
	}
	private float ChangeIfNotZero(float originalNumber, float newNumber)
	{
		if(newNumber != 0)
		{
			return newNumber;
		}
		else
		{
			return originalNumber;
		}
	}
		
		
	/// <summary>
	/// Ignored unless the caller owns the pan. Zoom is set directly, so zero is taken as a real
	/// value here.
	/// </summary>
	public void UpdateCameraTarget ( Vector3 targetPosition, float targetZoom, GameObject caller )
	{
		if(caller == controllingPan)
		{
			zoomingOverDistance = false;
			if(followPlayerX)
			{
				xOffset = targetPosition.x;
				if(myTransform.position.x != player.position.x + xOffset)
				{
					zoomingOverDistance = true;
				}
			}
			else
			{
				cameraTarget = new Vector3(targetPosition.x, cameraTarget.y, cameraTarget.z);
				if(myTransform.position.x != cameraTarget.x)
				{
					zoomingOverDistance = true;
				}
			}
			if(followPlayerY)
			{
				yOffset = targetPosition.y;
				if(myTransform.position.y != player.position.y + yOffset)
				{
					zoomingOverDistance = true;
				}
			}
			else
			{
				cameraTarget = new Vector3(cameraTarget.x, targetPosition.y, cameraTarget.z);
				if(myTransform.position.y != cameraTarget.y)
				{
					zoomingOverDistance = true;
				}
			}
			cameraZoomTarget = targetZoom;
			cameraPosBeforePan = myTransform.position;
			zoomBeforePan = myCam.orthographicSize;
			PerformCatchup();
		}
	}
	/// <summary>
	/// Applies every value as given, including empty bounds and zero zoom, and does not realign the
	/// offset through PerformCatchup.
	/// </summary>
	public void ForceCameraTarget ( Vector3 targetPosition, float minSpeed, float maxSpeed, float zoomTarget, float zoomSpeed, bool followX, bool followY, CameraBounds bound, GameObject caller )
	{
		//does not check to see if the caller is in control
		controllingPan = caller;
		bounds = bound;
		followPlayerX = followX;
		followPlayerY = followY;
		if(followX)
		{
			xOffset = targetPosition.x;
		}
		else
		{
			cameraTarget.x = targetPosition.x;
		}
		if(followY)
		{
			yOffset = targetPosition.y;
		}
		else
		{
			cameraTarget.y = targetPosition.y;
		}
		cameraMoveSpeedMin.x = minSpeed;
		cameraMoveSpeedMax.x = maxSpeed;
		cameraZoomTarget = zoomTarget;
		cameraZoomSpeed = ChangeIfNotZero(cameraZoomSpeed, zoomSpeed);
		zoomingOverDistance = false;
	}
	
	public void InstantPan()
	{
		// Set to 5 so the snap spans several fixed steps in case the target settles after the
		// call.
		instantNextPan = 5;//give it some frame delay - cradle transition was being weird
	}

	public void FindPlayer()
	{
		player = GameObject.FindWithTag("Player").transform;
		playerController = player.GetComponent<PlayerController>();
	}
	
	public Transform Player
	{
		get
		{
			return player;
		}
		set
		{
			player = value;
		}
	}
	
	Vector3 MaxShakeIntensity;
	float ShakeTimer = 0;
	float ShakeDuration;
	float ShakeDelay;
	float ShakeDelayTimer;
	bool increaseWithTime;
	bool decreaseWithTime;
	Vector3 preShakePos;
	
	//camera shakes
	public Vector3 ShakeTarget
	{
		get
		{
			return shakeTarget;
		}
	}
	Vector3 shakeTarget;
	bool permanentShake;
	bool constantShake;
	bool gamepadRumbling;
	bool Shake ()
	{
		// Timed shake has priority over permanent and one-shot constant shake; each samples a new
		// random offset only every ShakeDelay seconds.
		if(ShakeTimer > 0)
		{
			ShakeTimer -= Time.fixedDeltaTime;
			
			ShakeDelayTimer -= Time.fixedDeltaTime;
			if(ShakeDelayTimer < 0){
				Vector3 currentMaxIntensity = MaxShakeIntensity;
				if(increaseWithTime && !decreaseWithTime){
					// Ramps up from 0 at the start to full at the end.
					currentMaxIntensity *= Mathf.InverseLerp(ShakeDuration, 0, ShakeTimer);
				}
				else if(decreaseWithTime && !increaseWithTime){
					currentMaxIntensity *= Mathf.InverseLerp(0, ShakeDuration, ShakeTimer);
				}
				else if(increaseWithTime && decreaseWithTime){
					// With both flags: ramps up over the first third, holds full strength in the
					// middle, ramps down over the last third.
					if(Mathf.InverseLerp(ShakeDuration, 0, ShakeTimer) < 0.33){
						currentMaxIntensity *= Mathf.InverseLerp(ShakeDuration, ShakeDuration/3*2, ShakeTimer);
					}
					else if(Mathf.InverseLerp(ShakeDuration, 0, ShakeTimer) > 0.66){
						currentMaxIntensity *= Mathf.InverseLerp(0, ShakeDuration/3, ShakeTimer);
					}
				}
				
				Vector3 randomPosition;
				randomPosition.x = UnityEngine.Random.Range (-currentMaxIntensity.x, currentMaxIntensity.x);
				randomPosition.y = UnityEngine.Random.Range (-currentMaxIntensity.y, currentMaxIntensity.y);
				randomPosition.z = 0;
				
				shakeTarget = randomPosition;
				ShakeDelayTimer = ShakeDelay;
				gamepadRumbling = true;
				// Rumble follows the shake offset times 3, so it stops together with the shake.
				GameStats.stats.SetRumble(randomPosition.x * gamepadRumbleMultiplier, randomPosition.y * gamepadRumbleMultiplier);
			}
			
			return true;
		}
		
		if(permanentShake)
		{
			ShakeDelayTimer -= Time.fixedDeltaTime;
			if(ShakeDelayTimer < 0){
				Vector3 currentMaxIntensity = MaxShakeIntensity;
				
				Vector3 randomPosition;
				randomPosition.x = UnityEngine.Random.Range (-currentMaxIntensity.x, currentMaxIntensity.x);
				randomPosition.y = UnityEngine.Random.Range (-currentMaxIntensity.y, currentMaxIntensity.y);
				randomPosition.z = 0;
				
				shakeTarget = randomPosition;
				ShakeDelayTimer = ShakeDelay;
				gamepadRumbling = true;
				GameStats.stats.SetRumble(randomPosition.x * gamepadRumbleMultiplier, randomPosition.y * gamepadRumbleMultiplier);
			}
			
			return true;
		}
		
		if(constantShake)
		{
			ShakeDelayTimer -= Time.fixedDeltaTime;
			if(ShakeDelayTimer < 0){
				Vector3 currentMaxIntensity = MaxShakeIntensity;
				
				Vector3 randomPosition;
				randomPosition.x = UnityEngine.Random.Range (-currentMaxIntensity.x, currentMaxIntensity.x);
				randomPosition.y = UnityEngine.Random.Range (-currentMaxIntensity.y, currentMaxIntensity.y);
				randomPosition.z = 0;
				
				shakeTarget = randomPosition;
				ShakeDelayTimer = ShakeDelay;
				// Constant shake fires one offset and then clears itself.
				constantShake = false;
				gamepadRumbling = true;
				GameStats.stats.SetRumble(randomPosition.x * gamepadRumbleMultiplier, randomPosition.y * gamepadRumbleMultiplier);
			}
			return true;
		}
		
		// With no shake active the offset resets and rumble is switched off once.
		shakeTarget = Vector3.zero;
		if(gamepadRumbling)
		{
			gamepadRumbling = false;
			GameStats.stats.SetRumble(0f);
		}
		
		return false;
	}
	public void ShakeCamera (Vector3 maxIntensity, float duration, float shakeDelay, bool incWithTime, bool decWithTime)
	{
		MaxShakeIntensity = maxIntensity;
		ShakeDuration = duration;
		ShakeTimer = duration;
		ShakeDelay = shakeDelay;
		ShakeDelayTimer = shakeDelay;
		increaseWithTime = incWithTime;
		decreaseWithTime = decWithTime;
		shakeTarget = Vector3.zero;
		permanentShake = false;
	}
	public void ShakeCameraPermanent (Vector3 maxIntensity, float shakeDelay)
	{
		MaxShakeIntensity = maxIntensity;
		ShakeDuration = 0;
		ShakeTimer = 0;
		ShakeDelay = shakeDelay;
		ShakeDelayTimer = shakeDelay;
		increaseWithTime = false;
		decreaseWithTime = false;
		shakeTarget = Vector3.zero;
		permanentShake = true;
	}
	/// <summary>
	/// intensityMultiplier is not used; maxIntensity sets the strength.
	/// </summary>
	public void ShakeCameraConstant (float intensityMultiplier, float shakeDelay, Vector3 maxIntensity)
	{
		increaseWithTime = false;
		decreaseWithTime = false;
		ShakeDelay = shakeDelay;
		constantShake = true;
		MaxShakeIntensity = maxIntensity;
		shakeTarget = Vector3.zero;
		permanentShake = false;
	}
	public void StopShake()
	{
		ShakeTimer = 0;
		permanentShake = false;
		gamepadRumbling = false;
		GameStats.stats.SetRumble(0);
	}
	
	public void SetControlToCinematic(bool isTrue)
	{
		cinematicControl = isTrue;
	}
}
