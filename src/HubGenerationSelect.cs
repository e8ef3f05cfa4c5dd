/*
 * Drives a split-screen hub in which up to four cameras each show a slice of a 26-unit-wide room,
 * and animates one slice zooming to full screen when a generation is selected. Setting
 * NumberOfVisibleCameras lays out the cameras, viewport rects, x cutoffs, audio colliders and
 * particle splits through SetUpLevel. EnterGeneration and CloseGeneration, called from Update here
 * or from HubHookScript, only record the target and set the transition flags. Update then advances
 * OpenSelect or CloseSelect each frame, and LateUpdate pushes the interpolated rect and position
 * onto the camera, its audio collider and its split colliders.
 */
using UnityEngine;
using System.Collections;

public class HubGenerationSelect : MonoBehaviour
{
	/// <summary>
	/// The value all means no generation is zoomed in; the numbered values match the four camera
	/// slots used throughout.
	/// </summary>
	public enum Generation
	{
		all = 0,
		Gen1 = 1,
		Gen2 = 2,
		Gen3 = 3,
		Gen4 = 4
	}

	private Camera cam1;
	private Camera cam2;
	private Camera cam3;
	private Camera cam4;

	public GameObject gen1;
	public GameObject gen2;
	public GameObject gen3;
	public GameObject gen4;

	public GameObject hatHook1;
	public GameObject hatHook2;
	public GameObject hatHook3;
	public GameObject hatHook4;

	public GameObject gen1ComputerSprites;
	public GameObject gen2ComputerSprites;
	public GameObject gen3ComputerSprites;
	public GameObject gen4ComputerSprites;

	/// <summary>
	/// SetUpLevel positions these in pairs, two per boundary between slices, so a four-camera
	/// layout reads entries 0 to 5.
	/// </summary>
	public ParticleSystem[] ParticleSplits;

	public BoxCollider Gen1OST;
	public BoxCollider Gen2OST;
	public BoxCollider Gen3OST;
	public BoxCollider Gen4OST;

	public GameObject Gen1Split1;
	public GameObject Gen2Split1;
	public GameObject Gen2Split2;
	public GameObject Gen3Split1;
	public GameObject Gen3Split2;
	public GameObject Gen4Split1;

	/// <summary>
	/// Set by EnterGeneration to the slot being zoomed, and read by LateUpdate's helpers.
	/// changingOST is cleared when the player leaves it or when a close finishes, which stops its
	/// per-frame resizing.
	/// </summary>
	private Camera changingCam;
	private BoxCollider changingOST;
	private GameObject changingSplit1;
	private GameObject changingSplit2;

	/// <summary>
	/// Viewport rect of the zoomed slot before zooming; closing lerps back to it.
	/// </summary>
	public Rect savedViewingRect;
	private Vector3 savedCameraPos;

	/// <summary>
	/// Camera position at which the zoomed slot's local x is 13, the middle of the 26-unit room.
	/// </summary>
	private Vector3 roomMidPoint;

	Transform hookButton;

	public Generation currentGen = Generation.all;

	/// <summary>
	/// Collider local positions captured at the end of SetUpLevel and restored by
	/// ResetAudioColliders.
	/// </summary>
	Vector3 gen1OSTLocalPos = Vector3.zero;
	Vector3 gen2OSTLocalPos = Vector3.zero;
	Vector3 gen3OSTLocalPos = Vector3.zero;
	Vector3 gen4OSTLocalPos = Vector3.zero;

	/// <summary>
	/// Invoked just before entering or leaving a generation from the button handling in Update.
	/// </summary>
	public System.Action Hooked;

	/// <summary>
	/// The three cameras not being zoomed; they are dropped to depth 0 so the zoomed camera draws
	/// over them.
	/// </summary>
	private Camera pushedCam1;
	private Camera pushedCam2;
	private Camera pushedCam3;

