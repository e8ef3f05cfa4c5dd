/*
 * Runs the hub computer that lets a player standing in its trigger open a stage-select screen,
 * move between stages, and then open a stage's fast-travel map or leave the hub for that stage.
 * Start finds the screen's sprites and text, marks stages locked or open from the save data, and
 * hides the whole screen. Update reads input only while no screen transition is running. Each
 * state change goes through ChangeScreen: content fades out, the outlines shrink, ChangeMapState
 * applies the pending state, and then the outlines regrow and content fades back in.
 * ChangeCurrentlySelected keeps the highlighted stage, its outline and the info panel in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HubLevelSelect : MonoBehaviour {

    /// <summary>
    /// Starts as an empty array, so the scale loops in ChangeScreen and ChangingScreen do nothing
    /// until Start fills it from the "Static Outline Sprites" children.
    /// </summary>
    private tk2dSlicedSprite[] changingOutlineSprites = new tk2dSlicedSprite[0];
    /// <summary>
    /// Shared outline scale from 0 (closed) to 1 (open); every outline sprite is set to Vector2.one
    /// times this value.
    /// </summary>
    private float changingScreenOutlineLerp;
    private List<tk2dSprite> changingScreenSprites = new List<tk2dSprite>();
    private List<tk2dTextMesh> changingScreenTKTextMeshes = new List<tk2dTextMesh>();
    /// <summary>
    /// Current step of the screen transition; only None lets Update read input.
    /// </summary>
    private ChangingScreenStates changingScreenState = ChangingScreenStates.None;
    /// <summary>
    /// levelSelectState is the state shown now and newLevelSelectState is the target;
    /// ChangeMapState copies the target across once the outlines have closed.
    /// </summary>
    private LevelSelectState levelSelectState = LevelSelectState.Disabled;
    private LevelSelectState newLevelSelectState = LevelSelectState.Disabled;

    /// <summary>
    /// Set when any Player-tagged collider enters the trigger, and cleared when any one leaves it.
    /// </summary>
    private bool playerIn;
    /// <summary>
    /// Hub object whose currentGen decides whether this computer responds; it also supplies
    /// gen1Player and the inLevelSelect flag.
    /// </summary>
    public HubGenerationSelect level;
    public tk2dSprite yButton;
    public tk2dSprite dupeButton;
    /// <summary>
    /// Root of the screen; Update treats its camera being enabled as the screen being open.
    /// </summary>
    public tk2dCamera computerCamera;
    public HubGenerationSelect.Generation generation;
    private float lerpInVal;
    public List<LevelSelect> levelSelects;

    private tk2dSprite largeLevelIcon;
    private tk2dSprite largeLockIcon;
    private tk2dTextMesh levelNameText;
    private tk2dTextMesh gemsText;
    private tk2dTextMesh coinsText;
    private tk2dTextMesh itemText;
    private tk2dSprite itemIcon;
    private Renderer coinIcon;

    private tk2dTextMesh primaryQuestTitle;
    private tk2dTextMesh primaryQuestDesc;

    private tk2dSpriteAnimator moveButton;
    private tk2dSpriteAnimator selectButton;
    private tk2dSpriteAnimator cancelButton;

    private bool canPlayerInteract = true;
    private bool allowComputerExit = true;
    private bool allowComputerNavigate = true;

    /// <summary>
    /// Stage now highlighted; set to null when the screen is closed with Cancel.
    /// </summary>
    public LevelSelect currentLevelSelect = null;

    /// <summary>
    /// Seconds left before a directional input may move the highlight again.
    /// </summary>
    public float inputDelay = 0;

    /// <summary>
    /// Set by TurnOffComputerCamera so that a later ClosedMap does not reopen the select screen.
    /// </summary>
    private bool exitingLevel;

    /// <summary>
    /// Filled once in Start; players tagged later are not in this array.
    /// </summary>
    private GameObject[] players;
    
    private void Start() {
        ((PlayerController)level.gen1Player.GetComponent(typeof(PlayerController))).CanInteractChange += InteractChange;
        // Every display object is found by its path under the computer camera, so renaming a child
        // in the scene makes FindChild return null and the GetComponent call throw.
        levelNameText = ((tk2dTextMesh)computerCamera.transform.FindChild("Static Objects/Key/Level Title").GetComponent(typeof(tk2dTextMesh)));
        gemsText = ((tk2dTextMesh)computerCamera.transform.FindChild("Static Objects/Key/Gems").GetComponent(typeof(tk2dTextMesh)));
        coinsText = ((tk2dTextMesh)computerCamera.transform.FindChild("Static Objects/Key/Coins").GetComponent(typeof(tk2dTextMesh)));
        coinIcon = ((Renderer)computerCamera.transform.FindChild("Static Objects/Key/CoinIcon").GetComponent(typeof(Renderer)));
        itemText = ((tk2dTextMesh)computerCamera.transform.FindChild("Static Objects/Key/Item Text").GetComponent(typeof(tk2dTextMesh)));
        itemIcon = ((tk2dSprite)computerCamera.transform.FindChild("Static Objects/Key/Item Icon").GetComponent(typeof(tk2dSprite)));

        primaryQuestTitle = ((tk2dTextMesh)computerCamera.transform.FindChild("Static Objects/Key/Primary Quest Title").GetComponent(typeof(tk2dTextMesh)));
        primaryQuestDesc = ((tk2dTextMesh)computerCamera.transform.FindChild("Static Objects/Key/Primary Quest Description").GetComponent(typeof(tk2dTextMesh)));

        string questTitle = string.Empty;
        string questDesc = string.Empty;

        MapManager mapMan = GameObject.Find("Gen1Core1MapManager").GetComponent<MapManager>();

        mapMan.GetQuestTitleAndDescription(GameStats.stats.save.currentPrimaryQuest, out questTitle, out questDesc);
        // An empty quest id is replaced by the default quest before the area name below is built
        // from it.
        if (GameStats.stats.save.currentPrimaryQuest == string.Empty) {
            GameStats.stats.save.currentPrimaryQuest = "Gen1Core1_A_DEFAULT_PRIMARY_QUEST";
        }
        primaryQuestTitle.text = questTitle;
        // Remove(9) keeps the first nine characters of the quest id as the stage name, so
        // "Gen1Core1_A_DEFAULT_PRIMARY_QUEST" gives "Gen1Core1".
        primaryQuestDesc.text = questDesc + System.Environment.NewLine + System.Environment.NewLine + "Area: " + GameStats.stats.GetLevelDisplayName(GameStats.stats.save.currentPrimaryQuest.Remove(9));

        largeLevelIcon = ((tk2dSprite)computerCamera.transform.FindChild("Static Objects/Key/DisplayingIcon").GetComponent(typeof(tk2dSprite)));
        largeLockIcon = ((tk2dSprite)computerCamera.transform.FindChild("Static Objects/Key/LockIcon").GetComponent(typeof(tk2dSprite)));

        moveButton = ((tk2dSpriteAnimator)computerCamera.transform.FindChild("Static Objects/Controls/Arrow Button").GetComponent(typeof(tk2dSpriteAnimator)));
        selectButton = ((tk2dSpriteAnimator)computerCamera.transform.FindChild("Static Objects/Controls/Select Button").GetComponent(typeof(tk2dSpriteAnimator)));
        cancelButton = ((tk2dSpriteAnimator)computerCamera.transform.FindChild("Static Objects/Controls/Cancel Button").GetComponent(typeof(tk2dSpriteAnimator)));

        changingOutlineSprites = computerCamera.transform.FindChild("Static Outline Sprites").GetComponentsInChildren<tk2dSlicedSprite>();

        // Outlines start at zero scale, so the screen begins fully closed.
        for (int a = 0; a < changingOutlineSprites.Length; a++) {
            changingOutlineSprites[a].scale = Vector2.zero;
        }

        // The objects that fade during a transition are the children and grandchildren of "Static
        // Objects" and of the child named after this computer's generation.
        List<GameObject> objectsToAffect = GetChildrenAndGrandchildrenGameObjects(computerCamera.transform.FindChild("Static Objects"));
        objectsToAffect.AddRange(GetChildrenAndGrandchildrenGameObjects(computerCamera.transform.FindChild(generation.ToString())));

        // An object that has both a sprite and a text mesh goes only into the sprite list, so its
        // alpha changes once per frame.
        foreach (GameObject go in objectsToAffect) {
            if (go.GetComponent<tk2dSprite>()) {
                changingScreenSprites.Add(go.GetComponent<tk2dSprite>());
            }
            else if (go.GetComponent<tk2dTextMesh>()) {
                changingScreenTKTextMeshes.Add(go.GetComponent<tk2dTextMesh>());
            }
        }

        // All fading content starts fully transparent, which matches the closed outlines.
        foreach (tk2dSprite tksprt in changingScreenSprites) {
            tksprt.color = new Color(1, 1, 1, 0);
        }
        foreach (tk2dTextMesh tktxtms in changingScreenTKTextMeshes) {
            tktxtms.color = new Color(1, 1, 1, 0);
        }

        // Links each stage entry to its icon, lock and outline sprites and sets their locked look;
        // only stages with a save record, plus Gen4Core2, are linked here.
        for (int a = 0; a < levelSelects.Count; a++) {
            bool LevelCompleted = false;

            // Any record for the stage in levelsCompleted sets this flag, whatever that record's
            // state is.
            for (int x = 0; x < GameStats.stats.save.levelsCompleted.Count; x++) {
                if (GameStats.stats.save.levelsCompleted[x].levelName == levelSelects[a].levelName) {
                    LevelCompleted = true;
                }

            }

            // Gen4Core2 is looked up by its full name and skips the block below; its lock is
            // hidden only when its state is exactly unlocked.
            if (levelSelects[a].levelName == "Gen4Core2") {
                LevelCompleted = false;
                Transform childTransform = computerCamera.transform.FindChild(generation + "/" + levelSelects[a].levelName);

                levelSelects[a].icon = ((tk2dSprite)childTransform.GetComponent(typeof(tk2dSprite)));
                levelSelects[a].locked = ((tk2dSprite)childTransform.FindChild("Lock").GetComponent(typeof(tk2dSprite)));
                levelSelects[a].outline = ((tk2dSprite)childTransform.FindChild("Select").GetComponent(typeof(tk2dSprite)));

                levelSelects[a].locked.renderer.enabled = GameStats.stats.save.CheckLevelState("Gen4Core2") == GameStats.Levels.levelState.unlocked ? false : true;
            }

            if (LevelCompleted) {
                // Other stages are found by dropping the first four characters of the name, so
                // "Gen1Core1" maps to the child "Core1" under the generation object.
                Transform childTransform = computerCamera.transform.FindChild(generation + "/" + levelSelects[a].levelName.Remove(0, 4));

                levelSelects[a].icon = ((tk2dSprite)childTransform.GetComponent(typeof(tk2dSprite)));

                levelSelects[a].locked = ((tk2dSprite)childTransform.FindChild("Lock").GetComponent(typeof(tk2dSprite)));
                levelSelects[a].outline = ((tk2dSprite)childTransform.FindChild("Select").GetComponent(typeof(tk2dSprite)));

                List<tk2dSprite> selfAndLineSpriteComponents = new List<tk2dSprite>();

                // Only direct children named "Line" get their connector sprite swapped.
                for (int x = 0; x < childTransform.childCount; x++) {
                    if (childTransform.GetChild(x).name == "Line") {
                        selfAndLineSpriteComponents.Add(((tk2dSprite)childTransform.GetChild(x).GetComponent(typeof(tk2dSprite))));
                    }
                }

                // Unlocked and completed stages both show the open connector and hide the lock,
                // and locked stages show both the lock and the locked connector; any other state
                // leaves the sprites as they are in the scene.
                switch (GameStats.stats.save.CheckLevelState(levelSelects[a].levelName)) {
                    case GameStats.Levels.levelState.unlocked:
                    case GameStats.Levels.levelState.completed:
                        levelSelects[a].locked.renderer.enabled = false;

                        foreach (tk2dSprite s in selfAndLineSpriteComponents) {
                            s.SetSprite("HUB_LEVELSELECT_LINEUNLOCKED");
                        }

                        break;

                    case GameStats.Levels.levelState.locked:
                        levelSelects[a].locked.renderer.enabled = true;
                        foreach (tk2dSprite s in selfAndLineSpriteComponents) {
                            s.SetSprite("HUB_LEVELSELECT_LINELOCKED");
                        }

                        break;
                }

            }
        }

        // Display names are looked up for every entry, linked or not, because the info panel reads
        // them whenever a stage is highlighted.
        for (int a = 0; a < levelSelects.Count; a++) {
            levelSelects[a].displayedLevelName = GameStats.stats.GetLevelDisplayName(levelSelects[a].levelName);
        }
        players = GameObject.FindGameObjectsWithTag("Player");

        // Registers for prompt changes and runs the handler once now, so the button glyphs match
        // the current input display from the start.
        GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
        DisplayedInputChanged();
    }

    /// <summary>
    /// Gathers exactly the two levels below parent, without parent itself; deeper descendants are
    /// not included and so never fade.
    /// </summary>
    private List<GameObject> GetChildrenAndGrandchildrenGameObjects(Transform parent) {
        List<GameObject> objectList = new List<GameObject>();
        foreach (Transform child in parent) {
            objectList.Add(child.gameObject);
            foreach (Transform grandchild in child) {
                objectList.Add(grandchild.gameObject);
            }
        }
        return objectList;
    }

    /// <summary>
    /// Advances the transition one step per frame at a rate of 5 per second, so each fade or
    /// outline change takes about 0.2 s, which is about 12 frames at 60 fps. Clamping to 0..1 lets
    /// the exact equality checks that end each step succeed. The order is FadingObjectsOut,
    /// ClosingOutlines, ChangeMapState; for LevelSelect it continues with OpeningOutlines and
    /// FadingObjectsIn, then returns to None.
    /// </summary>
    private void ChangingScreen() {
        if (changingScreenState == ChangingScreenStates.FadingObjectsOut) {
            bool done = true;

            Color bufferColor = Color.white;
            for (int a = 0; a < changingScreenSprites.Count; a++) {
                bufferColor = changingScreenSprites[a].color;
                bufferColor.a = Mathf.Clamp(bufferColor.a - Time.deltaTime * 5, 0, 1);
                changingScreenSprites[a].color = bufferColor;
                // Every element is still faded; the done check only stops looking once it finds
                // one unfinished element.
                if (done) {
                    if (changingScreenSprites[a].color.a != 0) {
                        done = false;
                    }
                }
            }
            for (int a = 0; a < changingScreenTKTextMeshes.Count; a++) {
                bufferColor = changingScreenTKTextMeshes[a].color;
                bufferColor.a = Mathf.Clamp(bufferColor.a - Time.deltaTime * 5, 0, 1);
                changingScreenTKTextMeshes[a].color = bufferColor;
                if (done) {
                    if (changingScreenTKTextMeshes[a].color.a != 0) {
                        done = false;
                    }
                }
            }
            // The outlines start closing only after every sprite and text is fully transparent.
            if (done) {
                changingScreenState = ChangingScreenStates.ClosingOutlines;
            }
        }
        else if (changingScreenState == ChangingScreenStates.FadingObjectsIn) {
            bool done = true;

            Color bufferColor = Color.white;
            for (int a = 0; a < changingScreenSprites.Count; a++) {
                bufferColor = changingScreenSprites[a].color;
                bufferColor.a = Mathf.Clamp(bufferColor.a + Time.deltaTime * 5, 0, 1);
                changingScreenSprites[a].color = bufferColor;
                if (done) {
                    if (changingScreenSprites[a].color.a != 1) {
                        done = false;
                    }
                }
            }
            for (int a = 0; a < changingScreenTKTextMeshes.Count; a++) {
                bufferColor = changingScreenTKTextMeshes[a].color;
                bufferColor.a = Mathf.Clamp(bufferColor.a + Time.deltaTime * 5, 0, 1);
                changingScreenTKTextMeshes[a].color = bufferColor;
                if (done) {
                    if (changingScreenTKTextMeshes[a].color.a != 1) {
                        done = false;
                    }
                }
            }
            // Reaching None hands control back to the input handling in Update.
            if (done) {
                changingScreenState = ChangingScreenStates.None;
            }
        }
        else if (changingScreenState == ChangingScreenStates.ClosingOutlines) {
            changingScreenOutlineLerp = Mathf.Clamp(changingScreenOutlineLerp - Time.deltaTime * 5, 0, 1);

            for (int a = 0; a < changingOutlineSprites.Length; a++) {
                changingOutlineSprites[a].scale = (Vector2.one * changingScreenOutlineLerp);
            }
            // Once the outlines are closed, the pending state is applied, and ChangeMapState picks
            // the next transition step.
            if (changingScreenOutlineLerp == 0) {
                ChangeMapState();
            }
        }
        else if (changingScreenState == ChangingScreenStates.OpeningOutlines) {
            changingScreenOutlineLerp = Mathf.Clamp(changingScreenOutlineLerp + Time.deltaTime * 5, 0, 1);

            for (int a = 0; a < changingOutlineSprites.Length; a++) {
                changingOutlineSprites[a].scale = (Vector2.one * changingScreenOutlineLerp);
            }
            if (changingScreenOutlineLerp == 1) {
                changingScreenState = ChangingScreenStates.FadingObjectsIn;
            }
        }
    }

    /// <summary>
    /// For InMap, the stage's map manager is found by name, so "Gen1Core1" gives
    /// "Gen1Core1MapManager", and it takes over; the computer camera stays enabled and the
    /// transition stops. LevelSelect enables the camera and starts reopening the outlines. Disabled
    /// turns the camera off.
    /// </summary>
    private void ChangeMapState() {

        levelSelectState = newLevelSelectState;
        switch (levelSelectState) {
            case LevelSelectState.InMap:
                GameObject.Find(currentLevelSelect.levelName + "MapManager").GetComponent<MapManager>().OpenHUBFastTravel(this);
                changingScreenState = ChangingScreenStates.None;
                break;
            case LevelSelectState.LevelSelect:
                computerCamera.camera.enabled = true;
                changingScreenState = ChangingScreenStates.OpeningOutlines;
                break;
            case LevelSelectState.Disabled:
                computerCamera.camera.enabled = false;
                changingScreenState = ChangingScreenStates.None;
                break;
        }
    }
    /// <summary>
    /// Returns to stage select when called. Coming from InMap, content is already transparent and
    /// the outlines are at 0, so the fade-out and the close each finish in a single frame before
    /// the outlines reopen.
    /// </summary>
    public void ClosedMap() {
        if (!exitingLevel) {
            ChangeScreen(LevelSelectState.LevelSelect);
        }
    }
    /// <summary>
    /// Deactivates the computer camera's object, stops ClosedMap from reopening the screen, and
    /// starts the player blip-out coroutine.
    /// </summary>
    public void TurnOffComputerCamera() {
        computerCamera.gameObject.SetActive(false);
        exitingLevel = true;
        StartCoroutine("BlipOutPlayers");
    }
    /// <summary>
    /// From Disabled there is nothing to fade out, so everything is reset to closed and transparent
    /// and the new state applies at once. The outline value is zeroed afterwards so that
    /// OpeningOutlines grows the outlines from nothing. From any other state the full fade-out
    /// runs, and newState applies when it ends.
    /// </summary>
    private void ChangeScreen(LevelSelectState newState) {
        newLevelSelectState = newState;
        if (levelSelectState == LevelSelectState.Disabled) {
            for (int a = 0; a < changingOutlineSprites.Length; a++) {
                changingOutlineSprites[a].scale = Vector2.zero;
            }
            foreach (tk2dSprite tksprt in changingScreenSprites) {
                tksprt.color = new Color(1, 1, 1, 0);
            }
            foreach (tk2dTextMesh tktxtms in changingScreenTKTextMeshes) {
                tktxtms.color = new Color(1, 1, 1, 0);
            }
            ChangeMapState();
            changingScreenOutlineLerp = 0;
        }
        else {
            changingScreenState = ChangingScreenStates.FadingObjectsOut;
        }
    }

    private void Update() {
        if (GameStats.stats.Paused) {
            return;
        }
        // While a transition runs, all input is ignored.
        if (changingScreenState != ChangingScreenStates.None) {
            ChangingScreen();
        }
        else {

            if (playerIn) {
                if (level.currentGen == generation) {
                    // The prompt follows canPlayerInteract every frame, so it hides and reappears
                    // as interaction is switched off and on.
                    if (!yButton.renderer.enabled && (canPlayerInteract)) {
                        yButton.renderer.enabled = true;
                        // Element 0 of the returned positions places the prompt at a fixed offset
                        // from this object's parent.
                        yButton.transform.position = GameStats.stats.UI.WorldToUICameraLocal(transform.parent, new Vector3(-.75f, 2.5f, 0))[0];
                    }
                    else if (yButton.renderer.enabled && (!canPlayerInteract)) {
                        yButton.renderer.enabled = false;
                    }
                    // A disabled camera means the screen is closed, so Interact opens it; once the
                    // screen is open, Cancel, Select and the directions are read instead.
                    if (!computerCamera.camera.enabled) {
                        if (GameInputManager.InteractInput && canPlayerInteract) {

                            // Besides playerIn, at least one player must have the point of its
                            // collider nearest this trigger's centre inside the trigger's bounds;
                            // otherwise the press is ignored.
                            bool playerInBounds = false;
                            for (int a = 0; a < players.Length; a++) {
                                Bounds cachedBounds = collider.bounds;
                                if (cachedBounds.Contains(players[a].collider.ClosestPointOnBounds(collider.bounds.center))) {
                                    playerInBounds = true;
                                }
                            }
                            if (!playerInBounds) {
                                return;
                            }
                            level.inLevelSelect = true;
                            // Opening always highlights the first entry of levelSelects before the
                            // screen starts its transition.
                            currentLevelSelect = levelSelects[0];
                            ChangeCurrentlySelected(levelSelects[0].levelName);
                            ChangeScreen(LevelSelectState.LevelSelect);
                            foreach (GameObject go in players) {
                                go.GetComponent<PlayerController>().LockInput(.04f);
                            }

                            lerpInVal = 0;
                            PlayOpenSound();
                        }
                    }
                    else {
                        if (computerCamera.camera.enabled) {
                            if (GameInputManager.CancelInput && allowComputerExit) {
                                // Cancel is honoured only in LevelSelect, not while the
                                // fast-travel map is open.
                                if (levelSelectState == LevelSelectState.LevelSelect) {
                                    PlayCancelSound();
                                    // Closing clears inLevelSelect and currentLevelSelect; the
                                    // camera itself switches off only when the fade-out reaches
                                    // ChangeMapState.
                                    level.inLevelSelect = false;
                                    ChangeScreen(LevelSelectState.Disabled);
                                    foreach (GameObject go in players) {
                                        go.GetComponent<PlayerController>().LockInput(.02f, false);
                                    }
                                    currentLevelSelect = null;
                                    PlayCloseSound();
                                }

                            }
                            else if (GameInputManager.SelectInput && allowComputerNavigate) {
                                if (levelSelectState == LevelSelectState.LevelSelect) {
                                    // Gen4Core2 is entered directly, with no map step, when its
                                    // state is unlocked; the camera is turned off and exit and
                                    // navigation are blocked, so no further input acts on the
                                    // screen.
                                    if (currentLevelSelect.levelName == "Gen4Core2" && GameStats.stats.save.CheckLevelState("Gen4Core2") == GameStats.Levels.levelState.unlocked) {
                                        FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 1);
                                        computerCamera.camera.enabled = false;
                                        allowComputerExit = false;
                                        allowComputerNavigate = false;
                                        PlayCloseSound();
                                        GameStats.stats.lastScene = "Hub";
                                        GameStats.stats.EndLevel(Application.loadedLevelName, "Gen4Core2", false, true, false, 3);
                                        StartCoroutine("BlipOutPlayers");
                                    }

                                    // Only stages recorded in levelsCompleted as unlocked or
                                    // completed respond to Select. Locked or unrecorded stages do
                                    // nothing. Gen4Core2 is left to its own branch above.
                                    for (int a = 0; a < GameStats.stats.save.levelsCompleted.Count; a++) {
                                        if (GameStats.stats.save.levelsCompleted[a].levelName == currentLevelSelect.levelName && currentLevelSelect.levelName != "Gen4Core2") {
                                            if (GameStats.stats.save.levelsCompleted[a].state == GameStats.Levels.levelState.unlocked || GameStats.stats.save.levelsCompleted[a].state == GameStats.Levels.levelState.completed) {
                                                // A stage with an available fast-travel section
                                                // opens its map; otherwise the game fades out and
                                                // EndLevel is called with the chosen stage, blocking
                                                // input as in the Gen4Core2 branch.
                                                if (GameStats.stats.save.HasAvailableFastTravelSection(currentLevelSelect.levelName)) {
                                                    PlaySelectSound();
                                                    ChangeScreen(LevelSelectState.InMap);
                                                }
                                                else {
                                                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 1);
                                                    computerCamera.camera.enabled = false;
                                                    allowComputerExit = false;
                                                    allowComputerNavigate = false;
                                                    PlayCloseSound();
                                                    GameStats.stats.lastScene = "Hub";
                                                    GameStats.stats.EndLevel(Application.loadedLevelName, currentLevelSelect.levelName, false, true, false, 3);
                                                    StartCoroutine("BlipOutPlayers");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (inputDelay <= 0 && allowComputerNavigate && levelSelectState == LevelSelectState.LevelSelect) {
                                if (GameInputManager.RightInput) {
                                    ChangeCurrentlySelected(currentLevelSelect.levelSelectRight);
                                }
                                else if (GameInputManager.LeftInput) {
                                    ChangeCurrentlySelected(currentLevelSelect.levelSelectLeft);
                                }
                                else if (GameInputManager.DownInput) {
                                    ChangeCurrentlySelected(currentLevelSelect.levelSelectDown);
                                }
                                else if (GameInputManager.UpInput) {
                                    ChangeCurrentlySelected(currentLevelSelect.levelSelectUp);
                                }
                            }
                            else {
                                // The delay counts down only on frames where the move branch above
                                // is not taken: while it is still positive, while navigation is
                                // blocked, or outside LevelSelect.
                                inputDelay -= Time.deltaTime;
                            }
                            
                            if (lerpInVal < 1) {
                                lerpInVal += Time.deltaTime * 3 * (.5f + lerpInVal);
                                lerpInVal = Mathf.Min(1, lerpInVal);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An empty name means there is no neighbour in that direction, and it is ignored. Otherwise
    /// the old outline is hidden, the delay restarts, and a scan of every entry highlights the
    /// match and hides any other visible outline. If no entry matches, nothing is highlighted and
    /// currentLevelSelect keeps its old value.
    /// </summary>
    private void ChangeCurrentlySelected(string newLevelName) {
        if (newLevelName != string.Empty) {
            if (currentLevelSelect != null) {
                currentLevelSelect.outline.renderer.enabled = false;
            }
            ResetInputDelay();
            for (int a = 0; a < levelSelects.Count; a++) {
                if (levelSelects[a].levelName == newLevelName) {
                    currentLevelSelect = levelSelects[a];
                    currentLevelSelect.outline.renderer.enabled = true;
                    levelNameText.text = levelSelects[a].displayedLevelName;
                    // Counters depend on the kind of stage: Gen4 Core stages show chips out of 1
                    // and coins out of 512, other Core stages out of 8 and 256, Chal stages show
                    // only chips out of 1, and any other name shows neither.
                    if (levelSelects[a].levelName.Contains("Core")) {
                        if (levelSelects[a].levelName.Contains("Gen4")) {
                            gemsText.text = GameStats.stats.LevelChipCount(levelSelects[a].levelName) + "/1";
                            coinsText.text = GameStats.stats.LevelCoinCount(levelSelects[a].levelName) + "/512";
                            
                        }
                        else {
                            gemsText.text = GameStats.stats.LevelChipCount(levelSelects[a].levelName) + "/8";
                            coinsText.text = GameStats.stats.LevelCoinCount(levelSelects[a].levelName) + "/256";
                        }
                    }
                    else if (levelSelects[a].levelName.Contains("Chal")){
                        coinsText.text = string.Empty;
                        gemsText.text = GameStats.stats.LevelChipCount(levelSelects[a].levelName) + "/1";
                    }
                    else {
                        coinsText.text = string.Empty;
                        gemsText.text = string.Empty;
                    }
                    // The coin icon shows only when the coin text is not empty.
                    coinIcon.enabled = coinsText.text != string.Empty;

                    // Runs after currentLevelSelect is set, because it reads that field.
                    SetUnusedAreaItems();

                    // Sprite names are built from the uppercased stage name, so "Gen4Core2" gives
                    // "HUB_LEVELSELECT_GEN4CORE2". Locked stages add the CHAL or CORE lock icon,
                    // chosen by whether the name contains "Chal". Other states leave both large
                    // sprites unchanged.
                    switch (GameStats.stats.save.CheckLevelState(levelSelects[a].levelName)) {
                        case GameStats.Levels.levelState.unlocked:
                        case GameStats.Levels.levelState.completed:
                            largeLevelIcon.SetSprite("HUB_LEVELSELECT_" + levelSelects[a].levelName.ToUpper());
                            largeLockIcon.renderer.enabled = false;
                            break;
                        case GameStats.Levels.levelState.locked:
                            largeLevelIcon.SetSprite("HUB_LEVELSELECT_" + levelSelects[a].levelName.ToUpper());
                            largeLockIcon.SetSprite("HUB_LEVELSELECT_" + (levelSelects[a].levelName.Contains("Chal") ?"CHAL":"CORE") + "LOCKICON");
                            largeLockIcon.renderer.enabled = true;
                            break;
                        default:
                            break;
                    }
                }
                else if (levelSelects[a].outline.renderer.enabled) {
                    levelSelects[a].outline.renderer.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Shows the item text and icon when the name of any inventory item contains the highlighted
    /// stage name as a substring, stopping at the first match; with no match or an empty inventory,
    /// both are hidden.
    /// </summary>
    private void SetUnusedAreaItems() {
        List<GameStats.InventoryItem> unusedItems = GameStats.stats.save.GetInventory();
        for (int a = 0; a < unusedItems.Count; a++) {
            if (unusedItems[a].name.Contains(currentLevelSelect.levelName)) {
                itemText.renderer.enabled = true;
                itemIcon.renderer.enabled = true;
                return;
            }
        }
        itemText.renderer.enabled = false;
        itemIcon.renderer.enabled = false;
    }

    /// <summary>
    /// Waits a quarter second of scaled game time, then blips out every player found in Start. It
    /// is started by name through StartCoroutine, so its name must match the strings passed there.
    /// </summary>
    private IEnumerator BlipOutPlayers() {
        yield return new WaitForSeconds(0.25f);
        for (int a = 0; a < players.Length; a++) {
            players[a].GetComponent<PlayerMechanics>().BlipOut();
        }
    }
    /// <summary>
    /// 0.2 s, counted down in Update by deltaTime, which is about 12 frames between moves at 60
    /// fps.
    /// </summary>
    private void ResetInputDelay() {
        inputDelay = .2f;
    }
    /// <summary>
    /// The prompt appears only when the hub is on this computer's generation; Update also shows and
    /// places it later while the player stays inside.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            playerIn = true;
            if (level.currentGen == generation) {
                yButton.renderer.enabled = true;
                yButton.transform.position = GameStats.stats.UI.WorldToUICameraLocal(transform.parent, new Vector3(-.75f, 2.5f, 0))[0];
            }
        }
    }

    /// <summary>
    /// Any player leaving clears the flag and hides the prompt, even if another player is still
    /// inside.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            playerIn = false;
            yButton.renderer.enabled = false;
        }
    }

    private enum ChangingScreenStates { FadingObjectsOut, ClosingOutlines, OpeningOutlines, FadingObjectsIn, None }
    private enum LevelSelectState { LevelSelect, InMap, Disabled }

    /// <summary>
    /// Write-only switches that let other components block Cancel, Select and directional input;
    /// Update checks them every frame.
    /// </summary>
    public bool AllowComputerExit {
        set {
            allowComputerExit = value;
        }
    }
    public bool AllowComputerNavigate {
        set {
            allowComputerNavigate = value;
        }
    }

    private void PlaySelectSound() {
        LevelAudioManager.Play("Level_Map Select");
    }

    private void PlayOpenSound() {
        LevelAudioManager.Play("Level_Map Open");
    }

    private void PlayCloseSound() {
        LevelAudioManager.Play("Level_Map Close");
    }
    private void PlayMoveSound() {
        LevelAudioManager.Play("Level_Map Move");
    }
    private void PlayCancelSound() {
        LevelAudioManager.Play("Level_Map Cancel");
    }
    /// <summary>
    /// Replays each control glyph's animation for the current input display; the duplicate prompt
    /// is optional and is skipped when it is not assigned.
    /// </summary>
    private void DisplayedInputChanged() {
        yButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true, false));
        if (dupeButton) {
            dupeButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true, false));
        }
        moveButton.Play(GameInputManager.GetButtonName("AllDirections", false, false));
        selectButton.Play(GameInputManager.GetButtonName("Select", false, false));
        cancelButton.Play(GameInputManager.GetButtonName("Cancel", false, false));
    }
    /// <summary>
    /// Unregisters the callback added in Start so that the input manager no longer calls into this
    /// destroyed object.
    /// </summary>
    private void OnDestroy() {
        GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
    }
    /// <summary>
    /// Callback for the first player's CanInteractChange event, subscribed in Start.
    /// </summary>
    private void InteractChange(bool canInteract) {
        canPlayerInteract = canInteract;
    }
    /// <summary>
    /// Serializable, so entries and their neighbour names can be set in the Inspector. Start
    /// overwrites the sprite references of the stages it links. An empty neighbour name blocks
    /// movement in that direction.
    /// </summary>
    [System.Serializable]
    public class LevelSelect {
        public string levelName;
        public string displayedLevelName;

        public tk2dSprite icon;
        public tk2dSprite outline;
        public tk2dSprite locked;

        public string levelSelectLeft;
        public string levelSelectRight;
        public string levelSelectUp;
        public string levelSelectDown;
    }
}
