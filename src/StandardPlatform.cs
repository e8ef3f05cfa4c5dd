using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Moves players standing on child Platforms by this platform's movement, and drives the bob, fall
/// and conveyor behaviours.
/// </summary>
public class StandardPlatform : MonoBehaviour 
{
	public bool independant;
	
	private int currentSoundIndex;
	
	public Vector3 oldPos;
	public Vector3 movement;
	private bool sameMovement = false;
	private Transform myTransform;
	public List<Platform> platform = new List<Platform>();
	// Riders already moved in this MovePlayer call, so one standing on two decks moves once.
	private List<PlayerController> moved = new List<PlayerController>();
	
	public BobbingPlatform bob = new BobbingPlatform();
	public FallingPlatform fall = new FallingPlatform();
	public Conveyer conveyer = new Conveyer();
	
	#region Platform Types
	
	// Bob
	[Serializable]
	public class BobbingPlatform
	{
		public bool shouldBob = false;
		public AnimationCurve curve = null;
		public float normalizedPoint = 0.0f;
		public float speedMultiplier = 1.0f;
	}
	
	// Fall
	[Serializable]
	public class FallingPlatform
	{
		public bool playingLoopedAudio;
		
		
		public float fallDistance = 0.0f; // How far the platform falls
		public float fallRate = 0.0f; // How fast it falls
		public bool shouldFall = false; // If it should be falling
		[NonSerialized] public float speed = 0.0f; // Current speed
		[NonSerialized] public float yPosAtTop = 0.0f;
		[NonSerialized] public float yPosAtBottom = 0.0f;
		[NonSerialized] public float landSpeed;
		public string fallAudioLoop = "Chain Platform Falling";
		public string returnedAudio = "Chain Platform Landing FX";
		public float landSpeedMult = 6;
		public List<tk2dSpriteAnimator> platformSprite = new List<tk2dSpriteAnimator>();
	}
	
	// Conveyer
	[Serializable]
	public class Conveyer
	{
		public float conveyerSpeed = 0.0f;
		[NonSerialized] public Vector3 driveDirection = Vector3.zero;
	}
	
	#endregion
	
	void Awake()
	{
		// set up the platforms (can use these references outside this script to affect things like children etc)
		Platform[] platformArray = GetComponentsInChildren<Platform>();
		for(int i=0; i < platformArray.Length; i++)
		{
			platform.Add(platformArray[i]);
		}
		myTransform = transform;
		oldPos = myTransform.position;
		
		if(fall.shouldFall)
		{
			fall.yPosAtTop = myTransform.position.y;
			fall.yPosAtBottom = myTransform.position.y - fall.fallDistance;
            // Per-step speed applied on the first landing frame, set to landSpeedMult times one
            // step of fall acceleration.
            fall.landSpeed = -fall.fallRate * Time.fixedDeltaTime * fall.landSpeedMult;
					
			if(fall.platformSprite.Count == 0)
			{
				if(GetComponentInChildren<tk2dSpriteAnimator>())
				{
					fall.platformSprite.Add(GetComponentInChildren<tk2dSpriteAnimator>());
				}
			}
			
			AnimateFallingPlatform("FallingPlatformTop");
		}
		
		if(conveyer.conveyerSpeed != 0)
		{
			// Precomputed per fixed step, so conveyerSpeed is in units per second along the
			// platform's local right.
			conveyer.driveDirection = conveyer.conveyerSpeed * transform.TransformDirection(Vector3.right) * Time.fixedDeltaTime;
		}
	}
	
	// Called when the player's respawned so we don't get any bad behaviour
	public void Reset()
	{
		// Resetting oldPos ensures that a teleport on respawn is not passed on as platform
		// movement.
		oldPos = myTransform.position;
		sameMovement = true;
	}
	
	/// <summary>
	/// Passes the distance moved since the last call to every player standing on the platform, at
	/// most once per change in position.
	/// </summary>
	public void MovePlayer()
	{
	    // We have to check that we don't do this more than once - which can happen if platform.players.Count is 2+ because the bool will only be set to false after the last loop
		if(oldPos != myTransform.position)// We have to figure the movement out here otherwise we'll have a 1 FUD delay
		{
			movement = (myTransform.position-oldPos);
			oldPos = myTransform.position;
			sameMovement = false;
		}
		
	
		bool alreadyMoved = sameMovement;
		moved.Clear();
		for(int i=0; i < platform.Count; i++)
		{
			if(movement != Vector3.zero
				&& alreadyMoved == false //This is so we don't move the player with the platform a second time when using LATE update (as they've already been moved by it this frame)
				&& platform[i].players.Count > 0)			
			{
				// This only runs here right now, but we could add the others later if need be by changing it out for a generic call
				for(int j=0; j < platform[i].players.Count; j++)
				{
					
					if(platform[i].players[j] != null && !moved.Contains(platform[i].players[j]))
					{
						platform[i].players[j].PlatformMovement(movement);
						moved.Add(platform[i].players[j]);
					}
				}
				
				sameMovement = true;	
			}
		}			
	}
	