	/// <summary>
	/// Stays true from EnterGeneration until CloseGeneration, even after the opening finishes, so
	/// EnterGeneration refuses a second open while a generation is shown.
	/// </summary>
	bool selectOpening = false;
	/// <summary>
	/// Time.time when opening was requested; OpenSelect only starts advancing on a later frame,
	/// once Time.time exceeds it.
	/// </summary>
	float transitionStartDelay = 0;

	public bool transitionFinished = false;
	float transitionProgress = 0;

	int transitionStage = 0;
	
	/// <summary>
	/// Interpolated viewport rect and camera position, computed in Update and applied in
	/// LateUpdate.
	/// </summary>
	Rect changedRect;
	Vector3 changedPos;
	
	double changedPos1 = 0;
	double changedPos2 = 0;
	double changedPos3 = 0;

	float numberOfVisibleCameras;

	float cameraDivision;
	float cameraXSpace;
	
	HubControl control;

	public float NumberOfVisibleCameras
	{
		get
		{
			return numberOfVisibleCameras;
		}
		// Derives the per-slot viewport fraction and world width before laying out the level, so
		// AssignCameras must already have run. Example: value 4 gives cameraDivision 0.25 and
		// cameraXSpace 6.5. A value of 1 also zooms straight into Gen1 through SetUpLevel.
		set
		{
			cameraDivision = 1f / value;
			numberOfVisibleCameras = value;
			cameraXSpace = 26f / value;
			SetUpLevel(value);
		}
	}

	/// <summary>
	/// While true, CloseGeneration does nothing.
	/// </summary>
	public bool inLevelSelect;

	/// <summary>
	/// Upper local x bound of each slot, set in SetUpLevel as multiples of cameraXSpace and
	/// compared with gen1Player's local x in Update.
	/// </summary>
	public float gen1Cutoff;
	public float gen2Cutoff;
	public float gen3Cutoff;
	public float gen4Cutoff;

	public PlayerController gen1Player;
	public PlayerController gen2Player;
	public PlayerController gen3Player;
	public PlayerController gen4Player;

	bool canPlayerInteract;

	void Awake()
	{
		// Starting as finished lets the first EnterGeneration call through.
		transitionFinished = true;
		control = GetComponent<HubControl>();
		hookButton = transform.FindChild("Button");
	}

