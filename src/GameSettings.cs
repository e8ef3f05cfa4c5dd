/*
 * Drives a settings menu whose rows are child TextMeshes with cursor renderers, all cached once in
 * Start. After OpenSettings snapshots the current GameStats values and shows the rows, Update
 * reads GameInputManager each frame and uses settingsState to move the highlight, change the
 * selected value or open the controls screen. Volume, vibration, resolution and VSync changes go
 * straight to GameStats, while fullscreen is only a pending label until closing.
 * RequestCloseSettings either closes at once or, after a resolution or fullscreen change, shows a
 * timed keep-or-revert prompt whose No, cancel or timeout path restores the snapshot. Timing uses
 * real time so it keeps running while game time is paused.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// The numeric order is relied on: 0 to 6 are the scrollable rows, 7 and 8 the confirmation
    /// prompt and 9 the controls screen, and Update and ScrollSettings branch on those index
    /// ranges.
    /// </summary>
    private enum SettingsState { Controls, MusicVolume, SFXVolume, Vibration, Resolution, Fullscreen, VSync, ConfirmYes, ConfirmNo, ViewingControls }
    private SettingsState settingsState;

    /// <summary>
    /// Gates Update entirely; set by OpenSettings and cleared only by CloseSettings.
    /// </summary>
    private bool settingsActive;

    /// <summary>
    /// Seconds of real time left before the confirmation prompt reverts changes; set to 15 each
    /// time the prompt opens.
    /// </summary>
    private float resetSettingsCountdown;

    // Cached references 
    private TextMesh controlsTextMesh;
    private TextMesh musicVolumeTextMesh;
    private TextMesh sfxVolumeTextMesh;
    private TextMesh vibrationTextMesh;
    private TextMesh resolutionTextMesh;
    private TextMesh fullscreenTextMesh;
    private TextMesh vSyncTextMesh;
    private TextMesh confirmYesTextMesh;
    private TextMesh confirmNoTextMesh;
    private TextMesh confirmationMsgTextMesh;
    private TextMesh viewingControlsTextMesh;

    private Renderer controlsCursor;
    private Renderer musicVolumeCursor;
    private Renderer sfxVolumeCursor;
    private Renderer vibrationCursor;
    private Renderer resolutionCursor;
    private Renderer fullscreenCursor;
    private Renderer vSyncCursor;
    private Renderer confirmYesCursor;
    private Renderer confirmNoCursor;

    private GameObject padControls;
    private GameObject keyboardControls;

    /// <summary>
    /// Hidden while the controls screen is showing and shown again when it closes.
    /// </summary>
    public GameObject selectButton;

    // Storage for cancel 
    private float storedMusicVolume;
    private float storedSFXVolume;
    private bool storedVibration;
    private bool storedFullscreen;
    private bool storedVSync;
    /// <summary>
    /// Compared in RequestCloseSettings and CancelChanges to detect whether the resolution changed
    /// during this visit.
    /// </summary>
    private GameStats.Resolutions storedResolution;

    /// <summary>
    /// Invoked by CloseSettings, after local control has been turned off, on every path out of the
    /// menu.
    /// </summary>
    public System.Action SettingsClosedDelegate;

    /// <summary>
    /// Absolute Time.realtimeSinceStartup value before which Update ignores input; each accepted
    /// scroll or value change pushes it 0.2 seconds ahead so a held stick steps instead of
    /// repeating every frame.
    /// </summary>
    private float inputDelay;

    private float lastUpdateTime;
    /// <summary>
    /// Real-time seconds between consecutive active frames, computed by PauseTime and used only by
    /// the prompt countdown.
    /// </summary>
    private float deltaTime;

    /// <summary>
    /// Captured once in Start, so the controls screen opens on whichever layout was displayed then.
    /// </summary>
    GameInputManager.ControlMethods currentControlMethod;

    void Start()
    {

        Transform ourTransform = transform;
 
        // Every lookup expects these exact child names; a missing child makes FindChild return
        // null and the next member access throw. Other methods use these references without
        // checks, so Start must run before OpenSettings.
        controlsTextMesh = ourTransform.FindChild("Controls").GetComponent<TextMesh>();
        controlsCursor = controlsTextMesh.transform.FindChild("Cursor").renderer;

        musicVolumeTextMesh = ourTransform.FindChild("Music Volume").GetComponent<TextMesh>();
        musicVolumeCursor = musicVolumeTextMesh.transform.FindChild("Cursor").renderer;
        
        sfxVolumeTextMesh = ourTransform.FindChild("SFX Volume").GetComponent<TextMesh>();
        sfxVolumeCursor = sfxVolumeTextMesh.transform.FindChild("Cursor").renderer;

        vibrationTextMesh = ourTransform.FindChild("Vibration").GetComponent<TextMesh>();
        vibrationCursor = vibrationTextMesh.transform.FindChild("Cursor").renderer;

        resolutionTextMesh = ourTransform.FindChild("Resolution").GetComponent<TextMesh>();
        resolutionCursor = resolutionTextMesh.transform.FindChild("Cursor").renderer;

        fullscreenTextMesh = ourTransform.FindChild("Fullscreen").GetComponent<TextMesh>();
        fullscreenCursor = fullscreenTextMesh.transform.FindChild("Cursor").renderer;

        vSyncTextMesh = ourTransform.FindChild("VSync").GetComponent<TextMesh>();
        vSyncCursor = vSyncTextMesh.transform.FindChild("Cursor").renderer;

        confirmNoTextMesh = ourTransform.FindChild("Confirm No").GetComponent<TextMesh>();
        confirmNoCursor = confirmNoTextMesh.transform.FindChild("Cursor").renderer;
        // The message is a child of Confirm No, so it shows and hides along with that option in
        // ToggleConfirmationOptions.
        confirmationMsgTextMesh = ourTransform.FindChild("Confirm No/Confirmation Message").GetComponent<TextMesh>();

        confirmYesTextMesh = ourTransform.FindChild("Confirm Yes").GetComponent<TextMesh>();
        confirmYesCursor = confirmYesTextMesh.transform.FindChild("Cursor").renderer;

        viewingControlsTextMesh = ourTransform.FindChild("ControlType").GetComponent<TextMesh>();
        padControls = ourTransform.FindChild("PadControls").gameObject;
        keyboardControls = ourTransform.FindChild("KeyboardControls").gameObject;

        CorrectAllOptionTextMeshes();
        // The keep-or-revert prompt stays hidden until RequestCloseSettings needs it.
        ToggleConfirmationOptions(false);

        currentControlMethod = GameInputManager.displayedControlMethod;
    }

    void Update()
    {
        if (!settingsActive)
            return;

        PauseTime(); // workaround for Unity's paused game feature

        int index = (int)settingsState;

        // The countdown runs before the input-delay check so it keeps ticking, and the message
        // keeps refreshing, even while input is suppressed. Example: 14.3 seconds left displays as
        // 15.
        if (index > 6 && index < 9) {
            resetSettingsCountdown -= deltaTime;
            confirmationMsgTextMesh.text = "Do You Wish To Keep Your Changes? Reverting In " + Mathf.CeilToInt(resetSettingsCountdown) + " Seconds.";
        }

        if (Time.realtimeSinceStartup <= inputDelay)
            return;

        Vector2 analogInput = new Vector2(GameInputManager.LeftRightAxis, GameInputManager.UpDownAxis);

        if (index < 7) {
            // Vertical input wins over horizontal in the same frame, and a negative y scrolls
            // down. The old row is unhighlighted before the state changes and the new one
            // highlighted after.
            if (analogInput.y != 0.0f) {
                ChangeActiveOption(false);

                ScrollSettings(analogInput.y < 0);

                ChangeActiveOption(true);
            }
            else if (analogInput.x != 0.0f) {
                CycleCurrentSetting(analogInput.x > 0);
            }
            else if (settingsState == SettingsState.Controls && GameInputManager.SelectInput) {
                ToggleControlsScreen(true);
                settingsState = SettingsState.ViewingControls;

                PlayGen4SelectSound();
            }

            // Checked separately from the branches above, so cancel is honoured even in a frame
            // that also scrolled or changed a value.
            if (GameInputManager.CancelInput) {
                PlayGen4CancelSound();
                RequestCloseSettings();
            }
        } else if (index > 6 && index < 9) {
            if (analogInput.x != 0.0f) {
                CycleCurrentSetting(analogInput.x > 0);
            }

            // Select keeps or reverts according to the focused option; otherwise a timeout or
            // cancel always reverts.
            if (GameInputManager.SelectInput) {
                PlayGen4SelectSound();

                // If we've selected yes, we apply changes, otherwise go back to before we made them
                if (settingsState == SettingsState.ConfirmYes) {
                    ApplyChanges();
                } else {
                    CancelChanges();
                }

                ToggleConfirmationOptions(false);
                CloseSettings();
            } else if (resetSettingsCountdown <= 0.0f || GameInputManager.CancelInput) {
                PlayGen4CancelSound();
                CancelChanges();
                ToggleConfirmationOptions(false);
                CloseSettings();
            }
        } else {
            // Viewing Controls
            if (analogInput.x != 0.0f) {
                // Left or right swaps between the controller and keyboard layouts.
                CycleCurrentSetting(analogInput.x > 0);
            } else if (GameInputManager.CancelInput) {
                ToggleControlsScreen(false);
                settingsState = SettingsState.Controls;

                PlayGen4CancelSound();
            }
        }

    }

    private void PauseTime()
    {
        // realtimeSinceStartup is unaffected by Time.timeScale, so this delta stays non-zero while
        // the game is paused, unlike Time.deltaTime.
        deltaTime = Time.realtimeSinceStartup - lastUpdateTime;
        lastUpdateTime = Time.realtimeSinceStartup;
    }

    public void OpenSettings()
    {
        settingsActive = true;
        settingsState = SettingsState.Controls;

        // The state is reset before highlighting so the cursor always starts on Controls.
        ChangeActiveOption(true);
        // The snapshot is taken before any change so CancelChanges and the close checks compare
        // against the values on entry.
        StoreCurrentValues();
        ToggleSettingsGameObjects(true);
        CorrectAllOptionTextMeshes();
    }

    public void RequestCloseSettings()
    {
        // Leaving from the controls screen first restores the menu rows so the hide below applies
        // to them.
        if (settingsState == SettingsState.ViewingControls) {
            ToggleControlsScreen(false);
            settingsState = SettingsState.Controls;
        }

        ToggleSettingsGameObjects(false);

        bool confirmCloseSettings = false;

        // Ask player to confirm changes if they've changed resolution
        if (storedResolution != GameStats.stats.currentResolutionOptionDisplayed && 
            GameStats.stats.ResolutionToDisplayedResolution()) {
            // ResolutionToDisplayedResolution is only evaluated when the displayed option differs
            // from the stored one, because of the && short-circuit. Focus moves to No, so an
            // immediate select reverts rather than keeps.
            ChangeActiveOption(false);
            settingsState = SettingsState.ConfirmNo;
            confirmCloseSettings = true;
            resetSettingsCountdown = 15;
            ChangeActiveOption(true);
            ToggleConfirmationOptions(true);
        }

        // The fullscreen row only flips its label, so the real toggle happens here, once, when the
        // label disagrees with the stored value. If the resolution block also ran, both set the
        // same state and a single prompt covers both changes.
        if ((storedFullscreen && fullscreenTextMesh.text == "No") || (!storedFullscreen && fullscreenTextMesh.text == "Yes")) {
            GameStats.stats.ToggleFullScreen();
            ChangeActiveOption(false);
            settingsState = SettingsState.ConfirmNo;
            confirmCloseSettings = true;
            resetSettingsCountdown = 15;
            ChangeActiveOption(true);
            ToggleConfirmationOptions(true);
        }

        // Without a pending confirmation the menu closes now; otherwise Update closes it once the
        // prompt is answered or times out.
        if (!confirmCloseSettings)
            CloseSettings();
    }

    private void CloseSettings()
    {
        // Clears the highlight of whichever row or prompt option is focused so the next
        // OpenSettings starts clean.
        ChangeActiveOption(false);

        settingsActive = false; // Turns off local control over settings

        // Raise an event to tell us settings are closed
        if (SettingsClosedDelegate != null)
            SettingsClosedDelegate();
    }

    private void ApplyChanges()
    {
        // Do nothing, we've just applied what we had
    }

    private void CancelChanges()
    {
        // Both volumes are restored together and VolumeChanged is called once if either differs.
        if (GameStats.stats.ActualMusicVolume != storedMusicVolume ||
            GameStats.stats.ActualSFXVolume != storedSFXVolume) {
            GameStats.stats.ActualMusicVolume = storedMusicVolume;
            GameStats.stats.ActualSFXVolume = storedSFXVolume;
            GameStats.stats.VolumeChanged();
        }
        if (GameStats.stats.VibrationEnabled != storedVibration) {
            GameStats.stats.VibrationEnabled = storedVibration;
        }
        // Compares currentResolution, not the displayed option, so only an applied resolution is
        // rolled back.
        if (GameStats.stats.currentResolution != storedResolution) {
            GameStats.stats.SetResolution(storedResolution);
        }
        // This also undoes the toggle RequestCloseSettings made, since fullScreen then differs
        // from the snapshot.
        if (GameStats.stats.fullScreen != storedFullscreen) {
            GameStats.stats.ToggleFullScreen();
        }
        if (GameStats.stats.VSyncEnabled != storedVSync) {
            GameStats.stats.VSyncEnabled = storedVSync;
        }
    }

    private void StoreCurrentValues()
    {
        storedMusicVolume = GameStats.stats.ActualMusicVolume;
        storedSFXVolume = GameStats.stats.ActualSFXVolume;
        storedVibration = GameStats.stats.VibrationEnabled;
        storedResolution = GameStats.stats.currentResolution;
        storedFullscreen = GameStats.stats.fullScreen;
        storedVSync = GameStats.stats.VSyncEnabled;
    }

    /// <summary>
    /// Changes the value of the focused row, or the focused prompt option or controls layout, in
    /// the given direction. Every case except Controls then sets the input delay and plays the move
    /// sound; Controls returns early because it is opened with select instead.
    /// </summary>
    void CycleCurrentSetting(bool cycleRight)
    {
        switch (settingsState) {
            case SettingsState.MusicVolume: {
                float previousVolume = GameStats.stats.ActualMusicVolume;
                // Volume steps by 0.1 and is shown as a whole number out of ten, so 0.7 displays
                // as 7. VolumeChanged is skipped while the game is paused or when the adjust
                // leaves the value unchanged.
                musicVolumeTextMesh.text = Mathf.RoundToInt(GameStats.stats.AdjustMusicVolume(cycleRight ? 0.1f : -0.1f) * 10).ToString();
                if (!GameStats.stats.Paused && previousVolume != GameStats.stats.ActualMusicVolume) {
                    GameStats.stats.VolumeChanged();
                }
            } break;
            case SettingsState.SFXVolume: {
                float previousVolume = GameStats.stats.ActualSFXVolume;
                sfxVolumeTextMesh.text = Mathf.RoundToInt(GameStats.stats.AdjustSFXVolume(cycleRight ? 0.1f : -0.1f) * 10).ToString();
                if (!GameStats.stats.Paused && previousVolume != GameStats.stats.ActualSFXVolume) {
                    GameStats.stats.VolumeChanged();
                }
            } break;
            case SettingsState.Vibration: {
                // Toggles regardless of direction; the label is then read back from GameStats.
                GameStats.stats.ToggleControllerVibration();
                vibrationTextMesh.text = GameStats.stats.VibrationEnabled ? "Yes" : "No";
            } break;
            case SettingsState.Resolution: {
                resolutionTextMesh.text = GameStats.stats.ChangeResolution(cycleRight ? true : false);
                // Options that IsResolutionAvailable rejects are drawn grey instead of the
                // highlight colour.
                resolutionTextMesh.color = GameStats.stats.IsResolutionAvailable(GameStats.stats.currentResolutionOptionDisplayed) ? GameStats.stats.APixelStoryRed : Color.grey;
            } break;
            case SettingsState.Fullscreen: {
                // Only the label flips; RequestCloseSettings compares it to the stored value to
                // apply fullscreen.
                fullscreenTextMesh.text = (fullscreenTextMesh.text == "No") ? "Yes" : "No";
            } break;
            case SettingsState.VSync: {
                GameStats.stats.ToggleVSync();
                vSyncTextMesh.text = GameStats.stats.VSyncEnabled ? "Yes" : "No";
            } break;
            // With two options, either direction just swaps the focus.
            case SettingsState.ConfirmYes: {
                ChangeActiveOption(false);
                settingsState = SettingsState.ConfirmNo;
                ChangeActiveOption(true);
            } break;
            case SettingsState.ConfirmNo: {
                ChangeActiveOption(false);
                settingsState = SettingsState.ConfirmYes;
                ChangeActiveOption(true);
            } break;
            case SettingsState.ViewingControls: {
                if (viewingControlsTextMesh.text == "Controller") {
                    viewingControlsTextMesh.text = "Keyboard";
                    keyboardControls.SetActive(true);
                    padControls.SetActive(false);
                } else {
                    viewingControlsTextMesh.text = "Controller";
                    keyboardControls.SetActive(false);
                    padControls.SetActive(true);
                }
            } break;
            case SettingsState.Controls:
                return;
        }

        inputDelay = Time.realtimeSinceStartup + 0.2f;

        PlayGen4MoveSound();
    }

    void ScrollSettings(bool scrollDown)
    {
        // Wraps across the seven rows 0 to 6: scrolling down from VSync (6) gives 7, which becomes
        // Controls (0), and scrolling up from Controls gives -1, which becomes VSync.
        int index = (int)settingsState;
        index += scrollDown ? 1 : -1;

        if (index == -1)
            index = 6;
        else if (index == 7)
            index = 0;

        settingsState = (SettingsState)index;

        inputDelay = Time.realtimeSinceStartup + 0.2f;

        PlayGen4MoveSound();
    }

    /// <summary>
    /// Highlights or unhighlights the row for the current settingsState by colour and cursor;
    /// ViewingControls has no case, so nothing changes in that state. Callers turn the old row off
    /// before changing settingsState and the new one on after.
    /// </summary>
    void ChangeActiveOption(bool optionActive)
    {
        switch (settingsState) {
            case SettingsState.Controls: {
                    controlsTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    controlsCursor.enabled = optionActive;
            } break;
            case SettingsState.MusicVolume: {
                    musicVolumeTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    musicVolumeCursor.enabled = optionActive;
            } break;
            case SettingsState.SFXVolume: {
                    sfxVolumeTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    sfxVolumeCursor.enabled = optionActive;
                } break;
            case SettingsState.Vibration: {
                    vibrationTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    vibrationCursor.enabled = optionActive;
                } break;
            case SettingsState.Resolution: {
                    resolutionTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    resolutionCursor.enabled = optionActive;
                } break;
            case SettingsState.Fullscreen: {
                    fullscreenTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    fullscreenCursor.enabled = optionActive;
                } break;
            case SettingsState.VSync: {
                    vSyncTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    vSyncCursor.enabled = optionActive;
                } break;
            case SettingsState.ConfirmYes: {
                    confirmYesTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    confirmYesCursor.enabled = optionActive;
                } break;
            case SettingsState.ConfirmNo: {
                    confirmNoTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
                    confirmNoCursor.enabled = optionActive;
                } break;
        }
    }

    /// <summary>
    /// Only the seven menu rows; the prompt options are handled by ToggleConfirmationOptions.
    /// </summary>
    void ToggleSettingsGameObjects(bool enabled)
    {
        controlsTextMesh.gameObject.SetActive(enabled);
        musicVolumeTextMesh.gameObject.SetActive(enabled);
        sfxVolumeTextMesh.gameObject.SetActive(enabled);
        vibrationTextMesh.gameObject.SetActive(enabled);
        resolutionTextMesh.gameObject.SetActive(enabled);
        fullscreenTextMesh.gameObject.SetActive(enabled);
        vSyncTextMesh.gameObject.SetActive(enabled);
    }

    void ToggleConfirmationOptions(bool enabled)
    {
        confirmNoTextMesh.gameObject.SetActive(enabled);
        confirmYesTextMesh.gameObject.SetActive(enabled);
    }

    void ToggleControlsScreenGameObjects(bool enabled)
    {
        // Both branches set the same visibility for the label and select button and differ only in
        // which layout is shown first and the label text.
        if (currentControlMethod == GameInputManager.ControlMethods.XboxPad) {
            viewingControlsTextMesh.gameObject.SetActive(enabled);
            padControls.SetActive(enabled);
            keyboardControls.SetActive(false);
            viewingControlsTextMesh.text = "Controller";
            selectButton.SetActive(!enabled);
        } else {
            viewingControlsTextMesh.gameObject.SetActive(enabled);
            padControls.SetActive(false);
            keyboardControls.SetActive(enabled);
            viewingControlsTextMesh.text = "Keyboard";
            selectButton.SetActive(!enabled);
        }
    }

    // Opens the controls and closes all the other things
    void ToggleControlsScreen(bool on)
    {
        ToggleSettingsGameObjects(!on);
        ToggleControlsScreenGameObjects(on);
    }

    void CorrectAllOptionTextMeshes()
    {
        // Re-reads every displayed value from GameStats, except fullscreen which comes from
        // Screen.fullScreen, so a fullscreen label left changed by a reverted visit is reset on
        // the next open.
        musicVolumeTextMesh.text = Mathf.RoundToInt(GameStats.stats.ActualMusicVolume * 10).ToString();
        sfxVolumeTextMesh.text = Mathf.RoundToInt(GameStats.stats.ActualSFXVolume * 10).ToString();
        vibrationTextMesh.text = GameStats.stats.VibrationEnabled ? "Yes" : "No";
        fullscreenTextMesh.text = Screen.fullScreen ? "Yes" : "No";
        resolutionTextMesh.text = GameStats.stats.ResolutionToGameReadyString();
        vSyncTextMesh.text = GameStats.stats.VSyncEnabled ? "Yes" : "No";
    }

    /// <summary>
    /// The three sound helpers differ only in the clip name passed to LevelAudioManager.Play.
    /// </summary>
    void PlayGen4SelectSound()
    {
        LevelAudioManager.Play("Level_Map Select", true);
    }

    void PlayGen4MoveSound()
    {
        LevelAudioManager.Play("Level_Map Move", true);
    }

    void PlayGen4CancelSound()
    {
        LevelAudioManager.Play("Level_Map Cancel", true);
    }

}