	/// <summary>
	/// Applies the given movement every time it is called, without the once-per-move check.
	/// </summary>
	public void MovePlayer(Vector3 _movement)
	{		
		for(int i=0; i < platform.Count; i++)
		{			
			if(_movement != Vector3.zero	
				&& platform[i].players.Count > 0)			
			{
				// This only runs here right now, but we could add the others later if need be by changing it out for a generic call
				for(int j=0; j < platform[i].players.Count; j++)
				{
					if(platform[i].players[j] != null)
					{
						platform[i].players[j].PlatformMovement(_movement, true);
					}
				}				
			}
		}			
	}
	
	void LateUpdate()
	{
		// Clears movement each frame so a platform that has stopped does not keep pushing players.
		movement = Vector3.zero;
	}
	
	void FixedUpdate()
	{
		if(independant == true)
		{
			MovePlayer();	
		}
		// Bob
		if(bob.shouldBob)
		{			
			// normalizedPoint is not wrapped, so the curve's wrap mode decides what happens after
			// 1.
			myTransform.localPosition = new Vector3(0, bob.curve.Evaluate(bob.normalizedPoint), 0);
			bob.normalizedPoint += Time.deltaTime * bob.speedMultiplier;						
			
			MovePlayer();
		}
		
		// Fall
		if(fall.shouldFall)
		{	
			
			// The fall loop starts when speed becomes non-zero, and the landing sound plays when
			// speed returns to zero.
			if (!Mathf.Approximately(fall.speed, 0) && !fall.playingLoopedAudio)
			{				
				currentSoundIndex = LevelAudioManager.PlayLoop( fall.fallAudioLoop, 10.0f, myTransform, Vector3.zero);
				
				fall.playingLoopedAudio = true;				
			}
			else if(Mathf.Approximately(fall.speed, 0) && fall.playingLoopedAudio)
			{
				LevelAudioManager.Delete(currentSoundIndex);
				fall.playingLoopedAudio = false;
				
				LevelAudioManager.Play(fall.returnedAudio, myTransform.position);
				
			}

			
			// So we can't fall falster than player running by falling gradually
			bool playerOn = false;
			for(int i=0; i < platform.Count; i++)
			{
				if(platform[i].players.Count > 0)
				{
					playerOn = true;
					AnimateFallingPlatform("FallingPlatformDown");
				}				
			}
			
			// Sinking
			if(playerOn)
			{				
				// Isn't at the bottom
				if(myTransform.position.y > fall.yPosAtBottom)
				{
					// First frame check for landSpeed so that we don't just move it at .25 because player's just landed
					if(fall.speed > fall.landSpeed)
					{
						for(int i=0; i < platform.Count; i++)
						{
							// If it's the first frame the player's landed on it, this should be returning negative
							if(platform[i].NewPlayerCheck() < 0.0f)
							{
								// Caps the speed on landing at landSpeed, which is negative, so
								// the platform dips at once instead of building from zero.
								fall.speed = fall.landSpeed;
							}
						}
					}
					// Increases our movement every frame
					fall.speed -= fall.fallRate * Time.fixedDeltaTime;
				}
			}
			// Rising again
			else if(myTransform.position.y < fall.yPosAtTop)
			{
				// The position clamp makes the bottom an exact match, so the downward speed is
				// cleared before rising.
				if(myTransform.position.y == fall.yPosAtBottom)// Only way to fall past the fall speed check at very top
				{
					fall.speed = 0;
				}
				
				// Increases our movement every frame
				fall.speed += fall.fallRate / 2.0f * Time.fixedDeltaTime;
				
				AnimateFallingPlatform("FallingPlatformUp");
			}
			// Stabilised
			else
			{
				// This is because the player might not have moved, but the fallspeed's still at landing speed and so player's still flying about - we clamp it to 0 and the platform's top
				if(fall.speed != 0)
				{
					fall.speed = 0;
					AnimateFallingPlatform("FallingPlatformTop");
				}
				
			}
			
			// The clamp keeps the platform between its top and bottom points whatever the speed
			// is.
			myTransform.position = new Vector3(myTransform.position.x, Mathf.Clamp(myTransform.position.y + fall.speed, fall.yPosAtBottom, fall.yPosAtTop), myTransform.position.z);
			
			
			MovePlayer();
		}
		
		// Conveyer
		if(conveyer.conveyerSpeed != 0)
		{
			MovePlayer(conveyer.driveDirection);		
		}
	}
	
	private void AnimateFallingPlatform(string clipName)
	{
		if(fall.platformSprite.Count > 0)
		{
			for(int i = 0; i < fall.platformSprite.Count; i++)
			{
				if(fall.platformSprite[i].IsPlaying(clipName) == false)
				{
					fall.platformSprite[i].Play(clipName);
				}
			}
		}
	}
}