	/// <summary>
	/// Waits half a second and one more frame before placing the button prompt, and only shows it
	/// in multi-camera layouts; with one camera the hub starts zoomed and the prompt is hidden.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForEndOfFrame();
		if(numberOfVisibleCameras > 1)
		{
			hookButton.position = GameStats.stats.UI.WorldToUICameraLocal(hatHook2.transform, Vector2.up / 2, new Vector3(0, 1))[0];
			gen1Player.CanInteractChange += CanInteractChanged;
			GameInputManager.AttachToDisplayChange(InputChanged);
			// Called once directly so the prompt shows the current binding before any display
			// change.
			InputChanged();
		}
		else
		{
			hookButton.gameObject.SetActive(false);
		}
	}
	
	void Update()
	{
		// While a transition runs, button input is ignored and selectOpening picks the direction.
		if(!transitionFinished)
		{
			if(selectOpening)						// ON LEVEL SELECT OPENING //
				OpenSelect();
			else if(!selectOpening)					// ON LEVEL SELECT CLOSING //
				CloseSelect();
		}
		else if(gen1Player.PressedCacheButton && gen1Player.Grounded)
		{
			if(currentGen == Generation.all)							// OPENING GEN SELECT //
			{
				// FEEDBACK
				if(Hooked != null)
					Hooked();

				// Picks the slot from gen1Player's local x; any x at or past gen3Cutoff selects
				// Gen4. Example with two cameras: cutoffs 13 and 26, so x 10 selects Gen1 and x 20
				// selects Gen2. The cache is then placed by that generation's player.
				if(gen1Player.transform.localPosition.x < gen1Cutoff)
				{
					EnterGeneration(Generation.Gen1);
					gen1Player.GetComponent<PlayerMechanics>().PlaceCacheInHUB();
				}
				else if(gen1Player.transform.localPosition.x < gen2Cutoff)
				{
					EnterGeneration(Generation.Gen2);
					gen2Player.GetComponent<PlayerMechanics>().PlaceCacheInHUB();
				}
				else if(gen1Player.transform.localPosition.x < gen3Cutoff)
				{
					EnterGeneration(Generation.Gen3);
					gen3Player.GetComponent<PlayerMechanics>().PlaceCacheInHUB();
				}
				else
				{
					EnterGeneration(Generation.Gen4);
					gen4Player.GetComponent<PlayerMechanics>().PlaceCacheInHUB();
				}

				control.PlayerHats = false;
			}
			else					// CLOSING GEN SELECT // if gen 2 is unlocked that means all are
			{
				// Without Gen2Core1 unlocked or completed the press is ignored and the view stays
				// zoomed.
				if(GameStats.stats.save.CheckLevelState("Gen2Core1") == GameStats.Levels.levelState.unlocked || GameStats.stats.save.CheckLevelState("Gen2Core1") == GameStats.Levels.levelState.completed)
				{
					if(currentGen == Generation.Gen1)
						gen1Player.GetComponent<PlayerMechanics>().CacheBackInHUB();
					else if(currentGen == Generation.Gen2)
						gen2Player.GetComponent<PlayerMechanics>().CacheBackInHUB();
					else if(currentGen == Generation.Gen3)
						gen3Player.GetComponent<PlayerMechanics>().CacheBackInHUB();
					else if(currentGen == Generation.Gen4)
						gen4Player.GetComponent<PlayerMechanics>().CacheBackInHUB();
					// FEEDBACK
					if(Hooked != null)
						Hooked();
					CloseGeneration();
				}
			}
		}
	}

	/// <summary>
	/// Runs after Update, so values computed this frame are applied in the same frame; the fully
	/// interpolated values from the last stage-0 frame still land because transitionFinished only
	/// becomes true a frame later in stage 1.
	/// </summary>
	void LateUpdate()
	{
		if(!transitionFinished)
		{
			UpdateCamera();
			UpdateAudioCollider();
			UpdateParticleColliders();
		}
	}

	/// <summary>
	/// Must run before NumberOfVisibleCameras is set, since SetUpLevel moves these cameras.
	/// </summary>
	public void AssignCameras(Camera camera1,Camera camera2,Camera camera3,Camera camera4)
	{
		cam1 = camera1;
		cam2 = camera2;
		cam3 = camera3;
		cam4 = camera4;
	}

	/// <summary>
	/// Only records the slot and the state; OpenSelect performs the animation over the following
	/// frames.
	/// </summary>
	public void EnterGeneration(Generation stage)		// ZOOM IN 
	{
		if(!selectOpening && transitionFinished)
		{
			hookButton.renderer.enabled = false;

			transitionStartDelay = Time.time;

			transitionFinished = false;
			selectOpening = true;
			
			currentGen = stage;

			// Boundary particle emission stops for the zoom; CloseGeneration turns it back on.
			foreach(ParticleSystem item in ParticleSplits)
			{
				item.enableEmission = false;	
			}
			
			// Each case picks the slot's viewport rect, camera, audio collider and boundary
			// splits, hides the other slots' colliders and computer sprites, and shifts the camera
			// x so its local x becomes 13. Example with two cameras: cam2 sits at local x 19.5, so
			// roomMidPoint is 13 - 19.5 = -6.5 away.
			switch(currentGen)
			{
			case Generation.Gen1:
				savedViewingRect = new Rect(0,0,cameraDivision,1);
				changingCam = cam1;
				changingOST = Gen1OST;
				changingSplit1 = null;
				changingSplit2 = Gen1Split1;
				ActivateDeactivateSplits(false);

				// UPDATE PUSHED CAMERAS
				pushedCam1 = cam2;
				pushedCam2 = cam3;
				pushedCam3 = cam4;
				// find the mid point
				roomMidPoint = changingCam.transform.position + new Vector3(13 - changingCam.transform.localPosition.x, 0, 0);
				// the other OST are deactivated as well
				ActivationsDeactivations(true,false,false,false);
				break;
			case Generation.Gen2:
				savedViewingRect = new Rect(cameraDivision,0,cameraDivision,1);
				changingCam = cam2;
				changingOST = Gen2OST;
				changingSplit1 = Gen2Split1;
				// Gen2's right boundary only exists with a third slot; otherwise changingSplit2
				// keeps the null left by startup or by the last close.
				if(numberOfVisibleCameras > 2)
					changingSplit2 = Gen2Split2;
				ActivateDeactivateSplits(false);
				
				// UPDATE PUSHED CAMERAS
				pushedCam1 = cam1;
				pushedCam2 = cam3;
				pushedCam3 = cam4;
				// find the mid point
				roomMidPoint = changingCam.transform.position + new Vector3(13 - changingCam.transform.localPosition.x, 0, 0);
				// the other OST are deactivated as well
				ActivationsDeactivations(false,true,false,false);
				break;
			case Generation.Gen3:
				savedViewingRect = new Rect(cameraDivision * 2,0,cameraDivision,1);
				changingCam = cam3;
				changingOST = Gen3OST;
				changingSplit1 = Gen3Split1;
				if(numberOfVisibleCameras > 3)
					changingSplit2 = Gen3Split2;
				ActivateDeactivateSplits(false);
				
				// UPDATE PUSHED CAMERAS
				pushedCam1 = cam1;
				pushedCam2 = cam2;
				pushedCam3 = cam4;
				// find the mid point
				roomMidPoint = changingCam.transform.position + new Vector3(13 - changingCam.transform.localPosition.x, 0, 0);
				// the other OST are deactivated as well
				ActivationsDeactivations(false,false,true,false);
				break;
			case Generation.Gen4:
				// Fixed rect equal to cameraDivision * 3 when four cameras are shown.
				savedViewingRect = new Rect(0.75f,0,0.25f,1);
				changingCam = cam4;
				changingOST = Gen4OST;
				changingSplit1 = Gen4Split1;
				changingSplit2 = null;
				ActivateDeactivateSplits(false);
				
				// UPDATE PUSHED CAMERAS
				pushedCam1 = cam1;
				pushedCam2 = cam2;
				pushedCam3 = cam3;
				// find the mid point
				roomMidPoint = changingCam.transform.position + new Vector3(13 - changingCam.transform.localPosition.x, 0, 0);
				// the other OST are deactivated as well
				ActivationsDeactivations(false,false,false,true);
				break;
			}

			// Depth 1 draws the zoomed camera above the others as its rect widens over theirs.
			pushedCam1.depth = 0;
			pushedCam2.depth = 0;
			pushedCam3.depth = 0;
			changingCam.depth = 1;

			// If the player leaves this collider while zoomed, CheckIfOSTsForPlayer hands the
			// audio to a room holding its player; CloseSelect removes the handler if that never
			// fired.
			changingOST.GetComponent<AudioManager>().PlayerExited += CheckIfOSTsForPlayer;
			
			// save the curr rect and pos
			savedCameraPos = new Vector3(changingCam.transform.position.x,changingCam.transform.position.y,changingCam.transform.position.z);
			// Seeds the interpolated values so a LateUpdate running before OpenSelect advances
			// leaves the camera where it is.
			changedRect = savedViewingRect;
			changedPos = savedCameraPos;
		}
		else Debug.Log("Lamplight: Level select is busy");
	}

	/// <summary>
	/// Over 1.5 seconds lerps the rect from its slice to full screen (x to 0, width to 1) and the
	/// camera to roomMidPoint; both lerps clamp t, so progress past 1 lands exactly on the target.
	/// Example: Gen2 of two at progress 0.5 gives x 0.25 and width 0.75.
	/// </summary>
	void OpenSelect()
	{
		if(Time.time > transitionStartDelay)
		{
			transitionProgress += Time.deltaTime / 1.5f;

			if(transitionStage == 0)										// STARTING AND ENDING POSITIONS //
			{
				changedRect = new Rect(Mathf.Lerp(savedViewingRect.x,0,transitionProgress),changingCam.rect.y,Mathf.Lerp(savedViewingRect.width,1,transitionProgress),changingCam.rect.height);
				changedPos = Vector3.Lerp(savedCameraPos,roomMidPoint,transitionProgress);
				if(transitionProgress >= 1)
				{
					transitionStage++;
					transitionProgress = 0;
				}
			}
			else if(transitionStage == 1)
			{
				// canPlayerInteract is kept by CanInteractChanged, which leaves the prompt hidden
				// during transitions.
				if(canPlayerInteract)
					hookButton.renderer.enabled = true;

				transitionFinished = true;
				transitionStage = 0;
				transitionProgress = 0;
			}
		}
	}

	/// <summary>
	/// Mirror of OpenSelect with no start delay, lerping from full screen back to savedViewingRect
	/// and savedCameraPos.
	/// </summary>
	void CloseSelect()
	{
		transitionProgress += Time.deltaTime / 1.5f;
		
		if(transitionStage == 0)											// STARTING AND ENDING POSITIONS //
		{
			changedRect = new Rect(Mathf.Lerp(0,savedViewingRect.x,transitionProgress),changingCam.rect.y,Mathf.Lerp(1,savedViewingRect.width,transitionProgress),changingCam.rect.height);
			changedPos = Vector3.Lerp(roomMidPoint,savedCameraPos,transitionProgress);
			if(transitionProgress >= 1)
			{
				transitionStage++;
				transitionProgress = 0;
			}
		}
		else if(transitionStage == 1)										// RESET OST //
		{
			// Null when CheckIfOSTsForPlayer already ran, which has unsubscribed and reset the
			// colliders itself.
			if(changingOST)
			{
				changingOST.GetComponent<AudioManager>().PlayerExited -= CheckIfOSTsForPlayer;
				changingOST = null;
				
				ResetAudioColliders();
			}
			
			// Shows every split object EnterGeneration hid, then drops the references so
			// UpdateParticleColliders stops moving them.
			ActivateDeactivateSplits(true);
			if(changingSplit1)
				changingSplit1 = null;
			if(changingSplit2)
				changingSplit2 = null;
			
			if(canPlayerInteract)
				hookButton.renderer.enabled = true;

			transitionFinished = true;
			transitionStage = 0;
			transitionProgress = 0;

			// SWITCH ON CAMS
			cam1.enabled = true;
			cam2.enabled = true;
			cam3.enabled = true;
			cam4.enabled = true;
		}
	}

	void UpdateCamera()
	{
		if(changingCam)
		{
			changingCam.transform.position = changedPos;
			
			changingCam.rect = changedRect;
		}
	}

	/// <summary>
	/// While opening or zoomed, the collider sits at local (13, 7.5) with the room width 24; once
	/// currentGen is all during closing, it follows the camera and its width scales with the
	/// viewport. Example: rect width 0.5 gives width 12.
	/// </summary>
	void UpdateAudioCollider()
	{
		if(changingOST)
		{
			if(currentGen == Generation.all)	// BIGGER AUDIO ZONES
			{
				changingOST.transform.position = new Vector3(changedPos.x,changedPos.y,0);
				changingOST.size = new Vector3(Mathf.Lerp(0,24,changedRect.width),14,3);
			}
			else								// LOCAL 24PIX WIDE AREAS
			{
				changingOST.transform.localPosition = new Vector3(13,7.5f,0);
				changingOST.size = new Vector3(24,14,3);
			}
		}
	}

	/// <summary>
	/// Keeps the split colliders on the zoomed camera's left and right view edges; orthographicSize
	/// times aspect is half the visible width in world units.
	/// </summary>
	void UpdateParticleColliders()
	{
		if(changingSplit1)
		{
			changingSplit1.transform.position = new Vector3(changedPos.x - (changingCam.orthographicSize * changingCam.aspect),changedPos.y,0);
		}
		if(changingSplit2)
		{
			changingSplit2.transform.position = new Vector3(changedPos.x + (changingCam.orthographicSize * changingCam.aspect),changedPos.y,0);
		}
	}

	/// <summary>
	/// Handler for the zoomed room's PlayerExited. It detaches itself and clears changingOST so
	/// LateUpdate stops resizing it, restores all colliders, then starts the audio of the first
	/// room, in order Gen1 to Gen4, whose collider holds that room's player; at most one is
	/// triggered.
	/// </summary>
	void CheckIfOSTsForPlayer()
	{
		changingOST.GetComponent<AudioManager>().PlayerExited -= CheckIfOSTsForPlayer;

		changingOST = null;
		ResetAudioColliders();
		// Checks are hard coded, can be added from camera list as there could be more than one player in the room
		if(Gen1OST.bounds.Contains(gen1Player.transform.position))		// 1 CHECK
		{
			Gen1OST.GetComponent<AudioManager>().TriggerAudio();
			return;
		}
		if(Gen2OST.bounds.Contains(gen2Player.transform.position))		// 2 CHECK
		{
			Gen2OST.GetComponent<AudioManager>().TriggerAudio();
			return;
		}
		if(Gen3OST.bounds.Contains(gen3Player.transform.position))		// 3 CHECK
		{
			Gen3OST.GetComponent<AudioManager>().TriggerAudio();
			return;
		}
		if(Gen4OST.bounds.Contains(gen4Player.transform.position))		// 4 CHECK
		{
			Gen4OST.GetComponent<AudioManager>().TriggerAudio();
			return;
		}
	}

	/// <summary>
	/// Restores each assigned collider to its SetUpLevel position and slice width and re-enables
	/// it, undoing ActivationsDeactivations. Example: two cameras give width 26 / 2 - 1 = 12.
	/// </summary>
	void ResetAudioColliders()
	{
		if(Gen1OST)
		{
			Gen1OST.transform.localPosition = gen1OSTLocalPos;
			Gen1OST.size = new Vector3(26 / numberOfVisibleCameras - 1, 14, 3);
			Gen1OST.enabled = true;
		}
		if(Gen2OST)
		{
			Gen2OST.transform.localPosition = gen2OSTLocalPos;
			Gen2OST.size = new Vector3(26 / numberOfVisibleCameras - 1, 14, 3);
			Gen2OST.enabled = true;
		}
		if(Gen3OST)
		{
			Gen3OST.transform.localPosition = gen3OSTLocalPos;
			Gen3OST.size = new Vector3(26 / numberOfVisibleCameras - 1, 14, 3);
			Gen3OST.enabled = true;
		}
		if(Gen4OST)
		{
			Gen4OST.transform.localPosition = gen4OSTLocalPos;
			Gen4OST.size = new Vector3(26 / numberOfVisibleCameras - 1, 14, 3);
			Gen4OST.enabled = true;
		}
	}

	/// <summary>
	/// Sets currentGen to all at once, so UpdateAudioCollider follows the camera from the first
	/// closing frame.
	/// </summary>
	public void CloseGeneration()
	{
		if(!inLevelSelect)
		{
			control.CachePlayers();

			hookButton.renderer.enabled = false;

			transitionFinished = false;
			selectOpening = false;
			
			currentGen = Generation.all;

			foreach(ParticleSystem item in ParticleSplits)
			{
				item.enableEmission = true;	
			}
		}
	}

	/// <summary>
	/// Enables only the chosen slot's audio collider and computer sprites; unassigned references
	/// are skipped.
	/// </summary>
	void ActivationsDeactivations(bool gen1,bool gen2,bool gen3,bool gen4)
	{
		if(Gen1OST)
			Gen1OST.enabled = gen1;
		if(gen1ComputerSprites)
			gen1ComputerSprites.SetActive(gen1);
		if(Gen2OST)
			Gen2OST.enabled = gen2;
		if(gen2ComputerSprites)
			gen2ComputerSprites.SetActive(gen2);
		if(Gen3OST)
			Gen3OST.enabled = gen3;
		if(gen3ComputerSprites)
			gen3ComputerSprites.SetActive(gen3);
		if(Gen4OST)
			Gen4OST.enabled = gen4;
		if(gen4ComputerSprites)
			gen4ComputerSprites.SetActive(gen4);
	}
	
	/// <summary>
	/// Lays out one slot per visible camera across 26 units: camera i sits at cameraXSpace * (i -
	/// 0.5) with the i-th viewport slice and cutoff cameraXSpace * i. Example with three cameras:
	/// space 8.667, cameras at 4.333, 13 and 21.667, cutoffs 8.667, 17.333 and 26. Slots past the
	/// count have their root objects deactivated.
	/// </summary>
	void SetUpLevel(float val) // determined from players count
	{
		if(val > 0)
		{
			cam1.transform.localPosition = new Vector3(cameraXSpace / 2, 7.3125f,-10);
			cam1.rect = new Rect(0,0,cameraDivision,1);
			
			gen1Cutoff = cameraXSpace;
			
			// With one camera the hook is hidden and the hub zooms straight into Gen1.
			if(val == 1) // full screen
			{
				Gen1OST.transform.localPosition = new Vector3(cameraXSpace * 1 - (cameraXSpace / 2),7.5f,0);
				
				hatHook1.SetActive(false);
				EnterGeneration(HubGenerationSelect.Generation.Gen1);
			}
		}
		else
		{
			gen1.SetActive(false);
		}
		
		if(val > 1)
		{
			cam2.transform.localPosition = new Vector3(cameraXSpace / 2 + (cameraXSpace),7.3125f,-10);
			cam2.rect = new Rect(cameraDivision,0,cameraDivision,1);
			
			gen1Cutoff = cameraXSpace;
			gen2Cutoff = cameraXSpace * 2;
			
			if(val == 2)
			{
				Gen1OST.transform.localPosition = new Vector3(cameraXSpace * 1 - (cameraXSpace / 2),7.5f,0);
				Gen2OST.transform.localPosition = new Vector3(cameraXSpace * 2 - (cameraXSpace / 2),7.5f,0);
				
				// Split particle pairs sit on each boundary between slices, here the single one at
				// 13.
				ParticleSplits[0].transform.localPosition = new Vector3(13,7.5f,0);
				ParticleSplits[1].transform.localPosition = new Vector3(13,7.5f,0);
			}
		}
		else
		{
			gen2.SetActive(false);
		}
		
		if(val > 2)
		{
			cam3.transform.localPosition = new Vector3(cameraXSpace / 2 + (cameraXSpace * 2),7.3125f,-10);
			cam3.rect = new Rect(cameraDivision * 2,0,cameraDivision,1);
			
			gen1Cutoff = cameraXSpace;
			gen2Cutoff = cameraXSpace * 2;
			gen3Cutoff = cameraXSpace * 3;
			
			if(val == 3)
			{
				Gen1OST.transform.localPosition = new Vector3(cameraXSpace * 1 - (cameraXSpace / 2),7.5f,0);
				Gen2OST.transform.localPosition = new Vector3(cameraXSpace * 2 - (cameraXSpace / 2),7.5f,0);
				Gen3OST.transform.localPosition = new Vector3(cameraXSpace * 3 - (cameraXSpace / 2),7.5f,0);
				
				ParticleSplits[0].transform.localPosition = new Vector3(8.667f,7.5f,0);
				ParticleSplits[1].transform.localPosition = new Vector3(8.667f,7.5f,0);
				ParticleSplits[2].transform.localPosition = new Vector3(17.333f,7.5f,0);
				ParticleSplits[3].transform.localPosition = new Vector3(17.333f,7.5f,0);
			}
		}
		else
		{
			gen3.SetActive(false);
		}
		
		if(val > 3)
		{
			cam4.transform.localPosition = new Vector3(cameraXSpace / 2 + (cameraXSpace * 3),7.3125f,-10);
			cam4.rect = new Rect(cameraDivision * 3,0,cameraDivision,1);
			
			gen1Cutoff = cameraXSpace;
			gen2Cutoff = cameraXSpace * 2;
			gen3Cutoff = cameraXSpace * 3;
			gen4Cutoff = cameraXSpace * 4;
			
			if(val == 4)
			{
				Gen1OST.transform.localPosition = new Vector3(cameraXSpace * 1 - (cameraXSpace / 2),7.5f,0);
				Gen2OST.transform.localPosition = new Vector3(cameraXSpace * 2 - (cameraXSpace / 2),7.5f,0);
				Gen3OST.transform.localPosition = new Vector3(cameraXSpace * 3 - (cameraXSpace / 2),7.5f,0);
				Gen4OST.transform.localPosition = new Vector3(cameraXSpace * 4 - (cameraXSpace / 2),7.5f,0);
				
				ParticleSplits[0].transform.localPosition = new Vector3(6.5f,7.5f,0);
				ParticleSplits[1].transform.localPosition = new Vector3(6.5f,7.5f,0);
				ParticleSplits[2].transform.localPosition = new Vector3(13,7.5f,0);
				ParticleSplits[3].transform.localPosition = new Vector3(13,7.5f,0);
				ParticleSplits[4].transform.localPosition = new Vector3(19.5f,7.5f,0);
				ParticleSplits[5].transform.localPosition = new Vector3(19.5f,7.5f,0);
			}
		}
		else
		{
			gen4.SetActive(false);
		}
		
		// OST COLLIDERS
		if(Gen1OST)
		{
			// Each collider gets the slice width less one unit, e.g. 5.5 for four cameras, and its
			// current local position becomes the reset target.
			Gen1OST.size = new Vector3(26 / val - 1, 14, 3);
			gen1OSTLocalPos = Gen1OST.transform.localPosition;
		}
		if(Gen2OST)
		{
			Gen2OST.size = new Vector3(26 / val - 1, 14, 3);
			gen2OSTLocalPos = Gen2OST.transform.localPosition;
		}
		if(Gen3OST)
		{
			Gen3OST.size = new Vector3(26 / val - 1, 14, 3);
			gen3OSTLocalPos = Gen3OST.transform.localPosition;
		}
		if(Gen4OST)
		{
			Gen4OST.size = new Vector3(26 / val - 1, 14, 3);
			gen4OSTLocalPos = Gen4OST.transform.localPosition;
		}

	}

	/// <summary>
	/// Hides or shows all six split objects regardless of the slot count.
	/// </summary>
	void ActivateDeactivateSplits(bool activate)
	{
		Gen1Split1.SetActive(activate);
		Gen2Split1.SetActive(activate);
		Gen2Split2.SetActive(activate);
		Gen3Split1.SetActive(activate);
		Gen3Split2.SetActive(activate);
		Gen4Split1.SetActive(activate);
	}

	/// <summary>
	/// Plays the prompt animation whose clip name comes from the current binding of the Cache
	/// button.
	/// </summary>
	void InputChanged()
	{
		hookButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Cache",true,false));
	}

	/// <summary>
	/// Hides the prompt at once when interaction is lost but only shows it when no transition runs;
	/// OpenSelect and CloseSelect show it when they finish.
	/// </summary>
	void CanInteractChanged(bool canInteract)
	{
		canPlayerInteract = canInteract;
		if(canPlayerInteract)
		{
			if(transitionFinished)
				hookButton.renderer.enabled = true;
		}
		else
			hookButton.renderer.enabled = false;
	}
}
