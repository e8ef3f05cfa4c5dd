/*
 * Runs the player's hat cache mechanic: placing a hat marker, jumping back to it (cacheback) and
 * cancelling it, along with death and respawn, checkpoints, fast travel, interaction with switches
 * and items, and clone recording and playback. Input entry points such as CachePressed,
 * SwitchPressed and CloneButtonPressed check flags in the Cache object and PlayerController state,
 * then call the private routines. The flags isCached, hasHat and cacheEnabled change together
 * through PlaceCache, Cacheback and CancelCache. In generation-3 play the hat is shared: placing
 * or cancelling it pushes the marker into every other Clone-tagged object and the Player through
 * SetCache. Awake resolves the sibling components and scene managers that nearly every method then
 * uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerMechanics : MonoBehaviour
{
	public bool useDelayedHat = false;
	
	
	/// <summary>
	/// Per-player hat state. cacheMarker, cachebackMarker and cachedbackMarker are prefabs spawned
	/// when the hat is placed, when the player leaves and when the player arrives;
	/// cacheMarkerInstance and cacheStats refer to the hat currently placed.
	/// </summary>
	[System.Serializable]
	public class Cache
	{
		public GameObject cacheMarker;
		public GameObject cacheMarkerInstance;
		public HatScript cacheStats;
		public GameObject cachebackMarker;
		public GameObject cachedbackMarker;
		public bool isCached = false;
		public bool cacheEnabled = false;
		public bool cancelCacheEnabled = false;
		public bool hasHat = true;
		public bool keepHat = true;
		/// <summary>
		/// NonSerialized keeps cacheDelay at 0.5 instead of taking a value from the inspector.
		/// </summary>
		[System.NonSerialized]
		public float cacheDelay = 0.5f;
	}
	
	private GameObject cheatFlag = null;
	
	
	public CharacterGenerations characterGen = CharacterGenerations.gen1;
	public enum CharacterGenerations
	{
		gen1,
		gen2,
		gen3,
		gen4
	}
	
	public bool canUseSwitches = true;
	public PlayerController playerController = null;
	private PlayerAudio playerAudio = null;
	private PlayerKey playerKey = null;
	private Animations animations = null;
	private Transform myTransform = null;
	
	
	//cam stuff
	private Cam cam = null;
	public float camCacheShakeValue = 0.25f;
	
	//level stuff
	private LevelManager levelManager = null;
	private MapManager map = null;
	
	private bool isDead = false;
	/// <summary>
	/// Set in Death; only the non-clone path of Respawn clears it.
	/// </summary>
	public bool IsDead
	{
		get
		{
			return isDead;
		}
	}
	
	
	//delegates
	public System.Action DeathDelegate = null;
	public System.Action RespawnDelegate = null;
	public System.Action CacheDelegate = null;
	public System.Action CheckpointDelegate = null;
	
	private List<GameObject> collectables = new List<GameObject>();

	public GameObject cacheParticle;
	public GameObject cacheBackParticle;
	public GameObject cacheTrailParticle;
	public Cache cache;
	public bool isClone = false;
	private bool cloneActive = false;
	
	private CloneRecordTrigger myCloneRecordTrigger = null;
	private bool isRecordingClone = false;
	public bool IsRecordingClone
	{
		get
		{
			return isRecordingClone;
		}
	}
	private Transform cloneTimer = null;
	
	public bool CloneActive
	{
		get
		{
			return cloneActive;
		}
		// Setting this to false while recording ends the clone timer, which relies on cloneTimer
		// having been found in Awake.
		set
		{
			cloneActive = value;
			if (!value)
			{
				if (IsRecordingClone)
				{
					cloneTimer.GetComponent<Timer>().ForceEndTimer();
				}
			}
		}
	}
	
	private Item currentItem = null;
	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			currentItem = value;
		}
	}
	
	public Switch currentSwitch = null;

	private bool inCheckpoint = false;
	private float checkpointEnteredTime = 0.0f;
	public ClonePlayTrigger currentClonePlayTrigger = null;
	public CloneRecordTrigger currentCloneRecordTrigger = null;
	
	public Transform spawnpoint;
	private Checkpoint activeCheckpoint = null;

	private int hatSection;
	
	//Gen3
	private float indoorOutdoorValue = 0.0f;
	public Material indoorOutdoorMat;
	
	/// <summary>
	/// Player position at the moment of placing; the marker itself sits 1.5 units higher.
	/// </summary>
	private Vector3 lastCachePos = Vector3.zero;
	
	//final chip things
	private bool collectedFinalChip = false;
	private int collectedPlateNumber = 0;
	
	private void Awake()
	{
		// The Timer child is looked up only for clones in scenes whose name contains "Gen3", and
		// the clone-recording code depends on it.
		if (Application.loadedLevelName.Contains("Gen3") && isClone)
		{
			cloneTimer = transform.FindChild("Timer");
		}

		if (GameObject.FindGameObjectWithTag("LevelManager"))
		{
			levelManager = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
		}
		
		if (GameObject.FindGameObjectWithTag("MapManager"))
		{
			map = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>();
		}
		
		playerController = GetComponent<PlayerController>();
		playerAudio = GetComponent<PlayerAudio>();
		playerKey = GetComponent<PlayerKey>();
		animations = GetComponent<Animations>();
		
		myTransform = transform;
		
		if (Camera.main)
		{
			cam = Camera.main.GetComponent<Cam>();
		}
		
		if (spawnpoint)
		{
			myTransform.position = spawnpoint.position;
		}
	}
	
	/// <summary>
	/// Cleared after each cacheback, so no new hat can be placed until FurtherThan5Test sets it
	/// again.
	/// </summary>
	private bool furtherThan5 = true;
	
	/// <summary>
	/// Re-arms placing when the player is grounded, has dropped below the last cache height with no
	/// in-air jump frames left, is more than 5 units above it, or is under external force. Example:
	/// hat placed at y=10; a cacheback puts the player back at y=10 (11.5 minus 1.5), and rising to
	/// y=16 re-arms it.
	/// </summary>
	public void FurtherThan5Test()
	{
		if (!furtherThan5)
		{
			if (playerController.Grounded)
			{
				furtherThan5 = true;
			}
			else if (myTransform.position.y - lastCachePos.y < 0.0f && !playerController.HasInAirJumpFrames)
			{
				furtherThan5 = true;
			}
			else if (myTransform.position.y - lastCachePos.y > 5.0f || playerController.hasExternalForce)
			{
				furtherThan5 = true;
			}
		}
	}
	
	/// <summary>
	/// With a hat placed, a press teleports back unless the hat is trapped, in which case only the
	/// trapped sound plays.
	/// </summary>
	public void CachePressed()
	{
		if (cache.cacheEnabled)
		{
			if (!cache.isCached)
			{
				if (cache.hasHat && furtherThan5)
				{
					PlaceCache();
				}
			}
			else
			{
				if (!cache.cacheStats.HatTrapped())
				{
					Cacheback();
				}
				else
				{
					playerAudio.HatTrapped();
				}
			}
		}		
	}
	
	public void CancelCachePressed()
	{
		if (cache.isCached && cache.cancelCacheEnabled)
		{
			// Index 2 plays the trapped sound on cancel.
			CancelCache(false, false, 2);
		}
	}	
	
	public void PlaceCache()
	{
		cache.isCached = true;
		// The 1.5-unit offset here is subtracted again in Cacheback, so the player lands back
		// where the hat was placed.
		cache.cacheMarkerInstance = Instantiate(cache.cacheMarker, myTransform.position + Vector3.up * 1.5f, myTransform.rotation) as GameObject;
		animations.Hat(false);
		cache.hasHat = false;
		lastCachePos = myTransform.position;
		playerAudio.PlaceCache();
		cache.cacheStats = cache.cacheMarkerInstance.GetComponent<HatScript>();
		cache.cacheStats.StoreCameraView();
		cache.cacheStats.StoreLerpValues();
		
		if (!playerController.FacingRight)
		{
			cache.cacheStats.FaceHatLeft();
		}
		
		if (!IsClone)
		{
			if (map)
			{
				// Only the non-clone records the map section, so Cacheback can re-enter it.
				hatSection = map.GetCurrentSection;
			}
		}
		
		//start of world 3
		if (GameStats.stats.GenInt == 3)
		{
			if (indoorOutdoorMat)
			{
				// Saves the material's "_InOut" value so a cacheback restores the indoor/outdoor
				// blend from the time of placing.
				indoorOutdoorValue = indoorOutdoorMat.GetFloat("_InOut");
			}
			GameObject[] clones = GameObject.FindGameObjectsWithTag("Clone");
			if (clones.Length > 0)
			{
				for(int i = 0; i < clones.Length; i++)
				{
					if (clones[i] != gameObject)
					{
						PlayerMechanics pm = clones[i].GetComponent<PlayerMechanics>();
						// Each other clone and the Player get the same marker instance, so any of
						// them can return to the shared hat.
						pm.SetCache(cache.cacheMarkerInstance, true, true, true, lastCachePos);
					}
				}
			}
			
			if (gameObject.tag != "Player")
			{
				GameObject.FindWithTag("Player").GetComponent<PlayerMechanics>().SetCache(cache.cacheMarkerInstance, true, true, true, lastCachePos);
			}
		}
		//end of world 3
	}
	
	private void Cacheback()
	{
		if (useDelayedHat)
		{
			// The coroutine is started by name so that Death can stop it with
			// StopCoroutine("DelayedCache").
			StartCoroutine("DelayedCache");
			return;
		}
		Instantiate(cache.cachebackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		playerController.LockToApex = false;
		playerController.LockToLand = false;
		// CloneButtonPressed and SwitchPressed need this to be zero or below, so both refuse
		// presses while it stays positive.
		playerController.HasJustCached = 2;
		playerAudio.Cache();
		
		if (camCacheShakeValue > 0 && Camera.main)
		{
			Cam camScript = Camera.main.GetComponent<Cam>();
			camScript.ShakeCamera(new Vector3(camCacheShakeValue, camCacheShakeValue), 0.5f, 0.02f, false, true);
		}
		//start of world 3
		if (GameStats.stats.GenInt == 3)
		{
			if (indoorOutdoorMat)
			{
				indoorOutdoorMat.SetFloat("_InOut", indoorOutdoorValue);
			}
		}
		//end of world 3
		
		if (cacheParticle)
		{
			GameObject pgo = (GameObject)Instantiate(cacheParticle, myTransform.position + Vector3.up * 1.25f, Quaternion.identity);
			Destroy(pgo, 2.0f);
		}
		
		// The player is moved here, before CancelCache below clears cacheStats, while the marker
		// is still present.
		myTransform.position = cache.cacheMarkerInstance.transform.position + Vector3.down * 1.5f;
		if (cacheBackParticle)
		{
			GameObject pgo = (GameObject)Instantiate(cacheBackParticle, myTransform.position + Vector3.up * 1.25f, Quaternion.Euler(180.0f, 0.0f, 0.0f));
			Destroy(pgo, 2.0f);
		}
		
		if (cacheTrailParticle)
		{
			// A squared speed above 81 means a speed above 9. Emission scales with squared speed
			// up to 1600: a speed of 20 gives 400/1600 of 200, so 50.
			if (playerController.characterMovement.velocity.sqrMagnitude > 81.0f)
			{
				GameObject pgo = (GameObject)Instantiate(cacheTrailParticle, myTransform.position + Vector3.up, Quaternion.Euler(180.0f, 0.0f, 0.0f));
				pgo.transform.parent = myTransform;
				pgo.particleSystem.emissionRate = 200.0f * Mathf.InverseLerp(0.0f, 1600.0f, playerController.characterMovement.velocity.sqrMagnitude);
				Destroy(pgo, 4.0f);
			}
		}
		
		if (CacheDelegate != null)
		{
			CacheDelegate();
		}
		
		if (!IsClone)
		{
			if (map)
			{
				map.EnteredSection(hatSection);
			}
		}
		
		furtherThan5 = false;
		// Index 1 plays the cancel sound; with KeepHat the hat returns to the player and the
		// marker is deleted with camera movement and fades.
		CancelCache(true, true, 1);
		Instantiate(cache.cachedbackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		
		if (cam)
		{
			cam.PerformCatchup();
		}
		
		if (KeepHat)
		{
			// Turns off cacheEnabled for cacheDelay seconds, so an immediate press cannot place
			// the hat again.
			DelayCache(cache.cacheDelay);
		}
		if (SteamAchievements.steamAchievements)
		{
			SteamAchievements.steamAchievements.Cached();
		}
	}

	// only plays the place cache sound
	public void PlaceCacheInHUB()
	{
		playerAudio.PlaceCache();
	}
	
	// plays the cache sound and creates the cacheback particles
	public void CacheBackInHUB()
	{
		playerAudio.Cache();
		
		GameObject cbgo = (GameObject)Instantiate(cache.cachebackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		cbgo.layer = 0; // zero is the default layer
		
		if (cacheParticle)
		{
			GameObject pgo = (GameObject)Instantiate(cacheParticle, myTransform.position + Vector3.up * 1.25f, Quaternion.identity);
			Destroy(pgo, 2.0f);
		}
	}
	
	// creates the second particle
	public void CachedBackInHUB()
	{
		playerAudio.CancelCache();
		
		if (cacheBackParticle)
		{
			GameObject pgo = (GameObject)Instantiate(cacheBackParticle, myTransform.position + Vector3.up * 1.25f, Quaternion.Euler(180.0f, 0.0f, 0.0f));
			Destroy(pgo, 2.0f);
		}
		
		GameObject go = (GameObject)Instantiate(cache.cachedbackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		go.layer = 0; // same as above, the default layer
	}
	
	// the player animates out and a cache particle is created, but there is no cache back
	public void BlipOut()
	{
		animations.DisappearDex();
				
		GameObject go = (GameObject)Instantiate(cache.cachebackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		go.layer = 0;
	}
	
	public Vector3 LastCachePos
	{
		get
		{
			return lastCachePos;
		}
	}
	
	
	/// <summary>
	/// With a null marker only the flags and the position change; cacheStats keeps its previous
	/// reference. The overload below leaves lastCachePos unchanged.
	/// </summary>
	public void SetCache(GameObject cacheMarker, bool isCached, bool canCache, bool canCancel, Vector3 lastCachePosition)
	{
		cache.cacheMarkerInstance = cacheMarker;
		if (cache.cacheMarkerInstance)
		{
			cache.cacheStats = cache.cacheMarkerInstance.GetComponent<HatScript>();
			cache.cacheStats.StoreCameraView();
			cache.cacheStats.StoreLerpValues();
		}
		cache.isCached = isCached;
		cache.cacheEnabled = canCache;
		cache.cancelCacheEnabled = canCancel;
		lastCachePos = lastCachePosition;
	}
	public void SetCache(GameObject cacheMarker, bool isCached, bool canCache, bool canCancel)
	{
		cache.cacheMarkerInstance = cacheMarker;
		if (cache.cacheMarkerInstance)
		{
			cache.cacheStats = cache.cacheMarkerInstance.GetComponent<HatScript>();
			cache.cacheStats.StoreCameraView();
			cache.cacheStats.StoreLerpValues();
		}
		cache.isCached = isCached;
		cache.cacheEnabled = canCache;
		cache.cancelCacheEnabled = canCancel;
	}

	/// <summary>
	/// Does nothing when no hat is placed, so the calls from Respawn, FastTravel and
	/// FinalGemHatBack are no-ops then. audioClipIndex: 1 gives the cancel sound, 2 the trapped
	/// sound, any other value silence. Without KeepHat, hasHat stays false until RetrieveHat.
	/// </summary>
	private void CancelCache(bool moveCamera, bool lerpFades, int audioClipIndex)
	{
		if (cache.isCached)
		{
			cache.isCached = false;
			
			if (audioClipIndex == 2)
			{
				playerAudio.HatTrapped();
			}
			else if (audioClipIndex == 1)
			{
				playerAudio.CancelCache();
			}
			
			if (KeepHat)
			{
				cache.hasHat = true;
				animations.Hat(true);
			}
			
			cache.cacheStats.Delete(moveCamera, lerpFades, playerController);
			cache.cacheStats = null;
			
			if (GameStats.stats.GenInt == 3)
			{
				GameObject[] clones = GameObject.FindGameObjectsWithTag("Clone");
				if (clones.Length > 0)
				{
					for(int i = 0; i < clones.Length; i++)
					{
						if (clones[i] != gameObject)
						{
							PlayerMechanics pm = clones[i].GetComponent<PlayerMechanics>();
							// Other clones and the Player are told the hat is gone, but caching
							// and cancelling stay enabled for them.
							pm.SetCache(null, false, true, true, lastCachePos);
						}
					}
				}
				if (gameObject.tag != "Player")
				{
					GameObject.FindWithTag("Player").GetComponent<PlayerMechanics>().SetCache(null, false, true, true, lastCachePos);
				}
			}
		}
	}
	
	public void DelayCache(float delay)
	{
		StartCoroutine(DelayCacheCoroutine(delay));
	}
	/// <summary>
	/// Re-enables caching after the delay whatever happened in the meantime.
	/// </summary>
	IEnumerator DelayCacheCoroutine(float delay)
	{
		cache.cacheEnabled = false;
		yield return new WaitForSeconds(delay);
		cache.cacheEnabled = true;
	}
	public bool KeepHat
	{
		get
		{
			return cache.keepHat;
		}
		set
		{
			cache.keepHat = value;
		}
	}
	
	public void RetrieveHat()
	{
		cache.hasHat = true;
		animations.Hat(true);
	}
	
	/// <summary>
	/// A non-clone starts recording only while grounded and not just after a cacheback; a recording
	/// clone activates the trigger that created it.
	/// </summary>
	public void CloneButtonPressed()
	{
		if (!IsClone)
		{
			if (currentCloneRecordTrigger)
			{
				if (playerController.Grounded && playerController.HasJustCached <= 0)
				{
					currentCloneRecordTrigger.Activate();
				}
			}
		}
		else
		{
			if (isRecordingClone)
			{
				myCloneRecordTrigger.Activate();
			}
		}
	}
	
	/// <summary>
	/// A playback clone gets input locked for 1 second with the true flag. A recording clone has
	/// its 60-second timer started by TurnTimerOn after the same 1 second, when the spawn animation
	/// lock ends.
	/// </summary>
	public void SetAsClone(CloneRecordTrigger manager, bool recording)
	{
		IsClone = true;
		isRecordingClone = recording;
		myCloneRecordTrigger = manager;
		if (!recording)
		{
			playerController.LockInput(1.0f, true);
		}
		else
		{
			StartCoroutine(TurnTimerOn());
			playerController.LockInput(1.0f, false);
		}
		animations.ChangeAnimation("spawn");
		playerController.AnimationLockedCoroutineCall(1.0f);
		CloneActive = true;
	}
	
	IEnumerator TurnTimerOn()
	{
		yield return new WaitForSeconds(1.0f);
		cloneTimer.GetComponent<Timer>().StartTimer(60.0f);
	}
	
	/// <summary>
	/// Only an active recording clone records its input and moves its timer above its head.
	/// </summary>
	public void RecordIfClone()
	{
		if (IsClone)
		{
			if (CloneActive)
			{
				if (isRecordingClone)
				{
					myCloneRecordTrigger.RecordInput();
					
					//move clone timer to the top of the player
					cloneTimer.position = GameStats.stats.ui.WorldToUICameraLocal(myTransform, new Vector2(0.0f, 0.3125f), Vector3.up * 3.0f)[0];
				}
			}
		}
	}
	
	public void SetInputIfClone()
	{
		if (IsClone)
		{
			if (CloneActive)
			{
				if (!isRecordingClone)
				{
					myCloneRecordTrigger.PassInputToPlayingClone();
				}
			}
		}
	}
	
	/// <summary>
	/// Locks input and animation for the landing clip, then reports the clone as dead.
	/// </summary>
	IEnumerator CloneHeavyLand(float delay)
	{
		playerController.LockInput(delay, false);
		playerController.AnimationLocked = true;
		yield return new WaitForSeconds(delay);
		myCloneRecordTrigger.CloneDied();
	}
	
	
	public bool IsClone
	{
		get
		{
			return isClone;
		}
		set
		{
			isClone = value;
		}
	}
	
	public ClonePlayTrigger SetClonePlayTrigger
	{
		set
		{
			currentClonePlayTrigger = value;
		}
	}
	
	public CloneRecordTrigger SetCloneRecordTrigger
	{
		set
		{
			currentCloneRecordTrigger = value;
		}
	}
	
	/// <summary>
	/// Clears the hat state without deleting any marker or playing any sound.
	/// </summary>
	public void CloneCacheReset()
	{
		cache.isCached = false;
		cache.hasHat = false;
		cache.cacheStats = null;
		cache.cacheMarkerInstance = null;
		
		animations.GotHat = false;
	}
	
	public Switch CurrentSwitch
	{
		get
		{
			return currentSwitch;
		}
		set
		{
			currentSwitch = value;
		}
	}
	
	// check if player is trying to activate an item or switch, only counts if grounded
	public void SwitchPressed()
	{
		//can use switches
		if (canUseSwitches)
		{
			if (currentItem)
			{
				if (playerController.Grounded && currentItem.InTrigger)
				{
					playerController.InteractTicker();
					currentItem.PickUp();
				}
			}
			
			if (currentSwitch)
			{
				if (playerController.Grounded && playerController.HasJustCached <= 0)
				{
					playerController.InteractTicker();
					currentSwitch.SwitchPressed(gameObject, false, null);
				}
			}
			
			// Fast travel opens only at a visible checkpoint once the map has been obtained;
			// activeCheckpoint must be set whenever inCheckpoint is true.
			if (inCheckpoint)
			{
				if (playerController.Grounded)
				{
					if (!activeCheckpoint.invisibleCheckPoint)
					{
						if (map)
						{
							if (map.GotMap)
							{
								activeCheckpoint.OpenFastTravel();
							}
						}
					}
				}
			}
			
			if (currentClonePlayTrigger)
			{
				if (playerController.Grounded)
				{
					playerController.InteractTicker();
					currentClonePlayTrigger.CloneButtonPressed();
				}
			}
		}
	}
	
	public void Switch()
	{
		playerController.characterMovement.velocity = Vector3.zero;
		animations.ChangeAnimation("activate");
		float inputDelay = 0.2f;
		// Clones are locked for 1 second instead of 0.2.
		if (isClone)
		{
			inputDelay = 1.0f;
		}
		playerController.LockMovementTime(inputDelay, false);
		playerController.LockInput(inputDelay, false);
	}
	
	public void Collected(GameObject collectable)
	{
		collectables.Add(collectable);
	}
	
	/// <summary>
	/// Entering the checkpoint that is already active does nothing. The previous checkpoint is
	/// switched off, and invisible ones are not reported to the map.
	/// </summary>
	public void HitCheckpoint(Transform newSpawnpoint, Checkpoint chkpoint)
	{
		if (activeCheckpoint != chkpoint)
		{
			if (activeCheckpoint != null)
			{
				activeCheckpoint.TurnCheckpointOff();
			}
			spawnpoint = newSpawnpoint;
			activeCheckpoint = chkpoint;
			if (map)
			{
				if (!chkpoint.invisibleCheckPoint)
				{
					map.HitCheckpoint(chkpoint.Name);
				}
			}
		}
	}
	
	public IEnumerator FastTravel(Checkpoint chkpoint)
	{
		// The player moves halfway into the fade; CancelCache with index 0 silently takes back any
		// placed hat.
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 1.0f);
		yield return new WaitForSeconds(0.5f);
		myTransform.position = chkpoint.SpawnPoint.position;
		
		//for cutscene sliding platform thingys, etc
		if (CheckpointDelegate != null)
		{
			CheckpointDelegate();
		}
		
		CancelCache(false, false, 0);
		StartCoroutine(SpawnIntoCheckpoint());
		
		cam.InstantPan();
	}
	
	public void FinalGemHatBack()
	{
		CancelCache(false, false, 0);
	}
	
	/// <summary>
	/// Waits one paused frame and then the spawn clip before unlocking. In "Gen1Core1" a
	/// "removeHat" clip at that point leaves both locks as they were.
	/// </summary>
	public IEnumerator SpawnIntoCheckpoint()
	{
		playerController.characterMovement.velocity = Vector3.zero;
		playerController.LockInput(0.5f, true);
		yield return StartCoroutine(ExtensionMethods.SingleFramePaused());
		
		playerController.LockToLand = true;
		playerController.characterMovement.velocity = Vector3.zero;
		playerController.NeutraliseLeftRightInput();
		playerController.FacingRight = true;
		playerController.AnimationLocked = true;
		animations.ChangeAnimation("spawn");
		playerAudio.Respawn();
		cam.InstantPan();
		yield return new WaitForSeconds(animations.ClipLength());
		yield return StartCoroutine(ExtensionMethods.SingleFramePaused());
		playerController.LockInput(0.5f, false);
		
		if (Application.loadedLevelName == "Gen1Core1")
		{
			tk2dSpriteAnimator sprite = GetComponent<tk2dSpriteAnimator>();
			if (sprite.CurrentClip.name == "removeHat")
			{
				yield break;
			}
		}
			
		playerController.AnimationLocked = false;
		playerController.PlayerLocked = false;
	}
	
	/// <summary>
	/// Leaves any trigger the player is inside and stops a pending delayed cacheback. It then locks
	/// the player, disables the collider, moves the player to z=-1, and for non-clones clears
	/// rumble and temporary coins before starting Respawn by name.
	/// </summary>
	public void Death()
	{
		if (DeathDelegate != null)
		{
			DeathDelegate();
		}
		
		if (Application.loadedLevelName == "Gen2Core1Narrative")
		{
			cam.ShakeCamera(new Vector3(0.5f, 0.5f, 0.0f), 1.0f, 0.0f, false, true);
		}
		
		if (CurrentSwitch)
		{
			currentSwitch.ExitedTrigger(this);
		}
		if (CurrentItem)
		{
			currentItem.ExitedTrigger();
		}
		if (currentClonePlayTrigger)
		{
			currentClonePlayTrigger.ExitedTrigger();
		}
		
		isDead = true;
		StopCoroutine("DelayedCache");
		playerController.PlayerLocked = true;
		playerController.Death();
		ColliderEnabled = false;
		animations.ChangeAnimation("death");
		playerAudio.Death();
		myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, -1.0f);
		if (!IsClone)
		{
			GameStats.stats.SetRumble(0.0f);
			GameStats.stats.ClearTempCoins(false);
		}
		StartCoroutine("Respawn");
		return;
	}
	IEnumerator Respawn()
	{
		// Waits half the death clip. A clone then hands off to its record trigger, and its isDead
		// stays true.
		yield return new WaitForSeconds(animations.ClipLength() / 2.0f);
		if (IsClone)
		{
			myCloneRecordTrigger.CloneDied();
		}
		else
		{
			if (Application.loadedLevelName == "Gen4Core1")
			{
				// "Gen4Core1" uses a 1.5-second fade; other scenes use 1.0. Either way the reset
				// below begins 0.5 seconds in.
				FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 1.5f, false);
			}
			else
			{
				FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 1.0f, false);
			}
			yield return new WaitForSeconds(0.5f);
			
			playerController.characterMovement.velocity = Vector3.zero;
			playerController.LockInput(0.5f, true);
			yield return StartCoroutine(ExtensionMethods.SingleFramePaused());
			cam.StopShake();
			
			if (playerController.doLockOnRespawn)
			{
				playerController.LockToLand = true;
			}
			
			if (map)
			{
				map.ForceMapCloseOverride();
			}
			
			// Takes back any placed hat silently before the player is moved to the spawn point.
			CancelCache(false, false, 0);
			
			playerController.ExpectingExternalForce = false;
			playerController.ResetRadiusCheck();
			
			myTransform.position = spawnpoint.position;
			ColliderEnabled = true;
			playerController.PlayerLocked = false;
			playerController.characterMovement.velocity = Vector3.zero;
			playerController.NeutraliseLeftRightInput();
			playerController.FacingRight = true;
			playerController.AnimationLocked = true;
			cam.InstantPan();
			animations.ChangeAnimation("spawn");
			playerAudio.Respawn();
			playerKey.ReturnKey();
			if (map)
			{
				map.SetSectionWithCheckpoint(activeCheckpoint);
			}
			if (levelManager)
			{
				levelManager.DoReset();
			}
			if (RespawnDelegate != null)
			{
				RespawnDelegate();
			}
			
			yield return new WaitForSeconds(animations.ClipLength());
			yield return StartCoroutine(ExtensionMethods.SingleFramePaused());
			
			isDead = false;
			playerController.LockInput(0.5f, false);
			playerController.AnimationLocked = false;
		}
		
	}
	/// <summary>
	/// Waits one frame and two fixed updates, then does the same teleport as Cacheback. It leaves
	/// out the camera shake, particles, CacheDelegate, material restore, catch-up and achievement,
	/// and cancels silently with index 0.
	/// </summary>
	IEnumerator DelayedCache()
	{
		yield return false;
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		Instantiate(cache.cachebackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		playerController.LockToApex = false;
		playerController.LockToLand = false;
		playerController.HasJustCached = 2;
		playerAudio.Cache();
		
		myTransform.position = cache.cacheMarkerInstance.transform.position + Vector3.down * 1.5f;
		
		if (!IsClone)
		{
			if (map)
			{
				map.EnteredSection(hatSection);
			}
		}
		
		
		furtherThan5 = false;
		CancelCache(true, true, 0);
		Instantiate(cache.cachedbackMarker, myTransform.position + Vector3.up, myTransform.rotation);
		
		if (KeepHat)
		{
			DelayCache(cache.cacheDelay);
		}
	}
	
	
	public CharacterGenerations GetCharacterGeneration
	{
		get
		{
			return characterGen;
		}
	}
	
	public bool CollectedFinalChip
	{
		get
		{
			return collectedFinalChip;
		}
		set
		{
			collectedFinalChip = value;
		}
	}
	
	public int FinalChipPlateNum
	{
		get
		{
			return collectedPlateNumber;
		}
		set
		{
			collectedPlateNumber = value;
		}
	}
	
	public bool InCheckpoint
	{
		get
		{
			return inCheckpoint;
		}
		set
		{
			if (value)
			{
				inCheckpoint = true;
				checkpointEnteredTime = Time.time;
			}
			else
			{
				// An exit in the same Time.time as the entry is ignored, so leaving one trigger
				// and entering another in one frame leaves the flag true whatever order the events
				// run in.
				if (Time.time > checkpointEnteredTime)
				{
					inCheckpoint = false;
				}
			}
		}
	}
	
	public Checkpoint ActiveCheckpoint
	{
		get
		{
			return activeCheckpoint;
		}
	}
	
	public bool ColliderEnabled
	{
		set
		{
			collider.enabled = value;
		}
	}
	public void HeavyLand()
	{
		if (isClone)
		{
			StartCoroutine(CloneHeavyLand(animations.ClipLength()));
		}
	}
	
	/// <summary>
	/// The half-scale sphere is created once and reused, and its collider is disabled.
	/// TeleportToCheatFlag needs a call to this first.
	/// </summary>
	public void PlaceCheatFlag()
	{
		if (cheatFlag == null)
		{
			cheatFlag = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			cheatFlag.transform.localScale = Vector3.one / 2.0f;
		}
		cheatFlag.transform.position = myTransform.position;
		cheatFlag.collider.enabled = false;
	}
	public void TeleportToCheatFlag()
	{
		myTransform.position = cheatFlag.transform.position;
	}
}
