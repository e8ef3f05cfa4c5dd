/*
 * Runs the in-game pause menu. A pause press sets Time.timeScale to 0, pauses the AudioListener,
 * zeroes rumble and, outside two named scenes, locks the tracked PlayerControllers, saving each
 * earlier value so ResumeGame can restore it. While paused, Update steps the menu with real-time
 * deltas and moves a PauseState highlight over Resume, Settings and Exit game, with a yes/no
 * prompt before exiting. Settings are handed to a GameSettings child, whose close callback returns
 * control here. In cinematicPause mode only the Resume line exists, and Select or Cancel resumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Script handler for the Pause menu

public class Pause : MonoBehaviour {
	/// <summary>
	/// Static, so every Pause instance and any other script read one shared flag. Start resets it
	/// so a value left over from an earlier instance does not carry over.
	/// </summary>
	static public bool gamePaused = false;
	public bool active = false;
	public bool cinematicPause = false;
	/// <summary>
	/// Set by PauseTheGame and SettingsClosed so the next call to Paused skips menu input. This
	/// stops the press that paused the game, or closed settings, from also choosing an option.
	/// </summary>
	private bool pausedThisFrame = false;
	/// <summary>
	/// Parallel lists: index i in the three prev lists belongs to playerControllers[i]. Start adds
	/// to all four together, players first and then clones, and PauseTheGame and ResumeGame save
	/// and restore by that index.
	/// </summary>
	private List<PlayerController> playerControllers = new List<PlayerController>();
	private List<bool> prevPlayerLocked = new List<bool>();
	private List<float> prevLockControlsTime = new List<float>();
	private List<bool> prevKeepLockingControls = new List<bool>();
	/// <summary>
	/// Time scale and rumble in force before pausing. ResumeGame restores them, passing the two
	/// prevRumble components back to SetRumble.
	/// </summary>
	float prevTimeScale = 1;
	Vector2 prevRumble = Vector2.zero;

	/// <summary>
	/// Real-time stamp of the last menu move. Another move is accepted only once
	/// realtimeSinceStartup passes _inputDelay + inputDelay; for example, a move at 10.00s blocks
	/// the next one until after 10.25s.
	/// </summary>
	private float _inputDelay = 0f;
	private float inputDelay = 0.25f;

	public AudioClip pauseEnabledClip;
	public AudioClip pauseMoveClip;
	public AudioClip pauseSelectClip;
	public AudioClip pauseCancelClip;

	private PauseState pauseState = PauseState.Resume;

	private MapManager map;

	private GameObject pauseCamera;

	public tk2dSprite pausedBackground;
	public tk2dSprite pausedForeground;

	private TextMesh resumeTextMesh;
	private TextMesh settingsTextMesh;
	private TextMesh exitGameTextMesh;

	private TextMesh yesTextMesh;
	private TextMesh noTextMesh;
	private GameObject areYouSure;

	private Renderer resumeCursor;
	private Renderer settingsCursor;
	private Renderer exitGameCursor;

	private Renderer yesCursor;
	private Renderer noCursor;

	private tk2dSpriteAnimator selectButton;
	private tk2dSpriteAnimator cancelButton;
	private tk2dSpriteAnimator moveButton;

	/// <summary>
	/// PauseTime fills these from realtimeSinceStartup, because scaled time is frozen at timeScale
	/// 0. deltaTime drives the button animations and the exit fade.
	/// </summary>
	private float lastUpdateTime = 0;
	private float deltaTime = 0;

	private bool exiting = false;
	private float timeToDelay = 3f;

	private bool wantingToResume = false;

	/// <summary>
	/// Volumes captured when pausing. ResumeGame compares them with the current values.
	/// </summary>
	private float musicVolumeOnPause = 0;
	private float sfxVolumeOnPause = 0;

	private GameSettings gameSettings;
	/// <summary>
	/// True while the GameSettings panel is open. Update then leaves all menu input to that panel.
	/// </summary>
	private bool inSettings = false;

	public Material xoloMaterial;

	void Start() {
		gamePaused = false;
		// Every TextMesh anywhere under this object gets xoloMaterial before any of them is shown.
		GetChildren(transform);
		GameObject[] playerOb = GameObject.FindGameObjectsWithTag("Player");
		GameObject[] cloneOb = GameObject.FindGameObjectsWithTag("Clone");
		for (int i=0; i<playerOb.Length; i++) {
			playerControllers.Add(playerOb[i].GetComponent<PlayerController>());
			prevPlayerLocked.Add(false);
			prevLockControlsTime.Add(0);
			prevKeepLockingControls.Add(false);
		}
		for (int i = 0; i < cloneOb.Length; i++) {
			playerControllers.Add(cloneOb[i].GetComponent<PlayerController>());
			prevPlayerLocked.Add(false);
			prevLockControlsTime.Add(0);
			prevKeepLockingControls.Add(false);
		}
		pauseCamera = transform.FindChild("PauseCamera").gameObject;
		GameObject mapObject = GameObject.FindWithTag("MapManager");
		if (mapObject) {
			map = mapObject.GetComponent<MapManager>();
		}
		Transform myTransform = transform;
		resumeTextMesh = myTransform.FindChild("Resume").GetComponent<TextMesh>();
		// A cinematic pause has only the Resume line and its Select icon. The other rows, cursors,
		// prompt and settings panel are looked up only otherwise and stay null in cinematic mode,
		// which is why later code guards them with !cinematicPause.
		if (!cinematicPause) {
			resumeCursor = resumeTextMesh.transform.FindChild("Cursor").renderer;
			settingsTextMesh = myTransform.FindChild("Settings").GetComponent<TextMesh>();
			settingsCursor = settingsTextMesh.transform.FindChild("Cursor").renderer;
			exitGameTextMesh = myTransform.FindChild("Exit game").GetComponent<TextMesh>();
			exitGameCursor = exitGameTextMesh.transform.FindChild("Cursor").renderer;
			areYouSure = myTransform.FindChild("Are You Sure?").gameObject;
			yesTextMesh = areYouSure.transform.FindChild("Yes").GetComponent<TextMesh>();
			yesCursor = yesTextMesh.transform.FindChild("Cursor").renderer;
			noTextMesh = areYouSure.transform.FindChild("No").GetComponent<TextMesh>();
			noCursor = noTextMesh.transform.FindChild("Cursor").renderer;
			selectButton = myTransform.FindChild("Select/Button").GetComponent<tk2dSpriteAnimator>();
			moveButton = myTransform.FindChild("Move/Button").GetComponent<tk2dSpriteAnimator>();
			cancelButton = myTransform.FindChild("Cancel/Button").GetComponent<tk2dSpriteAnimator>();
			gameSettings = myTransform.FindChild("Game Settings").GetComponent<GameSettings>();
			// Lets GameSettings call SettingsClosed when its panel closes; OnDestroy unsubscribes.
			gameSettings.SettingsClosedDelegate += SettingsClosed;
		}
		else {
			selectButton = resumeTextMesh.transform.FindChild("Button").GetComponent<tk2dSpriteAnimator>();
		}

		// Registers for display changes and calls the handler once, so the button icons match the
		// current input device from the start.
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		DisplayedInputChanged();

		// Active stays false until this coroutine finishes, so Update ignores all input before
		// then.
		StartCoroutine("Activate");
	}
	
	/// <summary>
	/// Recurses depth-first through all descendants. The materials array is edited and then
	/// assigned back, because Renderer.materials hands out a copy.
	/// </summary>
	private void GetChildren(Transform transf)
	{
		foreach (Transform child in transf)
		{
			if (child.GetComponent<TextMesh>())
			{
				Material[] chMat = child.renderer.materials;
				chMat[0] = xoloMaterial;
				child.renderer.materials = chMat;
			}
			GetChildren(child);
		}
		
	}
	
	void Update() {
		if (!Active) { return; }

		// Whether or not currently exiting is irrelevant to pause, but skips all pause options
		if (exiting) {
			// Each frame adds the real frame time to alpha, so the foreground fades to black over
			// about one second of real time; at 60 fps it rises about 0.017 per frame.
			PauseTime();
			Color c = new Color(0, 0, 0, Mathf.Min(pausedForeground.color.a + deltaTime, 1));
			pausedForeground.color = c;
			// Above 0.99 the alpha is snapped to exactly 1 before GameStats is asked to leave.
			if (pausedForeground.color.a > 0.99f) {
				pausedForeground.color = new Color(0, 0, 0, 1);
				GameStats.stats.ExitFromPause();
			}
			return;
		}
		
		// The pause button toggles the menu. When not paused it pauses; when paused outside
		// settings it resumes. Inside settings it asks the panel to close and sets wantingToResume
		// so SettingsClosed finishes the resume, and the flag keeps repeat presses from sending
		// more close requests.
		if (GameInputManager.PauseInput) {
			if (!gamePaused) {
				PauseTheGame();
			}
			else if (!inSettings){
				ResumeGame();
			}
			else if (!wantingToResume) {
				wantingToResume = true;
				gameSettings.RequestCloseSettings();
			}
		}
		// Return while settings are open, so menu navigation does not react to input meant for the
		// panel.
		if (inSettings) { return; }
		if (gamePaused) {
			if (cinematicPause) {
				if (GameInputManager.SelectInput || GameInputManager.CancelInput) {
					ResumeGame();
				}
				
			}
			else {
				// PauseTime must run before Animate so the button icons advance by this frame's
				// real-time delta.
				PauseTime();
				Animate(selectButton);
				Animate(cancelButton);
				Animate(moveButton);
				Paused();
			}
		}
	}

	// Pauses the game
	public void PauseTheGame() {
		gamePaused = true;
		GameStats.stats.Paused = true;
		// Saving timeScale before zeroing it lets ResumeGame return to a slowed or sped-up scale
		// rather than 1. Rumble is saved and then cleared the same way.
		prevTimeScale = Time.timeScale;
		prevRumble = GameStats.stats.GetRumble();

		GameStats.stats.SetRumble(0);
		Time.timeScale = 0;
		// Paused runs later in this same Update, and this flag makes it skip the press that opened
		// the menu.
		pausedThisFrame = true;
		AudioListener.pause = true;
		if (GameStats.stats.UI) {
			GameStats.stats.UI.Paused = true;
		}
		//hopefully this will be audible despite all of the sounds being paused
		LevelAudioManager.Play(pauseEnabledClip, true);

		// Baseline for the volume comparison in ResumeGame, taken before the settings panel can
		// change anything.
		musicVolumeOnPause = GameStats.stats.ActualMusicVolume;
		sfxVolumeOnPause = GameStats.stats.ActualSFXVolume;

		// Players stay unlocked in UpgradeRoom and StartMenu. Elsewhere each controller's lock
		// flag, lock timer and keep-locking flag are stored at its index before input is locked
		// with 1 and true.
		if (Application.loadedLevelName != "UpgradeRoom" && Application.loadedLevelName != "StartMenu") {
			for (int i = 0; i < playerControllers.Count; i++) {
				prevPlayerLocked[i] = playerControllers[i].PlayerLocked;
				playerControllers[i].PlayerLocked = true;
				prevLockControlsTime[i] = playerControllers[i].GetLockControlsTime;
				prevKeepLockingControls[i] = playerControllers[i].GetKeepLockingControls;
				playerControllers[i].LockInput(1, true);
			}
		}

		pauseCamera.SetActive(true);
		pausedBackground.renderer.enabled = true;
		// With a map present, its pause mode is turned on and the dim is 0.9 alpha when the map
		// screen is open. Otherwise it is 0.7, the same as when there is no map.
		if (map) {
			map.TogglePause(true);
			if (map.MapScreenEnabled) {
				pausedBackground.color = new Color(0, 0, 0, 0.9f);
			}
			else {
				pausedBackground.color = new Color(0, 0, 0, 0.7f);
			}
		}
		else {
			pausedBackground.color = new Color(0, 0, 0, 0.7f);
		}
		resumeTextMesh.gameObject.SetActive(true);
		if (!cinematicPause) {
			settingsTextMesh.gameObject.SetActive(true);
			exitGameTextMesh.gameObject.SetActive(true);
			// Clears the highlight left from the previous pause, then resets to Resume and
			// highlights it.
			ChangeActiveOption(false);
			pauseState = PauseState.Resume;
			ChangeActiveOption(true);
		}
		else {
			pauseState = PauseState.Resume;
		}
	}

	// Handles the pause menu
	private void Paused() {

		// Skipped for exactly one call after pausing or leaving settings; that call only clears
		// the flag.
		if (!pausedThisFrame) {
			// Only movement is throttled by the delay; Select and Cancel below are read on every
			// call.
			if (Time.realtimeSinceStartup > _inputDelay+inputDelay) {

				Vector2 inputAxis = new Vector2(GameInputManager.LeftRightAxis, GameInputManager.UpDownAxis);

				// Vertical input wins over horizontal input in the same frame. In the exit prompt
				// either axis toggles Yes and No. Elsewhere only vertical input moves the row, and
				// negative y (down) goes to the next PauseState.
				if (inputAxis.y != 0) {
					if (pauseState == PauseState.ExitCheckNo || pauseState == PauseState.ExitCheckYes) {
						CycleYesNoSettings(inputAxis.y > 0);
					}
					else {
						ChangeActiveOption(false);

						ScrollSettings(inputAxis.y < 0);

						ChangeActiveOption(true);
					}
				}
				else if (inputAxis.x != 0) {
					if (pauseState == PauseState.ExitCheckNo || pauseState == PauseState.ExitCheckYes) {
						CycleYesNoSettings(inputAxis.x > 0);
					}
				}
			}

			// Select the option
			if (GameInputManager.SelectInput) {

				SelectOption();

			// Cancel the current option or resume the game
			} else if (GameInputManager.CancelInput) {

				// Inside the prompt, Cancel backs out to the Exit game row and restarts the move
				// delay. From a main row, Cancel resumes.
				if (pauseState == PauseState.ExitCheckNo || pauseState == PauseState.ExitCheckYes) {
					PlayCancelSound();
					ChangeActiveOption(false);
					pauseState = PauseState.ExitGame;
					ChangeActiveOption(true);
					EnableYesNoOptions(false);
					_inputDelay = Time.realtimeSinceStartup;
				}
				else {
					ResumeGame();
				}
			}
		}
		else {
			pausedThisFrame = false;
		}
	}

	// Changes the colour of the active option to red or white
	private void ChangeActiveOption(bool optionActive) {
		// Called with false before and true after each state change, so exactly one row is red and
		// shows its cursor.
		switch (pauseState) {
			case PauseState.Resume: {
				resumeTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
				resumeCursor.enabled = optionActive;
				break;
			}
			case PauseState.Settings: {
				settingsTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
				settingsCursor.enabled = optionActive;
				break;
			}
			case PauseState.ExitGame: {
				exitGameTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
				exitGameCursor.enabled = optionActive;
				break;
			}
			case PauseState.ExitCheckNo: {
				noTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
				noCursor.enabled = optionActive;
				break;
			}
			case PauseState.ExitCheckYes: {
				yesTextMesh.color = optionActive ? GameStats.stats.APixelStoryRed : Color.white;
				yesCursor.enabled = optionActive;
				break;
			}
		}
	}

	// Changes the active option up or down
	private void ScrollSettings(bool scrollDown) {

		// Works on the enum's integer value and wraps within the first three states, so scrolling
		// never reaches the prompt states. Exit game (2) scrolling down gives 3, which wraps to
		// Resume (0); Resume scrolling up gives -1, which wraps to Exit game (2).
		int savePauseState = (int)pauseState;

		if (scrollDown) { savePauseState++; }
		else { savePauseState--; }
		
		if (savePauseState == 3) {
			savePauseState = 0;
		}
		else if (savePauseState == -1) {
			savePauseState = 2;
		}

		pauseState = (PauseState)savePauseState;

		_inputDelay = Time.realtimeSinceStartup;
		
		PlayMoveSound();
	}

	// Changes the active option within the Are you sure? prompt
	private void CycleYesNoSettings(bool cycleRight) {
		ChangeActiveOption(false);
		// With only two options any direction simply swaps No and Yes, so cycleRight does not
		// change the outcome.
		pauseState = (pauseState == PauseState.ExitCheckNo) ? PauseState.ExitCheckYes : PauseState.ExitCheckNo;
		ChangeActiveOption(true);
		_inputDelay = Time.realtimeSinceStartup;
		PlayMoveSound();
	}

	// Selects the active option
	private void SelectOption() {
		switch (pauseState) {

			// Resume the game
			case PauseState.Resume: {

				ResumeGame();
				break;

			}
		
			// Choose to exit the game
			case PauseState.ExitGame: {

				PlaySelectSound();

				ChangeActiveOption(false);
				// The prompt always opens on No, so one extra Select press cannot exit.
				pauseState = PauseState.ExitCheckNo;
				ChangeActiveOption(true);
				EnableYesNoOptions(true);

				_inputDelay = Time.realtimeSinceStartup;

				break;

			}
		
			// Exit the game
			case PauseState.ExitCheckYes: {

				PlaySelectSound();

				// Setting exiting hands each later Update to the fade-out branch instead of the
				// menu.
				_inputDelay = Time.realtimeSinceStartup + 5f;

				exiting = true;
				
				break;

			}
		
			// Don't exit
			case PauseState.ExitCheckNo: {

				PlaySelectSound();

				ChangeActiveOption(false);
				pauseState = PauseState.ExitGame;
				ChangeActiveOption(true);
				EnableYesNoOptions(false);

				_inputDelay = Time.realtimeSinceStartup;

				break;

			}

			// Edit Settings
			case PauseState.Settings: {

				PlaySelectSound();
				
				OpenSettings();
				
				_inputDelay = Time.realtimeSinceStartup;
				
				break;
			}
		}
	}
	
	/// <summary>
	/// The prompt and the main rows replace each other: true hides the three rows and shows the
	/// prompt, and false does the reverse.
	/// </summary>
	private void EnableYesNoOptions(bool enabled) {
		resumeTextMesh.gameObject.SetActive(!enabled);
		exitGameTextMesh.gameObject.SetActive(!enabled);
		settingsTextMesh.gameObject.SetActive(!enabled);
		areYouSure.SetActive(enabled);
	}
	
	private void OpenSettings() {
		resumeTextMesh.gameObject.SetActive(false);
		exitGameTextMesh.gameObject.SetActive(false);
		settingsTextMesh.gameObject.SetActive(false);
		inSettings = true;
		
		gameSettings.OpenSettings();
	}

	/// <summary>
	/// Runs through SettingsClosedDelegate. It restores the rows, skips menu input for one call and
	/// restarts the move delay so the closing press is not reused. If the pause button caused the
	/// close, it resumes at once.
	/// </summary>
	private void SettingsClosed() {
		resumeTextMesh.gameObject.SetActive(true);
		exitGameTextMesh.gameObject.SetActive(true);
		settingsTextMesh.gameObject.SetActive(true);
		inSettings = false;
		pausedThisFrame = true;
		_inputDelay = Time.realtimeSinceStartup;

		if (wantingToResume) {
			ResumeGame();
		}
	}

	// Exits to the hub
	private void ExitToHub() {
		Time.timeScale = 1;

		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 3f, 0.5f);
		GameStats.stats.EndLevel("Gen1Core1", "HUB", false, true, false, 3.5f);
	}
	
	private void ExitGame() {

		Time.timeScale = 1;
		_inputDelay = Time.realtimeSinceStartup + 5f;
		pauseCamera.SetActive(false);
		resumeTextMesh.gameObject.SetActive(false);
		exitGameTextMesh.gameObject.SetActive(false);
		areYouSure.SetActive(false);

		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 3f);
		GameStats.stats.EndLevel("Gen1Core1", "EndSlateTwitterPromo", false, false, false, 3.5f);

	}

	private void ResumeGame() {

		GameStats.stats.Paused = false;
		gamePaused = false;
		pausedBackground.renderer.enabled = false;
		if (GameStats.stats.UI) {
			GameStats.stats.UI.Paused = false;
		}
		pauseCamera.SetActive(false);
		resumeTextMesh.gameObject.SetActive(false);
		if (!cinematicPause) {
			exitGameTextMesh.gameObject.SetActive(false);
			areYouSure.SetActive(false);
			settingsTextMesh.gameObject.SetActive(false);
		}
		LevelAudioManager.Play(pauseEnabledClip, true);
		AudioListener.pause = false;
		Time.timeScale = prevTimeScale;
		GameStats.stats.SetRumble(prevRumble.x, prevRumble.y);
		wantingToResume = false;

		// Signals a change only when settings moved either volume during this pause, for example
		// music at 0.8 when pausing and 0.5 now.
		if (musicVolumeOnPause != GameStats.stats.ActualMusicVolume ||
		    sfxVolumeOnPause != GameStats.stats.ActualSFXVolume) {
			GameStats.stats.VolumeChanged();
		}

		if (Application.loadedLevelName != "UpgradeRoom" && Application.loadedLevelName != "StartMenu") {
			for (int i = 0; i < playerControllers.Count; i++) {
				playerControllers[i].PlayerLocked = prevPlayerLocked[i];
				// A controller that had a lock timer running or a keep-locking flag gets those
				// values back; otherwise its lock is cleared with 0 and false.
				if (prevLockControlsTime[i] > 0 || prevKeepLockingControls[i]) {
					playerControllers[i].LockInput(prevLockControlsTime[i], prevKeepLockingControls[i]);
				}
				else {
					playerControllers[i].LockInput(0, false);
				}
				playerControllers[i].UnpausedTicker = 1;
			}
		}
		//Clones that aren't affected by pauses
		GameObject[] cloneOb = GameObject.FindGameObjectsWithTag("Clone");
		// Clones are looked up again here, so clones that appeared after Start also get
		// UnpausedTicker set.
		for (int i = 0; i < cloneOb.Length; i++) {
			cloneOb[i].GetComponent<PlayerController>().UnpausedTicker = 1;
		}
		if (map) {
			map.TogglePause(false);
		}
	}

	private void PauseTime() {
		deltaTime = Time.realtimeSinceStartup - lastUpdateTime;
		lastUpdateTime = Time.realtimeSinceStartup;
	}
	
	// Animates sprites regardless of timescale
	private void Animate(tk2dSpriteAnimator animatedSprite) {
		animatedSprite.UpdateAnimation(deltaTime);
	}

	private void DisplayedInputChanged() {
		selectButton.Play(GameInputManager.GetButtonName("Select", false));
		if (!cinematicPause)
		{
			cancelButton.Play(GameInputManager.GetButtonName("Cancel", false));
			moveButton.Play(GameInputManager.GetButtonName("AllDirections", false));
		}
	}

	/// <summary>
	/// gameSettings is null-checked because cinematic mode never looks it up.
	/// </summary>
	private void OnDestroy() {
		GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
		if (gameSettings) {
			gameSettings.SettingsClosedDelegate -= SettingsClosed;
		}
	}
	
	/// <summary>
	/// Order matters: ScrollSettings cycles through the first three values, and the last two are
	/// the exit prompt.
	/// </summary>
	private enum PauseState {
		Resume, Settings, ExitGame, ExitCheckNo, ExitCheckYes
	}

	public bool Active {
		get { return active; }
		set { active = value; }
	}

	/// <summary>
	/// WaitForSeconds counts scaled game time.
	/// </summary>
	private IEnumerator Activate()
	{
		yield return new WaitForSeconds(1f);
		Active = true;
	}

	public void PlaySelectSound()
	{
		LevelAudioManager.Play(pauseSelectClip, true);
	}

	public void PlayMoveSound()
	{
		LevelAudioManager.Play(pauseMoveClip, true);
	}

	public void PlayCancelSound()
	{
		LevelAudioManager.Play(pauseCancelClip, true);
	}
}
