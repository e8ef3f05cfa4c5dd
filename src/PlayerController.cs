/*
 * Drives a 2D platformer character through Unity's CharacterController. Update latches button
 * presses into flags, and FixedUpdate turns them into velocity, gravity, jumps and one
 * controller.Move per physics step before clearing the flags. Grounded motion follows the surface
 * tangent at run speed, while airborne motion ramps up, decays or accelerates depending on whether
 * an external force such as a reflector bounce is in effect. Collision callbacks and CheckGrounded
 * write back into the same shared velocity and state flags, and platforms move the character
 * through PlatformMovement. Overlapping locks (a timed input lock, movementLocked, playerLocked,
 * animationLocked) gate input, motion and animation, and CanInteractChange is told when
 * interaction becomes possible or not.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlayerController : MonoBehaviour
{
	public bool doLockOnRespawn = true;

	private bool facingRight = true;

	private CharacterController controller;
	private Transform myTransform;
	private PlayerMechanics mechanics;
	private Animations animations;
	private PlayerAudio playerAudio;
		
	public bool placeMarker;
	public List<Vector3> markers = new List<Vector3>();
	
	[Serializable]
	public class CharacterMovement
	{
		/// <summary>
		/// TopUpVector is a one-off displacement added to the next controller.Move and then zeroed.
		/// velocity is in units per second and is scaled by the physics step before moving.
		/// </summary>
		public Vector3 TopUpVector, velocity;
		[NonSerialized] public Vector3 desiredPlayerVelocity;
		[NonSerialized] public Vector3 desiredVelocityLastFrame;
		/// <summary>
		/// Physics steps left during which airborne platform snapping is skipped after a head bump;
		/// set to 2 on a ceiling hit.
		/// </summary>
		public int hitHeadTicker;

		public float slideSpeed = 6f;
		public float runSpeed = 11f;
		/// <summary>
		/// Seconds spent ramping air speed after a change of direction, capped at
		/// inAirMaxSpeedTime.
		/// </summary>
		[NonSerialized] public float inAirMaxTimer;
		public float minInAirSpeed = 3f;
		public float maxInAirSpeed = 8f;
		public float inAirMaxSpeedTime = 0.3f;
		public float inAirAcceleration = 30f;
        /// <summary>
        /// Lerp fraction toward zero horizontal speed while no direction is held in the air; it
        /// grows by step/inAirDecayTime and is reset on landing.
        /// </summary>
        [NonSerialized] public float inAirMovementDecay;
        public float inAirDecayTime = 5f;
        public float jumpPower = 13f;
		public float gravity = 45f;
		public float maxDownwardsSpeed = -30f;
		public float longFallSpeed = -30f;
		public float heavyLandAfterFallingFor = 0.7f;
		public Vector2 highSpeedCamSpeed = new Vector2(9f, 20f);
		public float slopeGradientOffset = 3f;
		public Vector2 wallHitVelocityModifier = new Vector2(-.25f, 0.3f);

		/// <summary>
		/// When set, horizontal movement is clamped so it stops exactly at this x coordinate; null
		/// means normal movement.
		/// </summary>
		public float? mimicMovementXPoint;
		public Vector3 platformMovement;
		/// <summary>
		/// Limits conveyor pushes to one per physics step; cleared at the end of FixedUpdate.
		/// </summary>
		[NonSerialized] public bool movedByConveyerThisFrame;
        public bool resetDecaySpeedOnInput;
	}
	public CharacterMovement characterMovement;

	private Vector3 normal;
	/// <summary>
	/// True for 0.1 s after a reflector bounce; blocks jumping, landing detection, further
	/// reflections and the wall-hit slowdown.
	/// </summary>
	private bool expectingExternalForce;
	public bool hasExternalForce;
	private Vector3 playerDirection;
	public bool grounded;
	/// <summary>
	/// Grace steps, set to 3 on landing, during which a jump is still allowed after walking off an
	/// edge; counted down once per airborne step.
	/// </summary>
	private int inAirJumpFrames;
	public bool hasJumped = false;
	public bool skid = true;
	public float yVelocitySkidPoint = -30f;
	private bool skidding;

	private int hasJustCached;

	private bool playerLocked;
	private bool movementLocked;
	private bool animationLocked;

    private float lockControlsTime;
    /// <summary>
    /// While true, Update re-arms a 0.2 s input lock every frame, so input stays blocked until a
    /// later LockInput call clears it.
    /// </summary>
    private bool keepLockingControls;

	private int unpausedTicker;
	/// <summary>
	/// Steps during which airborne platform snapping is suppressed; set to 2 after a snap or a
	/// platform-driven move.
	/// </summary>
	private int platformTicker;
	
	public bool turnedInAir;
    private bool lockToApex;
    private bool lockToLand;

	public Action<bool> CanInteractChange = null;

    private bool registryLevel;
    private int registryLevelAudioTicker;

	private bool pressedJumpButton;
	private bool pressedSwitchButton, pressedCacheButton,
	pressedCancelButton, pressedLeftButton, pressedRightButton, pressedCloneButton,
	previousPressedLeftButton, previousPressedRightButton;

    private bool mapEnabled;
    /// <summary>
    /// Whether Update ran since the last FixedUpdate; lets extra physics steps in the same frame
    /// reuse the held direction.
    /// </summary>
    private bool updateSinceLastFixedUpdate;
    private int interactTicker;

    // Debuggers for the long slides on hats
    private float lastJumpTime;
    private Vector3 lastJumpForce;
    private float lastSpringTime;
    private Vector3 lastExternalForce;
	public float maxHatJumpComboTime = 0.25f;
	public float maxHatSpringComboTime = 0.25f;

	/// <summary>
	/// Caches components, then blocks input for the first second. In the named narrative scene,
	/// direction flips also play the jump sound.
	/// </summary>
	void Start ()
	{
		controller = GetComponent<CharacterController>();
		myTransform = transform;
		mechanics = GetComponent<PlayerMechanics>();
		animations = GetComponent<Animations>();
		playerAudio = GetComponent<PlayerAudio>();

		LockInput(1f);
        
		if (characterMovement.highSpeedCamSpeed.x <= 0f || characterMovement.highSpeedCamSpeed.y <= 0f)
			Debug.LogWarning("Lamplight Warning: High speed cam speed x & y should be positive. (PlayerController)");

		// Reads the saved solve state so fall thresholds match it from the first frame.
		SetFaceplantSettings();

        if (Application.loadedLevelName == "Gen2Core1Narrative")
            registryLevel = true;
    }
	float timeAtMaxFallingSpeed;
	float heavyLandTimer;
	void Update ()
	{
        updateSinceLastFixedUpdate = true;

        if (keepLockingControls)								LockInput(0.2f);

		if (lockControlsTime > 0f) {
			lockControlsTime -= Time.deltaTime;
			// CanInteractChange(true) fires once, on the frame the timed lock runs out, unless the
			// player is locked outright.
			if (lockControlsTime <= 0f && !playerLocked && CanInteractChange != null) CanInteractChange(true);
		}

        if (interactTicker > 0)                                 interactTicker--;

        // Input is latched only when no lock is running, and for clones only while the clone is
        // active and recording.
        if (lockControlsTime <= 0f && !keepLockingControls)
            if (!mechanics.IsClone || (mechanics.CloneActive && mechanics.IsRecordingClone))
                InputStandard();
	}

	private void InputStandard()
	{
		// Flags are only ever set here, never cleared, so a press seen in any frame survives until
		// ResetInputChecks after the next physics step. Right wins when both directions are held.
		if (GameInputManager.JumpInput)							pressedJumpButton = true;
		if (GameInputManager.CacheInput)						pressedCacheButton = true;
		if (GameInputManager.CancelInput)						pressedCancelButton = true;
		if (GameInputManager.InteractInput)						pressedSwitchButton = true;
		if (GameInputManager.RecordInput)						pressedCloneButton = true;
		if (GameInputManager.RightInput)						pressedRightButton = true;
		else if (GameInputManager.LeftInput)					pressedLeftButton = true;
	}

    public void NeutraliseLeftRightInput()
    {
        pressedLeftButton   = false;
        pressedRightButton  = false;
    }
	 
	void FixedUpdate()
	{
        // When several physics steps run in one frame, no Update has latched input between them,
        // so the held direction from the previous step is restored. One-shot buttons stay cleared
        // so a press acts only once.
        if (!updateSinceLastFixedUpdate)
        {
            pressedLeftButton = previousPressedLeftButton;
            pressedRightButton = previousPressedRightButton;
        }

        mechanics.SetInputIfClone();

		// playerLocked stops both movement and mechanics; movementLocked stops only movement.
		// Input is cleared either way.
		if (!playerLocked)
		{
			if (!movementLocked)                                PlayerUpdate();
			PlayerMechanicsUpdate();
        }
        ResetInputChecks();

        updateSinceLastFixedUpdate = false;
        characterMovement.movedByConveyerThisFrame = false;
	}
	
	/// <summary>
	/// Order matters: horizontal input sets velocity first, then gravity and jump adjust its y,
	/// then the controller moves once, and only after the move is grounding re-evaluated against
	/// the new position.
	/// </summary>
	private void PlayerUpdate()
	{
		ApplyInputMovement();
		ApplyGravityAndJumpMovement();
		
		if (characterMovement.hitHeadTicker > 0)                characterMovement.hitHeadTicker--;
        // While grounded, an extra 3 units/s downward pushes the controller into the surface so
        // contact holds on downward slopes; CheckGrounded adds it back when contact is lost.
        if (grounded)                                           characterMovement.velocity -= characterMovement.slopeGradientOffset * Vector3.up;
		else if (inAirJumpFrames > 0)                           inAirJumpFrames--;

		if (characterMovement.mimicMovementXPoint != null) {
			// Lock the characters movement horizontally. Move vertically like normal.
			Vector3 cVel = characterMovement.velocity * Time.fixedDeltaTime;
			// Example: target x 10, position 9.9 and a step x of 0.22 give a step of exactly 0.1,
			// so the character stops on the point without overshooting.
			if (Mathf.Abs((float)characterMovement.mimicMovementXPoint - myTransform.position.x) < Mathf.Abs(cVel.x))
				cVel.x = (float)characterMovement.mimicMovementXPoint - myTransform.position.x;
			if (characterMovement.TopUpVector != Vector3.zero) {
				controller.Move(cVel + characterMovement.TopUpVector);
				characterMovement.TopUpVector = Vector3.zero;
			}
			else							controller.Move(cVel);
		}
		else {
			if (!grounded) // Hacky way to pseudo getting the player to stand on things as they are moving. Basically, in air magnetism.
			{
				if (this.platformTicker > 0)				this.platformTicker--;
				else if (characterMovement.hitHeadTicker < 1) {
					// Looks in a 0.5-radius sphere centred half a unit above the feet for platform
					// colliders, using the Platform component on the collider or, failing that, on
					// its parent.
					Collider[] platforms = Physics.OverlapSphere(myTransform.position + Vector3.up * 0.5f, 0.5f);
					for (int i = 0; i < platforms.Length; i++) {
						if (platforms[i].tag == "Platform" || platforms[i].tag == "MovingGhostPlatform" || platforms[i].tag == "HatTrapperPlatform" || platforms[i].tag == "MovingReflector") {
							Platform p = (Platform)platforms[i].transform.GetComponent<Platform>();
							if (p) {
								Vector3 movement = ReadPlatformMovement(platforms[i].transform);
								// Snaps only if the platform was below the character before this
								// step's platform motion and the character is falling or the
								// platform is rising at least as fast; the character is then
								// placed on the collider's top and the search stops.
								if (platforms[i].transform.position.y - movement.y < myTransform.position.y)
								{
									if (characterMovement.velocity.y <= 0 || movement.y >= characterMovement.velocity.y * Time.deltaTime) {
										p.Player = this;
										myTransform.position = new Vector3(myTransform.position.x, platforms[i].bounds.max.y, myTransform.position.z);
										characterMovement.velocity.y = 0;
								    	platformTicker = 2;
										break;
									}
								}
							}
							else {
								p = (Platform)platforms[i].transform.parent.GetComponent<Platform>();
								if (p) {
									Vector3 movement = ReadPlatformMovement(platforms[i].transform.parent);
                                    if (platforms[i].transform.position.y - movement.y < myTransform.position.y)
									{
                                        if (characterMovement.velocity.y <= 0 || movement.y >= characterMovement.velocity.y * Time.deltaTime) {
                                            p.Player = this;
                                            myTransform.position = new Vector3(myTransform.position.x, platforms[i].bounds.max.y, myTransform.position.z);
                                            characterMovement.velocity.y = 0;
                                            platformTicker = 2;
                                            break;
                                        }
                                    }
                                }
							}
						}
					}
				}
			}

			if (characterMovement.TopUpVector != Vector3.zero) {
				controller.Move(characterMovement.velocity * Time.fixedDeltaTime + characterMovement.TopUpVector);
				characterMovement.TopUpVector = Vector3.zero;
			}
			else									controller.Move(characterMovement.velocity * Time.fixedDeltaTime);
		}
		
		if (heavyLandTimer > 0)                                 HeavyLanded();

		CheckGrounded();
		// Pins z to 0 so controller collisions cannot push the character off the 2D plane.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0f);

		if (hasJustCached > 0)									hasJustCached--;
	}

	/// <summary>
	/// Returns this step's movement from the first of three platform component types found, or zero
	/// if none is present.
	/// </summary>
	private Vector3 ReadPlatformMovement(Transform platform) {
        AutoPlatforms2 ap = (AutoPlatforms2)platform.transform.GetComponent<AutoPlatforms2>();
		if (ap)													return ap.PlayerMovement;
		else {
			StandardPlatform sp = (StandardPlatform)platform.transform.GetComponent<StandardPlatform>();
			if (sp)												return sp.movement;
			else {
				TiedPlatform tp = (TiedPlatform)platform.transform.GetComponent<TiedPlatform>();
				if (tp)											return tp.movement;
			}
		}
		return Vector3.zero;
	}

	private void ApplyInputMovement()
	{
		characterMovement.desiredVelocityLastFrame = characterMovement.desiredPlayerVelocity;
		characterMovement.desiredPlayerVelocity = GetDesiredVelocity();
		
		if (grounded && !hasJumped)
		{
			if (characterMovement.desiredPlayerVelocity.magnitude != 0f)
			{
				// desiredPlayerVelocity is a unit vector along the surface, so grounded speed is
				// runSpeed (11 by default) in that direction.
				characterMovement.velocity = characterMovement.desiredPlayerVelocity * characterMovement.runSpeed;
                if (PressedAgainstWallWhilstGrounded())     ChangeAnimation("wallPush");
                else                                        ChangeAnimation("run");
			}
			else {
				characterMovement.velocity = Vector3.zero;
				ChangeAnimation("idle");
			}
		}
		else if (!lockToLand && !lockToApex) {
            if (!hasExternalForce)
            {
                if (characterMovement.desiredPlayerVelocity.x != 0f)
                {
                    // A change of held direction, including starting from none, restarts the air
                    // speed ramp.
                    if (FlameMaths.Sign(characterMovement.desiredVelocityLastFrame.x) != FlameMaths.Sign(characterMovement.desiredPlayerVelocity.x))
                    {
                        characterMovement.inAirMaxTimer = 0f;
                        turnedInAir = true;
                    }

                    if (turnedInAir)
                    {
                        if (characterMovement.inAirMaxTimer < characterMovement.inAirMaxSpeedTime)
                        {
                            characterMovement.inAirMaxTimer += Time.fixedDeltaTime;
                            characterMovement.inAirMaxTimer = Mathf.Min(characterMovement.inAirMaxTimer, characterMovement.inAirMaxSpeedTime);
                        }
                        // Example with the defaults and a 0.02 s step: after 3 steps the timer is
                        // 0.06, interp is 0.2 and speed is 3 + 0.2 × (8 − 3) = 4; at 0.3 s it
                        // reaches 8.
                        var interp = Mathf.InverseLerp(0f, characterMovement.inAirMaxSpeedTime, characterMovement.inAirMaxTimer);
                        characterMovement.velocity.x = characterMovement.desiredPlayerVelocity.x * Mathf.Lerp(characterMovement.minInAirSpeed, characterMovement.maxInAirSpeed, interp);
                        if (characterMovement.resetDecaySpeedOnInput)           characterMovement.inAirMovementDecay = 0f;
                    }
                    else                characterMovement.velocity.x = characterMovement.desiredPlayerVelocity.x * characterMovement.maxInAirSpeed;
                }
                else
                {
                    // With no direction held, x speed is lerped toward zero by a fraction that
                    // grows each step; with a 0.02 s step and inAirDecayTime 5 it climbs by 0.004
                    // per step.
                    characterMovement.inAirMovementDecay += Time.fixedDeltaTime / characterMovement.inAirDecayTime;
                    characterMovement.velocity.x = Mathf.Lerp(characterMovement.velocity.x, 0f, characterMovement.inAirMovementDecay);
                }
            }
            else
            {
                // Under an external force, input only accelerates toward ±maxInAirSpeed at
                // inAirAcceleration and never cuts speed already beyond it, so bounces keep their
                // momentum.
                if (characterMovement.desiredPlayerVelocity.x > 0f)
                {
                    if (characterMovement.velocity.x < characterMovement.maxInAirSpeed)
                        characterMovement.velocity.x += Mathf.Min(characterMovement.inAirAcceleration * Time.fixedDeltaTime, Mathf.Abs(characterMovement.maxInAirSpeed - characterMovement.velocity.x));
                }
                else if (characterMovement.desiredPlayerVelocity.x < 0f)
                {
                    if (characterMovement.velocity.x > -characterMovement.maxInAirSpeed)
                        characterMovement.velocity.x -= Mathf.Min(characterMovement.inAirAcceleration * Time.fixedDeltaTime, Mathf.Abs(-characterMovement.maxInAirSpeed - characterMovement.velocity.x));
                }
            }
        }
	
		// When grounded and not jumping, upward velocity is dropped so slope motion cannot launch
		// the character.
		if (grounded && !hasJumped)			characterMovement.velocity.y = Mathf.Min(0, characterMovement.velocity.y);

		bool cachedFacingRight = FacingRight;
		// Zero x velocity keeps the previous facing.
		if (characterMovement.velocity.x > 0)           facingRight = true;
		else if (characterMovement.velocity.x < 0)      facingRight = false;
        if (cachedFacingRight != FacingRight)
        {
            // In that scene a turn plays the jump sound at most once per 12 physics steps.
            if (registryLevel && registryLevelAudioTicker == 0)
            {
                playerAudio.Jump(); registryLevelAudioTicker = 12;
            }
            animations.SetDirection();
        }
        if (registryLevel && registryLevelAudioTicker > 0) registryLevelAudioTicker--;

		characterMovement.desiredVelocityLastFrame = characterMovement.desiredPlayerVelocity;
	}

    /// <summary>
    /// Sphere casts from both sides of a point one unit up; any collider hit counts as a nearby
    /// wall, which keeps the long-fall radius from widening into it.
    /// </summary>
    private bool PressedAgainstWallWhilstFalling()
    {
        Vector3 origin = myTransform.position + Vector3.up;
        RaycastHit hit;
        if (Physics.SphereCast(origin + Vector3.left * 0.5f, 0.9f, Vector3.right, out hit, 0.5f) ||
            Physics.SphereCast(origin + Vector3.right * 0.5f, 1f, Vector3.left, out hit, 0.5f))
            return true;
        return false;
    }
    private bool PressedAgainstWallWhilstGrounded()
    {
        Vector3 origin = myTransform.position + Vector3.up;
        RaycastHit hit;
        // Casts a ray from one unit above the feet, 0.75 units in the facing direction, ignoring
        // triggers and player or clone colliders.
        if (Physics.Raycast(origin, FacingRight ? Vector3.right : Vector3.left, out hit, 0.75f) && !hit.collider.isTrigger && hit.collider.tag != "Player" && hit.collider.tag != "Clone")
            return true;
        return false;
    }
	
	private void ApplyGravityAndJumpMovement()
	{
		ApplyGravityAndTopUpVector();
		
		PlaceMarkers(characterMovement.velocity.y < 0);
		// Clamps fall speed to maxDownwardsSpeed (−30 by default).
		characterMovement.velocity.y = Mathf.Max(characterMovement.velocity.y, characterMovement.maxDownwardsSpeed);
		// Time at or beyond longFallSpeed accumulates; after 1 s the controller radius widens from
		// 0.5 to 0.9 unless a wall is near, and ResetRadiusCheck restores it on landing.
		if (characterMovement.velocity.y <= characterMovement.longFallSpeed) {
			timeAtMaxFallingSpeed += Time.deltaTime;
            if (timeAtMaxFallingSpeed >= 1f && controller.radius == 0.5f && !PressedAgainstWallWhilstFalling())
            {
                controller.radius = 0.9f;
                ChangeAnimation("longFall");
            }
		}
		
		if (characterMovement.velocity.y <= 0) {
			// With longFallSpeed at −30 the fall animation starts below −10.5.
			if (characterMovement.velocity.y < characterMovement.longFallSpeed * .35f && !animations.IsFalling())
			ChangeAnimation("fall");
			lockToApex = false;
		}
		
		if (pressedJumpButton)
		{
            // Allowed when grounded, or within the grace steps after walking off an edge if the
            // character has neither jumped nor been launched.
            if (grounded || (inAirJumpFrames > 0 && !hasJumped && !hasExternalForce))
			{
                // Jumps are refused just after a reflector bounce and while UnpausedTicker is
                // counting down.
                if (!expectingExternalForce && unpausedTicker == 0)
                {
                    hasJumped = true;
                    characterMovement.velocity.y = characterMovement.jumpPower;
                    // Any horizontal motion snaps to full air speed in its direction. A standing
                    // jump marks turnedInAir so later steering ramps up from minInAirSpeed.
                    if (characterMovement.velocity.x != 0f)          characterMovement.velocity.x = characterMovement.maxInAirSpeed * Mathf.Sign(characterMovement.velocity.x);
                    if (characterMovement.desiredPlayerVelocity.x == 0f)   turnedInAir = true;
                    
                    ChangeAnimation("jump");
                    playerAudio.Jump();

					// Stored for the HasJustCached setter, which can restore this velocity shortly
					// afterward.
					lastJumpTime = Time.time;
					lastJumpForce = characterMovement.velocity;
                }
            }
		}

		if (unpausedTicker > 0)			unpausedTicker--;
	}

	/// <summary>
	/// If upward speed is smaller than one step of gravity, the remaining rise becomes a one-off
	/// TopUpVector displacement and velocity starts downward. Example: gravity 45 and a 0.02 s step
	/// give a threshold of 0.9; at 0.5 the top-up is 0.01 up and velocity becomes −0.9.
	/// </summary>
	private void ApplyGravityAndTopUpVector()
	{
		if (characterMovement.velocity.y > 0 && characterMovement.velocity.y < characterMovement.gravity * Time.deltaTime) {
			characterMovement.TopUpVector = new Vector3(0, characterMovement.velocity.y, 0) * Time.fixedDeltaTime;
			characterMovement.velocity.y = 0;
			characterMovement.velocity.y -= characterMovement.gravity * Time.fixedDeltaTime;
		}
		else 
			characterMovement.velocity.y -= characterMovement.gravity * Time.fixedDeltaTime;
	}

	/// <summary>
	/// Animation changes are dropped while animationLocked is set.
	/// </summary>
	public void ChangeAnimation(string clipName) {
		if (!animationLocked) animations.ChangeAnimation(clipName);
	}
	
	/// <summary>
	/// Locks input for the length of the current clip and returns that length.
	/// </summary>
	public float LockInputForAnimDuration() {
		float anim = animations.ClipLength();
		LockInput(anim);
		return anim;
	}

	private void PlaceMarkers(bool wasFalling) {
		if (placeMarker && !wasFalling && characterMovement.velocity.y < 0 && !grounded && hasExternalForce) {
            markers.Add(myTransform.position + characterMovement.TopUpVector);
		}
	}

	private void CheckGrounded()
	{
		if (grounded)
		{
            lockToLand = false;
			if (!IsGroundedCheck()) {
				grounded = false;
				// Undoes the slope push added in PlayerUpdate.
				characterMovement.velocity  += characterMovement.slopeGradientOffset * Vector3.up;
			}
		}
		else if (!grounded && IsGroundedCheck() && !expectingExternalForce) {
            if (landParticle)
            {
                GameObject particle = (GameObject)Instantiate(landParticle, myTransform.position, Quaternion.identity);
                // Particle count scales with impact speed: none at −10 or slower, 50 at
                // maxDownwardsSpeed; for example, −20 with a −30 cap emits 25.
                particle.particleSystem.Emit((int)(50 * Mathf.InverseLerp(-10f, characterMovement.maxDownwardsSpeed, characterMovement.velocity.y)));
                Destroy(particle, 1f);
            }
			
			Transform cacheParticle = myTransform.FindChild("Gen" + GameStats.stats.GenInt + "CacheTrailParticle(Clone)");
			if (cacheParticle) cacheParticle.particleSystem.emissionRate = 0f;

			grounded = true;
			// Resets all airborne state and opens the 3-step grace window for jumping off edges.
			inAirJumpFrames = 3;
			hasJumped = false;
            hasExternalForce = false;
            lockToLand = false;
			characterMovement.inAirMovementDecay = 0f;
			turnedInAir = false;
			// A heavy landing locks input for 2 s; HeavyLanded lets the player cut it short.
			if (timeAtMaxFallingSpeed >= characterMovement.heavyLandAfterFallingFor) {
				ChangeAnimation("heavyLand");
				mechanics.HeavyLand();
				playerAudio.HeavyLand();
				heavyLandTimer = 2;
                LockInput(2, false);
			}
			else ChangeAnimation("land");
            ResetRadiusCheck();
			timeAtMaxFallingSpeed = 0f;
			
			if (skid && characterMovement.velocity.y <= yVelocitySkidPoint && !skidding && expectingExternalForce)
				StartCoroutine("Skid", new Vector3(characterMovement.velocity.x / 4, -characterMovement.velocity.y / 4, 0));
		}
	}
	
	/// <summary>
	/// Counts heavyLandTimer down each step. In the middle second (1.5 to 0.5 remaining), direction
	/// or jump input shortens the remaining lock to 0.5 s and skips the animation ahead. Clones
	/// never get this shortcut.
	/// </summary>
	private void HeavyLanded()
	{
        if (mechanics.IsClone)                             return;
		float prevTimer = heavyLandTimer;
		heavyLandTimer -= Time.fixedDeltaTime;
		if (heavyLandTimer > 0.5f && heavyLandTimer < 1.5f) {
			if (GameInputManager.LeftInput || GameInputManager.RightInput || GameInputManager.JumpInput) {
				LockInput(0.5f, false);
				heavyLandTimer = 0.5f;
				animations.SetAnimationTime(1.5f);
			}
		}
	}

	private bool IsGroundedCheck()
	{
		return controller.isGrounded;
	}

    /// <summary>
    /// On the ground the direction is the surface tangent: normal (0,1,0) yields (1,0,0), and a
    /// slope normal (−0.6,0.8) yields (0.8,0.6), so right runs uphill. In the air it is plain
    /// right. The result is normalised, so it is either a unit vector or zero.
    /// </summary>
    private Vector3 GetDesiredVelocity()
	{
		if (grounded) {
			Vector3 point = GetPerpendicular(myTransform.position, myTransform.position + normal);
			playerDirection = myTransform.position - (myTransform.position + point);
		}
		else
            playerDirection = Vector3.right;
		
		Vector3 dir = Vector3.zero;
		if (pressedRightButton)			dir = playerDirection * characterMovement.runSpeed;
		else if (pressedLeftButton)		dir = playerDirection * -characterMovement.runSpeed;
		return dir.normalized;
    }

    /// <summary>
    /// Replaces velocity entirely. An upward force above 1 counts as a jump, so grounded input does
    /// not overwrite it and the edge jump is blocked.
    /// </summary>
    public void ApplyExternalForce(Vector3 force, bool lockMovementToApex, bool lockMovementToLand)
    {
        characterMovement.velocity = force;
        hasExternalForce = true;
        if (force.y > 1f)   hasJumped = true;
        lockToApex = lockMovementToApex;
        lockToLand = lockMovementToLand;
		
		ChangeAnimation("jump");

        lastSpringTime = Time.time;
        lastExternalForce = force;
    }

	/// <summary>
	/// Moves the character with a platform when the controller is enabled and suppresses airborne
	/// snapping for two steps; returns false when disabled.
	/// </summary>
	public bool PlatformMovement(Vector3 movement) {
		if (controller.enabled) {
			controller.Move(movement);
			platformTicker = 2;
			return true;
		}
		return false;
	}

	/// <summary>
	/// After one conveyor push in a physics step, every further call to this overload is refused
	/// until FixedUpdate clears the flag.
	/// </summary>
	public bool PlatformMovement(Vector3 movement, bool conveyer) {
		if (characterMovement.movedByConveyerThisFrame)         return false;
		if (conveyer)                                           characterMovement.movedByConveyerThisFrame = true;
		if (controller.enabled) {
			controller.Move(movement);
			return true;
		}
		return false;
	}

	private void PlayerMechanicsUpdate()
	{
        mechanics.FurtherThan5Test();

		// Cache takes priority over cancel when both are pressed.
		if (pressedCacheButton)                         mechanics.CachePressed();
		else if (pressedCancelButton)                     mechanics.CancelCachePressed();
		
		if (pressedSwitchButton)                        mechanics.SwitchPressed();
		
		mechanics.RecordIfClone();
		if (pressedCloneButton)                         mechanics.CloneButtonPressed();

		// Setting PlayerLocked stops FixedUpdate from calling this method again, so the save and
		// interface calls run once. Challenge scenes skip recording the section index.
		if (mechanics.CollectedFinalChip && grounded) {
			PlayerLocked = true;
			ChangeAnimation("getItem");
			
			if (!Application.loadedLevelName.Contains("Chal"))
                GameStats.stats.lastSectionIndex = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>().SectionIndex;
			GameStats.stats.lastPlayerPos = myTransform.position;
			if (mechanics.ActiveCheckpoint)
				GameStats.stats.lastCheckpoint = mechanics.ActiveCheckpoint.Name;
            GameStats.stats.save.UnlockedMuralRoom();
			GameObject.FindWithTag("Interface").GetComponent<Interface>().FinalGem(mechanics.FinalChipPlateNum);
		}
	}
	
	private void OnControllerColliderHit(ControllerColliderHit other)
	{
		// GetDesiredVelocity uses this last contact normal as the surface direction.
		normal = other.normal;
		if (other.collider.tag == "Reflector" || other.collider.tag == "MovingReflector")
		{
			if (!expectingExternalForce && !grounded) {
                // The bounce reflects current velocity about the surface normal. The sound plays
                // even when the result is under 17.5 and no bounce happens.
                Vector3 newForce = Vector3.Reflect(characterMovement.velocity, normal);
                ReflectorSineWave rsw = (ReflectorSineWave)other.transform.GetComponent<ReflectorSineWave>();
                LevelAudioManager.Play("Reflector Reflect", myTransform.position);
                if (newForce.magnitude < 17.5f) return;
                if (rsw)        rsw.Hit(myTransform.position.x);
                // Starting Reflected before applying the force opens a 0.1 s window in which
                // repeated contacts with the reflector are ignored.
                StartCoroutine("Reflected");
                ApplyExternalForce(newForce, false, false);
            }
            else {
                ((ReflectorSineWave)other.transform.GetComponent<ReflectorSineWave>()).StoodOnReflector();
            }
		}
		else if (other.collider.tag == "GhostPlatform" || other.collider.tag == "MovingGhostPlatform")
		{
            other.gameObject.GetComponentInChildren<GhostPlatform>().RegisterPlayer(this);
		}
        else if ((controller.collisionFlags & CollisionFlags.Above) != 0 && !grounded)
        {
            // On a head bump, platform snapping is suppressed for two steps and upward motion
            // stops.
            characterMovement.hitHeadTicker = 2;
            if (characterMovement.velocity.y > 0)
                characterMovement.velocity.y = 0;
        }
        else if ((controller.collisionFlags & CollisionFlags.Sides) != 0 && !expectingExternalForce)
        {
            // On a wall hit with the default −0.25, x speed 8 becomes −2, a small bounce back.
            characterMovement.velocity.x *= characterMovement.wallHitVelocityModifier.x;
        }
                
		if (other.collider.tag == "Platform" || other.collider.tag == "HatTrapperPlatform" || other.collider.tag == "MovingGhostPlatform" || other.collider.tag == "MovingReflector")
		{
			// A contact more than 1.15 above the character's position is a hit from below, so it
			// only stops rising; lower contacts register the character on the platform.
			if (other.point.y > myTransform.position.y + 1.15f) {
				if (characterMovement.velocity.y > 0)
					characterMovement.velocity.y = 0;
			}
			else {
				Platform p = (Platform)other.gameObject.GetComponent<Platform>();
				if (p)
					p.Player = this;
				else {
                    p = (Platform)other.transform.parent.GetComponent<Platform>();
					if (p)
						p.Player = this;
				}
			}
		}
	}

	/// <summary>
	/// With the stored solve, long falls start counting at −22 and heavy landings need only 0.25 s;
	/// otherwise counting starts only at the −30 cap and needs 0.7 s.
	/// </summary>
	public void SetFaceplantSettings() {
		if (GameStats.stats.save.CheckSolve("Store_Faceplant")) {
			characterMovement.longFallSpeed = -22f;
			characterMovement.heavyLandAfterFallingFor = 0.25f;
		}
        else {
			characterMovement.longFallSpeed = characterMovement.maxDownwardsSpeed;
			characterMovement.heavyLandAfterFallingFor = 0.7f;
		}
	}

	private IEnumerator Reflected()
	{
		expectingExternalForce = true;
		yield return new WaitForSeconds(0.1f);
		expectingExternalForce = false;
	}

	/// <summary>
	/// Returns the unit vector 90 degrees counter-clockwise from the direction point1→point2, in
	/// the xy plane.
	/// </summary>
	private Vector3 GetPerpendicular(Vector3 point1, Vector3 point2)
	{
		Vector3 vec = (point2 - point1).normalized;
		return new Vector3(-vec.y, vec.x, 0f).normalized;
	}

	/// <summary>
	/// Reapplies a halving force every 0.06 s until both components are at most 1; for (8,12) it
	/// applies (8,12), (4,6), (2,3) and (1,1.5), then stops.
	/// </summary>
	private IEnumerator Skid(Vector3 vals)
	{
		skidding = true;
		do {
			ApplyExternalForce(vals, false, false);
			vals *= .5f;
			yield return new WaitForSeconds(.06f);
		}
		while (vals.x > 1 || vals.y > 1);

		skidding = false;
	}

	public bool PressedJumpButton { get{return pressedJumpButton;} }
	public bool PressedCancelButton { get{return pressedCancelButton;} }
	public bool PressedCacheButton { get{return pressedCacheButton;} }
	public bool PressedSwitchButton { get{return pressedSwitchButton;} }
	public bool PressedRightButton { get{return pressedRightButton;} }
	public bool PressedLeftButton { get{return pressedLeftButton;} }
	
	/// <summary>
	/// Replaces every latched flag except the clone button.
	/// </summary>
	public void SetInput(bool jump, bool left, bool right, bool cache, bool cancel, bool _switch) {
		pressedJumpButton = jump;
		pressedLeftButton = left;
		pressedRightButton = right;
		pressedCacheButton = cache;
		pressedCancelButton = cancel;
		pressedSwitchButton = _switch;
	}
	
	/// <summary>
	/// Saves the direction flags for the FixedUpdate fallback before clearing all one-step buttons.
	/// </summary>
	private void ResetInputChecks() {
		previousPressedLeftButton = pressedLeftButton;
		previousPressedRightButton = pressedRightButton;
		
		pressedJumpButton = false;
		pressedCancelButton = false;
		pressedCacheButton = false;
		pressedSwitchButton = false;
		pressedRightButton = false;
		pressedLeftButton = false;
		pressedCloneButton = false;
	}

    /// <summary>
    /// The callback receives true only for a non-positive duration, so any positive lock reports
    /// interaction as unavailable; nothing is sent while playerLocked.
    /// </summary>
    public void LockInput(float duration, bool keepLocking) {
		lockControlsTime = duration;
        keepLockingControls = keepLocking;
		if (!playerLocked && CanInteractChange != null) CanInteractChange(lockControlsTime <= 0f);
	}
    /// <summary>
    /// Leaves keepLockingControls as it was.
    /// </summary>
    public void LockInput(float duration)
    {
        lockControlsTime = duration;
        if (!playerLocked && CanInteractChange != null) CanInteractChange(lockControlsTime <= 0f);
    }
	
	/// <summary>
	/// Counted down once per movement step in ApplyGravityAndJumpMovement; jumps are refused while
	/// it is above zero.
	/// </summary>
	public int UnpausedTicker { get { return unpausedTicker; } set { unpausedTicker = value; } }
	
	public void LockMovement(bool doLock) {
		movementLocked = doLock;
	}

	public bool PlayerLocked {
		get { return playerLocked; }
		set {
			playerLocked = value;
			// Notifies only when no timed lock is running; otherwise Update reports the end of
			// that lock.
			if (lockControlsTime <= 0f && CanInteractChange != null) CanInteractChange(!value);
		}
	}

	public float GetLockControlsTime { get { return lockControlsTime; } }
    public bool GetKeepLockingControls { get { return keepLockingControls; } }
	public bool AnimationLocked { get { return animationLocked; } set { animationLocked = value; } }

	/// <summary>
	/// Clearing the fall timer keeps the next landing from counting as heavy.
	/// </summary>
	public void Death() {
		timeAtMaxFallingSpeed = 0f;
		characterMovement.velocity = Vector3.zero;
	}
	
	public void LockMovementTime(float delay, bool endValue) {
		StartCoroutine(LockMovementTimeCoroutine(delay, endValue));
	}
	/// <summary>
	/// Holds movementLocked at the opposite of endValue for delay seconds, then sets it to
	/// endValue.
	/// </summary>
	IEnumerator LockMovementTimeCoroutine(float delay, bool endValue) {
		movementLocked = !endValue;
		yield return new WaitForSeconds(delay);
		movementLocked = endValue;
	}

	private IEnumerator LockPlayerCoroutine(float delay)
	{
		PlayerLocked = true;
		yield return new WaitForSeconds(delay);
		PlayerLocked = false;
	}
	
	public void AnimationLockedCoroutineCall(float delay) {
		StartCoroutine(AnimationLockedCoroutine(delay));
	}
	private IEnumerator AnimationLockedCoroutine(float delay) {
		AnimationLocked = true;
		yield return new WaitForSeconds(delay);
		AnimationLocked = false;
	}

	public bool FacingRight {
		get { return facingRight; }
		set {
			facingRight = value;
			animations.SetDirection();
		}
	}

	public bool Grounded { get{ return grounded; } }
	
	public bool LockToLand { get { return lockToLand; } set { lockToLand = value; } }
	public bool LockToApex { get { return lockToApex; } set { lockToApex = value; } }
	public bool HasJumped { get { return hasJumped; } }
	public bool HasInAirJumpFrames { get { return inAirJumpFrames > 0; } }
	public bool ExpectingExternalForce { set { expectingExternalForce = value; } }
	/// <summary>
	/// Setting this clears the head-bump suppression. Within 0.25 s of the last external force it
	/// restores that force's velocity; otherwise, within 0.25 s of the last jump, it restores the
	/// jump velocity. The external force takes precedence.
	/// </summary>
	public int HasJustCached { get { return hasJustCached; } set { 
			characterMovement.hitHeadTicker = 0;
			hasJustCached = value;
            if (Time.time < lastSpringTime + maxHatSpringComboTime)     characterMovement.velocity = lastExternalForce;
			else if (Time.time < lastJumpTime + maxHatJumpComboTime)	characterMovement.velocity = lastJumpForce;
		} }
	public void CancelJumpFrames() { inAirJumpFrames = 0; }

	/// <summary>
	/// Draws a wire sphere of radius 1 at each stored marker in the editor.
	/// </summary>
	void OnDrawGizmos() {
		for (int i = 0; i < markers.Count; i ++) {
			Gizmos.DrawWireSphere(markers[i], 1f);
		}
	}

    public bool CanInteract() {
        if (!playerLocked && !movementLocked && lockControlsTime <= 0)              return true;
        return false;
    }
    public void InteractTicker() {
        interactTicker = 2;
    }
    /// <summary>
    /// Opening the map needs no active lock and no interaction in the last two frames. The 0.02 s
    /// lock with keepLocking set makes Update re-lock every frame, holding input until MapOff. In
    /// the Hub scene, every Player-tagged object is locked.
    /// </summary>
    public bool MapOn() {
        if (!playerLocked && !movementLocked && lockControlsTime < 0.02f && interactTicker <= 0)
        {
            if (Application.loadedLevelName == "Hub")
            {
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
                for (int i = 0; i < players.Length; i++)    players[i].GetComponent<PlayerController>().LockInput(0.02f, true);
            }
            else                                            LockInput(0.02f, true);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Replaces the held lock with a one-off 0.54 s lock, so input returns about half a second
    /// after closing.
    /// </summary>
    public bool MapOff() {
        if (!playerLocked && !movementLocked)
        {
            if (Application.loadedLevelName == "Hub")
            {
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
                for (int i = 0; i < players.Length; i++)    players[i].GetComponent<PlayerController>().LockInput(0.54f, false);
            }
            else                                            LockInput(0.54f, false);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Undoes only the widened long-fall radius.
    /// </summary>
    public void ResetRadiusCheck() {
        if (controller.radius == 0.9f)                      controller.radius = 0.5f;
    }

    [NonSerialized] public List<StandardPlatform> conveyors = new List<StandardPlatform>();

	public GameObject landParticle, heavyLandParticle;
}
