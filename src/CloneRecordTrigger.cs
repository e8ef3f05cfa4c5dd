/*
 * Runs a clone chamber as a state machine: Empty or Recorded goes to Recording, which ends in
 * Recorded, and Recorded goes to Playing and back to Recorded. While recording, the player is
 * locked at the console, the camera follows the clone, and RecordInput appends the clone's button
 * presses for each call to six parallel lists. PassInputToPlayingClone later feeds those entries
 * back to the clone one index per call. The shared playingCounter counts recorded frames during
 * Recording and is the playback index during Playing. A scene can supply the lists up front; the
 * chamber then starts Recorded and ignores the player entering its record trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloneRecordTrigger : MonoBehaviour
{	
	public enum CloneStates
	{
		Empty,
		Recording,
		Recorded,
		Playing
	}
	
	private int cloneID;
	private bool inTrigger;
	private bool canPlayerInteract = true;
	private CloneStates currentState;
	
	private GameObject clone;
	private Transform myTransform;
	private Vector3 cloneSpawnPosition;
	private PlayerController cloneMovement;
	private PlayerMechanics cloneMechanics;
	private SkinnedMeshRenderer cloneRenderer;
	
	private PlayerMechanics playerMechanics;
	
	/// <summary>
	/// Set in Start when jumpButton already has entries; it turns on the on-screen prompt that
	/// shows the replayed inputs.
	/// </summary>
	private bool preRecorded;
	private tk2dSpriteAnimator preRecordedInputButton;
	/// <summary>
	/// Counts down once per played frame; while it is above zero the prompt keeps showing its
	/// current button.
	/// </summary>
	private float preRecordedButtonFreezeTimer = 1;

	/// <summary>
	/// Reset to 0 by CreateCloneInstance, so recording and playback each start counting from zero.
	/// </summary>
	private int playingCounter;
	
	private PlayerController playerController;
	
	private ClonePlayTrigger myPlayTrigger;
	
	public tk2dSpriteAnimator lightSprite;
	public tk2dSpriteAnimator chamberSprite;
	public tk2dSpriteAnimator screenSprite;

	public tk2dSpriteAnimator button;
	
	/// <summary>
	/// Parallel lists with one entry per recorded frame; every index must exist in all six, because
	/// playback reads them all at the same index.
	/// </summary>
	public List<bool> jumpButton = new List<bool>();
	public List<bool> leftButton = new List<bool>();
	public List<bool> rightButton = new List<bool>();
	public List<bool> cacheButton = new List<bool>();
	public List<bool> cancelButton = new List<bool>();
	public List<bool> switchButton = new List<bool>();
	
	public System.Action CloneFinished;
	
	/// <summary>
	/// Set 0.5 s after a recording ends, so the same Activate press cannot start a new recording at
	/// once.
	/// </summary>
	private float nextAllowRecordTime;
	
	public Vector3 camView;
	private float minSpeed;
	private float maxSpeed;
	private float zoom;
	public float zoomSpeed;
	public bool follow;
	private bool follow_Y;
	private bool floorLocked;
	private CameraBounds bounds;
	
	public CloneStates CurrentState { get { return currentState; } }
	
	/// <summary>
	/// Reads false when there is no clone, without touching cloneMechanics.
	/// </summary>
	public bool CloneHasHat { get { if (!clone || !cloneMechanics.cache.hasHat) return false; return true; } }
	
	// Use this for initialization
	void Start ()
	{
		myTransform = this.transform;

		playerController = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
		playerController.CanInteractChange += InteractChange;
		playerMechanics = playerController.GetComponent<PlayerMechanics>();
		playerMechanics.DeathDelegate += PlayerDied;
		
		myPlayTrigger = GetComponentInChildren<ClonePlayTrigger>();
		
		// The clone waits 1.5625 below the chamber and 100 further along z; CreateCloneInstance
		// subtracts the 100 when it brings the clone out.
		cloneSpawnPosition = transform.FindChild("CloneMachineSprites/CloneChamber").position - Vector3.up*1.5625f + Vector3.forward*100;
		clone = transform.FindChild("Clone").gameObject;
		if (!clone)
		{
			Debug.LogError("Lamplight: No Clone Found");
		}
		else
		{
			cloneMovement = clone.GetComponent<PlayerController>();
			cloneMechanics = clone.GetComponent<PlayerMechanics>();
			clone.transform.position = cloneSpawnPosition;
			cloneMovement.PlayerLocked = true;
			cloneRenderer = clone.GetComponentInChildren<SkinnedMeshRenderer>();
			cloneRenderer.enabled = false;
		}
		
		// A non-empty jumpButton list set in the scene counts as a pre-recorded take.
		if (jumpButton.Count > 0)
		{
			preRecorded = true;
			preRecordedInputButton = transform.FindChild("Clone/Pre Recorded Input Button").GetComponent<tk2dSpriteAnimator>();
			preRecordedInputButton.renderer.enabled = false;
			currentState = CloneStates.Recorded;
		}

		if (currentState == CloneStates.Recorded)
		{
			lightSprite.Play("CapsuleLightOff");
			myPlayTrigger.AnimateSwitch("CapsuleSwitchRecorded");
		}

		if (button)
		{
			button.Sprite.color = Color.clear;
			button.transform.localPosition = Vector3.up*2;
			button.Play(GameInputManager.GetButtonName("Record", true, false));
			GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
			DisplayedInputChanged();
		}
	}
	
	/// <summary>
	/// Shows the record prompt above the trigger only while nothing is recording or playing and the
	/// player is allowed to interact.
	/// </summary>
	void Update()
	{
		if (inTrigger)
		{
			if (button && currentState != CloneStates.Playing && currentState != CloneStates.Recording && canPlayerInteract)
			{
				button.Sprite.color = Color.white;
				button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(myTransform, new Vector3(-1,2,0))[0];
			}
			else if (button.Sprite.color != Color.clear)
			{
				button.Sprite.color = Color.clear;
			}
		}
	}
	
	void StartRecording()
	{
		if (button)
		{
			button.Sprite.color = Color.clear;
			button.transform.localPosition = Vector3.up*2;
		}
		currentState = CloneStates.Recording;
		// Clears any earlier take, so each recording starts from an empty list.
		DeleteRecording();
		playerController.PlayerLocked = true;
		playerController.LockInput(0.2f, true);
		CreateCloneInstance(true);
		chamberSprite.Play();
		playerController.ChangeAnimation("computer");
		screenSprite.Play();
		StoreCameraView();
		// The camera follows the clone during recording; EndRecording hands it back to the player
		// with the view stored just before.
		Camera.main.GetComponent<Cam>().Player = cloneMovement.transform;
		lightSprite.Play("CapsuleLightOff");
		myPlayTrigger.AnimateSwitch("CapsuleSwitchRecording");
	}
	
	void DeleteRecording()
	{
		jumpButton.Clear();
		leftButton.Clear();
		rightButton.Clear();
		cacheButton.Clear();
		cancelButton.Clear();
		switchButton.Clear();
	}
	
	IEnumerator EndRecordingShutdown()
	{
		cloneMovement.ChangeAnimation("shutdown");
		cloneMechanics.CloneActive = false;
		cloneMovement.AnimationLocked = true;
        cloneMovement.LockInput(1, true);
        // Waits for the shutdown clip's length before resetting, so the animation can finish.
        yield return new WaitForSeconds(cloneMechanics.GetComponent<Animations>().ClipLength());
		EndRecording();
	}
	
	public void EndRecording()
	{
		// The hat goes back to the player before the clone is reset and its cache is cleared.
		if (cloneMechanics.cache.hasHat)
			ReturnHatToPlayer();

		ResetCloneObject();
		currentState = CloneStates.Recorded;
		playerController.characterMovement.velocity = Vector3.zero;
		playerController.PlayerLocked = false;
		playerController.LockInput(0.02f, false);
		Cam cam = Camera.main.GetComponent<Cam>();
		cam.Player = playerController.transform;
		// Restores the camera settings saved by StoreCameraView when recording began.
		cam.SetCameraTarget(camView, minSpeed, maxSpeed, zoom, zoomSpeed, follow, follow_Y, bounds, this.gameObject);
        cam.InstantPan();
		lightSprite.Play("CapsuleLightOn");
		myPlayTrigger.AnimateSwitch("CapsuleSwitchRecorded");
		screenSprite.Stop();
		nextAllowRecordTime = Time.time + 0.5f;
		LevelAudioManager.Play("Clone Recording Stop FX");
	}
	
	/// <summary>
	/// Returns true only when playback starts; pressing again during playback starts the shutdown
	/// and returns false.
	/// </summary>
	public bool PlayPadPressed()
	{
		if (currentState == CloneStates.Recorded)
		{
			currentState = CloneStates.Playing;
			CreateCloneInstance(false);
			chamberSprite.Play();
			myPlayTrigger.AnimateSwitch("CapsuleSwitchPlaying");
			lightSprite.Play("CapsuleLightOff");
			return true;
		}
		else if (currentState == CloneStates.Playing)
		{
			StartCoroutine(StopPlayingShutdown());
			return false;
		}
		return false;
	}
	
	void CreateCloneInstance(bool recording)
	{
		cloneRenderer.enabled = true;
		// The flag tells the clone whether it is being recorded (true) or replaying (false).
		cloneMechanics.SetAsClone(this, recording);
		
		playingCounter = 0;
		
		if (GameObject.FindGameObjectWithTag("CacheMarker"))
			cloneMechanics.SetCache(GameObject.FindGameObjectWithTag("CacheMarker"), true, true, true, playerController.GetComponent<PlayerMechanics>().LastCachePos);
		
		cloneMovement.PlayerLocked = false;
		// Lifts the clone 0.1 and moves it 100 back along z from its waiting spot to the chamber.
		cloneMechanics.transform.position += new Vector3(0,0.1f, -100);
	}
	
	IEnumerator StopPlayingShutdown()
	{
		cloneMovement.ChangeAnimation("shutdown");
		cloneMovement.AnimationLocked = true;
        cloneMovement.LockInput(1, true);
		cloneMechanics.CloneActive = false;
		yield return new WaitForSeconds(1);
		StopPlaying();
	}
	
	public void StopPlaying()
	{
		if (CloneFinished != null)
			CloneFinished();
		
		if (cloneMechanics.cache.hasHat)
			ReturnHatToPlayer();
		ResetCloneObject();
		currentState = CloneStates.Recorded;
		myPlayTrigger.AnimateSwitch("CapsuleSwitchRecorded");
		lightSprite.Play("CapsuleLightOn");
	}
	
	void ResetCloneObject()
	{
		cloneMovement.PlayerLocked = true;
		cloneMovement.AnimationLocked = false;
		cloneMovement.LockInput(1, true);
		cloneMovement.characterMovement.velocity = Vector3.zero;
		clone.transform.parent = transform;
		// Net effect with the last line is cloneSpawnPosition: it is placed 100 short on z, then
		// moved +100 after the cache reset.
		clone.transform.position = cloneSpawnPosition - Vector3.forward*100;
		cloneRenderer.enabled = false;
        cloneMechanics.ColliderEnabled = true;
		cloneMechanics.CloneCacheReset();
		cloneMechanics.CloneActive = false;
		cloneMechanics.transform.position += Vector3.forward*100;
	}
	
	/// <summary>
	/// A clone death ends whichever session is active, without the shutdown animation.
	/// </summary>
	public void CloneDied()
	{
		if (currentState == CloneStates.Playing)
			StopPlaying();
		else if (currentState == CloneStates.Recording)
			EndRecording();
	}

	void ReturnHatToPlayer()
	{
		playerMechanics.RetrieveHat();
	}
	
	void OnTriggerEnter(Collider other)
	{
		// A pre-recorded chamber cannot be re-recorded, so the player is never registered with it.
		if (other.tag == "Player" && !preRecorded)
		{
			inTrigger = true;
			playerMechanics.SetCloneRecordTrigger = this;
			if (button)
			{
				button.Sprite.color = Color.white;
				button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(null, new Vector2(0,0.5f), button.transform.position)[0];
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && !preRecorded)
		{
			inTrigger = false;
			playerMechanics.SetCloneRecordTrigger = null;
			if (button)
			{
				button.Sprite.color = Color.clear;
				button.transform.localPosition = Vector3.up*2;
			}
		}
	}
	
	public int CloneID { get { return cloneID; } set { cloneID = value; } }
	
	public void Activate()
	{
		// Recording can restart from Recorded, which overwrites the previous take.
		if ((currentState == CloneStates.Empty || currentState == CloneStates.Recorded) && Time.time >= nextAllowRecordTime)
		{
			StartRecording();
		}
		else if (currentState == CloneStates.Recording && playingCounter >= 50)
		{
			StartCoroutine(EndRecordingShutdown());
		}
	}
	
	public void RecordInput()
	{
		jumpButton.Add(cloneMovement.PressedJumpButton);
		leftButton.Add(cloneMovement.PressedLeftButton);
		rightButton.Add(cloneMovement.PressedRightButton);
		cacheButton.Add(cloneMovement.PressedCacheButton);
		cancelButton.Add(cloneMovement.PressedCancelButton);
		switchButton.Add(cloneMovement.PressedSwitchButton);
		
		playingCounter ++;
		// Caps a take at 3050 frames; equality fires once because the counter only rises.
		if (playingCounter == 3050)
			StartCoroutine(EndRecordingShutdown());
	}
	
	/// <summary>
	/// Playback ends when the index reaches the recorded length; for example, with 120 entries,
	/// calls 0 to 119 feed inputs and the next call starts the shutdown.
	/// </summary>
	public void PassInputToPlayingClone()
	{
		if (playingCounter < jumpButton.Count)
		{
			cloneMovement.SetInput(jumpButton[playingCounter], leftButton[playingCounter], rightButton[playingCounter], cacheButton[playingCounter], cancelButton[playingCounter], switchButton[playingCounter]);
			PrerecordedInputButton();
			playingCounter ++;
		}
		else
		{
			StartCoroutine(StopPlayingShutdown());
		}
	}
	
	/// <summary>
	/// Runs before playingCounter is incremented, so it shows the input being applied this frame.
	/// </summary>
	void PrerecordedInputButton()
	{
		if (preRecorded)
		{
			preRecordedInputButton.transform.position = GameStats.stats.ui.WorldToUICameraLocal(cloneMovement.transform, new Vector2(0,0.5f), Vector3.up*2.5f)[0];
			if (preRecordedButtonFreezeTimer > 0)
			{
				preRecordedButtonFreezeTimer -= Time.deltaTime;
				return;
			}
			
			// The first pressed button in this order wins; jump, cache, cancel and switch hold the
			// prompt for 0.75 s, while left and right can change on the next frame.
			if (jumpButton[playingCounter])
			{
				preRecordedInputButton.renderer.enabled = true;
				preRecordedInputButton.Play(GameInputManager.GetButtonName("Jump", true, false));
				preRecordedButtonFreezeTimer = 0.75f;
			}
			else if (leftButton[playingCounter])
			{
				preRecordedInputButton.renderer.enabled = true;
				preRecordedInputButton.Play(GameInputManager.GetButtonName("Left", true, false));
			}
			else if (rightButton[playingCounter])
			{
				preRecordedInputButton.renderer.enabled = true;
				preRecordedInputButton.Play(GameInputManager.GetButtonName("Right", true, false));
			}
			else if (cacheButton[playingCounter])
			{
				preRecordedInputButton.renderer.enabled = true;
				preRecordedInputButton.Play(GameInputManager.GetButtonName("Cache", true, false));
				preRecordedButtonFreezeTimer = 0.75f;
			}
			else if (cancelButton[playingCounter])
			{
				preRecordedInputButton.renderer.enabled = true;
				preRecordedInputButton.Play(GameInputManager.GetButtonName("Cancel", true, false));
				preRecordedButtonFreezeTimer = 0.75f;
			}
			else if (switchButton[playingCounter])
			{
				preRecordedInputButton.renderer.enabled = true;
				preRecordedInputButton.Play(GameInputManager.GetButtonName("Interact", true, false));
				preRecordedButtonFreezeTimer = 0.75f;
			}
			else
			{
				preRecordedInputButton.renderer.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Keeps the record prompt hidden while the player cannot interact, for example at the console.
	/// </summary>
	void InteractChange(bool canInteract)
	{
		canPlayerInteract = canInteract;
		if (inTrigger)
			button.Sprite.color = canInteract ? Color.white : Color.clear;
	}
	
	void DisplayedInputChanged()
	{
		button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Record", true, false));
	}
	
	void OnDestroy()
	{
		GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
	}
	
	/// <summary>
	/// If the player dies during playback, the clone shuts down too.
	/// </summary>
	void PlayerDied()
	{
		if (currentState == CloneStates.Playing)
			StartCoroutine(StopPlayingShutdown());
	}

	/// <summary>
	/// Saves the current camera settings into the fields that EndRecording passes back to
	/// SetCameraTarget.
	/// </summary>
	public void StoreCameraView()
	{
		Cam mainCam = Camera.main.GetComponent<Cam>();
		if (mainCam)
			mainCam.StoreCameraView(out camView, out minSpeed, out maxSpeed, out zoom, out zoomSpeed, out follow, out follow_Y, out bounds);
	}
}
