using UnityEngine;
using System;

public class GameInputManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake; every static accessor below dereferences it, so none may be used before an
	/// instance has woken.
	/// </summary>
	private static GameInputManager inputManager;
	
	// There are three sets of input data.  One is from the keyboard, one from the Xbox 360 controller, and one is a calculated combination of the
	// two.  Each has a variable for Left, Right, UpDownAxis, Jump, Interact, Cache, and Cancel.
	// Generally, the gameplay code should be checking the calculated versions, which will be stored in the inputLeft, inputRight, etc.
	// Up until the input is calculated for a frame, the input values will be whatever the Update function set them to when it polled Unity's Input class,
	// so they should remain static throughout a frame, unless someone sets them manually to override the input for some reason.
	
	public bool keyboardInputLeft;
	public bool keyboardInputRight;
	public float keyboardInputLeftRightAxis;
	public bool keyboardInputUp;
	public bool keyboardInputDown;
	public float keyboardInputUpDownAxis;
	public bool keyboardInputJump;
	public bool keyboardInputInteract;
	public bool keyboardInputCache;
	public bool keyboardInputCancel;
	public bool keyboardInputMap;
	public bool keyboardInputRecord;
	public bool keyboardInputPause;
	public bool keyboardInputSelect;
	
	public bool xboxInputLeft;
	public bool xboxInputRight;
	public float xboxInputLeftRightAxis;
	public bool xboxInputUp;
	public bool xboxInputDown;
	public float xboxInputUpDownAxis;
	public bool xboxInputJump;
	public bool xboxInputInteract;
	public bool xboxInputCache;
	public bool xboxInputCancel;
	public bool xboxInputMap;
	public bool xboxInputRecord;
	public bool xboxInputPause;
	public bool xboxInputSelect;
	
	public bool inputLeft;
	public bool inputRight;
	public float inputLeftRightAxis;
	public bool inputUp;
	public bool inputDown;
	public float inputUpDownAxis;
	public bool inputJump;
	public bool inputInteract;
	public bool inputCache;
	public bool inputCancel;
	public bool inputMap;
	public bool inputRecord;
	public bool inputPause;
	public bool inputSelect;
	
	public bool overrideLeft;
	public bool overrideRight;
	public bool overrideUp;
	public bool overrideDown;
	public bool overrideJump;
	public bool overrideInteract;
	public bool overrideCache;
	public bool overrideCancel;
	public bool overrideMap;
	public bool overrideRecord;
	public bool overridePause;
	public bool overrideSelect;
	
	private bool keyboardInputDetected;
	private bool xboxInputDetected;
	
	private int controllerCountLastFrame = 0; // This value is used to detect when you swap from Xbox control to keyboard control, 
	                                          // or when you plug your controller in.
	private int controllerCountThisFrame = 0; // This is updated every frame in the Update function.
	
	
	#region Input Display
	
	public enum ControlMethods
	{
		None,
		Keyboard,
		XboxPad
	}

	/// <summary>
	/// Static, so the value survives when the manager instance is replaced.
	/// </summary>
	public static ControlMethods displayedControlMethod = ControlMethods.Keyboard; // Use to tell what type of button icons to use.
	// For example, if you are playing with Xbox controller, you want to only give instructions about how to press the local buttons.
	// You want to show "Press X to Interact" and not "Press Left-Ctrl to Interact".
	// This is different from simply picking the right button to press since the game will pick the right one no matter what.
	// This is mostly used for displaying help text in the game.

	public Action displayedInputChangedDelegate; // Attach to this to get an event when the displayed input changes.

	#endregion

	void Awake()
	{
		// Just in case decide to ever add this script to more more than one master GameObject,
		// set the input manager to the instance of this script.
		// This makes this script a singleton.
		
		inputManager = this;		
	}
	
	void Start()
	{
		// Awake already assigned this, so the reassignment here only matters if another instance's
		// Awake ran in between.
		if(inputManager != this)
		{
			// Something just added this GameInputManager again.  Probably from loading a save or restarting a scene
			// instead of destroying this object.  Move the reference to the new copy of this object.
			
			inputManager = this;
		}
	}

	void Update () 
	{
		// Poll all input methods
		
		controllerCountThisFrame = Input.GetJoystickNames().Length;	// The number of connected joysticks.
		
		GetKeyboardInput ();
		GetXboxInput ();
		
		// Combine all of the inputs
		CalculateInput ();
		
		// Runs after CalculateInput, so an unplug reset in here only affects the merged values
		// from next frame on.
		DetectInputMethodChange();
	}
	
	/// <summary>
	/// Adds to the current instance's delegate; a handler added to an instance that is later
	/// replaced stays on the old instance.
	/// </summary>
	public static void AttachToDisplayChange(Action functionToAdd) // Attach to this to get an event when the displayed input changes.
	{
		inputManager.displayedInputChangedDelegate += functionToAdd;
	}
	
	public static void RemoveFromDisplayChange(Action functionToRemove)
	{
		inputManager.displayedInputChangedDelegate -= functionToRemove;
	}

	public void DetectInputMethodChange()
	{
		// The displayedControlMethod variable, which determines what button icons get displayed, needs to change depending upon whether or not
		// the player is using controller or keyboard.
		
		// There are two events that can mean the player switched control method:
		// 1) The player unplugs the Xbox controller.  If they were previously using Xbox and swicth to keyboard, the displayed controls should change as long as they are using the keyboard.
		// 2) The player plugs in the Xbox controller.  If they previously had no controller plugged in and were using keyboard, the display should switch to Xbox inputs, as long as they hadn't pressed any buttons on the keyboard this frame.
		
		if(displayedControlMethod == ControlMethods.XboxPad)
		{
			// If the player had a controller connected last frame and has unplugged it...
			if(controllerCountLastFrame > 0 && controllerCountThisFrame == 0)
			{
				// The pad fields keep last frame's values once GetXboxInput stops polling at zero
				// controllers, so they are cleared here or CalculateInput would keep merging stale
				// stick and button states.
				ResetXboxInput(); //...reset any Xbox input this frame.
				ChangeDisplayedInputToKeyboard();
			}
			// If the player swicthes to keyboard after using Xbox controler...
			else if(!xboxInputDetected && keyboardInputDetected)
			{
				ChangeDisplayedInputToKeyboard();
			}
		}
		else if(displayedControlMethod == ControlMethods.Keyboard)
		{
			// A pad unplugged while the keyboard prompts show leaves its fields to be cleared too.
			if(controllerCountLastFrame > 0 && controllerCountThisFrame == 0) ResetXboxInput();
			// If the player plugs in an Xbox controller after using a keyboard...
			if((controllerCountLastFrame == 0 && controllerCountThisFrame > 0 && !keyboardInputDetected) || (!keyboardInputDetected && xboxInputDetected))
			{
				ChangeDisplayedInputToXbox();
			}
		}
		
		// Must run after both branches above, which compare last frame's count against this one;
		// storing it earlier would hide plug and unplug edges.
		controllerCountLastFrame = controllerCountThisFrame;	 // After all of the input methods have been processed and the method changing detection has been handled, store this frame's controller count for
		// comparison next frame.
	}
	
	private void ChangeDisplayedInputToXbox()
	{
		displayedControlMethod = ControlMethods.XboxPad;
	
		// Only invoked when the method actually switches, since the callers check the current
		// displayed method first.
		if(displayedInputChangedDelegate != null)
		{
			displayedInputChangedDelegate();
		}
	}
	
	private void ChangeDisplayedInputToKeyboard()
	{
		displayedControlMethod = ControlMethods.Keyboard;
	
		if(displayedInputChangedDelegate != null)
		{
			displayedInputChangedDelegate();
		}
	}
	
	private void GetKeyboardInput()
	{
		// Left
		keyboardInputLeftRightAxis = Input.GetAxisRaw("Keyboard Horizontal");
		// The .4 threshold turns the raw axis into a digital press; values between -.4 and .4
		// count as neutral. Overrides force true even with no key held.
		keyboardInputLeft = overrideLeft ? true : keyboardInputLeftRightAxis < -.4f;
		
		// Right
		keyboardInputRight = overrideRight ? true : keyboardInputLeftRightAxis > .4f;
		
		// Up
		keyboardInputUpDownAxis = Input.GetAxisRaw("Keyboard Vertical");
		keyboardInputUp = overrideUp ? true : keyboardInputUpDownAxis > .4f;
		
		// Down
		keyboardInputDown = overrideDown ? true : keyboardInputUpDownAxis < -.4f;
		
		// Jump
		keyboardInputJump = overrideJump ? true : Input.GetButtonDown("Keyboard Jump");
		
		// Interact
		keyboardInputInteract = overrideInteract ? true : Input.GetButtonDown("Keyboard Interact");
		
		// Cache
		keyboardInputCache = overrideCache ? true : Input.GetButtonDown("Keyboard Cache");
		
		// Cancel
		keyboardInputCancel = overrideCancel ? true : Input.GetButtonDown("Keyboard Cancel");
		
		// Map
		keyboardInputMap = overrideMap ? true : Input.GetButtonDown("Keyboard Map");
		
		// Record
		keyboardInputRecord = overrideRecord ? true : Input.GetButtonDown("Keyboard Record");
		
		// Pause
		keyboardInputPause = overridePause ? true : Input.GetButtonDown("Keyboard Pause");
		
		// Select
		keyboardInputSelect = overrideSelect ? true : Input.GetButtonDown("Keyboard Select");
		
		// Check if we detected any keyboard input this frame.
		if(keyboardInputLeftRightAxis != 0 || keyboardInputUpDownAxis != 0 || keyboardInputJump || keyboardInputInteract || keyboardInputCache || keyboardInputCancel
		   || keyboardInputMap
		   || keyboardInputRecord
		   || keyboardInputPause
		   || keyboardInputSelect)
		{
			// The raw axis counts, not the .4 thresholds, so any nonzero reading marks the
			// keyboard as active. Overrides also set the button flags, so they count as keyboard
			// input.
			keyboardInputDetected = true;
		}
		else
		{
			keyboardInputDetected = false;
		}
	}
	
	private void ResetXboxInput()
	{
		xboxInputLeftRightAxis = 0;
		xboxInputUpDownAxis = 0;
		xboxInputLeft = xboxInputRight = xboxInputUp = xboxInputDown =
			xboxInputJump = xboxInputInteract = xboxInputCache = xboxInputCancel = xboxInputMap  = xboxInputRecord = xboxInputPause = xboxInputSelect = 
				xboxInputDetected = false;
	}
	
	private void GetXboxInput()
	{
		// Returning early leaves every xbox field as it was on the last polled frame; only
		// ResetXboxInput clears them.
		if(controllerCountThisFrame == 0)
		{
			// If there is no controller connected, do nothing.
			
			return;
		}
		
		// Left
		xboxInputLeftRightAxis = Input.GetAxisRaw("Xbox Horizontal");
		xboxInputLeft = overrideLeft ? true : xboxInputLeftRightAxis < -.4f;
		
		// Right
		xboxInputRight = overrideRight ? true : xboxInputLeftRightAxis > .4f;
		
		// Up
		xboxInputUpDownAxis = Input.GetAxisRaw("Xbox Vertical");
		xboxInputUp = overrideUp ? true : xboxInputUpDownAxis > .4f;
		
		// Down
		xboxInputDown = overrideDown ? true : xboxInputUpDownAxis < -.4f;
		
		// Jump
		xboxInputJump = overrideJump ? true : Input.GetButtonDown("Xbox Jump");
		
		// Interact
		xboxInputInteract = overrideInteract ? true : Input.GetButtonDown("Xbox Interact");
		
		// Cache
		xboxInputCache = overrideCache ? true : Input.GetButtonDown("Xbox Cache");
		
		// Cancel
		xboxInputCancel = overrideCancel ? true : Input.GetButtonDown("Xbox Cancel");
		
		// Map
		xboxInputMap = overrideMap ? true : Input.GetButtonDown("Xbox Map");
		
		// Record
		xboxInputRecord = overrideRecord ? true : Input.GetButtonDown("Xbox Record");
		
		// Pause
		xboxInputPause = overridePause ? true : Input.GetButtonDown("Xbox Pause");
		
		// Select
		xboxInputSelect = overrideSelect ? true : Input.GetButtonDown("Xbox Select");
		
		// Check if we detected any Xbox input this frame.
		if(xboxInputLeftRightAxis != 0 || xboxInputUpDownAxis != 0 || xboxInputJump || xboxInputInteract || xboxInputCache || xboxInputCancel
		   || xboxInputMap
		   || xboxInputRecord
		   || xboxInputPause
		   || xboxInputSelect)
		{
			// Any nonzero stick reading, even below the .4 press threshold, marks the pad as
			// active and can switch the displayed prompts.
			xboxInputDetected = true;
		}
		else
		{
			xboxInputDetected = false;
		}
	}

	private void CalculateInput()
	{
		// Left
		
		// inputLeftRightAxis is used to determine how hard the player is holding to the left or right.
		// keyboardInputLeftRightAxis will only ever be a -1, 0, or 1.
		
		
		inputLeftRightAxis = Mathf.Clamp(xboxInputLeftRightAxis + keyboardInputLeftRightAxis, -1, 1); 		// Combine the left/right axes of the Xbox and keyboard input.
		// Summing before clamping lets either device drive the axis; e.g. pad -0.3 plus key -1
		// gives -1.3, clamped to -1, so left is true. Pad -0.3 alone stays above -.4 and leaves
		// left false.
		inputLeft = overrideLeft ? true : inputLeftRightAxis < -.4f; 	// If overrriding, set input to true, otherwise base it upon left/right axis.
		
		// Right
		inputRight = overrideRight ? true : inputLeftRightAxis > .4f;	// If overrriding, set input to true, otherwise base it upon left/right axis.
		
		// Up
		inputUpDownAxis = Mathf.Clamp(xboxInputUpDownAxis + keyboardInputUpDownAxis, -1, 1); 		// Combine the up/down axes of the Xbox and keyboard input.
		inputUp = overrideUp ? true : inputUpDownAxis > .4f;	// If overrriding, set input to true, otherwise base it upon up/down axis.
		
		// Down
		inputDown = overrideDown ? true : inputUpDownAxis < -.4f;	// If overrriding, set input to true, otherwise base it upon up/down axis.
		
		// Jump
		inputJump = overrideJump ? true : xboxInputJump || keyboardInputJump;
		
		// Interact
		inputInteract = overrideInteract ? true : xboxInputInteract || keyboardInputInteract;
		
		// Cache
		inputCache = overrideCache ? true : xboxInputCache || keyboardInputCache;
		
		// Cancel
		inputCancel = overrideCancel ? true : xboxInputCancel || keyboardInputCancel;
		
		// Map
		inputMap = overrideMap ? true : xboxInputMap || keyboardInputMap;
		
		// Record
		inputRecord = overrideRecord ? true : xboxInputRecord || keyboardInputRecord;
		
		// Pause
		inputPause = overridePause ? true : xboxInputPause || keyboardInputPause;
		
		// Select
		inputSelect = overrideSelect ? true : xboxInputSelect || keyboardInputSelect;
	}
	
	#region Setters and Getters
	
	public static bool LeftInput
	{
		get
		{
			return inputManager.inputLeft;
		}
		set
		{		
			inputManager.inputLeft = value;
		}
	}
	
	public static bool RightInput
	{
		get
		{
			return inputManager.inputRight;
		}
		set
		{		
			inputManager.inputRight = value;
		}
	}

	public static float LeftRightAxis
	{
		get
		{
			return inputManager.inputLeftRightAxis;
		}
		set
		{		
			inputManager.inputLeftRightAxis = value;
		}
	}
	
	public static bool UpInput
	{
		get
		{
			return inputManager.inputUp;
		}
		set
		{		
			inputManager.inputUp = value;
		}
	}
	
	public static bool DownInput
	{
		get
		{
			return inputManager.inputDown;
		}
		set
		{		
			inputManager.inputDown = value;
		}
	}

	public static float UpDownAxis
	{
		get
		{
			return inputManager.inputUpDownAxis;
		}
		set
		{		
			inputManager.inputUpDownAxis = value;
		}
	}

	public static bool JumpInput
	{
		get
		{
			return inputManager.inputJump;
		}
		set
		{
			inputManager.inputJump = value;
		}
	}
	
	public static bool InteractInput
	{
		get
		{
			return inputManager.inputInteract;
		}
		set
		{
			inputManager.inputInteract = value;
		}
	}
	
	public static bool CacheInput
	{
		get
		{
			return inputManager.inputCache;
		}
		set
		{		
			inputManager.inputCache = value;
		}
	}
	
	public static bool CancelInput
	{
		get
		{
			return inputManager.inputCancel;
		}
		set
		{		
			inputManager.inputCancel = value;			
		}
	}
	
	public static bool CancelInputAndClear
	{
		get
		{
			// Reading clears the flag, so only the first caller in a frame sees true until the
			// next Update repolls it.
			bool temp = inputManager.inputCancel;
			inputManager.inputCancel = false;
			return temp;
		}
		set
		{		
			inputManager.inputCancel = value;			
		}
	}
	
	public static bool MapInput
	{
		get
		{
			return inputManager.inputMap;
		}
		set
		{		
			inputManager.inputMap = value;
		}
	}
	
	public static bool RecordInput
	{
		get
		{
			return inputManager.inputRecord;
		}
		set
		{		
			inputManager.inputRecord = value;
		}
	}
	
	public static bool PauseInput
	{
		get
		{
			return inputManager.inputPause;
		}
		set
		{		
			inputManager.inputPause = value;			
		}
	}
	
	public static bool SelectInput
	{
		get
		{
			return inputManager.inputSelect;
		}
		set
		{		
			inputManager.inputSelect = value;
		}
	}
	
	/// <summary>
	/// Reads Unity directly, so overrides and the merged fields have no effect here.
	/// </summary>
	public static bool AnyInputDownThisFrame
	{
		get
		{
			return Input.anyKeyDown;
		}
	}
	
	public static bool AnyInputThisFrame
	{
		get
		{
			return Input.anyKey;
		}
	}
	
	public static bool StringInputCheck(string buttonName)
	{
		// Unknown names fall through the switch and return false.
		bool keyboardInputResult = false;
		
		switch(buttonName)
		{
		// Several names map to the same action, e.g. "CancelCache" reads Cancel and "PlayClones"
		// reads Record.
		case "Cancel":
		case "CancelCache":
			keyboardInputResult = CancelInput;
			break;
		case "Interact":
		case "Switch":
			keyboardInputResult = InteractInput;
			break;
		case "Cache":
			keyboardInputResult = CacheInput;
			break;
		case "Record":
		case "PlayClones":
			keyboardInputResult = RecordInput;
			break;
		case "Jump":
			keyboardInputResult = JumpInput;
			break;
		case "Map":
			keyboardInputResult = MapInput;
			break;
		case "Select":
			keyboardInputResult = SelectInput;
			break;
		case "Pause":
			keyboardInputResult = PauseInput;
			break;
		}
		
		return keyboardInputResult;
	}
	
	
	/// <summary>
	/// Directions are appended in fixed order Up, Down, Left, Right, then A, B; e.g. holding up and
	/// left with jump on pad gives "UpLeftA". Returns an empty string when nothing is held.
	/// </summary>
	public static string GetInputString()
	{
		string inputString = string.Empty;
		
		if(UpInput)
		{
			inputString+= "Up";
		}
		
		if(DownInput)
		{
			inputString += "Down";
		}
		
		if(LeftInput)
		{
			inputString += "Left";
		}
		
		if(RightInput)
		{
			inputString += "Right";
		}
		
		// The keyboard branch reads the A and B keys directly rather than the mapped actions,
		// while the pad branch uses Jump and Cancel for A and B.
		if(displayedControlMethod == ControlMethods.Keyboard)
		{
			if(Input.GetKeyDown(KeyCode.A))
			{
				inputString += "A";
			}
			
			if(Input.GetKeyDown(KeyCode.B))
			{
				inputString += "B";
			}
		}
		else if(displayedControlMethod == ControlMethods.XboxPad)
		{
			if(JumpInput)
			{
				inputString += "A";
			}
			
			if(CancelInput)
			{
				inputString += "B";
			}
		}
		
		return inputString;
	}
	
	/// <summary>
	/// Builds a lookup key such as "BUTTON_KEY_JUMP_BKG_SMALL" for Keyboard or
	/// "BUTTON_XBOX_JUMP_NOBKG" for XboxPad. With None the device part is skipped, giving
	/// "BUTTON_JUMP_NOBKG". The action name must not be null because ToUpper is called on it.
	/// </summary>
	public static string GetButtonName(string actionName, bool buttonBkg, bool smallVersion = false)
	{
		string buttonKey = "BUTTON_";
		if(displayedControlMethod == ControlMethods.Keyboard)
		{
			buttonKey += "KEY_";
		}
		else if(displayedControlMethod == ControlMethods.XboxPad)
		{
			buttonKey += "XBOX_";
		}
		
		buttonKey += actionName.ToUpper() + "_";
		
		if(buttonBkg)
		{
			buttonKey += "BKG";
		}
		else
		{
			buttonKey += "NOBKG";
		}
		
		// Append _SMALL to the key string if we want a small version of the button.
		if(smallVersion)
		{
			buttonKey += "_SMALL";
		}
		
		return buttonKey;
	}	
	
	#endregion
}
