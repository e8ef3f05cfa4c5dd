/*
 * Runs an optional side conversation with an NPC. When the player stands near the NPC inside this
 * trigger and presses interact, it brings in letterbox bars, walks the player to a spot beside the
 * NPC, can centre the camera, and types each dialogue line into the shared Interface chat box one
 * letter at a time with a looping talk sound. The lines come from LoadNarrative, keyed by the
 * current stage's eventNumber. Per-line settings such as questions, skip locks, cinematics, box
 * placement and animations come from the NarrativeEvent indexed by currentState. Update polls for
 * interaction and calls Read while writing, and MoveOn steps through lines. At the end MoveOn
 * hands out rewards, unlocks or sets other narratives, posts quest notifications and may advance
 * and save the stage before EndNarrative restores camera and letterbox. A static field lets only
 * one instance own the conversation at a time, and StartNarrative, ItemLocated and MoveOn repeat
 * the same stage-advance sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Start and PlayerPositionFound fetch dialogue through GetComponent&lt;LoadNarrative&gt;, so this
/// attribute keeps that component present on the same object.
/// </summary>
[RequireComponent(typeof(LoadNarrative))]
public class SideNarrative : MonoBehaviour
{
    /// <summary>
    /// Shared by every SideNarrative. StartNarrative runs its main body only while this is null and
    /// then claims it, and EndNarrative or PlayerExited release it, so two NPC conversations cannot
    /// drive the letterbox and camera at once.
    /// </summary>
    private static SideNarrative currentActiveNarrative = null;

    /// <summary>
    /// Prefab that LetterBoxCamera instantiates into CinematicLetterbox.textCam, only when no
    /// shared text camera exists yet; its children Blind1 and Blind2 are the letterbox bars.
    /// </summary>
    public GameObject letterBoxCamera = null;
    /// <summary>
    /// Looked up lazily by LetterBoxCamera and reused afterwards; LetterBoxChange moves them
    /// through their localPosition.
    /// </summary>
    Transform blind1 = null, blind2 = null;

    /// <summary>
    /// Can be set in the inspector, found by NPCTag when findNPCWithTag is on, or replaced by
    /// whichever collider matching NPCTag enters the trigger.
    /// </summary>
    public Transform NPC = null;
    /// <summary>
    /// GetNPCAnimation fills these from the NPC, and every animation helper checks the sprite
    /// animator before the bone animation.
    /// </summary>
    tk2dSpriteAnimator NPCSprite;
    SmoothMoves.BoneAnimation NPCBones;

    /// <summary>
    /// Only fetched in StartNarrative when centreCamera is set; ChatBoxFinished uses it to restore
    /// the stored view.
    /// </summary>
    Cam cameraStats;
    /// <summary>
    /// Assigned from the colliding object in OnTriggerEnter and CheckBounds, so facing, range
    /// checks and walking only work after the player has been detected here.
    /// </summary>
    PlayerController player;

    public GUISkin skin = null;

    /// <summary>
    /// Child object named "button" that shows the interact prompt above the NPC; it is hidden by
    /// setting its colour to clear instead of being disabled.
    /// </summary>
    Transform buttonTrans;
    tk2dSpriteAnimator button;

    /// <summary>
    /// When set, GetResetID adds this object and its reset id to the solve object's lists.
    /// </summary>
    public SolveScript solveObject;
    Interface ui;

    public string NPCTag = string.Empty;
    /// <summary>
    /// Save key for the stage, built as level name, a dash and the object name; for example level
    /// "Forest" and object "Guide" give "Forest-Guide".
    /// </summary>
    string saveName;

    public string talkAnimation, idleAnimation;
    /// <summary>
    /// Grows by one character per AddNextLetter call and is copied to ui.writtenText at the end of
    /// every Read, so the box shows a partial line while typing.
    /// </summary>
    string text;
    /// <summary>
    /// Each entry is expected as "Speaker:Line"; GenerateNewLetters splits on the colon for the
    /// name and the typed text.
    /// </summary>
    List<string> words = new List<string>();
    CameraBounds bounds;
    /// <summary>
    /// Characters of the line being typed; currentLetter is the index of the next one to reveal.
    /// </summary>
    char[] letters;
    /// <summary>
    /// lineNumber indexes both words and every per-line list in the current event.
    /// nextStageBeingSet holds a stage requested by SetToStage mid-conversation, and -1 means none
    /// is pending.
    /// </summary>
    int lineNumber = 0, currentLetter = 0, nextStageBeingSet = -1;
    /// <summary>
    /// Passed to LevelAudioManager.NPCTalkLoop as the voice choice; a negative value skips the talk
    /// sound entirely.
    /// </summary>
    public int accent = 0;

    int resetID = 0;
    /// <summary>
    /// Handle of the looping talk sound, and -1 means none is playing. It is deleted and reset at
    /// every line end, skip and EndNarrative.
    /// </summary>
    int talkSoundIndex = 0;

    /// <summary>
    /// Seconds left before the next letter appears. Read lowers it by the frame time and may drive
    /// it below zero, and the catch-up loop then adds letters until it is back at zero or above.
    /// </summary>
    float delay = 0.0f;
    public float buttonDisplayDistance = 5.0f;
    public float playerTalkDestinationOffset = 2.0f;
    /// <summary>
    /// Zoom used when centring the camera; zero or less falls back to 12.
    /// </summary>
    public float centreCameraZoom = 0.0f;
    /// <summary>
    /// skipPenaltyTime is divided by ten when a line finishes typing, so the default 1.0 gives a
    /// 0.1 second pause before the end or yes buttons appear.
    /// </summary>
    public float letterDelay = 0.02f, skipPenaltyTime = 1.0f;

    /// <summary>
    /// Counts down after a line finishes naturally, and the continue buttons are shown when it
    /// reaches zero.
    /// </summary>
    float canSkipTime = 0.0f;
    /// <summary>
    /// Camera settings captured by StoreCameraView in StartNarrative and handed back to
    /// SetCameraTarget in ChatBoxFinished.
    /// </summary>
    Vector3 camView;
    float minSpeed, maxSpeed, zoom, zoomSpeed;
    bool follow, follow_Y;

    /// <summary>
    /// NPCDragPos and NPCOutPos are local to this trigger through TransformPoint. The NPC is
    /// dropped at the first when blinking in and moved to the far-off second after blinking out,
    /// and ButtonPromptPos is the prompt offset passed to WorldToUICameraLocal.
    /// </summary>
    public Vector3 NPCDragPos = new Vector3(0.5f, 2.0f), NPCOutPos = new Vector3(-1000.0f, 0.0f), ButtonPromptPos = new Vector3(0.5f, 2.5f, -0.1f);
    /// <summary>
    /// Inspector switches. For example, allowMultipleUse lets the conversation start again after
    /// doneOnce is set, multiState loads and advances saved stages, and setChatBoxPosition picks
    /// per-line or default box placement.
    /// </summary>
    public bool findNPCWithTag = false, allowMultipleUse = true, requireNPCInTrigger = true, blipIn = false, blipOut = false, multiState = false, centreCamera = false, facingUpdate = false, chatBoxOpen = false, setChatBoxPosition = true, letterbox = true;
    /// <summary>
    /// Runtime flags. isWriting means a conversation is in progress, displayedLine means the
    /// current line is fully shown, and waitingForExternalMoveOn pauses Read until ExternalMoveOn
    /// or SetToStage resumes the dialogue.
    /// </summary>
    bool waitingForExternalMoveOn = false, interactBusy = false, waitingForCameraPan = false, playerFindingLocation = false, checkingItem = false, showButton = true, isWriting = false, displayedLine = false, doneOnce = false, enabledForStart = false, NPCMoving = false, playerInRange = false, playerIn = false, enteredThisFrame = false, displayedName = false, canPlayerInteract = true;

    public Vector2 centreCameraOffset = Vector2.zero;
    /// <summary>
    /// Default chat box placement, used when the current event has no chatBoxInfos entry for the
    /// line being shown.
    /// </summary>
    public CinematicNarrative.ChatBoxInfo chatBoxInfo = new CinematicNarrative.ChatBoxInfo(new Vector2(2.0f, 1.0f), true, true);

    /// <summary>
    /// Values are cast to int to index narrativeEvents, so the list needs one entry per state in
    /// this order; Locked is index 4, which MoveOn reads directly.
    /// </summary>
    public enum NarrativeState { Initial, Given, Complete, Finished, Locked};
    /// <summary>
    /// CheckRequirement never passes for Coins, passes Memory when the overall chip count reaches
    /// requiredItemCount, and needs questItemName in the player inventory for Item.
    /// </summary>
    public enum RequirementType { Item, Coins, Memory };
    /// <summary>
    /// RequirementBeginning (0) is checked in StartNarrative and can advance the stage before any
    /// line is shown; End advances the stage in MoveOn after the last line, and only for multiState
    /// narratives.
    /// </summary>
    public enum ProgressStateUpon { RequirementBeginning, End, None };
    /// <summary>
    /// One stage of the conversation. Its per-line lists are indexed by lineNumber, and a list
    /// shorter than the line count counts as false or unset for the missing lines.
    /// </summary>
    [System.Serializable]
    public class NarrativeEvent
    {
        /// <summary>
        /// Started whenever the narrative enters this stage, from Start, ForceProgressState,
        /// SetToStage and every advance path.
        /// </summary>
        public CinematicManager cinematicOnEnterState = null;
        /// <summary>
        /// When this stage's conversation ends, unlockedNarrative is taken out of Locked and
        /// setNarrative is sent to setNarrativeStage through SetToStage.
        /// </summary>
        public SideNarrative unlockedNarrative = null;
        public SideNarrative setNarrative = null;
        public ObjectDispenser rewardDispenser = null;
        public LoadNewLevel endLevelCall = null;
        /// <summary>
        /// animations plays a clip at a given line after the talk animation is chosen, and
        /// talkAnimations overrides the talk clip for that line.
        /// </summary>
        public List<string> animations = new List<string>(), talkAnimations = new List<string>();
        /// <summary>
        /// A non-null entry at an index starts that cinematic when MoveOn reaches that line. If
        /// there is no text for that line, the dialogue waits for ExternalMoveOn.
        /// </summary>
        public List<CinematicManager> cinematics = new List<CinematicManager>();
        public List<CinematicNarrative.ChatBoxInfo> chatBoxInfos = new List<CinematicNarrative.ChatBoxInfo>();
        /// <summary>
        /// questions marks lines that show a yes button; cantSkip marks lines that ignore the skip
        /// input; noText marks lines that hide the chat box and wait for an external move on.
        /// </summary>
        public List<bool> questions = new List<bool>();
        public List<bool> cantSkip = new List<bool>();
        public List<bool> noText = new List<bool>();
        /// <summary>
        /// Quest ids. SetupQuestInfo prefixes them with the level name unless they already begin
        /// with "Gen", and only index 0 gives the notification title.
        /// </summary>
        public List<string> questsToStart = new List<string>();
        public List<string> questsToComplete = new List<string>();
        public RequirementType requiredCheckType = RequirementType.Item;
        /// <summary>
        /// Compared as an int elsewhere, where 0 means RequirementBeginning.
        /// </summary>
        public ProgressStateUpon progessionState = ProgressStateUpon.RequirementBeginning;
        /// <summary>
        /// changeIdleAnim and changeTalkAnim replace the component's default idle and talk clips
        /// while this stage is current, and giveItemAnimation plays as the reward is handed over.
        /// </summary>
        public string questItemName = string.Empty, changeIdleAnim = string.Empty, changeTalkAnim = string.Empty, giveItemAnimation = string.Empty;
        public Transform reward = null;
        /// <summary>
        /// Not read in this class; reward placement uses the player position instead.
        /// </summary>
        public Vector3 rewardLocation = Vector3.zero;
        /// <summary>
        /// A non-zero value replaces playerTalkDestinationOffset for where the player stands during
        /// this stage.
        /// </summary>
        public float overwritePlayerOffset = 0.0f;
        /// <summary>
        /// rewardIndex is compared with lineNumber after MoveOn increments it, so 1 gives the
        /// reward as the first line is closed. eventNumber 0 means the stage has no dialogue lines.
        /// </summary>
        public int rewardIndex = 0, eventNumber = 0, requiredItemCount = 0, setNarrativeStage = 0;
        /// <summary>
        /// With an Item requirement, the quest item is removed from the inventory on success only
        /// when this is set.
        /// </summary>
        public bool takeItem = true;
        /// <summary>
        /// Filled only through SetupQuestInfo's out arguments and exposed by the properties below
        /// for the notifications in MoveOn.
        /// </summary>
        bool startMainQuest = false, completeMainQuest = false;
        string startQuestDisplay = string.Empty, completeQuestDisplay = string.Empty;

        /// <summary>
        /// uninteractable hides the prompt and blocks starting. doNotSaveStage skips the save write
        /// on entering this stage. callNextStage, on the stage just finished, runs the next stage
        /// at once without closing the conversation.
        /// </summary>
        public bool automaticallySpeak = false, uninteractable = false, giveReward = false, showing = false, showChatBoxInfos = false, showTalkAnimations = false, showAnims = false, showAudio = false, showCines = false, showQuestions = false, showCantSkips = false, showNoText = false, doNotSaveStage = false, doNotFacePlayer = false, dontReturnCamera = false, doNotRequireInventoryScreen = false, callNextStage = false, newQuest = false;
        public bool StartMainQuest { get { return startMainQuest; } set { startMainQuest = value; }}
        public bool CompleteMainQuest { get { return completeMainQuest; } set { completeMainQuest = value; }}
        public string StartQuestDisplay { get { return startQuestDisplay; } set { startQuestDisplay = value; }}
        public string CompleteQuestDisplay { get { return completeQuestDisplay; } set { completeQuestDisplay = value; }}

        /// <summary>
        /// Turns level-local quest ids into full ids and caches the display title and main-quest
        /// flag of the first quest in each list; for example "FindKey" in level "Forest" becomes
        /// "Forest_FindKey", and "Gen2Intro" stays as it is.
        /// </summary>
        public void SetupQuestInfo(MapManager mapScript)
        {
            for (int i = 0; i < questsToStart.Count; i++)
            {
                if (!questsToStart[i].StartsWith("Gen"))
                    questsToStart[i] = Application.loadedLevelName + "_" + questsToStart[i];
            }
            for (int i = 0; i < questsToComplete.Count; i++)
            {
                if (!questsToComplete[i].StartsWith("Gen"))
                    questsToComplete[i] = Application.loadedLevelName + "_" + questsToComplete[i];
            }

            // Only the first quest of each list is looked up, and the notifications in MoveOn show
            // just that one.
            if (questsToStart.Count > 0)
                mapScript.GetQuestTitleAndMain(questsToStart[0], out startQuestDisplay, out startMainQuest);
            if (questsToComplete.Count > 0)
                mapScript.GetQuestTitleAndMain(questsToComplete[0], out completeQuestDisplay, out completeMainQuest);
        }
    }
    /// <summary>
    /// Must hold at least as many entries as the highest NarrativeState reached, or currentEvent
    /// goes out of range.
    /// </summary>
    public List<NarrativeEvent> narrativeEvents = new List<NarrativeEvent>();
    /// <summary>
    /// Evaluated on every access, so after currentState changes it points at the new stage; code
    /// that reads reward fields before the state change is working on the stage being left.
    /// </summary>
    public NarrativeEvent currentEvent { get { return narrativeEvents[(int)currentState]; } }
    public NarrativeState currentState = NarrativeState.Initial;

    /// <summary>
    /// Advances exactly one stage from outside a conversation. The chip commit runs against the
    /// stage being left, and the save, idle animation and entry cinematic run against the stage
    /// being entered.
    /// </summary>
    public void ForceProgressState()
    {
        if (currentEvent.giveReward && currentEvent.reward != null)
        {
            if (currentEvent.reward.name.Contains("Chip"))
            {
                SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                chipSave.CommitSaves();
            }
        }
        // Plain increment with no wrap, so calling this from Locked moves past the last defined
        // state.
        currentState = currentState + 1;
        if (!currentEvent.doNotSaveStage)
            GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
        if (currentEvent.changeIdleAnim != string.Empty)
            PlayNPCAnimation(currentEvent.changeIdleAnim);
        if (currentEvent.cinematicOnEnterState != null)
            currentEvent.cinematicOnEnterState.StartCinematic();
    }

    /// <summary>
    /// Only a Locked narrative changes; any other state is kept, so repeated unlocks are harmless.
    /// </summary>
    public void Unlock()
    {
        if (currentState == NarrativeState.Locked)
            currentState = NarrativeState.Initial;
    }

    /// <summary>
    /// Jumps to stateNum only when that moves forward or the narrative is Locked; requests to go
    /// back or stay put are ignored.
    /// </summary>
    public void SetToStage(int stateNum)
    {
        if ((int)currentState < stateNum || currentState == NarrativeState.Locked)
        {
            // Outside a conversation that is waiting on an item pickup or cinematic, the stage
            // switches at once, with the same commit, animation, cinematic and save steps as a
            // normal advance.
            if (!waitingForExternalMoveOn)
            {
                if (currentEvent.giveReward && currentEvent.reward != null)
                {
                    if (currentEvent.reward.name.Contains("Chip"))
                    {
                        SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                        chipSave.CommitSaves();
                    }
                }
                currentState = (NarrativeState)stateNum;
                if (currentEvent.changeIdleAnim != string.Empty)
                    PlayNPCAnimation(currentEvent.changeIdleAnim);
                if (currentEvent.cinematicOnEnterState != null)
                    currentEvent.cinematicOnEnterState.StartCinematic();
                if (!currentEvent.doNotSaveStage)
                {
                    // saveName is empty if this runs before this object's Start, so it is built
                    // here with the same level-dash-name rule.
                    if (saveName == null || saveName == string.Empty)
                        saveName = Application.loadedLevelName + "-" + name;
                    GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                }
            }
            else
            {
                if (currentEvent.giveReward && currentEvent.reward != null)
                {
                    if (currentEvent.reward.name.Contains("Chip"))
                    {
                        SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                        chipSave.CommitSaves();
                    }
                }
                // During a paused conversation, the stage is only recorded, and the dialogue is
                // resumed so MoveOn can apply nextStageBeingSet when the conversation ends.
                nextStageBeingSet = stateNum;
                waitingForExternalMoveOn = false;
                MoveOn();
            }
        }
    }

    /// <summary>
    /// Turns on or off the per-frame flipping of the NPC toward the player in Update.
    /// </summary>
    public void UpdateFacing(bool doesFace)
    {
        facingUpdate = doesFace;
    }

    /// <summary>
    /// While true, the prompt is hidden and the conversation cannot start, because Update requires
    /// interactBusy to be false.
    /// </summary>
    public void TurnButtonInvisible(bool isTrue)
    {
        interactBusy = isTrue;
    }

    //Initial stuff for null references, etc.
    void Start()
    {
        // Built before any stage lookup so the multiState load below reads the right save key.
        saveName = Application.loadedLevelName + "-" + name;

        GetNPCAnimation();

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Keeps canPlayerInteract in step with the player controller, so the prompt hides whenever
        // the player may not interact.
        player.GetComponent<PlayerController>().CanInteractChange += InteractChange;

        GameObject gameInterface = GameObject.FindGameObjectWithTag("Interface");
        if (gameInterface)
        {
            ui = gameInterface.GetComponent<Interface>();
        }

        // The prompt child must exist, because the button is used without null checks in Update
        // and in DisplayedInputChanged.
        buttonTrans = transform.FindChild("button");
        button = buttonTrans.GetComponent<tk2dSpriteAnimator>();

        // Preloads the lines for the stage in the inspector; PlayerPositionFound loads them again
        // at conversation start in case the stage has changed.
        if (currentEvent.eventNumber != 0)
            words = gameObject.GetComponent<LoadNarrative>().Lines(Application.loadedLevelName, "Side", currentEvent.eventNumber);
        else
            words.Clear();


        if (requireNPCInTrigger && NPCTag == string.Empty && NPC == null)
        {
            Debug.LogWarning("Lamplight Warning: To have narrative require NPC in trigger, NPC tag needs to be specified");
        }
        // A multiState narrative replaces its inspector state with the saved stage under saveName,
        // passing the inspector state along with the key, and then applies that stage's idle
        // animation and entry cinematic.
        if (multiState)
        {
            if (currentState != NarrativeState.Initial && currentState != NarrativeState.Locked)
            {
                Debug.LogWarning("Lamplight Warning: This narrative was in the state " + currentState + "before loading in save data, it is likely this is incorrect and will lead to undesired behaviour.", gameObject);
            }
            int loadState = GameStats.stats.save.CheckNarrativeStage(saveName, (int)currentState);
            currentState = (NarrativeState)loadState;
            if (currentEvent.changeIdleAnim != string.Empty)
                PlayNPCAnimation(currentEvent.changeIdleAnim);
            if (currentEvent.cinematicOnEnterState != null)
                currentEvent.cinematicOnEnterState.StartCinematic();
        }
        if (letterDelay != 0.02f)
        {
            Debug.LogWarning("Lamplight Warning: The usual setting for letter delay is 0.02, this object has a value of " + letterDelay + ".", gameObject);
        }
        // Re-plays the prompt animation whenever the displayed input device changes; OnDestroy
        // removes this handler.
        GameInputManager.AttachToDisplayChange(DisplayedInputChanged);

        SetupQuests();

        // Called once directly so the prompt shows the right button name before any input change
        // happens.
        DisplayedInputChanged();
        //To deal with resetting
        GetResetID();
    }
    /// <summary>
    /// Prepares quest ids for every stage up front, so MoveOn's notifications can read the titles
    /// later; nothing is prepared if no MapManager-tagged object exists.
    /// </summary>
    void SetupQuests()
    {
        GameObject mapManager = GameObject.FindGameObjectWithTag("MapManager");
        if (mapManager)
        {
            MapManager mapScript = mapManager.GetComponent<MapManager>();
            for (int i = 0; i < narrativeEvents.Count; i++)
            {
                narrativeEvents[i].SetupQuestInfo(mapScript);
            }
        }
    }

    //Reading in dialogue, showing button, etc.
    void Update()
    {
        // The whole interaction and typing loop freezes while the game is paused or while the
        // inventory is open for an item check.
        if (!Pause.gamePaused && !checkingItem)
        {
            // An NPC that is present becomes startable again once no conversation is running;
            // PlayerPositionFound clears the flag when a conversation begins.
            if (NPC && !enabledForStart && !isWriting)
            {
                enabledForStart = true;
            }
            if (player && facingUpdate && enabledForStart && !currentEvent.doNotFacePlayer)
            {
                // FlipX is true when the player is to the left of the NPC, so the sprite faces the
                // player; bone NPCs are mirrored through a scale of -1 or 1 instead.
                if (NPCSprite)
                    NPCSprite.Sprite.FlipX = player.transform.position.x < NPC.position.x;
                else if (NPCBones)
                {
                    Vector3 newScale = NPC.localScale;
                    newScale.x = player.transform.position.x < NPC.position.x ? -1 : 1;
                    NPC.localScale = newScale;
                }
            }
            if (!isWriting)
            {
                playerInRange = playerDistanceCheck();
                // Besides range and the busy flags, the shared letterbox must be fully retracted
                // (lerpAmount at or below 0), so a new conversation cannot begin while bars from
                // another are still moving.
                if (enabledForStart && playerInRange && !interactBusy && !currentEvent.uninteractable && canPlayerInteract && CinematicLetterbox.lerpAmount <= 0.0f)
                {
                    if (NPC && showButton)
                    {
                        // The prompt is placed from the NPC's world position through the UI
                        // camera, using ButtonPromptPos as the offset.
                        buttonTrans.position = GameStats.stats.ui.WorldToUICameraLocal(NPC, new Vector2(0.0f, 0.5f), new Vector3[] { ButtonPromptPos })[0];
                        button.Sprite.color = Color.white;
                        if (!doneOnce || allowMultipleUse)
                            button.Play(GameInputManager.GetButtonName("Interact", true, false));
                    }
                    else
                    {
                        if (button.Sprite.color != Color.clear)
                            button.Sprite.color = Color.clear;
                    }
                    // Once the conversation has run and allowMultipleUse is off, the prompt stays
                    // visible but neither input nor auto-speak can start it again.
                    if (!doneOnce || allowMultipleUse)
                    {
                        // Starting by hand needs the interact input with the player on the ground.
                        if (GameInputManager.InteractInput && player.Grounded)
                            StartNarrative();
                        else if (currentEvent.automaticallySpeak)
                        {
                            if (!doneOnce || allowMultipleUse)
                            {
                                // enteredThisFrame is set on trigger entry and cleared only here,
                                // so an auto-speak stage starts once per entry rather than every
                                // frame the player stays in range.
                                if (enteredThisFrame)
                                {
                                    enteredThisFrame = false;
                                    StartNarrative();
                                }

                            }
                        }
                    }
                }
                else
                {
                    if (button.Sprite.color != Color.clear)
                        button.Sprite.color = Color.clear;
                }
            }
            else
            {
                if (!waitingForExternalMoveOn)
                    Read();
            }
        }
    }
    /// <summary>
    /// Runs each frame of a conversation in two phases: while displayedLine is false it types
    /// letters and handles skipping, and afterwards it waits for input to continue, answer or
    /// close.
    /// </summary>
    void Read()
    {
        bool shortcutting = false;
        if (!displayedLine)
        {
            if (GameInputManager.AnyInputDownThisFrame)
            {
                // Skip is allowed unless cantSkip has a true entry for this line, and it only acts
                // once the chat box has finished appearing.
                if (currentEvent.cantSkip.Count <= lineNumber || !currentEvent.cantSkip[lineNumber])
                {
                    if (chatBoxOpen)
                    {
                        // Skipping shows the whole line at once and brings in the continue buttons
                        // immediately, with the yes button added on question lines.
                        text = new string(letters);
                        displayedLine = true;
                        if (currentEvent.questions.Count > lineNumber && currentEvent.questions[lineNumber])
                        {
                            ui.EndButtonIn(true);
                            ui.YesButtonIn();
                        }
                        else
                        {
                            ui.EndButtonIn(false);
                        }
                        if (currentEvent.changeIdleAnim != string.Empty)
                            PlayNPCAnimation(currentEvent.changeIdleAnim);
                        else if (idleAnimation != string.Empty)
                            PlayNPCAnimation(idleAnimation);
                        // The talk loop and the talking animation stop on skip, just as they do
                        // when a line ends naturally.
                        LevelAudioManager.Delete(talkSoundIndex);
                        talkSoundIndex = -1;
                        ResetDelay();
                        shortcutting = true;
                    }
                }
            }
            // Catch-up loop: each pass adds letterDelay and reveals one letter until delay is no
            // longer negative. For example, with letterDelay 0.02 and delay at -0.05 after a long
            // frame, three letters appear and delay ends at 0.01.
            if (delay <= 0.0f)
            {
                do
                {
                    DelayWrap();
                    if (!AddNextLetter())
                        break;
                }
                while (delay < 0.0f);
                // Reached when the last character has been added, whether this frame or earlier;
                // the line then counts as displayed and the talk sound and animation stop.
                if (currentLetter == letters.Length)
                {
                    displayedLine = true;
                    if (currentEvent.changeIdleAnim != string.Empty)
                        PlayNPCAnimation(currentEvent.changeIdleAnim);
                    else if (idleAnimation != string.Empty)
                        PlayNPCAnimation(idleAnimation);
                    LevelAudioManager.Delete(talkSoundIndex);
                    talkSoundIndex = -1;
                    // The buttons are not shown here but in the other branch once this short
                    // countdown runs out.
                    canSkipTime = skipPenaltyTime / 10.0f;
                }
            }
            delay -= Time.deltaTime;
        }
        else
        {
            // Only counts down when the line finished naturally; a skipped line leaves canSkipTime
            // at zero, because its buttons were already shown.
            if (canSkipTime > 0.0f)
            {
                canSkipTime -= Time.deltaTime;
                if (canSkipTime <= 0.0f)
                {
                    // Same button choice as the skip path, so both ways of finishing a line end
                    // with the same prompts.
                    if (currentEvent.questions.Count > lineNumber && currentEvent.questions[lineNumber])
                    {
                        ui.EndButtonIn(true);
                        ui.YesButtonIn();
                    }
                    else
                    {
                        ui.EndButtonIn(false);
                    }
                }
            }
            else if (currentEvent.questions.Count > lineNumber && currentEvent.questions[lineNumber])
            {
                // On a question line, the cache input closes the whole conversation with the
                // camera restored, and the interact input continues to the next line.
                if (GameInputManager.CacheInput)
                    EndNarrative(true);
                else if (GameInputManager.InteractInput)
                {
                    LevelAudioManager.Delete(talkSoundIndex);
                    talkSoundIndex = -1;
                    MoveOn();
                }
            }
            else if (GameInputManager.CancelInput && !shortcutting && chatBoxOpen)
            {
                LevelAudioManager.Delete(talkSoundIndex);
                talkSoundIndex = -1;
                MoveOn();
            }
        }
        // Written every frame so the partial line appears in the chat box as letters are added.
        ui.writtenText = text;
    }
    /// <summary>
    /// Resumes dialogue that MoveOn paused on a reward pickup, a cinematic or a noText line.
    /// Passing true waits one frame before resuming.
    /// </summary>
    public void ExternalMoveOn(bool delay = false)
    {
        if (delay)
            StartCoroutine(DelayedExternalMoveOn());
        else
        {
            waitingForExternalMoveOn = false;
            MoveOn();
        }
    }
    IEnumerator DelayedExternalMoveOn()
    {
        // Yielding any non-wait value resumes the coroutine on the next frame.
        yield return false;
        waitingForExternalMoveOn = false;
        MoveOn();
    }
    /// <summary>
    /// Advances to the next line and decides what that line does: a reward, a level exit, a
    /// cinematic, a hidden-text pause or typed text. end stays true only when none of these keeps
    /// the conversation going, and then the stage wrap-up runs.
    /// </summary>
    void MoveOn()
    {
        text = string.Empty;
        // Incremented first, so every per-line check below refers to the line about to begin.
        lineNumber++;
        bool end = true;

        // The reward is given once, at the step where lineNumber has just become rewardIndex.
        if (currentEvent.giveReward && currentEvent.rewardIndex == lineNumber)
        {
            if (currentEvent.reward)
            {
                if (currentEvent.giveItemAnimation != string.Empty)
                {
                    // The NPC is turned toward the player before the give-item animation plays,
                    // even when facing updates are off.
                    if (NPCSprite)
                        NPCSprite.Sprite.FlipX = player.transform.position.x < NPC.position.x;
                    else if (NPCBones)
                    {
                        Vector3 newScale = NPC.localScale;
                        newScale.x = player.transform.position.x < NPC.position.x ? -1 : 1;
                        NPC.localScale = newScale;
                    }

                    PlayNPCAnimation(currentEvent.giveItemAnimation);
                }
                // A reward whose object name contains "Chip" has its save state set to 1 here, and
                // the commit happens later when the stage ends.
                if (currentEvent.reward.name.Contains("Chip"))
                {
                    SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                    if (chipSave)
                    {
                        chipSave.SetState(1);
                    }
                    else
                    {
                        Debug.LogError("Lamplight Error: This chip needs a save state script on it");
                    }
                }
                else
                {
                    Item itemPick = currentEvent.reward.GetComponent<Item>();
                    if (itemPick)
                    {
                        // An Item reward is picked up and the dialogue pauses until
                        // ExternalMoveOn; any other object is moved to 1.5 units above the player.
                        itemPick.PickUp();
                        waitingForExternalMoveOn = true;
                        end = false;
                    }
                    else
                        currentEvent.reward.position = player.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
                }
            }
            if (currentEvent.rewardDispenser)
                currentEvent.rewardDispenser.Dispense();
        }
        // The level exit is set up once lineNumber has passed both the cinematic list and the text
        // lines; for example, with 3 lines and 2 cinematics it fires when lineNumber reaches 3.
        if (currentEvent.endLevelCall != null && lineNumber >= currentEvent.cinematics.Count && lineNumber >= words.Count)
            currentEvent.endLevelCall.SetUpLevelExit();
        // A cinematic on this line keeps the conversation alive. If there is no text line left to
        // show with it, the box and buttons are cleared and the dialogue waits for an external
        // move on, though the cinematic may ask to keep the box.
        if (lineNumber < currentEvent.cinematics.Count && currentEvent.cinematics[lineNumber] != null)
        {
            end = false;
            //Keep camera still during chat text, or let it be pushed around
            if (lineNumber >= words.Count)
            {
                waitingForExternalMoveOn = true;
                if (!currentEvent.cinematics[lineNumber].ShowChatBoxAtStart())
                    ui.ChatBoxOut();
                ui.writtenText = string.Empty;
                ui.NameText = string.Empty;
                displayedName = false;
                displayedLine = false;
                ui.EndButtonOut();
                ui.YesButtonOut();
            }

            currentEvent.cinematics[lineNumber].StartCinematic();
        }
        // A noText line hides the chat box and waits without setting end to false, so whether the
        // conversation ends here depends on the checks above.
        if (lineNumber < currentEvent.noText.Count && currentEvent.noText[lineNumber])
        {
            waitingForExternalMoveOn = true;
            ui.ChatBoxOut();
            ui.writtenText = string.Empty;
            ui.NameText = string.Empty;
            displayedName = false;
            displayedLine = false;
            ui.EndButtonOut();
            ui.YesButtonOut();
        }
        else if (lineNumber < words.Count)
        {
            // Text remains, so the buttons are hidden and the chat box is brought in again;
            // WaitForPan starts typing once it has appeared.
            end = false;
            displayedLine = false;
            displayedName = false;
            ui.writtenText = string.Empty;
            ui.EndButtonOut();
            ui.YesButtonOut();
            isWriting = false;
            DecideOnChatBox();
        }

        // Wrap-up after the final line: commit chip saves, unlock or set linked narratives, post
        // quest notifications, and then apply any stage progression.
        if (end)
        {
            if (currentEvent.giveReward && currentEvent.reward != null)
            {
                if (currentEvent.reward.name.Contains("Chip"))
                {
                    SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                    chipSave.CommitSaves();
                }
            }
            if (currentEvent.unlockedNarrative)
            {
                currentEvent.unlockedNarrative.Unlock();
            }
            if (currentEvent.setNarrative)
            {
                currentEvent.setNarrative.SetToStage(currentEvent.setNarrativeStage);
            }
            //Get Info for quests
            GameObject mapManager = GameObject.FindGameObjectWithTag("MapManager");
            // Quest notifications need the MapManager; without one only a warning is logged and
            // stage progression still runs.
            if (mapManager)
            {
                MapManager mapScript = mapManager.GetComponent<MapManager>();
                if (currentEvent.newQuest)
                {
                    // A main quest also becomes the save's current primary quest before the
                    // notification is posted.
                    if (currentEvent.StartMainQuest)
                        GameStats.stats.save.currentPrimaryQuest = currentEvent.questsToStart[0];
                    UINotificationManager.NewNotification(currentEvent.StartMainQuest ? UINotificationManager.NotificationType.PrimaryQuest : UINotificationManager.NotificationType.Quest, currentEvent.StartQuestDisplay, currentEvent.questsToStart[0]);
                    if (currentEvent.questsToStart.Count > 0)
                        mapScript.SetNotificationsIcons(currentEvent.questsToStart.ToArray(), true);
                }
                // Completed quests get their map icons updated and a completion notification
                // titled from the first completed quest.
                if (currentEvent.questsToComplete.Count > 0)
                {
                    mapScript.SetNotificationsIcons(currentEvent.questsToComplete.ToArray(), false);
                    UINotificationManager.NewNotification(currentEvent.CompleteMainQuest ? UINotificationManager.NotificationType.PrimaryQuestComplete : UINotificationManager.NotificationType.QuestComplete, currentEvent.CompleteQuestDisplay, currentEvent.questsToComplete[0]);
                }
            }
            else
                Debug.LogWarning("Lamplight Warning: No Map Manager Found");
            // End-progression stages move on now. A pending SetToStage request wins, Locked wraps
            // to Initial, and any other state goes up by one.
            if (multiState && currentEvent.progessionState == ProgressStateUpon.End)
            {
                if (nextStageBeingSet > -1)
                {
                    currentState = (NarrativeState)nextStageBeingSet;
                    nextStageBeingSet = -1;
                }
                else if (currentState == NarrativeState.Locked)
                    currentState = NarrativeState.Initial;
                else
                    currentState += 1;
                if (currentEvent.changeIdleAnim != string.Empty)
                    PlayNPCAnimation(currentEvent.changeIdleAnim);

                if (!currentEvent.doNotSaveStage)
                    GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                // Entering a stage with an entry cinematic closes the conversation, keeping the
                // camera where it is if dontReturnCamera is set.
                if (currentEvent.cinematicOnEnterState != null)
                {
                    currentEvent.cinematicOnEnterState.StartCinematic();
                    EndNarrative(!currentEvent.dontReturnCamera);
                }
                else if ((int)currentState > 0 && narrativeEvents[(int)currentState - 1].callNextStage || (int)currentState == 0 && narrativeEvents[4].callNextStage)
                {
                    // The next stage starts straight away from its first line. If that stage's
                    // requirement is checked at the beginning and already met, it is advanced once
                    // more before PlayerPositionFound reloads the lines.
                    lineNumber = 0;
                    if ((int)currentEvent.progessionState == 0 && CheckRequirement())
                    {
                        if (currentState == NarrativeState.Locked)
                            currentState = NarrativeState.Initial;
                        else
                            currentState += 1;
                        if (currentEvent.changeIdleAnim != string.Empty)
                            PlayNPCAnimation(currentEvent.changeIdleAnim);

                        if (!currentEvent.doNotSaveStage)
                            GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                        if (currentEvent.cinematicOnEnterState != null)
                        {
                            currentEvent.cinematicOnEnterState.StartCinematic();
                        }
                        if (currentEvent.unlockedNarrative)
                        {
                            currentEvent.unlockedNarrative.Unlock();
                        }
                        if (currentEvent.setNarrative)
                        {
                            currentEvent.setNarrative.SetToStage(currentEvent.setNarrativeStage);
                        }
                    }
                    PlayerPositionFound();

                }
                else
                {
                    EndNarrative(true);
                }
            }
            else if (multiState && nextStageBeingSet > -1)
            {
                currentState = (NarrativeState)nextStageBeingSet;
                nextStageBeingSet = -1;
                EndNarrative(true);
            }
            else
            {
                EndNarrative(true);
            }
        }
    }
    /// <summary>
    /// Prepares the line at lineNumber. It restarts the talk loop at the NPC and picks a talk clip
    /// in priority order: per-line, then the stage override, then the component default. A per-line
    /// animation then plays on top, and the text is split into speaker name and letters.
    /// </summary>
    void GenerateNewLetters()
    {
        if (accent >= 0)
        {
            if (talkSoundIndex > -1)
                LevelAudioManager.Delete(talkSoundIndex);
            talkSoundIndex = LevelAudioManager.NPCTalkLoop(true, NPC.position, accent);
        }
        if (currentEvent.talkAnimations.Count > lineNumber && currentEvent.talkAnimations[lineNumber] != string.Empty)
            PlayNPCAnimation(currentEvent.talkAnimations[lineNumber]);
        else if (currentEvent.changeTalkAnim != string.Empty)
            PlayNPCAnimation(currentEvent.changeTalkAnim);
        else if (talkAnimation != string.Empty)
            PlayNPCAnimation(talkAnimation);
        if (lineNumber < currentEvent.animations.Count)
        {
            PlayNPCAnimation(currentEvent.animations[lineNumber]);
        }
        currentLetter = 0;
        // Only the parts before and after the first colon are used; for example "Guide: Hello"
        // gives the name "Guide" and the letters " Hello".
        string[] split = words[lineNumber].Split(':');
        if (split[0] != null)
        {
            // In any level other than Gen4Core2, once the save marks Gen4Core1 completed, a
            // speaker name containing "Search" is shown as "Search Hologram".
            if (Application.loadedLevelName != "Gen4Core2" && GameStats.stats.save.CheckLevelState("Gen4Core1") == GameStats.Levels.levelState.completed && split[0].Contains("Search"))
                split[0] = "Search Hologram";
        }
        ui.NameText = split[0];
        // A line with no colon is shown entirely as the name, and a single space is typed so the
        // line still has a length to finish on.
        if (split.Length > 1)
            letters = split[1].ToCharArray();
        else
        {
            letters = new char[1];
            letters[0] = ' ';
        }

    }
    /// <summary>
    /// Starts a line or a skip with one full letter gap, instead of adding to a negative leftover.
    /// </summary>
    void ResetDelay()
    {
        delay = letterDelay;
    }
    void DelayWrap()
    {
        delay += letterDelay;
    }
    /// <summary>
    /// Reveals one character and returns false once the line is used up, which ends the catch-up
    /// loop. Sentence-ending marks add 0.2 seconds and commas add 0.1, pausing the talk sound for
    /// the same time.
    /// </summary>
    bool AddNextLetter()
    {
        if (currentLetter < letters.Length)
        {
            switch (letters[currentLetter])
            {
                case '.':
                case '!':
                case '?':
                    delay += 0.2f;
                    LevelAudioManager.Pause(talkSoundIndex, 0.2f);
                    break;
                case ',':
                    delay += 0.1f;
                    LevelAudioManager.Pause(talkSoundIndex, 0.1f);
                    break;
                default:
                    break;
            }
            text += letters[currentLetter];
            currentLetter++;

            return true;
        }
        return false;
    }
    //Start narrative, pause stuff
    void StartNarrative()
    {
        // The conversation starts only when the point of the player's collider closest to this
        // trigger lies inside the trigger's bounds.
        if (!collider.bounds.Contains(player.collider.ClosestPointOnBounds(transform.position)))
        {
            Debug.Log("You just tried to cheat me you fucker");
            return;
        }
        // An auto-speaking stage forces the map closed, while starting by hand is refused whenever
        // the map is in any state other than Disabled.
        GameObject mapObj = GameObject.FindGameObjectWithTag("MapManager");
        if (mapObj)
        {
            MapManager mapScript = mapObj.GetComponent<MapManager>();
            if (currentEvent.automaticallySpeak)
                mapScript.ForceMapClose();
            else
            {
                if (mapScript.MapState != MapManager.MapStates.Disabled)
                    return;
            }
        }
        else
            Debug.LogWarning("Lamplight Warning: No Map Manager Found");
        GameObject hatCam = GameObject.FindGameObjectWithTag("CacheMarker");
        // The HatCam is hidden for the conversation in every level except the two named ones;
        // LetterBoxChange shows it again after the bars close.
        if (hatCam && Application.loadedLevelName != "Gen1Core1Narrative" && Application.loadedLevelName != "Gen1Core1NarrativeDemo")
        {
            hatCam.GetComponentInChildren<HatCam>().HideHatCam();
        }

        if (currentActiveNarrative == null)
        {
            // Claims the letterbox and restarts its coroutine by name, so a closing animation
            // still running is replaced by the opening one.
            LetterBoxCamera();
            StopCoroutine("LetterBoxChange");
            StartCoroutine("LetterBoxChange", true);
            currentActiveNarrative = this;
            if (centreCamera)
            {
                cameraStats = Camera.main.GetComponent<Cam>();
                // Stores the current camera view before re-targeting it to the NPC plus
                // centreCameraOffset. The very wide bounds stop the camera from being clamped away
                // from the NPC.
                cameraStats.StoreCameraView(out camView, out minSpeed, out maxSpeed, out zoom, out zoomSpeed, out follow, out follow_Y, out bounds);
                cameraStats.SetCameraTarget(new Vector3(NPC.position.x + centreCameraOffset.x, NPC.position.y + centreCameraOffset.y, -10.0f), 5.0f, 18.0f, centreCameraZoom > 0.0f ? centreCameraZoom : 12.0f, new CameraBounds(2000.0f, -2000.0f, -2000.0f, 2000.0f), gameObject);
            }
            NPCScript npc = NPC.GetComponent<NPCScript>();
            if (npc)
            {
                npc.SpeakingTo(true);
            }
            // A beginning requirement that passes advances the stage before the first line. An
            // Item requirement needing the inventory screen returns false and sets checkingItem,
            // so the walk below ends by opening the inventory instead.
            if ((int)currentEvent.progessionState == 0 && CheckRequirement())
            {
                if (currentEvent.giveReward && currentEvent.reward != null)
                {
                    if (currentEvent.reward.name.Contains("Chip"))
                    {
                        SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                        chipSave.CommitSaves();
                    }
                }
                // Same advance as ForceProgressState, except that Locked wraps back to Initial and
                // linked narratives are unlocked or set.
                if (currentState == NarrativeState.Locked)
                    currentState = NarrativeState.Initial;
                else
                    currentState += 1;
                if (currentEvent.changeIdleAnim != string.Empty)
                    PlayNPCAnimation(currentEvent.changeIdleAnim);
                if (!currentEvent.doNotSaveStage)
                    GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                if (currentEvent.unlockedNarrative)
                {
                    currentEvent.unlockedNarrative.Unlock();
                }
                if (currentEvent.setNarrative)
                {
                    currentEvent.setNarrative.SetToStage(currentEvent.setNarrativeStage);
                }
                if (currentEvent.cinematicOnEnterState != null)
                {
                    currentEvent.cinematicOnEnterState.StartCinematic();
                }
                else if ((int)currentState > 0 && narrativeEvents[(int)currentState - 1].callNextStage)
                {
                    lineNumber = 0;
                    if ((int)currentEvent.progessionState == 0 && CheckRequirement())
                    {
                        if (currentEvent.giveReward && currentEvent.reward != null)
                        {
                            if (currentEvent.reward.name.Contains("Chip"))
                            {
                                SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                                chipSave.CommitSaves();
                            }
                        }
                        if (currentState == NarrativeState.Locked)
                            currentState = NarrativeState.Initial;
                        else
                            currentState += 1;
                        if (currentEvent.changeIdleAnim != string.Empty)
                            PlayNPCAnimation(currentEvent.changeIdleAnim);

                        if (!currentEvent.doNotSaveStage)
                            GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                        if (currentEvent.cinematicOnEnterState != null)
                        {
                            currentEvent.cinematicOnEnterState.StartCinematic();
                        }
                        if (currentEvent.unlockedNarrative)
                        {
                            currentEvent.unlockedNarrative.Unlock();
                        }
                        if (currentEvent.setNarrative)
                        {
                            currentEvent.setNarrative.SetToStage(currentEvent.setNarrativeStage);
                        }
                    }
                    if (!checkingItem)
                        PlayerPositionFound();
                }
            }
            // Input is locked briefly while the coroutine drives the player toward the talking
            // spot.
            player.LockInput(0.04f, true);
            StartCoroutine("MovePlayerToTargetPoint");
        }
    }
    /// <summary>
    /// Walks the player by fake input to x = NPC x + offset; for example, an NPC at x 10 with
    /// offset 2 stops the player at x 12. The player then faces the NPC, and the conversation or
    /// the item selection begins.
    /// </summary>
    IEnumerator MovePlayerToTargetPoint()
    {
        playerFindingLocation = true;
        Transform playerTrans = player.transform;

        float offset = currentEvent.overwritePlayerOffset != 0.0f ? currentEvent.overwritePlayerOffset : playerTalkDestinationOffset;
        // The movement code is given the exact target x, so the Approximately check in the loop
        // can be met instead of the player overshooting back and forth.
        player.characterMovement.mimicMovementXPoint = NPC.position.x + offset;
        while (!Mathf.Approximately(playerTrans.position.x, NPC.position.x + offset))
        {
            if (playerTrans.position.x < NPC.position.x + offset)
                player.SetInput(false, false, true, false, false, false);
            if (playerTrans.position.x > NPC.position.x + offset)
                player.SetInput(false, true, false, false, false, false);
            yield return false;
        }
        player.characterMovement.mimicMovementXPoint = null;
        // Faces right when the NPC is at or to the right of the player.
        player.FacingRight = NPC.position.x - playerTrans.position.x >= 0.0f;
        playerFindingLocation = false;
        if (!checkingItem)
            PlayerPositionFound();
        else
            OpenInventory();
    }
    /// <summary>
    /// Resets the dialogue state and loads the current stage's lines, then either opens the chat
    /// box or, for a noText first line or a stage with no lines, goes straight to MoveOn.
    /// </summary>
    void PlayerPositionFound()
    {
        waitingForCameraPan = true;
        showButton = false;
        chatBoxOpen = false;
        isWriting = false;
        // Marks the conversation as used, which blocks later starts unless allowMultipleUse is set
        // or DoReset clears it.
        doneOnce = true;
        text = string.Empty;
        displayedLine = false;
        displayedName = false;
        enabledForStart = false;
        ui.writtenText = string.Empty;
        if (currentEvent.eventNumber != 0)
        {
            words = gameObject.GetComponent<LoadNarrative>().Lines(Application.loadedLevelName, "Side", currentEvent.eventNumber);
            if (currentEvent.noText.Count > 0 && currentEvent.noText[0])
                MoveOn();
            else
                DecideOnChatBox();
        }
        else
        {
            words.Clear();
            MoveOn();
        }
    }
    /// <summary>
    /// One-shot handler for the chat box finishing its entrance. It unsubscribes itself, marks the
    /// box open and writing, and starts typing unless the line is noText.
    /// </summary>
    void WaitForPan()
    {
        ui.OnChatBoxAppear -= WaitForPan;
        chatBoxOpen = true;
        isWriting = true;
        waitingForCameraPan = false;
        ResetDelay();
        if (currentEvent.noText.Count <= lineNumber || !currentEvent.noText[lineNumber])
            GenerateNewLetters();
    }
    /// <summary>
    /// Takes ownership of the shared letterbox, so any other owner's LetterBoxChange loop stops. It
    /// clears notifications and creates the shared text camera and blind references once.
    /// </summary>
    void LetterBoxCamera()
    {
        CinematicLetterbox.ControllingObject = this;
        UINotificationManager.ClearNotifications();

        if (!blind1 || !blind2)
        {
            if (!CinematicLetterbox.textCam && letterBoxCamera)
            {
                CinematicLetterbox.textCam = (GameObject)Instantiate(letterBoxCamera, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity);
            }
            blind1 = CinematicLetterbox.textCam.transform.FindChild("Blind1");
            blind2 = CinematicLetterbox.textCam.transform.FindChild("Blind2");
        }
    }
    /// <summary>
    /// Moves the bars between local y ±18.5 (off screen) and ±15.5 (shown). lerpAmount changes by
    /// twice the fixed timestep each frame, so with a 0.02 timestep it changes by 0.04 and a full
    /// move takes 25 frames; Vector3.Lerp clamps any overshoot.
    /// </summary>
    IEnumerator LetterBoxChange(bool open)
    {
        if (open)
        {
            // The loop gives up as soon as another object takes ownership, leaving the bars
            // wherever that owner drives them.
            while (CinematicLetterbox.ControllingObject == this && CinematicLetterbox.lerpAmount < 1)
            {
                CinematicLetterbox.lerpAmount += Time.fixedDeltaTime * 2;
                blind1.localPosition = Vector3.Lerp(new Vector3(0.0f, 18.5f, 2.0f), new Vector3(0.0f, 15.5f, 2.0f), CinematicLetterbox.lerpAmount);
                blind2.localPosition = Vector3.Lerp(new Vector3(0.0f, -18.5f, 2.0f), new Vector3(0.0f, -15.5f, 2.0f), CinematicLetterbox.lerpAmount);
                yield return false;
            }
        }
        else
        {
            while (CinematicLetterbox.ControllingObject == this && CinematicLetterbox.lerpAmount > 0)
            {
                CinematicLetterbox.lerpAmount -= Time.fixedDeltaTime * 2;
                blind1.localPosition = Vector3.Lerp(new Vector3(0.0f, 18.5f, 2.0f), new Vector3(0.0f, 15.5f, 2.0f), CinematicLetterbox.lerpAmount);
                blind2.localPosition = Vector3.Lerp(new Vector3(0.0f, -18.5f, 2.0f), new Vector3(0.0f, -15.5f, 2.0f), CinematicLetterbox.lerpAmount);
                // No yield once fully closed, so the HatCam is restored in the same frame the bars
                // finish.
                if (CinematicLetterbox.lerpAmount > 0.0f)
                    yield return false;
            }
            if (CinematicLetterbox.ControllingObject == this)
            {
                GameObject hatCam = GameObject.FindGameObjectWithTag("CacheMarker");
                if (hatCam && Application.loadedLevelName != "Gen1Core1Narrative" && Application.loadedLevelName != "Gen1Core1NarrativeDemo")
                {
                    hatCam.GetComponentInChildren<HatCam>().ShowHatCam();
                }
            }
        }
    }
    //Ending, restoring camera focus
    void EndNarrative(bool returnCamera)
    {
        LevelAudioManager.Delete(talkSoundIndex);
        talkSoundIndex = -1;
        isWriting = false;
        lineNumber = 0;
        waitingForExternalMoveOn = false;
        // Removes a pending chat-box handler, so a box still appearing after the conversation
        // closes does not start typing.
        ui.OnChatBoxAppear -= WaitForPan;
        NPCScript npc = NPC.GetComponent<NPCScript>();
        if (npc)
        {
            npc.SpeakingTo(false);
        }
        // Tests whether any narrative is active. Restoring a centred camera waits for the chat box
        // to disappear first, while other cases unlock input and close the bars at once.
        if (currentActiveNarrative)
        {
            if (returnCamera && centreCamera)
            {
                if (ui.ChatBoxDisplayed)
                    ui.OnChatBoxDisappear += ChatBoxFinished;
                else
                    ChatBoxFinished();
            }
            else
            {
                player.LockInput(0.02f, false);
                LetterBoxCamera();
                StopCoroutine("LetterBoxChange");
                StartCoroutine("LetterBoxChange", false);
            }
        }
        if (currentActiveNarrative == this)
        {
            currentActiveNarrative = null;
        }
        ui.ChatBoxOut();
        ui.writtenText = string.Empty;
        ui.NameText = string.Empty;
        displayedName = false;
        displayedLine = false;
        showButton = true;
        ui.EndButtonOut();
        ui.YesButtonOut();
    }
    /// <summary>
    /// Runs once the chat box has gone, or straight away if it was not showing. It unsubscribes,
    /// unlocks input, puts back the camera stored in StartNarrative and closes the letterbox.
    /// </summary>
    void ChatBoxFinished()
    {
        ui.OnChatBoxDisappear -= ChatBoxFinished;
        player.LockInput(0.02f, false);
        cameraStats.SetCameraTarget(camView, minSpeed, maxSpeed, zoom, zoomSpeed, follow, follow_Y, bounds, gameObject);
        LetterBoxCamera();
        StopCoroutine("LetterBoxChange");
        StartCoroutine("LetterBoxChange", false);
    }
    //Chatbox stuff
    void DecideOnChatBox()
    {
        waitingForCameraPan = true;
        if (button.Sprite.color != Color.clear)
            button.Sprite.color = Color.clear;
        if (setChatBoxPosition)
        {
            if (currentEvent.chatBoxInfos.Count > lineNumber)
                ui.ChatBoxIn(currentEvent.chatBoxInfos[lineNumber].useTalker ? NPC : null, currentEvent.chatBoxInfos[lineNumber].position, currentEvent.chatBoxInfos[lineNumber].boxRight);
            else
                ui.ChatBoxIn(chatBoxInfo.useTalker ? NPC : null, chatBoxInfo.position, chatBoxInfo.boxRight);
        }
        else
            ui.ChatBoxIn(NPC, new Vector2(2.0f, 1.0f));
        ui.OnChatBoxAppear += WaitForPan;
    }

    //Checkings
    bool CheckRequirement()
    {
        bool pass = false;
        switch (currentEvent.requiredCheckType)
        {
            case RequirementType.Coins:
                break;
            case RequirementType.Memory:
                if (GameStats.stats.OverallChipCount() >= currentEvent.requiredItemCount)
                    pass = true;
                break;
            case RequirementType.Item:
                    PlayerInventory playerInv = player.GetComponent<PlayerInventory>();
                    bool hasItem = playerInv.CheckItem(currentEvent.questItemName);
                    if (hasItem)
                    {
                        if (currentEvent.doNotRequireInventoryScreen)
                        {
                            pass = true;
                            if (currentEvent.takeItem)
                                playerInv.TakeItem(currentEvent.questItemName);
                        }
                        else
                            checkingItem = true;
                    }
                break;
        }
        return pass;
    }
    /// <summary>
    /// Asks the map to open item selection for the quest item, passing this so the result can come
    /// back; ItemLocated acts only while checkingItem is set.
    /// </summary>
    void OpenInventory()
    {
        GameObject mapObj = GameObject.FindGameObjectWithTag("MapManager");
        if (mapObj)
        {
            MapManager mapScript = mapObj.GetComponent<MapManager>();
            mapScript.RequireItemSelect(currentEvent.questItemName, this);
        }
    }
    /// <summary>
    /// Result of the inventory item check. On success it takes the item if required, advances the
    /// stage as StartNarrative does, and starts the conversation; on failure it closes. Either way
    /// checkingItem is cleared afterwards.
    /// </summary>
    public void ItemLocated(bool pass)
    {
        if (checkingItem)
        {
            if (pass)
            {
                if (currentEvent.takeItem)
                {
                    PlayerInventory playerInv = player.GetComponent<PlayerInventory>();
                    playerInv.TakeItem(currentEvent.questItemName);
                }
              
                if (currentEvent.giveReward && currentEvent.reward != null)
                {
                    if (currentEvent.reward.name.Contains("Chip"))
                    {
                        SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                        chipSave.CommitSaves();
                    }
                }
                if (currentState == NarrativeState.Locked)
                    currentState = NarrativeState.Initial;
                else
                    currentState += 1;
                if (currentEvent.changeIdleAnim != string.Empty)
                    PlayNPCAnimation(currentEvent.changeIdleAnim);

                if (!currentEvent.doNotSaveStage)
                    GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                if (currentEvent.unlockedNarrative)
                {
                    currentEvent.unlockedNarrative.Unlock();
                }
                if (currentEvent.setNarrative)
                {
                    currentEvent.setNarrative.SetToStage(currentEvent.setNarrativeStage);
                }
                if (currentEvent.cinematicOnEnterState != null)
                {
                    currentEvent.cinematicOnEnterState.StartCinematic();
                }
                else if ((int)currentState > 0 && narrativeEvents[(int)currentState - 1].callNextStage)
                {
                    lineNumber = 0;
                    if ((int)currentEvent.progessionState == 0 && CheckRequirement())
                    {
                        if (currentEvent.giveReward && currentEvent.reward != null)
                        {
                            if (currentEvent.reward.name.Contains("Chip"))
                            {
                                SaveStateScript chipSave = currentEvent.reward.GetComponent<SaveStateScript>();
                                chipSave.CommitSaves();
                            }
                        }
                        if (currentState == NarrativeState.Locked)
                            currentState = NarrativeState.Initial;
                        else
                            currentState += 1;
                        if (currentEvent.changeIdleAnim != string.Empty)
                            PlayNPCAnimation(currentEvent.changeIdleAnim);

                        if (!currentEvent.doNotSaveStage)
                            GameStats.stats.save.SetNarrativeStage(saveName, (int)currentState);
                        if (currentEvent.cinematicOnEnterState != null)
                        {
                            currentEvent.cinematicOnEnterState.StartCinematic();
                        }
                        if (currentEvent.unlockedNarrative)
                        {
                            currentEvent.unlockedNarrative.Unlock();
                        }
                        if (currentEvent.setNarrative)
                        {
                            currentEvent.setNarrative.SetToStage(currentEvent.setNarrativeStage);
                        }
                    }
                }
                // Runs while checkingItem is still true, which is cleared only after this call
                // returns.
                PlayerPositionFound();
            }
            else
            {
                Debug.Log("Closing");
                EndNarrative(true);
            }
            checkingItem = false;
        }
    }
    /// <summary>
    /// Scans for colliders within half this trigger's width, for cases where the player or NPC is
    /// already inside without a fresh trigger entry. It registers them as OnTriggerEnter would, but
    /// without the blink-in effects.
    /// </summary>
    public void CheckBounds()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, collider.bounds.size.x / 2.0f);
        int i = 0;
        while (i < hitColliders.Length)
        {
            if (hitColliders[i].tag == "Player")
            {
                playerIn = true;
                // Runs Start again when the lines for a non-zero eventNumber have not been loaded
                // yet.
                if (words.Count < 1 && currentEvent.eventNumber != 0)
                    Start();
                player = hitColliders[i].GetComponent<PlayerController>();
                if (!NPC && findNPCWithTag)
                    NPC = GameObject.FindGameObjectWithTag(NPCTag).transform;
                GetNPCAnimation();
            }
            if (requireNPCInTrigger)
            {
                if (hitColliders[i].tag == NPCTag || NPC == hitColliders[i].transform)
                {
                    enabledForStart = true;
                    NPC = hitColliders[i].transform;
                    GetNPCAnimation();
                }
            }
            i++;
        }
    }
    /// <summary>
    /// True only when both player and NPC are known, the player is inside the trigger, and they are
    /// at most buttonDisplayDistance apart.
    /// </summary>
    bool playerDistanceCheck()
    {
        bool inRange = false;
        if (player && NPC && playerIn && Vector3.Distance(player.transform.position, NPC.position) <= buttonDisplayDistance)
            inRange = true;

        return inRange;
    }
    /// <summary>
    /// Registers the player on entry, unless the conversation is used up and allowMultipleUse is
    /// off. It re-enables Update, hooks player death, finds the NPC by tag if needed, and may play
    /// the NPC's blink-in.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!doneOnce || allowMultipleUse)
        {
            if (other.tag == "Player")
            {
                enteredThisFrame = true;
                // PlayerExited disables this component. Unity still delivers trigger messages to a
                // disabled MonoBehaviour, so this line turns Update back on.
                enabled = true;
                playerIn = true;
                player = other.GetComponent<PlayerController>();
                player.GetComponent<PlayerMechanics>().DeathDelegate += PlayerDeath;
                if (!NPC && findNPCWithTag)
                    NPC = GameObject.FindGameObjectWithTag(NPCTag).transform;

                if (blipIn && !currentEvent.uninteractable)
                {
                    StopCoroutine("Out");
                    NPC.parent = null;
                    // An NPC not yet at its spot is moved there and plays SearchEnter; the In
                    // coroutine switches to SearchIdle after the clip's duration.
                    if (NPC.position != transform.TransformPoint(NPCDragPos))
                    {
                        StartCoroutine("In", GetClipDuration("SearchEnter"));
                        PlayNPCAnimation("SearchEnter");
                        if (NPCBones)
                        {
                            NPCBones.RegisterUserTriggerDelegate(AnimationTriggerDelegate);
                        }
                        NPC.position = transform.TransformPoint(NPCDragPos);
                        LevelAudioManager.Play("Rezzing In", 15.0f, NPC.position);
                    }
                    else if (NPCSprite && NPCSprite.CurrentClip == NPCSprite.GetClipByName("SearchExit") && blipIn)
                    {
                        // An NPC caught mid-exit reverses into the enter clip from the matching
                        // frame. For example, a 20-frame exit at frame 15 gives framesLeft 5, and
                        // the enter starts at frame 5 with In waiting for the other 15 frames.
                        int framesLeft = NPCSprite.CurrentClip.frames.Length - NPCSprite.CurrentFrame;
                        StartCoroutine("In", ((float)NPCSprite.CurrentClip.frames.Length - framesLeft) / NPCSprite.CurrentClip.fps);
                        PlayNPCAnimation("SearchEnter", framesLeft);
                    }
                    else if (NPCBones && blipIn)
                    {
                        SmoothMoves.AnimationStateSM animState = NPCBones.CurrentClip();
                        if (animState.name == "SearchExit")
                        {
                            int framesLeft = animState.totalFrames - animState.frameInt;
                            PlayNPCAnimation("SearchEnter", framesLeft);
                            StartCoroutine("In", GetClipDuration("SearchEnter") - framesLeft / animState.fps);
                            LevelAudioManager.Play("Rezzing In", 15.0f, NPC.position);
                        }
                    }
                }
            }
            // The NPC entering the trigger, by tag or as the known NPC transform, makes the
            // conversation startable and becomes the NPC used from then on.
            if (requireNPCInTrigger)
            {
                if (other.tag == NPCTag || NPC == other.transform)
                {
                    enabled = true;
                    enabledForStart = true;
                    NPC = other.transform;
                    GetNPCAnimation();
                }
            }

        }
    }
    /// <summary>
    /// Bone-animation event hook registered during blink-in; the "Enter" trigger switches to the
    /// idle clip and unhooks itself, so it fires once per blink-in.
    /// </summary>
    void AnimationTriggerDelegate(SmoothMoves.UserTriggerEvent newEvent)
    {
        if (newEvent.tag == "Enter")
        {
            PlayNPCAnimation("SearchIdle");
            NPCBones.UnregisterUserTriggerDelegate(AnimationTriggerDelegate);
        }
    }
    /// <summary>
    /// The player leaving is handled by PlayerExited, and the NPC leaving makes the conversation
    /// unstartable until it returns.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            PlayerExited();
        }
        if (requireNPCInTrigger)
        {
            if (other.tag == NPCTag || NPC == other.transform)
            {
                enabledForStart = false;
            }
        }
    }
    /// <summary>
    /// Death counts as leaving, but only while the player is registered as inside; this avoids a
    /// second exit after OnTriggerExit.
    /// </summary>
    void PlayerDeath()
    {
        if (playerIn)
            PlayerExited();
    }
    /// <summary>
    /// Unhooks the death handler and marks the player outside. Unless the current line is running a
    /// cinematic, it cancels any walk, box wait or typing, blinks the NPC out, disables the
    /// component and releases the active slot.
    /// </summary>
    void PlayerExited()
    {
        player.GetComponent<PlayerMechanics>().DeathDelegate -= PlayerDeath;
        playerIn = false;
        if (currentEvent.cinematics.Count <= lineNumber || currentEvent.cinematics[lineNumber] == null)
        {
            if (playerFindingLocation)
            {
                EndNarrative(true);
                StopCoroutine("MovePlayerToTargetPoint");
            }
            else if (waitingForCameraPan)
            {
                EndNarrative(true);
                StopCoroutine("DelayChatBoxForPan");
            }
            else if (isWriting)
            {
                EndNarrative(true);
            }
            if (blipOut && !currentEvent.uninteractable)
            {
                StopCoroutine("In");
                // Mirror of the blink-in reversal: an NPC still entering plays the exit from the
                // matching frame, otherwise the full exit plays and the NPC is moved away after a
                // fixed 1.67 seconds.
                if (NPCSprite && NPCSprite.CurrentClip == NPCSprite.GetClipByName("SearchEnter"))
                {
                    int framesLeft = NPCSprite.CurrentClip.frames.Length - NPCSprite.CurrentFrame;
                    StartCoroutine("Out", ((float)NPCSprite.CurrentClip.frames.Length - framesLeft) / NPCSprite.CurrentClip.fps);
                    PlayNPCAnimation("SearchExit", framesLeft);
                }
                else
                {
                    PlayNPCAnimation("SearchExit");
                    LevelAudioManager.Play("Rezzing In", 15.0f, NPC.position);
                    StartCoroutine("Out", 1.67f);
                }
            }
            enabled = false;
            button.Sprite.color = Color.clear;
            if (currentActiveNarrative == this)
            {
                currentActiveNarrative = null;
            }
        }
    }
    /// <summary>
    /// Caches whichever animator types the NPC carries; both may be null, in which case the helpers
    /// below only log warnings.
    /// </summary>
    void GetNPCAnimation()
    {
        if (NPC)
        {
            NPCBones = NPC.GetComponent<SmoothMoves.BoneAnimation>();
            NPCSprite = NPC.GetComponent<tk2dSpriteAnimator>();
        }
        else
            Debug.LogWarning("Lamplight Warning: No NPC found");
    }
    /// <summary>
    /// Clip length in seconds: sprite clips use frames divided by fps, bone clips use length times
    /// speed, and -1 is returned when the NPC has no animator.
    /// </summary>
    float GetClipDuration(string clipName)
    {
        if (NPCSprite)
        {
            tk2dSpriteAnimationClip clip = NPCSprite.GetClipByName(clipName);
            return clip.frames.Length / clip.fps;
        }
        else if (NPCBones)
        {
            SmoothMoves.AnimationStateSM clip = NPCBones[clipName];
            return clip.length * clip.speed;
        }
        else
        {
            Debug.LogWarning("Lamplight Warning: Nothing to animate");
            return -1;
        }
    }
    /// <summary>
    /// A sprite animator is restarted only when the requested clip differs from the current one;
    /// bone animations are played every time.
    /// </summary>
    void PlayNPCAnimation(string anim)
    {
        if (NPCSprite && NPCSprite.CurrentClip != NPCSprite.GetClipByName(anim))
        {
            NPCSprite.Stop();
            NPCSprite.Play(anim);
        }
        else if (NPCBones)
        {
            NPCBones.Play(anim);
        }
        else
            Debug.LogWarning("Lamplight Warning: Nothing to animate");
    }
    /// <summary>
    /// Same as above but starts at a frame index, which the blink reversals use to continue from
    /// the matching point.
    /// </summary>
    void PlayNPCAnimation(string anim, int frameTime)
    {
        if (NPCSprite && NPCSprite.CurrentClip != NPCSprite.GetClipByName(anim))
        {
            NPCSprite.Stop();
            NPCSprite.PlayFromFrame(anim, frameTime);
        }
        else if (NPCBones)
        {
            NPCBones.Play(anim);
            NPCBones.CurrentClip().frameInt = frameTime;
        }
        else
            Debug.LogWarning("Lamplight Warning: Nothing to animate");
    }
    /// <summary>
    /// Registers with the tagged LevelManager for side-narrative resets and keeps the returned id.
    /// A LevelManager-tagged object must exist, since its result is used without a check.
    /// </summary>
    void GetResetID()
    {
        resetID = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>().AddToList(gameObject, LevelManager.ResetType.SideNarrative);
        if (!solveObject)
            return;
        solveObject.solvedIDs.Add(resetID);
        solveObject.solvees.Add(this.gameObject);
    }
    /// <summary>
    /// Lets the conversation be started again from its first line; the stage itself is left as it
    /// is.
    /// </summary>
    public void DoReset()
    {
        lineNumber = 0;
        doneOnce = false;
    }

    /// <summary>
    /// Called through the player's CanInteractChange event; losing interaction hides the prompt at
    /// once, and Update keeps it hidden while canPlayerInteract is false.
    /// </summary>
    void InteractChange(bool canInteract)
    {
        canPlayerInteract = canInteract;
        if (!canInteract && button)
        {
            button.Sprite.color = Color.clear;
        }
    }
    /// <summary>
    /// Waits for the exit clip to play out, then parks the NPC at NPCOutPos relative to this
    /// trigger.
    /// </summary>
    IEnumerator Out(float wait)
    {
        yield return new WaitForSeconds(wait);
        NPC.position = transform.TransformPoint(NPCOutPos);
    }
    /// <summary>
    /// Switches to SearchIdle after the wait only if an enter clip is still playing, so a clip
    /// started in between is not overridden.
    /// </summary>
    IEnumerator In(float wait)
    {
        yield return new WaitForSeconds(wait);
        if (NPCSprite && NPCSprite.CurrentClip.name.Contains("Enter") || NPCBones && NPCBones.CurrentClip().name.Contains("Enter"))
            PlayNPCAnimation("SearchIdle");
    }
    /// <summary>
    /// Replays the prompt with the button name for the current input device.
    /// </summary>
    void DisplayedInputChanged()
    {
        button.Play(GameInputManager.GetButtonName("Interact", true, false));
    }
    /// <summary>
    /// Removes the display-change handler so the input manager does not call this after the object
    /// is destroyed.
    /// </summary>
    void OnDestroy()
    {
        GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
    }
}
