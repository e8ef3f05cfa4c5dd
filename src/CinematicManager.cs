/*
 * Runs a scripted sequence of events for a scene object. A player entering its trigger, or a call
 * to StartCinematic, starts the list at index zero, and CallNextEvent hands each entry to a module
 * component or a local helper. ExecuteComplete drives progress: it either schedules the next entry
 * after its preEventDelay or, after the last entry, finishes the cinematic. Update counts down
 * that delay and keeps player input locked while asked to. Awake uses saved level states and solve
 * records to decide whether the object starts active, and reset support snapshots and later
 * restores its active and collider state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CinematicManager : MonoBehaviour
{
	/// <summary>
	/// Rule entry evaluated in Awake when enableOrDisableInternally is set. If the named level's
	/// saved state meets the condition, actionToCinematic sets the object's active state.
	/// </summary>
	[System.Serializable]
	public class RequiredLevelStates
	{
		public enum ActionToCinematic{Enable, Disable}
		public enum RequiredLevelStateCondition{Is, IsNot}

		public string levelName;
		public RequiredLevelStateCondition levelStateCondition;
		public GameStats.Levels.levelState requiredLevelState;
		public ActionToCinematic actionToCinematic = ActionToCinematic.Enable;
	}


	/// <summary>
	/// Key for the permanent-solve record. Awake builds it and reads it through CheckSolve, and
	/// PermanentSolve writes it.
	/// </summary>
	private string cineSaveName;

	public bool enableOrDisableInternally = false;
	public List<RequiredLevelStates> requiredLevelStates = new List<RequiredLevelStates>();
	/// <summary>
	/// Index into events of the entry being run. ExecuteComplete compares it with events.Count - 1
	/// to choose between advancing and finishing.
	/// </summary>
	public int eventCounter = 0;
	public bool displayModules = false;
	
	/// <summary>
	/// True from start until CinematicComplete or DoReset. Update does nothing while it is false,
	/// and OnTriggerEnter will not restart a running cinematic.
	/// </summary>
	private bool cinematicIsActive = false;
	
	public bool calledByEvent = false;
	public bool markForPermanentSolve = false;
	public bool destroyOnCompletion = false;
	public bool returnToOldCamAtEnd = false;
	public string specificSaveName = string.Empty;
	public bool changeSaveAfterFirstEnable = false;
	public bool oneOffCinematic = false;
	public bool doesReset = false;
	public bool solveSelf;
	public bool activateAfterDeath = false;

	private bool activatedByDeath = false;

	/// <summary>
	/// Seconds left before the pending event fires. Update subtracts frame time from it while the
	/// cinematic is active.
	/// </summary>
	private float nextEventTime = 0;
	
	/// <summary>
	/// Set when an event is scheduled and cleared by CallNextEvent, so Update dispatches each
	/// scheduled entry once.
	/// </summary>
	private bool waitForNextEvent = false;
	
	private bool waitForInput = false;

	/// <summary>
	/// Invoked from CinematicComplete before the object may be deactivated.
	/// </summary>
	public Action OnCinematicComplete;

	public PlayerMechanics playerMechs;
	public PlayerController playerController;

	public CinematicNarrative narrative;
	public CinematicCreate create;
	public CinematicDestroy destroy;
	public CinematicActivate activate;
	public CinematicMove move;
	public CinematicLetterbox letterbox;
	public CinematicAnimation anim;
	public CinematicFade fade;
	public CinematicAudio cineAudio;
	public CinematicCamera cineCamera;
	public CinematicLights cineLights;
	public CinematicMimicPlayerInput cineMimic;
	public CinematicAnimationTriggers animTriggers;
	public CinematicWaitForAction animActionWait;
	public CinematicInput cineInput;
	public CinematicMechanicsChange mechanics;
	public CinematicDoorCommand door;
	public CinematicEndLevel endLevel;
	public CinematicScriptActivateDeactivate enableDisable;
	public CinematicSideNarrative sideNar;
	public CinematicStateSave stateSave;
	public CinematicStatsWrite statsWrite;
	public CinematicQuestScript cineQuest;
	public CinematicAchievementScript cineAchievement;

	private Interface ui;
	
	/// <summary>
	/// Ordered script. It must hold at least one entry, because starting reads
	/// events[0].preEventDelay before any check.
	/// </summary>
	public List<ObjectInfo> events;
	/// <summary>
	/// Filled by SetInstantiatedObject. GetInstantiatedObject reads entries by their position in
	/// order of registration, so the first one registered is 0.
	/// </summary>
	private List<GameObject> instantiatedObjects = new List<GameObject>();
	
	/// <summary>
	/// On completion each listed object gets its collider enabled, and any listed manager with
	/// changeSaveAfterFirstEnable takes a new reset snapshot.
	/// </summary>
	public List<GameObject> activateNextNarrative = new List<GameObject>();

	public List<GameObject> deactivateIfActive = new List<GameObject>();

	/// <summary>
	/// Camera view stored at start when returnToOldCamAtEnd is set, then passed back to
	/// SetCameraTarget at completion.
	/// </summary>
	Cam cameraStats;
	Vector3 camView;
	float minSpeed;
	float maxSpeed;
	float zoom;
	float zoomSpeed;
	bool follow;
	bool follow_Y;
	CameraBounds bounds ;

	public string words;
	public GameObject speaker;
	public int actorNumber;
	public GameObject text;
	
	public SolveScript solveObject;
	
	/// <summary>
	/// While true, Update re-issues the short input lock every frame unless the controller reports
	/// that it keeps locking itself.
	/// </summary>
	bool playerShouldBeLocked = false;
	
	/// <summary>
	/// ID returned by LevelManager.AddToList, also added to solveObject.solvedIDs. It stays 0 when
	/// no LevelManager is found.
	/// </summary>
	int resetID;
	
	/// <summary>
	/// One script step: the action to dispatch and the delay in seconds to wait before it fires.
	/// </summary>
	[Serializable]
	public class ObjectInfo
	{
		public eventTypes eventType;
		public float preEventDelay = 0.0f;
		public string note;
	}
	
	/// <summary>
	/// Snapshot restored by DoReset: the object's active state and its collider's enabled state.
	/// </summary>
	private struct SavedInfo
	{
		public bool wasEnabled;
		public bool colliderWasEnabled;

		public SavedInfo(bool enabled, bool colliderEnabled)
		{
			wasEnabled = enabled;
			colliderWasEnabled = colliderEnabled;
		}
	}
	
    private SavedInfo savedInfo;
	
	
	public enum eventTypes
	{
		Nothing,
		Narrative,
		Move,
		Create,
		Destroy,
		Animate,
		Audio,
		MoveCamera,
		StartLetterbox,
		EndLetterbox,
		AllowSkippableNarrative,
		DisallowSkippableNarrative,
		EndNarrative,
		LockPlayerInput,
		UnlockPlayerInput,
		LockPlayer,
		UnlockPlayer,
		WaitForInput,
		FadeIn,
		FadeOut,
		EnableUI,
		DisableUI,
		EnableAnimation,
		DisableAnimation,
		ShowChatBox,
		HideChatBox,
		Lighting,
		LockMovement,
		UnlockMovement,
		MimicMovement,
		NPCIn,
		NPCOut,
		LockAllGenInputs,
		UnlockAllGenInputs,
		ActivateCommand,
		WaitForAction,
		LockAllGenPlayers,
		UnlockAllGenPlayers,
		MechanicsChange,
		ChipFadeIn,
		ChipFadeOut,
		DoorCommand,
		EndLevelCommand,
		EnableCameraPostProcess,
		DisableCameraPostProcess,
		SideNarrativeCommand,
		EnableDisableScript,
		LevelEndBlip,
		StateSaveCommand,
		DisableAllGenAnimations,
		EnableAllGenAnimations,
		StatsWriteCommand,
		ForceEndNarrative,
		ForceEndNarrativeCloseChatBox,
		Quest,
		Achievement
	};
	
	void Awake()
	{
		// Rules apply in list order and only matching ones change the result, so the last matching
		// rule wins and an empty or non-matching list leaves the object active. For example, if
		// rule 1 (Is state A, Disable) matches and rule 2 (IsNot state B, Enable) also matches,
		// the object is enabled.
		if (enableOrDisableInternally)
		{
			bool enable = true;

			for (int i = 0; i < requiredLevelStates.Count; i++)
			{
				// Check if level states match.
				if (requiredLevelStates[i].levelStateCondition == RequiredLevelStates.RequiredLevelStateCondition.Is)
				{
					if (GameStats.stats.save.CheckLevelState(requiredLevelStates[i].levelName) == requiredLevelStates[i].requiredLevelState)
					{
						if (requiredLevelStates[i].actionToCinematic == RequiredLevelStates.ActionToCinematic.Enable)
						{
							enable = true;
						}
						else if (requiredLevelStates[i].actionToCinematic == RequiredLevelStates.ActionToCinematic.Disable)
						{
							enable = false;
						}
					}
				}
				else if (requiredLevelStates[i].levelStateCondition == RequiredLevelStates.RequiredLevelStateCondition.IsNot)
				{
					if (GameStats.stats.save.CheckLevelState(requiredLevelStates[i].levelName) != requiredLevelStates[i].requiredLevelState)
					{
						if (requiredLevelStates[i].actionToCinematic == RequiredLevelStates.ActionToCinematic.Enable)
						{
							enable = true;
						}
						else if (requiredLevelStates[i].actionToCinematic == RequiredLevelStates.ActionToCinematic.Disable)
						{
							enable = false;
						}
					}
				}
			}
			
			gameObject.SetActive(enable);
		}
		
		//*****Careful with this!********
		
		if (markForPermanentSolve && specificSaveName != String.Empty)
		{
			cineSaveName = specificSaveName;
		}
		
		else
		{
			cineSaveName = Application.loadedLevelName + "," + 
				gameObject.name + ","
					+ gameObject.transform.position.x
					+ "," + gameObject.transform.position.y
					+ "," + gameObject.transform.position.z;
		}
		
		if (markForPermanentSolve)
		{
			// A solved record hides the object at load, overriding the level-state result above.
			if (GameStats.stats.save.CheckSolve(cineSaveName))
			{
				gameObject.SetActive(false);
			}
		}

        // Runs only if both checks above left the object active, so the listed objects are turned
        // off only when this cinematic can play.
        if(gameObject.activeSelf)
        {
            int numDeadThings = deactivateIfActive.Count;

            for (int j = 0; j < numDeadThings; j++)
            {
                deactivateIfActive[j].SetActive(false);
            }
        }

	}
	
	// Use this for initialization
	void Start ()
	{
		// Only these ten modules are fetched from this object, replacing any inspector reference,
		// and a module missing from the object becomes null. The other module fields keep their
		// serialized references.
		narrative = GetComponent<CinematicNarrative>();
		create = GetComponent<CinematicCreate>();
		destroy = GetComponent<CinematicDestroy>();
		activate = GetComponent<CinematicActivate>();
		move = GetComponent<CinematicMove>();
		letterbox = GetComponent<CinematicLetterbox>();
		anim = GetComponent<CinematicAnimation>();
		fade = GetComponent<CinematicFade>();
		cineAudio = GetComponent<CinematicAudio>();
		cineCamera = GetComponent<CinematicCamera>();
		
		GameObject interfaceObj = GameObject.FindWithTag("Interface");
		if (interfaceObj)
		{
			ui = interfaceObj.GetComponent<Interface>();
		}
		
		// Start runs only on an active object, so SaveInfo here records it as active.
		// ChangeSaveData can later replace this snapshot.
		if (doesReset)
		{
			GetResetID();
			SaveInfo();
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
		// if the cinematic is active
		if (cinematicIsActive)
		{
			// Renewing the 0.1 lock every frame keeps input locked for as long as
			// playerShouldBeLocked stays set.
			if (playerShouldBeLocked)
			{
				if(!playerController.GetKeepLockingControls)
				{
					playerController.LockInput(0.1f, true);
				}
			}

			// update the event time
			nextEventTime -= Time.deltaTime;
			
			// if we've waiting long enough, call the next event
			if (waitForNextEvent && nextEventTime <= 0)
			{
				CallNextEvent();
			}
			
			// if we're waiting for input and we've pressed one... stop waiting
			else if (waitForInput)
			{
				if (GameInputManager.CancelInput)
				{
					waitForInput = false;
				}
			}
		}
	}
	
	void CallNextEvent()
	{
		// Cleared first so Update cannot dispatch the same entry again while its handler runs or
		// waits. Handlers that call ExecuteComplete advance at once; the rest (module Execute
		// calls, waits, the chat box) leave advancing to a later call of the public
		// ExecuteComplete.
		waitForNextEvent = false;
		
		switch (events[eventCounter].eventType)
		{
		case eventTypes.Create:
			create.Execute();
			break;
			
		case eventTypes.Destroy:
			destroy.Execute();
			break;
			
		case eventTypes.Narrative:
			narrative.Execute();
			break;
			
		case eventTypes.Move:
			move.Execute();
			break;
			
		case eventTypes.AllowSkippableNarrative:
			narrative.SetSkippableNarrative(true);
			break;
			
		case eventTypes.DisallowSkippableNarrative:
			narrative.SetSkippableNarrative(false);
			break;
			
		case eventTypes.LockPlayerInput:
			SetLockPlayerInput(true);
			break;
			
		case eventTypes.UnlockPlayerInput:
			SetLockPlayerInput(false);
			break;

		case eventTypes.LockPlayer:
			SetLockPlayer(true);
			break;
			
		case eventTypes.UnlockPlayer:
			SetLockPlayer(false);
			break;
			
		case eventTypes.StartLetterbox:
			letterbox.Execute(true);
			break;
			
		case eventTypes.EndLetterbox:
			letterbox.Execute(false);
			break;
			
		case eventTypes.WaitForInput:
			WaitForInput();
			break;
			
		case eventTypes.Animate:
			anim.Execute();
			break;

		case eventTypes.FadeIn:
			fade.Execute(true);
			break;
		
		case eventTypes.FadeOut:
			fade.Execute(false);
			break;
			
		case eventTypes.EndNarrative:
			narrative.EndNarrativeEvent();
			break;
			
		case eventTypes.Audio:
			cineAudio.Execute();
			break;
			
		case eventTypes.MoveCamera:
			cineCamera.Execute();
			break;
			
		// Nothing, ChipFadeIn and ChipFadeOut perform no action and only advance.
		case eventTypes.Nothing:
			ExecuteComplete();
			break;
			
		case eventTypes.EnableUI:
			SetUIActive(true);
			break;
			
		case eventTypes.DisableUI:
			SetUIActive(false);
			break;
			
		// The mapping is inverted: EnableAnimation clears AnimationLocked and DisableAnimation
		// sets it. The all-player animation cases below follow the same inversion.
		case eventTypes.EnableAnimation:
			SetLockAnimation(false);
			break;
			
		case eventTypes.DisableAnimation:
			SetLockAnimation(true);
			break;
			
		case eventTypes.ShowChatBox:
			ShowChatBox(true);
			break;
			
		case eventTypes.HideChatBox:
				ShowChatBox(false);
			break;
			
		case eventTypes.Lighting:
			cineLights.Execute();
			break;
			
		case eventTypes.LockMovement:
			SetLockPlayerMovement(true);
			break;
			
		case eventTypes.UnlockMovement:
			SetLockPlayerMovement(false);
			break;
			
		case eventTypes.MimicMovement:
			cineMimic.Execute();
			break;
			
		case eventTypes.NPCIn:
			narrative.NPCIn();
			break;
			
		case eventTypes.NPCOut:
			narrative.NPCOut();
			break;
			
		case eventTypes.LockAllGenInputs:
			SetLockAllGenInput(true);
			break;
			
		case eventTypes.UnlockAllGenInputs:
			SetLockAllGenInput(false);
			break;
			
		case eventTypes.ActivateCommand:
			activate.Execute();
			break;
			
		case eventTypes.WaitForAction:
			WaitForAction();
			break;
			
		case eventTypes.LockAllGenPlayers:
			SetLockAllGenPlayers(true);
			break;
			
		case eventTypes.UnlockAllGenPlayers:
			SetLockAllGenPlayers(false);
			break;
			
		case eventTypes.DisableAllGenAnimations:
			SetAllGenAnimations(true);
			break;
			
		case eventTypes.EnableAllGenAnimations:
			SetAllGenAnimations(false);
			break;
			
		case eventTypes.MechanicsChange:
			mechanics.Execute();
			break;
			
		case eventTypes.ChipFadeIn:
			ExecuteComplete();
			break;
			
		case eventTypes.ChipFadeOut:
			ExecuteComplete();
			break;
			
		case eventTypes.DoorCommand:
			door.Execute();
			break;
			
		case eventTypes.EndLevelCommand:
			endLevel.Execute();
			break;
			
		// Only the first ImageEffectBase on the main camera is toggled, and the step advances
		// whether or not one exists.
		case eventTypes.EnableCameraPostProcess:
			ImageEffectBase enableEffect = Camera.main.GetComponent<ImageEffectBase>();
			if (enableEffect)
			{
				enableEffect.enabled = true;
			}
			
			ExecuteComplete();
			break;
			
		case eventTypes.DisableCameraPostProcess:
			ImageEffectBase disableEffect = Camera.main.GetComponent<ImageEffectBase>();
			if (disableEffect)
			{
				disableEffect.enabled = false;
			}
			
			ExecuteComplete();
			break;
			
		case eventTypes.SideNarrativeCommand:
            if(sideNar)
			    sideNar.Execute();
			break;
			
		case eventTypes.EnableDisableScript:
			enableDisable.Execute();
			break;
			
		// Needs the Interface found in Start.
		case eventTypes.LevelEndBlip:
			ui.BlipOut();
			ExecuteComplete();
			break;
			
		case eventTypes.StateSaveCommand:
			stateSave.Execute();
			break;

		case eventTypes.StatsWriteCommand:
			statsWrite.Execute();
			break;

		case eventTypes.ForceEndNarrative:
			narrative.ForceMoveOn(false);
			break;

		case eventTypes.ForceEndNarrativeCloseChatBox:
			narrative.ForceMoveOn(true);
			break;

		case eventTypes.Quest:
			cineQuest.Execute();
			break;

		case eventTypes.Achievement:
			// Unlike the other modules, the achievement module receives this manager.
			cineAchievement.Execute(this);
			break;

		// Reached only by a value outside the named members. It advances through
		// CalculateNextEventTime directly.
		default:
			CalculateNextEventTime();
			break;
		}
	}

	/// <summary>
	/// These player helpers act on playerController, which is set only when the cinematic starts
	/// from the player's trigger or when StartCinematic finds a tagged player.
	/// </summary>
	void SetLockPlayer(bool lockInput)
	{
		playerController.PlayerLocked = lockInput;
		ExecuteComplete();
	}

	void SetLockAnimation(bool lockAnim)
	{
		playerController.AnimationLocked = lockAnim;
		
		ExecuteComplete();
	}
	
	void SetLockPlayerInput(bool lockInput)
	{
		// Recorded so Update keeps renewing the lock. Unlocking clears it, which stops the
		// renewal.
		playerShouldBeLocked = lockInput;
		
		playerController.LockInput(0.1f, lockInput);
		
		ExecuteComplete();
	}
	
	void SetLockAllGenInput(bool lockInput)
	{
		// Unlike SetLockPlayerInput, this neither sets playerShouldBeLocked nor gets renewed in
		// Update. Each tagged object with a PlayerController is affected, and the others are
		// skipped.
		GameObject[] playersFound = GameObject.FindGameObjectsWithTag("Player");
		for (int i = 0; i < playersFound.Length; i++)
		{
			PlayerController foundPlayerController = playersFound[i].GetComponent<PlayerController>();
			
			if (foundPlayerController)
			{
				foundPlayerController.LockInput(0.1f, lockInput);
			}
		}
		
		ExecuteComplete();
	}
	
	void SetLockAllGenPlayers(bool lockInput)
	{
		GameObject[] playersFound = GameObject.FindGameObjectsWithTag("Player");
		for (int i = 0; i < playersFound.Length; i++)
		{
			PlayerController foundPlayerController = playersFound[i].GetComponent<PlayerController>();
			
			if (foundPlayerController)
			{
				foundPlayerController.PlayerLocked = lockInput;
			}
		}
		
		ExecuteComplete();
	}
	
	void SetAllGenAnimations(bool lockInput)
	{
		GameObject[] playersFound = GameObject.FindGameObjectsWithTag("Player");
		for (int i = 0; i < playersFound.Length; i++)
		{
			PlayerController foundPlayerController = playersFound[i].GetComponent<PlayerController>();
			
			if (foundPlayerController)
			{
				foundPlayerController.AnimationLocked = lockInput;
			}
		}
		
		ExecuteComplete();
	}
	
	void SetLockPlayerMovement(bool lockMove)
	{
		playerController.LockMovement(lockMove);
		
		ExecuteComplete();
	}
	
	/// <summary>
	/// Advances as soon as the fade is requested, without waiting for it to finish.
	/// </summary>
	void SetUIActive(bool active)
	{
		if (active)
		{
			ui.Fade(FadeboxScript.FadeboxState.fadingGameIn, 2);
		}
		else
		{
			ui.Fade(FadeboxScript.FadeboxState.fadingGameOut, 2);
		}
		
		ExecuteComplete();
	}
	
	/// <summary>
	/// Advances only once the chat box has reached the requested state: at once if already there,
	/// otherwise from the UI appear or disappear event. The UI clears that event once it has run it,
	/// so the handler runs once.
	/// </summary>
	void ShowChatBox(bool show)
	{
		if (show)
		{
			if (!GameStats.stats.UI.ChatBoxDisplayed)
			{
				GameStats.stats.UI.OnChatBoxAppear += ExecuteComplete;
			}
			else
			{
				ExecuteComplete();
			}
		}
		else
		{
			if (GameStats.stats.UI.ChatBoxDisplayed)
			{
				GameStats.stats.UI.OnChatBoxDisappear += ExecuteComplete;
			}
			else
			{
				ExecuteComplete();
			}
		}
		
		// The subscription is made before this call, so an appear or disappear event raised during
		// it still reaches ExecuteComplete. When the box was already in the requested state, any
		// following zero-delay events have already been dispatched by now.
		narrative.ShowChatBox(show);
	}
	
	private void WaitForAction()
	{
		animActionWait.Execute();
	}
	
	/// <summary>
	/// Assumes a next entry exists; ExecuteComplete checks this before calling. A delay of zero or
	/// less dispatches at once, so a run of zero-delay events executes recursively inside one call,
	/// each nested in the previous handler.
	/// </summary>
	private void CalculateNextEventTime()
	{
		// this was called when the event was completed
		
		// move on to the next one
		++eventCounter;
		
		// set up the next event counter
		nextEventTime = events[eventCounter].preEventDelay;
		waitForNextEvent = true;
		
		// only call the event straight away if the delay is 0
		if (nextEventTime <= 0)
		{
			CallNextEvent();
		}
	}
	
	/// <summary>
	/// With three events, counter 0 or 1 advances to the next entry. Counter 2 equals Count - 1, so
	/// the cinematic completes.
	/// </summary>
	public void ExecuteComplete()
	{
		if (eventCounter < events.Count - 1)
		{
			CalculateNextEventTime();
		}
		else
		{
			CinematicComplete();
		}
	}
	
	public void SetInstantiatedObject(GameObject newObject)
	{
		instantiatedObjects.Add(newObject);
	}
	
	public GameObject GetInstantiatedObject(int objectID)
	{
		return instantiatedObjects[objectID];
	}
	
	/// <summary>
	/// An empty animation leaves the narrative's previous TalkingNPCAnimation unchanged, and
	/// without a narrative module nothing is set.
	/// </summary>
	public void SetTalkingNPC(Transform npc, string animation = "")
	{
		if (narrative)
		{
			narrative.TalkingNPC = npc;
			
			if (animation != string.Empty)
			{
				narrative.TalkingNPCAnimation = animation;
			}
		}
	}
	
	/// <summary>
	/// Unlike SaveInfo, wasEnabled here is this component's enabled flag, not the object's active
	/// state. The collider state is captured before activateAfterDeath disables it, so DoReset
	/// restores the state from before that disable.
	/// </summary>
	public void ChangeSaveData()
	{
		savedInfo = new SavedInfo(enabled, collider.enabled);
		
		if (activateAfterDeath)
		{
			collider.enabled = false;
		}
	}
	
	private void WaitForInput()
	{
		cineInput.Execute();
	}
	
	/// <summary>
	/// Order matters: follow-up narratives are armed and the camera restored before
	/// OnCinematicComplete runs, saves are committed after it, and only then is the object
	/// deactivated or rewound.
	/// </summary>
	private void CinematicComplete()
	{
		if (activateNextNarrative.Count > 0)
		{
			for (int i = 0; i < activateNextNarrative.Count; i++)
			{
				SideNarrative check = activateNextNarrative[i].GetComponent<SideNarrative>();
				if (check)
				{
					check.CheckBounds();
				}
				
				// Each listed object must have a collider; enabling it lets that object's trigger
				// fire.
				activateNextNarrative[i].collider.enabled = true;
				
				CinematicManager manager = activateNextNarrative[i].GetComponent<CinematicManager>();
				if (manager)
				{
					if (manager.changeSaveAfterFirstEnable)
					{
						manager.ChangeSaveData();
					}
				}
			}
		}
		
		if (returnToOldCamAtEnd)
		{
			cameraStats.SetCameraTarget(camView, minSpeed, maxSpeed, zoom, zoomSpeed, follow, follow_Y, bounds, this.gameObject);
		}

		if (oneOffCinematic)
		{
			Debug.LogError("Northwind Error: oneOffCinematics soon to be deleted. Use requiredLevelStates.");
		}

		if (OnCinematicComplete != null)
		{
			OnCinematicComplete();
		}

		if (stateSave)
		{
			stateSave.CommitSaves();
		}
		
		// A deactivated cinematic keeps its counter; ResetCounters sets it back to 0 on the next
		// start.
		if (destroyOnCompletion)
		{
			cinematicIsActive = false;
			gameObject.SetActive(false);
		}
		else
		{
			eventCounter = 0;
			cinematicIsActive = false;
		}
		
		// if we're not meant to reset then we can solve normally
		if (!doesReset)
		{
			if (markForPermanentSolve)
			{
				if (solveSelf)
				{
					PermanentSolve();
				}
			}
		}
	
		// Released only if no other manager has taken the triggers since.
		if (animTriggers)
		{
			if (animTriggers.CurrentManager == this)
			{
				animTriggers.CurrentManager = null;
			}
		}
	}
	
///////////////////////////////////////////////////////////////////////////////////////////	
    public void StartCinematic()
	{
		// Event-driven start, which does nothing unless calledByEvent is set. Unlike the trigger
		// path, it dispatches a zero-delay first entry immediately rather than on the next Update.
		if (calledByEvent)
		{
			ResetCounters();

			GameObject mapInfo = GameObject.FindGameObjectWithTag("MapManager");
			if (mapInfo)
			{
				MapManager foundMapInfo = mapInfo.GetComponent<MapManager>();
				foundMapInfo.ForceMapClose();
			}
			
			// The first object tagged Player becomes the target of the player-lock events.
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player)
			{
				playerMechs = player.GetComponent<PlayerMechanics>();
				playerController = player.GetComponent<PlayerController>();
			}
			
			cinematicIsActive = true;
			
			nextEventTime = events[eventCounter].preEventDelay;
			waitForNextEvent = true;
			
			cameraStats = Camera.main.GetComponent<Cam>();
			
			if (cameraStats)
			{
				if (returnToOldCamAtEnd)
				{
					cameraStats.StoreCameraView(out camView, out minSpeed, out maxSpeed, out zoom, out zoomSpeed, out follow, out follow_Y, out bounds);
				}
			}
			
			camView = new Vector3(camView.x, camView.y, camView.z);
			
			// Claims the animation triggers for this manager; CinematicComplete releases them.
			if (animTriggers)
			{
				animTriggers.CurrentManager = this;
			}
			
			if (nextEventTime <= 0)
			{
				CallNextEvent();
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// A trigger start is ignored while the cinematic runs and for event-driven cinematics.
		if (other.tag == "Player" && !cinematicIsActive && !calledByEvent)
		{
			playerMechs = other.GetComponent<PlayerMechanics>();
			playerController = other.GetComponent<PlayerController>();
			
			//Makes sure that collider entering is within the bounds of the narrative to stop side narratives and narratives interfering with each other
			if(collider.bounds.Contains(other.collider.ClosestPointOnBounds(transform.position)))
			{
				ResetCounters();
				
				GameObject mapInfo = GameObject.FindGameObjectWithTag("MapManager");
				if (mapInfo)
				{
					MapManager foundMapInfo = mapInfo.GetComponent<MapManager>();
					foundMapInfo.ForceMapClose();
				}
				
				GameObject cacheMarker = GameObject.FindGameObjectWithTag("CacheMarker");
				if (cacheMarker)
				{
					//If not in demo or game hide cache marker. In demo and game the narrative for the cache data is done in first core not the last
					//Hack, but does what it says on the tin so...
					if (Application.loadedLevelName != "Gen1Core1Narrative" && Application.loadedLevelName != "Gen1Core1NarrativeDemo")
					{
						HatCam hideCamera = cacheMarker.GetComponentInChildren <HatCam> ();
						hideCamera.HideHatCam();
					}
				}
				
				cinematicIsActive = true;
				
				// The first entry is left to Update even with zero delay, so it fires on the next
				// frame.
				nextEventTime = events[eventCounter].preEventDelay;
				waitForNextEvent = true;
				
				if (Camera.main)
				{
					cameraStats = Camera.main.GetComponent<Cam>();
					
					if (returnToOldCamAtEnd)
					{
						cameraStats.StoreCameraView(out camView, out minSpeed, out maxSpeed, out zoom, out zoomSpeed, out follow, out follow_Y, out bounds);
					}
				}
				
				camView = new Vector3(camView.x, camView.y, camView.z);
				
				if (animTriggers)
				{
					animTriggers.CurrentManager = this;
				}
			}
		}
	}
	
	void GetResetID()
	{
		// Registers for level resets only when an object tagged LevelManager exists.
		GameObject levelMan = GameObject.FindGameObjectWithTag("LevelManager");
		if (levelMan)
		{
			LevelManager manager = levelMan.GetComponent<LevelManager>();
			
			resetID = manager.AddToList(gameObject, LevelManager.ResetType.CinematicNarrative);
		
			if (solveObject)
			{
				solveObject.solvedIDs.Add(resetID);
				solveObject.solvees.Add(gameObject);
				
				if (markForPermanentSolve)
				{
					// Permanent solves then go through solveObject's delegate, which
					// CinematicComplete relies on when doesReset is set.
					solveObject.MyPermanentSolves += PermanentSolve;
				}
			}
		}
	}
	
	void SaveInfo()
	{
		savedInfo = new SavedInfo(gameObject.activeInHierarchy, collider.enabled);
	}
	
	/// <summary>
	/// Restores the snapshot and rewinds, so the object can come back active even after completion
	/// deactivated it.
	/// </summary>
	public void DoReset()
	{
		gameObject.SetActive(savedInfo.wasEnabled);
		collider.enabled = savedInfo.colliderWasEnabled;
		
		cinematicIsActive = false;
		
		ResetCounters();
	}
	
	/// <summary>
	/// Called at every start and by DoReset, so each replay begins at entry 0 with every present
	/// module rewound. Null modules are skipped.
	/// </summary>
	void ResetCounters()
	{
		eventCounter = 0;
		
		if (activate)
		{
			activate.DoReset();
		}

		if (cineCamera)
		{
			cineCamera.DoReset();
		}
		
		if (create)
		{
			create.DoReset();
		}
		
		if (destroy)
		{
			destroy.DoReset();
		}
		
		if (door)
		{
			door.DoReset();
		}
		
		if (cineInput)
		{
			cineInput.DoReset();
		}
		
		if (mechanics)
		{
			mechanics.DoReset();
		}
		
		if (cineMimic)
		{
			cineMimic.DoReset();
		}
		
		if (move)
		{
			move.DoReset();
		}
		
		if (narrative)
		{
			narrative.DoReset();
		}
		
		if (sideNar)
		{
			sideNar.DoReset();
		}
		
		if (animActionWait)
		{
			animActionWait.DoReset();
		}
		
		if (animTriggers)
		{
			animTriggers.DoReset();
		}
		
		if (cineLights)
		{
			cineLights.DoReset();
		}
		
		if (anim)
		{
			anim.DoReset();
		}
		
		if (enableDisable)
		{
			enableDisable.DoReset();
		}
		
		if (stateSave)
		{
			stateSave.DoReset();
		}
		
		if (statsWrite)
		{
			statsWrite.DoReset();
		}
		
		if (cineQuest)
		{
			cineQuest.DoReset();
		}
		
	}
	
	/// <summary>
	/// Records cineSaveName so Awake hides this object on later loads.
	/// </summary>
	void PermanentSolve()
	{
		GameStats.stats.save.SetSolve(cineSaveName);
	}

	/// <summary>
	/// Scans only the leading run of zero-delay entries. With delays 0 and 0 and the second entry a
	/// ShowChatBox, the result is true; if that ShowChatBox had delay 0.5, the delay test fires
	/// first and the result is false.
	/// </summary>
	public bool ShowChatBoxAtStart()
	{
		// for all events
		for (int i = 0; i < events.Count; i++)
		{
			// check if any occur before a 0 delay
			if (events[i].preEventDelay > 0)
			{
				return false;
			}
			
			// and check if one of the first events shows a chatbox
			if (events[i].eventType == eventTypes.ShowChatBox)
			{
				return true;
			}
		}
		
		return false;
	}
	///////////////////////////////////////////////////////////////////////////////////////////
}
