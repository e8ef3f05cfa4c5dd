/*
 * Drives the title menu: it finds its option TextMeshes and cursors by child path, highlights the
 * current MenuOptions entry, and moves between entries on directional input. Selecting an entry
 * starts a scene load through GameStats, opens a Yes/No confirmation for New Game or Exit, or
 * hands control to GameSettings until its closed delegate fires. Continue works out the scene to
 * resume from a chain of save checks. The loading, inSettings and inputDelay fields gate Update,
 * so input is ignored while a load is under way, while settings are open, or during a short delay
 * after each move.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

    /// <summary>
    /// The first six values (0 to 5) are the scrollable entries in on-screen order, and
    /// IterateOption wraps on exactly that range; the four confirmation values after Exit are
    /// reached only through SelectOption and CycleYesNoSettings.
    /// </summary>
    enum MenuOptions
    {
        Continue,
        NewGame,
        Challenge,
        Options,
        Credits,
        Exit,
        ExitCheckNo,
        ExitCheckYes,
        NewGameCheckYes,
        NewGameCheckNo
    }

    /// <summary>
    /// Time.time before which Update ignores input; each move sets it 0.2s ahead, so a held
    /// direction repeats about five times a second.
    /// </summary>
    float inputDelay;
    MenuOptions menuOption;
    TextMesh newGameTextMesh, continueTextMesh, challengeTextMesh, optionsTextMesh, exitTextMesh, 
        creditsTextMesh, yesTextMesh, noTextMesh;
    Renderer newGameTextCursor, continueTextCursor, challengeTextCursor, optionsTextCursor, 
        exitTextCursor, creditsTextCursor, yesTextCursor, noTextCursor, newGameCheck, exitGameCheck;

    TextMesh scoreText;

    bool hasSaveFile;
    bool challengeUnlocked;

    bool loading;

    public tk2dSpriteAnimator selectButton;

    public tk2dSpriteAnimator cancelButton;

    public GameObject cancel;

    public tk2dSpriteAnimator moveButton;

    GameSettings gameSettings;
    bool inSettings;

    void Awake()
    {
        // Every child is looked up by name under this anchor, so renaming a child in the scene
        // makes Awake fail.
        Transform container = transform.FindChild("tk2dCamera/Anchor (MiddleCenter)").transform;

        newGameTextMesh = container.FindChild("New Game").GetComponent<TextMesh>();
        newGameTextCursor = newGameTextMesh.transform.Find("Cursor").renderer;
        continueTextMesh = container.FindChild("Continue").GetComponent<TextMesh>();
        continueTextCursor = continueTextMesh.transform.Find("Cursor").renderer;
        challengeTextMesh = container.FindChild("Challenge").GetComponent<TextMesh>();
        challengeTextCursor = challengeTextMesh.transform.Find("Cursor").renderer;
        optionsTextMesh = container.FindChild("Settings").GetComponent<TextMesh>();
        optionsTextCursor = optionsTextMesh.transform.Find("Cursor").renderer;
        creditsTextMesh = container.FindChild("Credits").GetComponent<TextMesh>();
        creditsTextCursor = creditsTextMesh.transform.Find("Cursor").renderer;
        exitTextMesh = container.FindChild("Exit Game").GetComponent<TextMesh>();
        exitTextCursor = exitTextMesh.transform.Find("Cursor").renderer;

        //Yes/No
        newGameCheck = container.FindChild("New Game Check").renderer;
        newGameCheck.enabled = false;
        exitGameCheck = container.FindChild("Exit Game Check").renderer;
        exitGameCheck.enabled = false;

        yesTextMesh = container.FindChild("Yes").GetComponent<TextMesh>();
        yesTextCursor = yesTextMesh.transform.Find("Cursor").renderer;
        yesTextMesh.gameObject.SetActive(false);
        noTextMesh = container.FindChild("No").GetComponent<TextMesh>();
        noTextCursor = noTextMesh.transform.Find("Cursor").renderer;
        noTextMesh.gameObject.SetActive(false);

        gameSettings = container.FindChild("Game Settings").GetComponent<GameSettings>();
        gameSettings.SettingsClosedDelegate += SettingsClosed;

        // Continue is the default only when a save exists and it is not marked SaveComplete;
        // otherwise New Game is the default and Continue is greyed out with a rich-text colour
        // tag.
        if (SaveLoad.HasSaveFile() && !GameStats.stats.save.CheckSolve("SaveComplete"))
        {
            menuOption = MenuOptions.Continue;
            hasSaveFile = true;
        }
        else
        {
            menuOption = MenuOptions.NewGame;
            continueTextMesh.text = "<color=#474747>Continue Game</color>";
        }

        // Challenge unlocks if the save already has the flag, or if every challenge room has been
        // bought, in which case the flag is also written to the save.
        if(GameStats.stats.save.crcUnlocked)
        {
            challengeUnlocked = true;
        }
        else if(GameStats.stats.BoughtAllChalRooms())
        {
            GameStats.stats.save.crcUnlocked = true;
            challengeUnlocked = true;
        }
        else
        {
            challengeTextMesh.text = "<color=#474747>Challenge Room Challenge</color>";
        }

        // menuOption must be set before this call, because ChangeActiveOption highlights whatever
        // entry menuOption currently names.
        ChangeActiveOption(true);
        GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
        // Called once directly so the button prompts match the current input before the first
        // change event.
        DisplayedInputChanged();

        GameStats.stats.deathrunActive = false;
        scoreText = transform.FindChild("tk2dCamera/Anchor (UpperCenter)/Score Text").GetComponent<TextMesh>();
        // The number at the end is 601 plus the number of times the game has been completed.
        scoreText.text = "P1   0                                                                                          CPU   000 385 " + (601 + GameStats.stats.save.timesGameCompleted);
	}

    void Update()
    {
        if (loading)
            return;

        if (Time.time <= inputDelay)
            return;

        if (inSettings)
            return;

        Vector2 directionInput = new Vector2(GameInputManager.LeftRightAxis, GameInputManager.UpDownAxis);

        // Vertical input wins over horizontal; horizontal input only matters inside the Yes/No
        // confirmation.
        if (directionInput.y != 0)
        {
            // In a confirmation either direction toggles between that dialog's No and Yes entries.
            if(menuOption == MenuOptions.ExitCheckNo || menuOption == MenuOptions.ExitCheckYes ||
                menuOption == MenuOptions.NewGameCheckNo || menuOption == MenuOptions.NewGameCheckYes)
                CycleYesNoSettings(directionInput.y > 0);
            else
            {
                // The old entry is unhighlighted before menuOption changes and the new one
                // highlighted after, so exactly one entry shows the red colour and cursor.
                ChangeActiveOption(false);
                ScrollSettings(directionInput.y < 0);
                ChangeActiveOption(true);
            }
        }
        else if (directionInput.x != 0)
        {
            if (menuOption == MenuOptions.ExitCheckNo || menuOption == MenuOptions.ExitCheckYes ||
                menuOption == MenuOptions.NewGameCheckNo || menuOption == MenuOptions.NewGameCheckYes)
                CycleYesNoSettings(directionInput.x > 0);
        }

        // Cancel only acts inside a confirmation: it returns the highlight to the Exit or New Game
        // entry that opened it and hides the Yes/No text.
        if (GameInputManager.CancelInput)
        {
            //Abort the action for New Game and Exit
            if (menuOption == MenuOptions.ExitCheckNo || menuOption == MenuOptions.ExitCheckYes ||
                menuOption == MenuOptions.NewGameCheckNo || menuOption == MenuOptions.NewGameCheckYes)
            {
                ChangeActiveOption(false);

                if (menuOption == MenuOptions.ExitCheckNo || menuOption == MenuOptions.ExitCheckYes)
                {
                    menuOption = MenuOptions.Exit;
                    exitGameCheck.enabled = false;
                }
                else 
                {
                    menuOption = MenuOptions.NewGame;
                    newGameCheck.enabled = false;
                }

                ChangeActiveOption(true);
                EnableYesNoOptions(false);
                PlayGen4CancelSound();
            }
        }
        else if (GameInputManager.SelectInput)
        {
            SelectOption();
        }
    }

    /// <summary>
    /// The select sound plays on every press, including on a greyed-out Continue or Challenge,
    /// which then do nothing.
    /// </summary>
    void SelectOption()
    {
        PlayGen4SelectSound();

        switch (menuOption)
        {
            case MenuOptions.NewGame:
                // With a save present, New Game asks for confirmation and starts on No, so one
                // accidental press cannot overwrite progress.
                if (hasSaveFile)
                {
                    ChangeActiveOption(false);
                    menuOption = MenuOptions.NewGameCheckNo;
                    ChangeActiveOption(true);
                    newGameCheck.enabled = true;
                    EnableYesNoOptions(true);
                }
                else
                {
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 2, 0.5f);
                    // Setting loading makes Update return at once, so no further input is read
                    // while the scene changes.
                    loading = true;
                    GameStats.stats.EndLevel("MainMenu", "IntroCinematic", false, false, false, 3);
                }
                break;
            case MenuOptions.Continue:
                //Continue from last level
                if (hasSaveFile)
                {
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 2, 0.5f);
                    CalculateContinueScene();
                }

                break;
            case MenuOptions.Challenge:
                if(challengeUnlocked)
                {
                    FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 2, 0.5f);
                    loading = true;

                    GameStats.stats.EndLevel("MainMenu", GameStats.stats.GetNextDeathrunChallengeRoom(), false, false, false, 3);
                }
                break;
            case MenuOptions.Options:
                OpenSettings();
                break;
            case MenuOptions.Credits:
                FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 1, 0.5f);
                loading = true;
                GameStats.stats.EndLevel("MainMenu", "Credits", false, false, false, 2);
                break;
            case MenuOptions.Exit:
                ChangeActiveOption(false);
                menuOption = MenuOptions.ExitCheckNo;
                ChangeActiveOption(true);
                exitGameCheck.enabled = true;
                EnableYesNoOptions(true);
                break;
            case MenuOptions.ExitCheckNo:
                ChangeActiveOption(false);
                menuOption = MenuOptions.Exit;
                ChangeActiveOption(true);
                exitGameCheck.enabled = false;
                EnableYesNoOptions(false);
                break;
            case MenuOptions.ExitCheckYes:
                    GameStats.stats.ExitGame();//quit
                break;
            case MenuOptions.NewGameCheckNo:
                ChangeActiveOption(false);
                menuOption = MenuOptions.NewGame;
                ChangeActiveOption(true);
                newGameCheck.enabled = false;
                EnableYesNoOptions(false);
                break;
            case MenuOptions.NewGameCheckYes:
                //new game
                FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 2, 0.5f);
                loading = true;
                GameStats.stats.EndLevel("MainMenu", "IntroCinematic", false, false, false, 3);
                break;
        }
    }

    /// <summary>
    /// Swaps the main option list for the Yes/No pair and shows the cancel prompt while a
    /// confirmation is open; false restores the list.
    /// </summary>
    void EnableYesNoOptions(bool enabled)
    {
        continueTextMesh.gameObject.SetActive(!enabled);
        challengeTextMesh.gameObject.SetActive(!enabled);
        newGameTextMesh.gameObject.SetActive(!enabled);
        optionsTextMesh.gameObject.SetActive(!enabled);
        exitTextMesh.gameObject.SetActive(!enabled);
        creditsTextMesh.gameObject.SetActive(!enabled);
        yesTextMesh.gameObject.SetActive(enabled);
        noTextMesh.gameObject.SetActive(enabled);

        CancelButton(enabled);
    }

    /// <summary>
    /// Colours the TextMesh named by menuOption red with its cursor on when active, or white with
    /// the cursor off; both confirmation dialogs share the same Yes and No meshes.
    /// </summary>
    void ChangeActiveOption(bool optionActive)
    {
        switch (menuOption)
        {
            case MenuOptions.NewGame:
                newGameTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                newGameTextCursor.enabled = optionActive;
                break;
            case MenuOptions.Continue:
                continueTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                continueTextCursor.enabled = optionActive;
                break;
            case MenuOptions.Challenge:
                challengeTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                challengeTextCursor.enabled = optionActive;
                break;
            case MenuOptions.Options:
                optionsTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                optionsTextCursor.enabled = optionActive;
                break;
            case MenuOptions.Credits:
                creditsTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                creditsTextCursor.enabled = optionActive;
                break;
            case MenuOptions.Exit:
                exitTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                exitTextCursor.enabled = optionActive;
                break;
            case MenuOptions.ExitCheckNo:
            case MenuOptions.NewGameCheckNo:
                noTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                noTextCursor.enabled = optionActive;
                break;
            case MenuOptions.ExitCheckYes:
            case MenuOptions.NewGameCheckYes:
                yesTextMesh.color = (optionActive) ? GameStats.stats.APixelStoryRed : Color.white;
                yesTextCursor.enabled = optionActive;
                break;
                
        }
    }

    /// <summary>
    /// Moves one step and then skips a locked Continue or Challenge with one more step in the same
    /// direction. Example with no save: scrolling up from New Game (1) reaches Continue (0), which
    /// is skipped, giving -1 and wrapping to Exit (5).
    /// </summary>
    void ScrollSettings(bool scrollDown)
    {
        int current = (int)menuOption;

        current = IterateOption(current, scrollDown ? 1 : -1);

        if(current == (int)MenuOptions.Continue && !hasSaveFile)
        {
            current = IterateOption(current, scrollDown ? 1 : -1);
        }
        if(current == (int) MenuOptions.Challenge && !challengeUnlocked)
        {
            current = IterateOption(current, scrollDown ? 1 : -1);
        }

        menuOption = (MenuOptions)current;
        // Only moves set this delay; select and cancel presses are not delayed.
        inputDelay = Time.time + 0.2f;
        PlayGen4MoveSound();
    }

    /// <summary>
    /// Wraps only at exactly -1 and 6, so steps must be of size one and the bounds must change if
    /// scrollable entries are added.
    /// </summary>
    int IterateOption(int current, int amount)
    {
        current += amount;

        if (current == -1)
        {
            current = 5;
        }
        else if (current == 6)
        {
            current = 0;
        }

        return current;
    }

    /// <summary>
    /// Each call flips the dialog between its No and Yes states, highlights the new one and starts
    /// the repeat delay.
    /// </summary>
    void CycleYesNoSettings(bool cycleRight)
    {
        ChangeActiveOption(false);

        switch (menuOption)
        {
            case MenuOptions.ExitCheckNo:
                menuOption = MenuOptions.ExitCheckYes;
                break;
            case MenuOptions.ExitCheckYes:
                menuOption = MenuOptions.ExitCheckNo;
                break;
            case MenuOptions.NewGameCheckNo:
                menuOption = MenuOptions.NewGameCheckYes;
                break;
            case MenuOptions.NewGameCheckYes:
                menuOption = MenuOptions.NewGameCheckNo;
                break;
        }

        ChangeActiveOption(true);
        inputDelay = Time.time + 0.2f;
        PlayGen4MoveSound();
    }

    /// <summary>
    /// Picks the scene to resume by testing progress in story order and taking the first step not
    /// yet done. Example: with Gen1Core1 completed, FirstHubEntry solved, Gen1Core1Narrative
    /// completed and Gen1Core2 not completed, it loads Hub.
    /// </summary>
    void CalculateContinueScene()
    {
        // Checked first: if any of plates 1 to 8 is completed while its dispenser is not solved,
        // MuralPlateEntry is marked solved and Gen4Core2 loads as if coming from Hub.
        for (int i = 1; i < 9; ++i)
        {
            if (!GameStats.stats.save.CheckSolve("Dispenser" + i) && GameStats.stats.save.IsPlateCompleted(i))
            {
                GameStats.stats.save.SetSolve("MuralPlateEntry");
                ContinueToScene("Hub", "Gen4Core2");
                return;
            }
        }

        if (GameStats.stats.save.CheckLevelState("Gen1Core1") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("StartMenu", "Gen1Core1");

            return;
        }

        if (!GameStats.stats.save.CheckSolve("FirstHubEntry"))
        {
            ContinueToScene("Gen1Core1", "Hub");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen1Core1Narrative") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Gen1Core1Narrative");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen1Core2") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Hub");

            return;
        }

        if (!GameStats.stats.save.CheckSolve("UpgradeToGen2"))
        {
            ContinueToScene("Gen1Core2", "UpgradeRoom");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen2Core1") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Hub");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen2Core1Narrative") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Gen2Core1Narrative");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen2Core2") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Hub");

            return;
        }

        if (!GameStats.stats.save.CheckSolve("UpgradeToGen3"))
        {
            ContinueToScene("Gen2Core2", "UpgradeRoom");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen3Core1") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Hub");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen3Core1Narrative") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Gen3Core1Narrative");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen3Core2") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Hub");

            return;
        }

        if (!GameStats.stats.save.CheckSolve("UpgradeToGen4"))
        {
            ContinueToScene("Gen3Core2", "UpgradeRoom");

            return;
        }

        if (GameStats.stats.save.CheckLevelState("Gen4Core1") != GameStats.Levels.levelState.completed)
        {
            ContinueToScene("Gen4Core1");

            return;
        }

        if (!GameStats.stats.save.CheckSolve("Gen4Core2GemCollected"))
        {
            ContinueToScene("Gen4Core2");

            return;
        }

        // The mural room is offered only when all eight dispensers are solved; if any is missing
        // the checks fall through to Hub.
        if (GameStats.stats.save.CheckLevelState("MuralRoom") != GameStats.Levels.levelState.completed)
        {
            bool allCollected = true;

            for (int i = 1; i < 9; ++i)
            {
                if (!GameStats.stats.save.CheckSolve("Dispenser" + i))
                {
                    allCollected = false;
                    break;
                }
            }

            if (allCollected)
            {
                ContinueToScene("MuralRoom");

                return;
            }
        }

        // Once the mural room is completed, the game resumes in Gen4Core2 as if coming from
        // MuralRoom.
        if (GameStats.stats.save.CheckLevelState("MuralRoom") == GameStats.Levels.levelState.completed)
        {
            ContinueToScene("MuralRoom", "Gen4Core2");
            return;
        }
        
        ContinueToScene("Hub");
    }

    /// <summary>
    /// The one-argument form always reports MainMenu as the scene being left.
    /// </summary>
    void ContinueToScene(string levelName)
    {
        loading = true;

        GameStats.stats.EndLevel("MainMenu", levelName, false, false, false, 4);
    }

    /// <summary>
    /// The two-argument form passes comingFrom to EndLevel in place of MainMenu, so the load
    /// behaves as if arriving from that scene.
    /// </summary>
    void ContinueToScene(string comingFrom, string levelName)
    {
        loading = true;

        GameStats.stats.EndLevel(comingFrom, levelName, false, false, false, 4);
    }

    void DisplayedInputChanged()
    {
        // Plays the prompt animations named by GameInputManager for the current input display.
        selectButton.Play(GameInputManager.GetButtonName("Select", false));
        cancelButton.Play(GameInputManager.GetButtonName("Cancel", false));
        moveButton.Play(GameInputManager.GetButtonName("AllDirections", false));
    }

    /// <summary>
    /// Unsubscribes both handlers so neither GameInputManager nor GameSettings calls into this menu
    /// after it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
        gameSettings.SettingsClosedDelegate -= SettingsClosed;
    }

    #region Settings Code

    /// <summary>
    /// Hides the option list and sets inSettings, which makes Update return while GameSettings
    /// handles input until it raises SettingsClosedDelegate.
    /// </summary>
    void OpenSettings()
    {
        continueTextMesh.gameObject.SetActive(false);
        challengeTextMesh.gameObject.SetActive(false);
        newGameTextMesh.gameObject.SetActive(false);
        optionsTextMesh.gameObject.SetActive(false);
        exitTextMesh.gameObject.SetActive(false);
        creditsTextMesh.gameObject.SetActive(false);

        inSettings = true;
        gameSettings.OpenSettings();
        CancelButton(true);
    }

    /// <summary>
    /// Restores all six options and briefly delays menu input, so the menu does not act straight
    /// away on input that arrives as settings close.
    /// </summary>
    void SettingsClosed()
    {
        continueTextMesh.gameObject.SetActive(true);
        challengeTextMesh.gameObject.SetActive(true);
        newGameTextMesh.gameObject.SetActive(true);
        optionsTextMesh.gameObject.SetActive(true);
        exitTextMesh.gameObject.SetActive(true);
        creditsTextMesh.gameObject.SetActive(true);

        inSettings = false;

        inputDelay = Time.time + 0.1f;
        CancelButton(false);
    }

    void CancelButton(bool enable)
    {
        cancel.SetActive(enable);
    }

    #endregion

    #region Sounds
    void PlayGen4SelectSound()
    {
        LevelAudioManager.Play("Level_Map Select");
    }

    void PlayGen4MoveSound()
    {
        LevelAudioManager.Play("Level_Map Move");
    }

    void PlayGen4CancelSound()
    {
        LevelAudioManager.Play("Level_Map Cancel");
    }

    void PlaySelectSound()
    {
        // The integer Random.Range excludes its upper bound, so this picks Pong Sound 1 or Pong
        // Sound 2.
        string name = "Pong Sound " + UnityEngine.Random.Range(1, 3);

        LevelAudioManager.Play(name);
    }

    void OptionSelected()
    {
        LevelAudioManager.Play("Hat Bamf");
        LevelAudioManager.Play("Hat Return");
    }
    #endregion
}
