/*
 * Drives the in-game HUD: a coin counter on the right, a gem holder and notification on the left,
 * a level or quest banner, and a speech chat box with yes and end buttons. Awake sets the HUD
 * sprites and coin texts to zero alpha, registers this object as GameStats.stats.UI, and
 * subscribes to input-display and resolution changes, which OnDestroy removes. Each frame Update
 * fades each side panel in while its timer runs and out once it reaches zero, steps the coin tally
 * through its states, and copies chat text into its meshes. Banner and chat box motion run as
 * named coroutines that every entry point stops before restarting, so only one of each runs at a
 * time. Chat box placement turns world positions into screen pixels, then into UI units at 64
 * pixels per unit, snapped to a 0.015625 grid.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class Interface : MonoBehaviour
{
	/// <summary>
	/// One banner request passed to BannerToPos. A value from the constructor always has
	/// animatingIn true, while default(NewBannerLayout) has it false, which is how BannerOut
	/// selects the closing branch.
	/// </summary>
	private struct NewBannerLayout
	{
		public string words;

		public string anim;

		/// <summary>
		/// An empty string means only one button glyph is shown and the symbol and second button
		/// are cleared.
		/// </summary>
		public string alternateAnim;

		/// <summary>
		/// Text placed between the two button glyphs when alternateAnim is set.
		/// </summary>
		public string symbol;

		public bool quest;

		public bool mainQuest;

		public bool animatingIn;

		public NewBannerLayout(string newWords, string newAnim, string newAlternateAnim, string newSymbol, bool newQuest, bool newMainQuest)
		{
			words = newWords;
			anim = newAnim;
			alternateAnim = newAlternateAnim;
			symbol = newSymbol;
			quest = newQuest;
			mainQuest = newMainQuest;
			animatingIn = true;
		}
	}

	/// <summary>
	/// Phases of the pending-coin figure: idle shows nothing, stacked waits for
	/// removeCoinsFromStackedTimer, gaining counts coins into the total and losing counts them
	/// away.
	/// </summary>
	private enum TextState
	{
		idle,
		stacked,
		losing,
		gaining
	}

	/// <summary>
	/// Bits combined in currentUIState. CoinsIn and NewCoinsIn let the right-hand coin texts fade
	/// in, GemsIn widens the left body and shows the gems, and NotificationIn lets the notification
	/// sprite fade in.
	/// </summary>
	[Flags]
	private enum UIState
	{
		CoinsIn = 1,
		GemsIn = 2,
		NotificationIn = 4,
		NewCoinsIn = 8
	}

	/// <summary>
	/// Action names replayed by DisplayedInputChanged so the banner glyphs follow the current input
	/// device; an empty string skips that button.
	/// </summary>
	private string bannerButton1Anim = "Interact";

	private string bannerButton2Anim = "Interact";

	private tk2dCamera uiCamera;

	private Interface.UIState currentUIState;

	private Interface.TextState coinTextState;

	private Interface.TextState chipTextState;

	public GameObject chipAsset;

	/// <summary>
	/// Displayed coin total, seeded from the save in Awake, raised by one per step while gaining
	/// and lowered by SpentCoins.
	/// </summary>
	private int overallCoinCount;

	/// <summary>
	/// Coins being transferred in the current gaining or losing run; the pending figure shown is
	/// stackedCoinCount plus newlyCollectedCoins.
	/// </summary>
	private int stackedCoinCount;

	/// <summary>
	/// Coins collected since the last stack was taken; moved into stackedCoinCount when the stacked
	/// timer expires.
	/// </summary>
	private int newlyCollectedCoins;

	/// <summary>
	/// Read by AddChip() after its increment, so the first call plays ChipSprite1, the second
	/// ChipSprite2, and so on.
	/// </summary>
	public int overallChipCount;

	private int stackedChipCount;

	private int newlyCollectedChips;

	private int textWidth;

	/// <summary>
	/// Full-size banner dimensions in pixels reached at the end of the opening animation.
	/// </summary>
	private int bannerWidth = 480;

	private int bannerHeight = 48;

	/// <summary>
	/// Countdown for the notification pulse; when it reaches zero while a notification is active,
	/// the left panel shows it for at least three seconds and the countdown restarts from
	/// notificationPulseTimer.
	/// </summary>
	private float notificationPulseTime;

	public float notificationPulseTimer = 30f;

	/// <summary>
	/// Time.time at which a stacked figure switches to gaining or losing.
	/// </summary>
	private float removeCoinsFromStackedTimer;

	/// <summary>
	/// Time.time of the next one-coin step; steps are 0.05 seconds apart.
	/// </summary>
	private float changeStackedCoinsTimer;

	/// <summary>
	/// Progress of the banner open animation from 0 to 1. It survives coroutine restarts, so an
	/// interrupted open or close continues from where it stopped.
	/// </summary>
	private float bannerAnimateLerp;

	/// <summary>
	/// Progress of the chat box open animation; ChatBoxAppear resets it to 0 only when the box is
	/// not already at its target size.
	/// </summary>
	private float chatBoxAnimateLerp;

	/// <summary>
	/// Seconds the left panel stays visible. While positive Update fades the panel in and counts
	/// down; at zero it fades the panel out.
	/// </summary>
	private float leftUIFadeTime;

	private float rightUIFadeTime;

	private float leftUIAlpha;

	/// <summary>
	/// Separate alpha for the gem holder and gems, which only start to fade in once the left body
	/// has finished widening.
	/// </summary>
	private float leftUIContentsAlpha;

	private float rightUIAlpha;

	private float targetChatBoxWidth;

	private float targetChatBoxHeight;

	/// <summary>
	/// Cameras searched when there is no main camera; filled lazily the first time it is needed.
	/// </summary>
	private Camera[] camList;

	private int chipCount;

	public tk2dTextMesh chatTextMesh;

	public tk2dTextMesh nameTextMesh;

	public tk2dTextMesh yesButtonText;

	public tk2dTextMesh noButtonText;

	private tk2dTextMesh coinCountText;

	private tk2dTextMesh newlyCollectedCoinsText;

	public Transform lastTalker;

	public Transform banner;

	public Transform chatBox;

	public Transform chatBoxLine;

	public Transform endButton;

	public Transform yesButton;

	private Transform leftTab2Trans;

	private Transform leftEndTrans;

	public tk2dSpriteAnimator questIcon;

	public tk2dSpriteAnimator button;

	public tk2dSpriteAnimator button2;

	public tk2dSprite blipOutSprite;

	public tk2dSprite notificationSprite;

	public tk2dSprite greyedOutNotification;

	public tk2dSprite gemHolderSprite;

	private tk2dSprite[] gems;

	public tk2dSprite leftTab1;

	public tk2dSprite leftTab2;

	public tk2dSlicedSprite leftBody;

	public tk2dSprite leftEnd;

	public tk2dSprite coinSprite;

	public tk2dSprite rightTab1;

	public tk2dSlicedSprite rightBody;

	public tk2dSprite rightEnd;

	[SerializeField]
	private tk2dTextMesh text;

	public tk2dTextMesh symbol;

	public bool showingEndButton;

	/// <summary>
	/// When true the no button reads "No" and the end button shows the Cache action; otherwise they
	/// read "Next" and show Cancel.
	/// </summary>
	private bool drawYes;

	private bool drawEnd;

	private bool showingText;

	public List<tk2dSprite> uiFadeSprites = new List<tk2dSprite>();

	private bool chatBoxDisplayed;

	/// <summary>
	/// Set by CameraStationary, or at once by ChatBoxIn when the main camera has no Cam component;
	/// LateUpdate opens the box once this and waitingOnCameraStationary are both true.
	/// </summary>
	private bool cameraStationaryConfirmed;

	private bool waitingOnCameraStationary;

	/// <summary>
	/// Facing used only when setChatboxPosition is non-zero; true gives a right-facing box with
	/// scale x of 1.
	/// </summary>
	private bool chatBoxManualFaceRight;

	/// <summary>
	/// Copied into chatTextMesh every frame while showingText is true, so changes appear on the
	/// next frame.
	/// </summary>
	public string writtenText;

	private string nameText;

	private GameObject inventory1;

	private GameObject inventory2;

	private GameObject inventory3;

	private Vector2 drawYesPos;

	private Vector2 drawYesWordsPos;

	private Vector2 drawEndPos;

	private Vector2 drawEndWordsPos;

	/// <summary>
	/// World offset from the talker to the box anchor; ChatBoxAppear may flip its x and raise its y
	/// to keep the box off the player.
	/// </summary>
	private Vector2 chatBoxOffset;

	private Vector2 leftBodyDims;

	private Vector2 rightBodyDims;

	/// <summary>
	/// Zero selects automatic placement next to the talker. Otherwise it is a world offset from the
	/// talker, or a fraction of the screen when there is no talker.
	/// </summary>
	private Vector2 setChatboxPosition;

	private Animation finalGemAnim;

	/// <summary>
	/// One-shot callbacks: each is invoked once at the end of the matching animation and then set
	/// to null.
	/// </summary>
	public Action OnChatBoxAppear;

	public Action OnChatBoxDisappear;

	/// <summary>
	/// While this is fadingGameOut, most of the calls that would keep a panel visible are ignored.
	/// </summary>
	public FadeboxScript.FadeboxState fadeState;

	public PlayerMechanics playerMechanics;

	private PlayerController playerCont;

	private bool notificationActive;

	/// <summary>
	/// Chooses gaining or losing when the stacked timer expires; AddCoin sets it and LoseCoins
	/// clears it.
	/// </summary>
	private bool gainNextCoins = true;

	public string NameText
	{
		get
		{
			return nameText;
		}
		set
		{
			nameText = value;
		}
	}

	public bool ChatBoxDisplayed
	{
		get
		{
			return chatBoxDisplayed;
		}
	}

	public bool NotificationActive
	{
		get
		{
			return notificationActive;
		}
		// Setting true zeroes the countdown so the next Update pulses the notification in at once,
		// unless the game is fading out.
		set
		{
			if (value)
			{
				notificationPulseTime = 0f;
			}
			notificationActive = value;
		}
	}

	private void Awake()
	{
		// Every panel starts invisible; Update only ever raises these alphas while a fade timer is
		// running.
		notificationSprite.color = new Color(1f, 1f, 1f, 0f);
		gemHolderSprite.color = new Color(1f, 1f, 1f, 0f);
		leftTab1.color = new Color(1f, 1f, 1f, 0f);
		leftTab2.color = new Color(1f, 1f, 1f, 0f);
		leftBody.color = new Color(1f, 1f, 1f, 0f);
		leftEnd.color = new Color(1f, 1f, 1f, 0f);
		coinSprite.color = new Color(1f, 1f, 1f, 0f);
		rightTab1.color = new Color(1f, 1f, 1f, 0f);
		rightBody.color = new Color(1f, 1f, 1f, 0f);
		rightEnd.color = new Color(1f, 1f, 1f, 0f);
		// Cached because Update repositions the left end cap from these transforms every frame.
		leftTab2Trans = leftTab2.transform;
		leftEndTrans = leftEnd.transform;
		// Registers this instance so other code reaches the HUD through GameStats.stats.UI.
		GameStats.stats.UI = this;
		overallCoinCount = GameStats.stats.save.coins;
		uiCamera = transform.FindChild("UICamera").GetComponent<tk2dCamera>();
		uiCamera.UpdateCameraMatrix();
		// Puts the UI camera's origin at the lower-left, in units of 64 pixels, using integer
		// division: a 1920 by 1080 screen gives -15 and -8, and a 1366 wide one gives -10, not
		// -10.67.
		uiCamera.transform.localPosition = new Vector3(-Screen.width / 2 / 64, -Screen.height / 2 / 64, -10f);
		// Replaces the inspector-assigned coinSprite with the child found at this path.
		coinSprite = transform.FindChild("UICamera/Anchor (UpperRight)/Coins/Coin Sprite").GetComponent<tk2dSprite>();
		coinCountText = transform.FindChild("UICamera/Anchor (UpperRight)/Coins/Coin Text").GetComponent<tk2dTextMesh>();
		coinCountText.color = new Color(1f, 1f, 1f, 0f);
		coinCountText.text = overallCoinCount.ToString();
		coinCountText.Commit();
		newlyCollectedCoinsText = transform.FindChild("UICamera/Anchor (UpperRight)/EndTab/Newly Collected Coin Text").GetComponent<tk2dTextMesh>();
		newlyCollectedCoinsText.color = new Color(1f, 1f, 1f, 0f);
		newlyCollectedCoinsText.Commit();
		// The player is optional; without a tagged object playerMechanics and playerCont stay
		// null, and later uses check playerMechanics first.
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player)
		{
			playerMechanics = player.GetComponent<PlayerMechanics>();
			if (playerMechanics)
			{
				playerCont = playerMechanics.GetComponent<PlayerController>();
			}
		}
		finalGemAnim = transform.FindChild("UICamera/Anchor (MiddleCenter)/FinalGem").animation;
		Transform bannerText = transform.FindChild("UICamera/Anchor (MiddleCenterY+60)/Banner/TextMesh");
		// Levels whose name contains "Demo" keep the banner text set in the scene instead of the
		// display name from GameStats.
		if (bannerText && !Application.loadedLevelName.Contains("Demo"))
		{
			string levelDisplayName = GameStats.stats.GetLevelDisplayName(Application.loadedLevelName);
			bannerText.GetComponent<tk2dTextMesh>().text = levelDisplayName;
		}
		FormatGems();
		if (!Camera.main)
		{
			camList = UnityEngine.Object.FindObjectsOfType<Camera>();
		}
		// Starting at the full timer means the first pulse waits a whole period after a
		// notification becomes active by another path.
		notificationPulseTime = notificationPulseTimer;
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		// Called once directly so the button glyphs match the current input before any change
		// event arrives.
		DisplayedInputChanged();
		GameStats.stats.OnResolutionChanged += ResizeScreenRecalculate;
		string name = Application.loadedLevelName;
		// Core levels whose intro entry is marked solved in the save replay the level-name intro
		// at 0.34 normal speed.
		if (name.Contains("Core") && GameStats.stats.save.CheckSolve(name + "Intro"))
		{
			Animation animation = transform.FindChild("UICamera").animation;
			animation["LevelNameIntro"].normalizedSpeed = 0.34f;
			animation.Play("LevelNameIntro");
		}
	}

	/// <summary>
	/// Collects the eight ChipSprite1 to ChipSprite8 children of the gem holder and tints them for
	/// the current level. Levels not listed keep their current tint and clip.
	/// </summary>
	public void FormatGems()
	{
		string levelName = Application.loadedLevelName;
		gems = new tk2dSprite[8];
		for (int i = 0; i < gems.Length; i++)
		{
			gems[i] = gemHolderSprite.transform.FindChild("ChipSprite" + (i + 1)).GetComponent<tk2dSprite>();
		}
		// The tint comes from GameStats; the colour name here only picks the "<Name>GemCollect"
		// animation clip, so both must match the level.
		switch (levelName)
		{
		case "Gen1Core1":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Yellow");
			break;
		case "Gen1Core2":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Green");
			break;
		case "Gen2Core1":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Red");
			break;
		case "Gen2Core2":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Blue");
			break;
		case "Gen3Core1":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Orange");
			break;
		case "Gen3Core2":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Purple");
			break;
		case "Gen1Chal1":
		case "Gen1Chal2":
		case "Gen2Chal1":
		case "Gen3Chal1":
		case "Gen2Chal2":
		case "Gen3Chal2":
		case "Gen1Chal3":
		case "Gen3Chal5":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Cyan");
			break;
		case "Gen1Chal4":
		case "Gen2Chal3":
		case "Gen3Chal3":
		case "Gen1Chal5":
		case "Gen2Chal4":
		case "Gen2Chal5":
		case "Gen3Chal4":
		case "Gen4Core2":
			GemsToColour(GameStats.stats.GetGemColorFromLevelName(levelName), "Magenta");
			break;
		}
	}

	private void GemsToColour(Color newColor, string colorName)
	{
		// The clip id is looked up once on the first gem's library and then applied to all eight
		// gems.
		int clipIdByName = gems[0].GetComponent<tk2dSpriteAnimator>().Library.GetClipIdByName(colorName + "GemCollect");
		// Alpha is forced to 0 so the gems stay hidden until the left panel fades its contents in.
		newColor.a = 0f;
		for (int i = 0; i < gems.Length; i++)
		{
			gems[i].color = newColor;
			gems[i].GetComponent<tk2dSpriteAnimator>().DefaultClipId = clipIdByName;
		}
	}

	private void Update()
	{
		// Notification pulse: count down, and when the countdown has expired, hold the left panel
		// open for at least three seconds.
		if (notificationActive)
		{
			if (notificationPulseTime <= 0f)
			{
				// During a game fade-out the countdown stays at zero, so the pulse fires on the
				// first frame after fadeState changes.
				if (fadeState != FadeboxScript.FadeboxState.fadingGameOut)
				{
					notificationPulseTime = notificationPulseTimer;
					currentUIState |= UIState.NotificationIn;
					// Max keeps any longer visibility already requested, for example the five
					// seconds set by OpenChips.
					leftUIFadeTime = Mathf.Max(leftUIFadeTime, 3f);
				}
			}
			else
			{
				notificationPulseTime -= Time.deltaTime;
			}
		}
		// Fade-out: alpha drops one unit per second, and AdjustAlphaIfAbove only lowers, so
		// sprites already dimmer than the panel are left alone.
		if (leftUIFadeTime <= 0f)
		{
			if (leftUIAlpha > 0f)
			{
				leftUIAlpha -= Time.deltaTime;
				// The contents alpha is copied before clamping, so on the last frame it may
				// briefly be below zero.
				leftUIContentsAlpha = leftUIAlpha;
				leftUIAlpha = Mathf.Clamp01(leftUIAlpha);
				AdjustAlphaIfAbove(leftTab1, leftUIAlpha);
				AdjustAlphaIfAbove(leftEnd, leftUIAlpha);
				AdjustAlphaIfAbove(greyedOutNotification, leftUIAlpha);
				AdjustAlphaIfAbove(notificationSprite, leftUIAlpha);
				AdjustAlphaIfAbove(gemHolderSprite, leftUIAlpha);
				for (int i = 0; i < gems.Length; i++)
				{
					AdjustAlphaIfAbove(gems[i], leftUIAlpha);
				}
				// While gems are shown the second tab hides, the body stays, and the end cap sits
				// past the body: a 100-pixel body gives 0.15625 + 1.5625 + 0.1 = 1.81875 units.
				if ((currentUIState & UIState.GemsIn) != 0)
				{
					AdjustAlphaIfAbove(leftTab2, 0f);
					AdjustAlphaIfAbove(leftBody, leftUIAlpha);
					leftEndTrans.localPosition = new Vector3(0.15625f + leftBodyDims.x / 64f + 0.1f, -0.1f, 0f);
				}
				else
				{
					AdjustAlphaIfAbove(leftTab2, leftUIAlpha);
					AdjustAlphaIfAbove(leftBody, 0f);
					leftEndTrans.localPosition = new Vector3(leftTab2Trans.localPosition.x, -0.1f, 0f);
				}
				// Once fully faded, the notification and gem flags are dropped and the body width
				// is collapsed to 0, so the next opening widens it again from nothing.
				if (leftUIAlpha <= 0f)
				{
					currentUIState &= ~UIState.NotificationIn;
					if ((currentUIState & UIState.GemsIn) != 0)
					{
						// XOR clears GemsIn here because the test above has just shown it is set.
						currentUIState ^= UIState.GemsIn;
						leftUIContentsAlpha = 0f;
						leftBodyDims = leftBody.dimensions;
						leftBodyDims.x = 0f;
						leftBody.dimensions = leftBodyDims;
					}
				}
			}
		}
		else
		{
			// Fade-in: the timer counts down while alpha rises one unit per second up to 1.
			leftUIFadeTime -= Time.deltaTime;
			if (leftUIAlpha < 1f)
			{
				leftUIAlpha += Time.deltaTime;
				leftUIAlpha = Mathf.Clamp01(leftUIAlpha);
				AdjustAlphaIfBelow(leftTab1, leftUIAlpha);
				AdjustAlphaIfBelow(leftEnd, leftUIAlpha);
				AdjustAlphaIfBelow(greyedOutNotification, leftUIAlpha);
				// The notification sprite only fades in during a pulse, not every time the panel
				// opens.
				if ((currentUIState & UIState.NotificationIn) != 0)
				{
					AdjustAlphaIfBelow(notificationSprite, leftUIAlpha);
				}
				if ((currentUIState & UIState.GemsIn) != 0)
				{
					AdjustAlphaIfBelow(leftBody, leftUIAlpha);
				}
			}
			// The body widens at 600 pixels per second toward 100, truncated to whole pixels; at
			// 60 frames per second each step is 10 pixels, so it takes 10 frames. Only after that
			// do the gem holder and gems fade in.
			if ((currentUIState & UIState.GemsIn) != 0)
			{
				leftBodyDims = leftBody.dimensions;
				if (leftBodyDims.x < 100f)
				{
					leftBodyDims.x = (int)Mathf.MoveTowards(leftBodyDims.x, 100f, 600f * Time.deltaTime);
					leftBody.dimensions = leftBodyDims;
				}
				else if (leftUIContentsAlpha < 1f)
				{
					leftUIContentsAlpha += Time.deltaTime;
					AdjustAlphaIfBelow(gemHolderSprite, leftUIContentsAlpha);
					for (int j = 0; j < gems.Length; j++)
					{
						AdjustAlphaIfBelow(gems[j], leftUIContentsAlpha);
					}
				}
				AdjustAlphaIfAbove(leftTab2, 0f);
				AdjustAlphaIfBelow(leftBody, leftUIAlpha);
				leftEndTrans.localPosition = new Vector3(0.15625f + leftBodyDims.x / 64f + 0.1f, -0.1f, 0f);
			}
			else
			{
				AdjustAlphaIfBelow(leftTab2, leftUIAlpha);
				AdjustAlphaIfAbove(leftBody, 0f);
				leftEndTrans.localPosition = new Vector3(leftTab2Trans.localPosition.x, -0.1f, 0f);
			}
		}
		// The right panel follows the same timer rule as the left, for the coin sprites and the
		// two coin texts.
		if (rightUIFadeTime <= 0f)
		{
			if (rightUIAlpha > 0f)
			{
				rightUIAlpha -= Time.deltaTime;
				rightUIAlpha = Mathf.Clamp01(rightUIAlpha);
				AdjustAlphaIfAbove(rightTab1, rightUIAlpha);
				AdjustAlphaIfAbove(rightBody, rightUIAlpha);
				AdjustAlphaIfAbove(coinSprite, rightUIAlpha);
				AdjustAlphaIfAbove(rightEnd, rightUIAlpha);
				if (coinCountText.color.a > rightUIAlpha)
				{
					Color color = coinCountText.color;
					color.a = rightUIAlpha;
					coinCountText.color = color;
					if (newlyCollectedCoinsText.color.a > 0f)
					{
						color = newlyCollectedCoinsText.color;
						color.a = rightUIAlpha;
						newlyCollectedCoinsText.color = color;
						coinCountText.Commit();
						newlyCollectedCoinsText.Commit();
					}
				}
				// Dropping CoinsIn and NewCoinsIn here means a later fade-in shows no coin text
				// until AddCoin or WholeUIIn sets them again.
				if (rightUIAlpha <= 0f)
				{
					currentUIState &= ~UIState.CoinsIn;
					currentUIState &= ~UIState.NewCoinsIn;
				}
			}
		}
		else
		{
			rightUIFadeTime -= Time.deltaTime;
			if (rightUIAlpha < 1f)
			{
				rightUIAlpha += Time.deltaTime;
				rightUIAlpha = Mathf.Clamp01(rightUIAlpha);
				AdjustAlphaIfBelow(rightTab1, rightUIAlpha);
				AdjustAlphaIfBelow(rightBody, rightUIAlpha);
				AdjustAlphaIfBelow(coinSprite, rightUIAlpha);
				AdjustAlphaIfBelow(rightEnd, rightUIAlpha);
				if ((currentUIState & UIState.CoinsIn) != 0)
				{
					Color color2;
					if (coinCountText.color.a < rightUIAlpha)
					{
						color2 = coinCountText.color;
						color2.a = rightUIAlpha;
						coinCountText.color = color2;
						coinCountText.Commit();
					}
					if ((currentUIState & UIState.NewCoinsIn) != 0 && newlyCollectedCoinsText.color.a < rightUIAlpha)
					{
						color2 = newlyCollectedCoinsText.color;
						color2.a = rightUIAlpha;
						newlyCollectedCoinsText.color = color2;
						newlyCollectedCoinsText.Commit();
					}
				}
			}
		}
		// Coin tally example: three AddCoin calls show "3" over "+"; three seconds later
		// stackedCoinCount becomes 3 and newlyCollectedCoins 0, then gaining moves one coin into
		// the total every 0.05 seconds, so the transfer takes 0.15 seconds.
		if (coinTextState == Interface.TextState.stacked)
		{
			if (Time.time >= removeCoinsFromStackedTimer)
			{
				if (gainNextCoins)
				{
					coinTextState = Interface.TextState.gaining;
					newlyCollectedCoinsText.Commit();
					// Temporary coins held by GameStats are cleared at the moment the gain starts
					// counting.
					GameStats.stats.ClearTempCoins(true);
				}
				else
				{
					coinTextState = Interface.TextState.losing;
					newlyCollectedCoinsText.Commit();
				}
				stackedCoinCount = newlyCollectedCoins;
				newlyCollectedCoins = 0;
			}
		}
		else if (coinTextState == Interface.TextState.gaining)
		{
			// Each step also keeps the right panel visible for at least one more second, unless
			// the game is fading out.
			if (Time.time >= changeStackedCoinsTimer)
			{
				if (stackedCoinCount > 0)
				{
					if (fadeState != FadeboxScript.FadeboxState.fadingGameOut)
					{
						rightUIFadeTime = Mathf.Max(rightUIFadeTime, 1f);
					}
					stackedCoinCount--;
					newlyCollectedCoinsText.text = stackedCoinCount + newlyCollectedCoins + Environment.NewLine + "+";
					overallCoinCount++;
					coinCountText.text = overallCoinCount.ToString();
					newlyCollectedCoinsText.Commit();
					coinCountText.Commit();
					changeStackedCoinsTimer = Time.time + 0.05f;
				}
				else
				{
					// Coins collected while counting start a fresh three-second wait instead of
					// joining the current run.
					if (newlyCollectedCoins > 0)
					{
						newlyCollectedCoinsText.text = stackedCoinCount + newlyCollectedCoins + Environment.NewLine + "+";
						removeCoinsFromStackedTimer = Time.time + 3f;
						coinTextState = Interface.TextState.stacked;
					}
					else
					{
						coinTextState = Interface.TextState.idle;
						newlyCollectedCoinsText.text = string.Empty;
					}
					newlyCollectedCoinsText.Commit();
				}
			}
		}
		else if (coinTextState == Interface.TextState.losing && Time.time >= changeStackedCoinsTimer)
		{
			// Losing counts the pending figure down with a "-" but leaves overallCoinCount and the
			// total text unchanged.
			if (stackedCoinCount > 0)
			{
				if (fadeState != FadeboxScript.FadeboxState.fadingGameOut)
				{
					rightUIFadeTime = Mathf.Max(rightUIFadeTime, 1f);
				}
				stackedCoinCount--;
				newlyCollectedCoinsText.text = stackedCoinCount + newlyCollectedCoins + Environment.NewLine + "-";
				newlyCollectedCoinsText.Commit();
				changeStackedCoinsTimer = Time.time + 0.05f;
			}
			else
			{
				coinTextState = Interface.TextState.idle;
				newlyCollectedCoinsText.text = string.Empty;
				newlyCollectedCoinsText.Commit();
			}
		}
		// Text is rewritten every frame while shown; when hidden, each mesh is cleared and
		// committed only if it still holds text.
		if (showingText)
		{
			chatTextMesh.text = writtenText;
			nameTextMesh.text = nameText;
			chatTextMesh.Commit();
			nameTextMesh.Commit();
		}
		else
		{
			if (chatTextMesh.text != string.Empty)
			{
				chatTextMesh.text = string.Empty;
				chatTextMesh.Commit();
			}
			if (nameTextMesh.text != string.Empty)
			{
				nameTextMesh.text = string.Empty;
				nameTextMesh.Commit();
			}
		}
		// Done every frame so the text stays pixel-aligned as the box moves or the resolution
		// changes.
		chatTextMesh.MakePixelPerfect();
		nameTextMesh.MakePixelPerfect();
		// The label is only rewritten and committed when it differs, which avoids rebuilding the
		// mesh each frame.
		if (drawYes)
		{
			if (noButtonText.text != "No")
			{
				noButtonText.text = "No";
				noButtonText.Commit();
			}
		}
		else if (noButtonText.text != "Next")
		{
			noButtonText.text = "Next";
			noButtonText.Commit();
		}
	}

	private void LateUpdate()
	{
		// Opening happens in LateUpdate, after the camera has had its chance to call
		// CameraStationary this frame; the wait flag is cleared so the box opens only once.
		if (waitingOnCameraStationary && cameraStationaryConfirmed)
		{
			ChatBoxAppear();
			waitingOnCameraStationary = false;
		}
	}

	public void CameraStationary()
	{
		// Ignored unless a ChatBoxIn call is waiting, so unrelated camera stops do not open a box.
		if (waitingOnCameraStationary)
		{
			cameraStationaryConfirmed = true;
		}
	}

	public void AddCoin()
	{
		// The pending figure is refreshed at once; during gaining the coin is only added to
		// newlyCollectedCoins and waits for the current run to end.
		newlyCollectedCoins++;
		newlyCollectedCoinsText.text = stackedCoinCount + newlyCollectedCoins + Environment.NewLine + "+";
		newlyCollectedCoinsText.Commit();
		// Outside gaining, each new coin restarts the three-second wait, so quick pickups pile
		// into one figure.
		if (coinTextState != Interface.TextState.gaining)
		{
			gainNextCoins = true;
			removeCoinsFromStackedTimer = Time.time + 3f;
			coinTextState = Interface.TextState.stacked;
		}
		if (fadeState != FadeboxScript.FadeboxState.fadingGameOut)
		{
			// The Max with 1 leaves the 4 set just above, so each pickup keeps the coin panel up
			// for four seconds.
			rightUIFadeTime = 4f;
			currentUIState |= UIState.NewCoinsIn;
			currentUIState |= UIState.CoinsIn;
			rightUIFadeTime = Mathf.Max(rightUIFadeTime, 1f);
		}
	}

	public void LoseCoins()
	{
		// Outside gaining, the pending coins are staged to be counted away after one second.
		// During gaining, coins collected since the run began are dropped and the remaining count
		// is shown with "-".
		if (coinTextState != Interface.TextState.gaining)
		{
			gainNextCoins = false;
			removeCoinsFromStackedTimer = Time.time + 1f;
			coinTextState = Interface.TextState.stacked;
		}
		else
		{
			newlyCollectedCoins = 0;
			newlyCollectedCoinsText.text = stackedCoinCount + newlyCollectedCoins + Environment.NewLine + "-";
			newlyCollectedCoinsText.Commit();
		}
	}

	public void OpenChips()
	{
		// Shows the gem holder for five seconds, adding the notification if one is active and
		// restarting its countdown.
		currentUIState |= UIState.GemsIn;
		if (notificationActive)
		{
			currentUIState |= UIState.NotificationIn;
			notificationPulseTime = notificationPulseTimer;
		}
		leftUIFadeTime = 5f;
	}

	public void AddChip()
	{
		// Opens the left panel for four seconds and plays the collect animation on the next chip
		// slot under chipAsset.
		currentUIState |= UIState.GemsIn;
		leftUIFadeTime = 4f;
		overallChipCount++;
		chipAsset.transform.FindChild("ChipSprite" + overallChipCount).GetComponent<tk2dSpriteAnimator>().Play();
	}

	public void AddChip(int slotNumber)
	{
		// Plays a specific 1-based slot without changing overallChipCount.
		currentUIState |= UIState.GemsIn;
		leftUIFadeTime = 4f;
		chipAsset.transform.FindChild("ChipSprite" + slotNumber).GetComponent<tk2dSpriteAnimator>().Play();
	}

	public void SpentCoins(int amount)
	{
		// The amount is subtracted as given and shown at once, with no counting animation.
		overallCoinCount -= amount;
		coinCountText.text = overallCoinCount.ToString();
		coinCountText.Commit();
	}

	public void BannerIn(string words, string anim, string alternateAnim, string sign)
	{
		// Using the string form lets StopCoroutine cancel the previous banner animation by name
		// before the new one starts.
		StopCoroutine("BannerToPos");
		StartCoroutine("BannerToPos", new NewBannerLayout(words, anim, alternateAnim, sign, false, false));
	}

	public void QuestBannerIn(string questTitle, bool mainQuest)
	{
		StopCoroutine("BannerToPos");
		StartCoroutine("BannerToPos", new NewBannerLayout(questTitle, "Map", string.Empty, string.Empty, true, mainQuest));
	}

	public void BannerOut()
	{
		StopCoroutine("BannerToPos");
		// The default layout has animatingIn false, which makes BannerToPos run its closing
		// branch.
		StartCoroutine("BannerToPos", default(NewBannerLayout));
	}

	private IEnumerator BannerToPos(NewBannerLayout newLayout)
	{
		tk2dSlicedSprite ban = banner.GetComponent<tk2dSlicedSprite>();
		// The banner opens at two lerp units per second, so it takes half a second. Mathf.Lerp
		// clamps its t, so each property moves in its own window: alpha and x scale reach 1 by
		// lerp 0.125, y scale runs over 0.125 to 0.25, width over 0.125 to 0.5 and height over
		// 0.625 to 1.
		if (newLayout.animatingIn)
		{
			while (bannerAnimateLerp < 1f)
			{
				bannerAnimateLerp += Time.deltaTime * 2f;
				ban.color = new Color(1f, 1f, 1f, bannerAnimateLerp * 8f);
				float x = Mathf.Lerp(0f, 1f, bannerAnimateLerp * 8f);
				float y = Mathf.Lerp(0.02f, 1f, (bannerAnimateLerp - 0.125f) * 8f);
				// Example at lerp 0.3125: the width t is 0.1875 × 2.667 ≈ 0.5, so the width is
				// about 60 + 0.5 × 420 = 270 pixels.
				ban.dimensions = new Vector2(Mathf.Lerp(60f, bannerWidth, (bannerAnimateLerp - 0.125f) * 2.667f), Mathf.Lerp(50f, bannerHeight, (bannerAnimateLerp - 0.625f) * 2.667f));
				ban.scale = new Vector3(x, y, 1f);
				ban.Build();
				yield return false;
			}
			// If the banner was already open the growth loop is skipped and only the content
			// changes: old text and icons fade out at 4 per second from their current alpha, then
			// the new content fades in at 2 per second.
			float lerp = text.color.a;
			Color col = text.color;
			if (text.color.a > 0f)
			{
				while (text.color.a > 0f)
				{
					lerp -= Time.deltaTime * 4f;
					AdjustAlphaIfAbove(button.Sprite, lerp);
					AdjustAlphaIfAbove(button2.Sprite, lerp);
					AdjustAlphaIfAbove(questIcon.Sprite, lerp);
					// The symbol is only ever lowered here, so one that is already clear stays
					// clear.
					if (symbol.color.a > lerp)
					{
						symbol.color = new Color(1f, 1f, 1f, lerp);
					}
					text.color = new Color(1f, 1f, 1f, lerp);
					yield return false;
				}
			}
			// The new layout is applied only once the old content is invisible, so the glyphs
			// never visibly jump.
			FormatBanner(newLayout);
			while (text.color.a < 1f)
			{
				lerp += Time.deltaTime * 2f;
				col.a = lerp;
				text.color = col;
				// Only animators left playing by FormatBanner get alpha, so stopped icons stay
				// clear.
				if (button.Playing)
				{
					button.Sprite.color = col;
				}
				if (button2.Playing)
				{
					button2.Sprite.color = col;
					symbol.color = col;
					symbol.Commit();
				}
				if (questIcon.Playing)
				{
					questIcon.Sprite.color = col;
				}
				text.Commit();
				yield return false;
			}
		}
		else
		{
			// Closing fades the text and icons out first, then shrinks the banner along the same
			// curves in reverse.
			float lerp = text.color.a;
			Color col = text.color;
			while (text.color.a > 0f)
			{
				lerp -= Time.deltaTime * 2f;
				col.a = lerp;
				text.color = col;
				if (button.Playing)
				{
					button.Sprite.color = col;
				}
				if (button2.Playing)
				{
					button2.Sprite.color = col;
					symbol.color = col;
					symbol.Commit();
				}
				if (questIcon.Playing)
				{
					questIcon.Sprite.color = col;
				}
				text.Commit();
				yield return false;
			}
			while (bannerAnimateLerp > 0f)
			{
				bannerAnimateLerp -= Time.deltaTime * 2f;
				ban.color = new Color(1f, 1f, 1f, bannerAnimateLerp * 8f);
				float x = Mathf.Lerp(0f, 1f, bannerAnimateLerp * 8f);
				float y = Mathf.Lerp(0.02f, 1f, (bannerAnimateLerp - 0.125f) * 8f);
				ban.dimensions = new Vector2(Mathf.Lerp(60f, bannerWidth, (bannerAnimateLerp - 0.125f) * 2.667f), Mathf.Lerp(50f, bannerHeight, (bannerAnimateLerp - 0.625f) * 2.667f));
				ban.scale = new Vector3(x, y, 1f);
				ban.Build();
				yield return false;
			}
		}
	}

	private void FormatBanner(NewBannerLayout newLayout)
	{
		// The action names are stored so DisplayedInputChanged can replay the glyphs after an
		// input change.
		bannerButton1Anim = newLayout.anim;
		bannerButton2Anim = newLayout.alternateAnim;
		if (button && newLayout.anim != string.Empty)
		{
			button.Play(GameInputManager.GetButtonName(newLayout.anim, false, false));
			if (newLayout.alternateAnim != string.Empty && button2)
			{
				if (symbol)
				{
					symbol.text = newLayout.symbol;
				}
				symbol.Commit();
				button2.Play(GameInputManager.GetButtonName(newLayout.alternateAnim, false, false));
			}
			else
			{
				symbol.color = Color.clear;
				button2.Sprite.color = Color.clear;
				symbol.Commit();
				button2.Stop();
			}
		}
		else
		{
			button.Stop();
			button.Sprite.color = Color.clear;
			button2.Stop();
		}
		// A quest banner shows the exclamation icon to the right of the text; otherwise the icon
		// is cleared and stopped.
		if (newLayout.quest)
		{
			questIcon.Play("Exclamation");
		}
		else
		{
			questIcon.Sprite.color = Color.clear;
			questIcon.Stop();
		}
		if (text)
		{
			text.text = newLayout.words;
			text.Commit();
			// The text is reset to x = 0 before measuring, so the icon positions below always
			// start from the same text position rather than from the last centring shift.
			text.transform.localPosition = new Vector3(0f, text.transform.localPosition.y, text.transform.localPosition.z);
		}
		// placedCount starts at 1 for the text; each icon that is placed adds its local x to
		// centreOffset and raises the count.
		Vector3 centreOffset = Vector3.zero;
		int placedCount = 1;
		Transform buttonTransform = button.transform;
		Transform button2Transform = button2.transform;
		if (newLayout.alternateAnim != string.Empty)
		{
			// Two-button layout: the first glyph sits 0.375 units left of the text, the symbol 1.5
			// units left and the second glyph 2 units left, each measured edge to edge from
			// renderer bounds.
			buttonTransform.position = text.renderer.bounds.center - new Vector3(text.renderer.bounds.extents.x + button.renderer.bounds.extents.x + 0.375f, 0f, 0f);
			button2Transform.position = text.renderer.bounds.center - new Vector3(text.renderer.bounds.extents.x + button2.renderer.bounds.extents.x + 2f, 0f, 0f);
			symbol.transform.position = text.renderer.bounds.center - new Vector3(text.renderer.bounds.extents.x + symbol.renderer.bounds.extents.x + 1.5f, 0f, 0f);
			// Local y is zeroed so every icon lines up with the banner centre line whatever the
			// text height.
			symbol.transform.localPosition = new Vector3(symbol.transform.localPosition.x, 0f, symbol.transform.localPosition.z);
			buttonTransform.localPosition = new Vector3(buttonTransform.localPosition.x, 0f, buttonTransform.localPosition.z);
			button2Transform.localPosition = new Vector3(button2Transform.localPosition.x, 0f, button2Transform.localPosition.z);
			// Positions are shifted down to a multiple of 0.015625, one UI pixel at 64 pixels per
			// unit, to keep the glyphs crisp.
			buttonTransform.position -= new Vector3(buttonTransform.position.x % 0.015625f, buttonTransform.position.y % 0.015625f, 0f);
			button2Transform.position -= new Vector3(button2Transform.position.x % 0.015625f, button2Transform.position.y % 0.015625f, 0f);
			centreOffset += button2Transform.localPosition - new Vector3(0.5f, 0f);
			placedCount++;
		}
		else if (newLayout.anim != string.Empty)
		{
			buttonTransform.position = text.renderer.bounds.center - new Vector3(text.renderer.bounds.extents.x + button.renderer.bounds.extents.x + 0.375f, 0f, 0f);
			buttonTransform.localPosition = new Vector3(buttonTransform.localPosition.x, 0f, buttonTransform.localPosition.z);
			buttonTransform.position -= new Vector3(buttonTransform.position.x % 0.015625f, buttonTransform.position.y % 0.015625f, 0f);
			centreOffset += buttonTransform.localPosition - new Vector3(0.5f, 0f);
			placedCount++;
		}
		if (newLayout.quest)
		{
			questIcon.transform.position = text.renderer.bounds.center + new Vector3(text.renderer.bounds.extents.x + questIcon.renderer.bounds.extents.x + 0.375f, 0f, 0f);
			centreOffset += questIcon.transform.localPosition;
			placedCount++;
		}
		// With icons, the text adds its centre when the icon is on the right, or its right edge
		// when glyphs are on the left, relative to the banner.
		if (placedCount > 1)
		{
			if (newLayout.quest)
			{
				centreOffset += text.renderer.bounds.center - banner.transform.position;
			}
			else
			{
				centreOffset += text.renderer.bounds.center + text.renderer.bounds.extents - banner.transform.position;
			}
		}
		else
		{
			centreOffset = text.renderer.bounds.center - banner.transform.position;
		}
		// placedCount counts the text plus each placed icon, so the summed offset becomes a mean.
		// With no icons, placedCount is 1 and the text alone is centred.
		centreOffset = new Vector3(centreOffset.x / placedCount, 0f, 0f);
		// Every banner child moves left by the mean offset, and then by its remainder on the
		// 0.015625 grid, so the whole group is centred and pixel-aligned.
		for (int i = 0; i < banner.childCount; i++)
		{
			Transform child = banner.GetChild(i);
			child.localPosition -= centreOffset;
			float pixelRemainder = centreOffset.x % 0.015625f;
			child.localPosition -= new Vector3(pixelRemainder, 0f, 0f);
		}
	}

	public void ChatBoxIn(Transform talker, Vector2 offset)
	{
		lastTalker = talker;
		// A zero offset becomes (1, 1) world units so the box never sits directly on the talker.
		if (offset == Vector2.zero)
		{
			offset = Vector2.one;
		}
		// Clearing setChatboxPosition selects the automatic placement in ChatBoxAppear; the target
		// size is 450 by 130 pixels.
		setChatboxPosition = Vector2.zero;
		chatBoxOffset = offset;
		targetChatBoxHeight = 130f;
		targetChatBoxWidth = 450f;
		waitingOnCameraStationary = true;
		// Without a main camera that has a Cam component nothing will call CameraStationary, so
		// the box is confirmed at once and opens in this frame's LateUpdate.
		if (!Camera.main || Camera.main.GetComponent<Cam>() == null)
		{
			cameraStationaryConfirmed = true;
		}
		else
		{
			cameraStationaryConfirmed = false;
		}
	}

	public void ChatBoxIn(Transform talker, Vector2 offset, bool faceRight)
	{
		lastTalker = talker;
		chatBoxManualFaceRight = faceRight;
		// The offset is stored as setChatboxPosition and chatBoxOffset is left as it was; a zero
		// offset here falls back to the automatic placement.
		setChatboxPosition = offset;
		targetChatBoxHeight = 130f;
		targetChatBoxWidth = 450f;
		waitingOnCameraStationary = true;
		if (!Camera.main || Camera.main.GetComponent<Cam>() == null)
		{
			cameraStationaryConfirmed = true;
		}
		else
		{
			cameraStationaryConfirmed = false;
		}
	}

	/// <summary>
	/// Places and opens the box in one of four ways: talker with fixed offset, talker with
	/// automatic placement, no talker with a screen fraction, or no talker and no offset, which
	/// centres it.
	/// </summary>
	private void ChatBoxAppear()
	{
		chatBoxDisplayed = true;
		Vector3 boxPosition = Vector3.zero;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Vector3 playerPosition = Vector3.zero;
		if (player)
		{
			playerPosition = player.transform.position;
		}
		tk2dSlicedSprite chatBoxSprite = chatBox.GetComponent<tk2dSlicedSprite>();
		if (lastTalker != null)
		{
			if (setChatboxPosition != Vector2.zero)
			{
				boxPosition = WorldToUIPixels(lastTalker, setChatboxPosition.AsVector3())[0];
				// A scale x of -1 mirrors the box so it extends left of its anchor, and the text
				// moves to the far side: for 450 pixels the chat text x is -7.03125 + 1.328125 =
				// -5.703125 and its y is 1.015625 - 0.40625 = 0.609375.
				chatBoxSprite.scale = new Vector2((!chatBoxManualFaceRight) ? (-1) : 1, 1f);
				float halfHeightUnits = targetChatBoxHeight / 2f / 64f;
				if (chatBoxSprite.scale.x == -1f)
				{
					float widthUnits = targetChatBoxWidth / 64f;
					chatTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.328125f, halfHeightUnits - 0.40625f, -1f);
					nameTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.25f, halfHeightUnits - 0.125f, -1f);
				}
				else
				{
					chatTextMesh.transform.localPosition = new Vector3(0.21875f, halfHeightUnits - 0.40625f, -1f);
					nameTextMesh.transform.localPosition = new Vector3(0.140625f, halfHeightUnits - 0.125f, -1f);
				}
				// The vertical clamp keeps a 65-pixel margin that grows by Screen.height / 8 as
				// the letterbox closes: on a 1080-pixel screen with the letterbox fully in, y
				// stays between 200 and 880.
				boxPosition.y = Mathf.Clamp(boxPosition.y, Mathf.Lerp(65f, 65 + Screen.height / 8, CinematicLetterbox.lerpAmount), Mathf.Lerp(Screen.height - 65, Screen.height - (65 + Screen.height / 8), CinematicLetterbox.lerpAmount));
				// The horizontal clamp keeps the whole 450-pixel box on screen; a left-facing box
				// needs its anchor at x 450 or more.
				boxPosition.x = Mathf.Clamp(boxPosition.x, (chatBoxSprite.scale.x < 0f) ? 450 : 0, (chatBoxSprite.scale.x < 0f) ? Screen.width : (Screen.width - 450));
				// Pixels become UI units by dividing by 64 and adding the camera offset; z 2 puts
				// the box at a fixed depth, and the remainder step snaps it to the pixel grid.
				boxPosition = new Vector3(boxPosition.x / 64f + uiCamera.transform.localPosition.x, boxPosition.y / 64f + uiCamera.transform.localPosition.y, 2f);
				Vector2 pixelRemainder = new Vector2(boxPosition.x % 0.015625f, boxPosition.y % 0.015625f);
				boxPosition -= pixelRemainder.AsVector3();
			}
			else
			{
				float halfHeightUnits = targetChatBoxHeight / 2f / 64f;
				Vector3 talkerPixels = WorldToUIPixels(lastTalker, Vector3.zero)[0];
				float facing = 1f;
				// The box faces left when the talker is on the right half of the UI camera's
				// target resolution, so it opens toward the screen centre.
				if (talkerPixels.x > uiCamera.TargetResolution.x / 2f)
				{
					facing *= -1f;
				}
				// The flip is written back into chatBoxOffset, so the stored offset always points
				// to the side the box opens on.
				chatBoxOffset.x *= facing;
				// playerOffset is the player's position relative to the box anchor in world units,
				// later scaled into UI units.
				Vector3 playerOffset = playerPosition - (lastTalker.position + chatBoxOffset.AsVector3());
				float worldToUIScale = 0f;
				if (Camera.main)
				{
					// UI units per world unit: for a 720-pixel target and an orthographic size of
					// 5, this gives 720 / 64 / 10 = 1.125.
					worldToUIScale = uiCamera.TargetResolution.y / 64f / (Camera.main.orthographicSize * 2f);
				}
				else
				{
					// Without a main camera the scale comes from the first camera whose view
					// contains the talker.
					if (camList == null)
					{
						camList = UnityEngine.Object.FindObjectsOfType<Camera>();
					}
					for (int i = 0; i < camList.Length; i++)
					{
						if (camList[i].ContainedInView(lastTalker))
						{
							worldToUIScale = uiCamera.TargetResolution.y / 64f / (camList[i].orthographicSize * 2f);
							break;
						}
					}
				}
				playerOffset *= worldToUIScale;
				float margin = 2f * worldToUIScale;
				float verticalShift = 0f;
				// The box would cover the player if the player is within one box width on the side
				// it opens toward, or within 0.5 units of its anchor, and within half its height
				// plus a two-world-unit margin vertically.
				if (Mathf.Abs(playerOffset.x) < targetChatBoxWidth / 64f && (Mathf.Sign(playerOffset.x) == Mathf.Sign(facing) || Mathf.Abs(playerOffset.x) < 0.5f) && Mathf.Abs(playerOffset.y) < halfHeightUnits + margin)
				{
					// The shift clears the player by its vertical distance plus half the box
					// height; talkers in the top half push the box down, others push it up with
					// the extra margin.
					verticalShift = Mathf.Abs(playerOffset.y) + halfHeightUnits;
					if (talkerPixels.y > uiCamera.TargetResolution.y / 2f)
					{
						verticalShift *= -1f;
					}
					else
					{
						verticalShift += margin;
					}
					// The shift was computed in UI units, so it is divided by worldToUIScale to turn it
					// back into the world offset used by WorldToUIPixels.
					chatBoxOffset.y += verticalShift / worldToUIScale;
				}
				boxPosition = WorldToUIPixels(lastTalker, chatBoxOffset.AsVector3())[0];
				// The clamp only guards the edge the box opens from: a right-facing box keeps x at
				// 0 or more, a left-facing one at Screen.width or less.
				chatBoxSprite.scale = new Vector2(facing, 1f);
				if (chatBoxSprite.scale.x > 0f)
				{
					if (boxPosition.x < 0f)
					{
						boxPosition.x = 0f;
					}
				}
				else if (boxPosition.x > Screen.width)
				{
					boxPosition.x = Screen.width;
				}
				// Vertically the box is pulled in past an eighth of the screen: on a 720-pixel
				// screen a box off the bottom is set to y = 90 + 65 = 155.
				if (boxPosition.y - targetChatBoxHeight / 2f < 0f)
				{
					boxPosition.y = Screen.height / 8 + targetChatBoxHeight / 2f;
				}
				else if (boxPosition.y + targetChatBoxHeight / 2f > Screen.height)
				{
					boxPosition.y = Screen.height - (Screen.height / 8 + targetChatBoxHeight / 2f);
				}
				if (chatBoxSprite.scale.x == -1f)
				{
					float widthUnits = targetChatBoxWidth / 64f;
					chatTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.328125f, halfHeightUnits - 0.40625f, -1f);
					nameTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.25f, halfHeightUnits - 0.125f, -1f);
				}
				else
				{
					chatTextMesh.transform.localPosition = new Vector3(0.21875f, halfHeightUnits - 0.40625f, -1f);
					nameTextMesh.transform.localPosition = new Vector3(0.140625f, halfHeightUnits - 0.125f, -1f);
				}
				boxPosition = new Vector3(boxPosition.x / 64f + uiCamera.transform.localPosition.x, boxPosition.y / 64f + uiCamera.transform.localPosition.y, 2f);
				Vector2 pixelRemainder = new Vector2(boxPosition.x % 0.015625f, boxPosition.y % 0.015625f);
				boxPosition -= pixelRemainder.AsVector3();
			}
		}
		else if (setChatboxPosition != Vector2.zero)
		{
			chatBoxSprite.scale = new Vector2((!chatBoxManualFaceRight) ? (-1) : 1, 1f);
			float halfHeightUnits = targetChatBoxHeight / 2f / 64f;
			if (chatBoxSprite.scale.x == -1f)
			{
				float widthUnits = targetChatBoxWidth / 64f;
				chatTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.328125f, halfHeightUnits - 0.40625f, -1f);
				nameTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.25f, halfHeightUnits - 0.125f, -1f);
			}
			else
			{
				chatTextMesh.transform.localPosition = new Vector3(0.21875f, halfHeightUnits - 0.40625f, -1f);
				nameTextMesh.transform.localPosition = new Vector3(0.140625f, halfHeightUnits - 0.125f, -1f);
			}
			// With no talker the offset is a fraction of the screen: (0.5, 0.25) on 1280 by 720
			// adds 10 and 2.8125 units to the camera position.
			boxPosition = uiCamera.transform.localPosition + new Vector3(setChatboxPosition.x * Screen.width / 64f, setChatboxPosition.y * Screen.height / 64f, 2f);
			Vector2 pixelRemainder = new Vector2(boxPosition.x % 0.015625f, boxPosition.y % 0.015625f);
			boxPosition -= pixelRemainder.AsVector3();
		}
		else
		{
			float halfHeightUnits = targetChatBoxHeight / 2f / 64f;
			float halfWidthUnits = targetChatBoxWidth / 2f / 64f;
			chatTextMesh.transform.localPosition = new Vector3(-halfWidthUnits + 1.328125f, halfHeightUnits - 0.40625f, -1f);
			nameTextMesh.transform.localPosition = new Vector3(-halfWidthUnits + 1.25f, halfHeightUnits - 0.125f, -1f);
			// A MiddleCenter anchor also changes where YesButtonIn and EndButtonIn put their
			// buttons.
			chatBoxSprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			chatBoxSprite.scale = Vector3.one;
			boxPosition = new Vector3(0f, -11f, 0f);
			boxPosition += new Vector3(chatBoxOffset.x, chatBoxOffset.y, 0f);
		}
		// When the box already has its target size the lerp is kept, so reopening an open box
		// skips the growth and shows the text at once; after a full close the size differs and the
		// animation replays.
		if (chatBoxSprite.dimensions.y != targetChatBoxHeight || chatBoxSprite.dimensions.x != targetChatBoxWidth)
		{
			chatBoxAnimateLerp = 0f;
		}
		chatTextMesh.Commit();
		nameTextMesh.Commit();
		chatBoxSprite.Build();
		chatBox.localPosition = boxPosition;
		StopCoroutine("ChatBoxAnimate");
		StartCoroutine("ChatBoxAnimate", true);
	}

	public void ChatBoxOut()
	{
		// Clearing showingText first makes Update empty the text meshes before the box starts
		// shrinking.
		showingText = false;
		StopCoroutine("ChatBoxAnimate");
		StartCoroutine("ChatBoxAnimate", false);
	}

	/// <summary>
	/// Moves an open box to a new talker while keeping the current offset and facing, flipping only
	/// if the screen edge pushes the box past the talker.
	/// </summary>
	public void UpdateChatBox(Transform newNPC)
	{
		lastTalker = newNPC;
		// One call returns both the box anchor and the talker position in screen pixels.
		Vector3[] pixels = WorldToUIPixels(lastTalker, chatBoxOffset.AsVector3(), Vector3.zero);
		Vector3 boxPosition = pixels[0];
		Vector2 talkerPixels = pixels[1];
		tk2dSlicedSprite chatBoxSprite = chatBox.GetComponent<tk2dSlicedSprite>();
		Vector2 newOffset = chatBoxOffset;
		if (chatBoxSprite.scale.x > 0f)
		{
			// Example: on a 1280-pixel screen a 450-pixel box at x 1000 is pinned to 830; if the
			// talker is at 900 the box now starts left of it, so it flips to face left.
			if (boxPosition.x + chatBoxSprite.dimensions.x > Screen.width)
			{
				boxPosition.x = Screen.width - chatBoxSprite.dimensions.x;
				if (boxPosition.x < talkerPixels.x)
				{
					newOffset.x *= -1f;
					Vector2 flippedScale = chatBoxSprite.scale;
					flippedScale.x *= -1f;
					chatBoxSprite.scale = flippedScale;
				}
			}
			else if (boxPosition.x < 0f)
			{
				boxPosition.x = 0f;
			}
		}
		else if (boxPosition.x > Screen.width)
		{
			boxPosition.x = Screen.width;
		}
		else if (boxPosition.x - chatBoxSprite.dimensions.x < 0f)
		{
			boxPosition.x = chatBoxSprite.dimensions.x;
			if (boxPosition.x > talkerPixels.x)
			{
				newOffset.x *= -1f;
				Vector2 flippedScale = chatBoxSprite.scale;
				flippedScale.x *= -1f;
				chatBoxSprite.scale = flippedScale;
			}
		}
		// Vertical overflow on either edge pins the box a full box height from that edge.
		if (boxPosition.y + chatBoxSprite.dimensions.y / 2f > Screen.height)
		{
			boxPosition.y = Screen.height - chatBoxSprite.dimensions.y;
		}
		else if (boxPosition.y - chatBoxSprite.dimensions.y / 2f < 0f)
		{
			boxPosition.y = chatBoxSprite.dimensions.y;
		}
		chatBoxOffset = newOffset;
		// Text offsets match those in ChatBoxAppear for the facing that applies after any flip.
		float halfHeightUnits = targetChatBoxHeight / 2f / 64f;
		if (chatBoxSprite.scale.x == -1f)
		{
			float widthUnits = targetChatBoxWidth / 64f;
			chatTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.328125f, halfHeightUnits - 0.40625f, -1f);
			nameTextMesh.transform.localPosition = new Vector3(-widthUnits + 1.25f, halfHeightUnits - 0.125f, -1f);
		}
		else
		{
			chatTextMesh.transform.localPosition = new Vector3(0.21875f, halfHeightUnits - 0.40625f, -1f);
			nameTextMesh.transform.localPosition = new Vector3(0.140625f, halfHeightUnits - 0.125f, -1f);
		}
		// Converted from pixels to UI units the same way as in ChatBoxAppear.
		boxPosition = new Vector3(boxPosition.x / 64f + uiCamera.transform.localPosition.x, boxPosition.y / 64f + uiCamera.transform.localPosition.y, 2f);
		Vector2 pixelRemainder = new Vector2(boxPosition.x % 0.015625f, boxPosition.y % 0.015625f);
		if (pixelRemainder.x < 0.5f)
		{
			pixelRemainder.x *= -1f;
			pixelRemainder.x *= 0f;
		}
		else
		{
			pixelRemainder.x = 1f - pixelRemainder.x;
			pixelRemainder.x *= 0f;
		}
		if (pixelRemainder.y < 0.5f)
		{
			pixelRemainder.y *= -1f;
			pixelRemainder.y *= 0f;
		}
		else
		{
			pixelRemainder.y = 1f - pixelRemainder.y;
			pixelRemainder.y *= 0f;
		}
		boxPosition += pixelRemainder.AsVector3();
		chatBox.localPosition = boxPosition;
	}

	private IEnumerator ChatBoxAnimate(bool animatingIn)
	{
		tk2dSlicedSprite chat = chatBox.GetComponent<tk2dSlicedSprite>();
		tk2dSlicedSprite line = null;
		if (chatBoxLine)
		{
			line = chatBoxLine.GetComponent<tk2dSlicedSprite>();
		}
		if (animatingIn)
		{
			float talkerLoc = 0f;
			// The line aims at a point two world units above the talker's pivot.
			talkerLoc = WorldToUIPixels(lastTalker, Vector3.up * 2f)[0].y;
			float sub = 0f;
			if (chatBoxLine)
			{
				// sub is the line's own height in screen pixels above the UI camera origin; when
				// the talker point is below it the line is flipped to point down.
				sub = (chatBoxLine.localPosition.y + (chatBox.localPosition.y - uiCamera.transform.localPosition.y)) * 64f;
			}
			if (talkerLoc - sub < 0f)
			{
				if (line != null)
				{
					line.FlipY = true;
				}
			}
			else if (line != null)
			{
				line.FlipY = false;
			}
			// The box grows at two lerp units per second. Each property eases from its current
			// value toward the target with a t that grows each frame, and the line stretches to
			// the pixel distance between its root and the talker point.
			while (chatBoxAnimateLerp < 1f)
			{
				chatBoxAnimateLerp += Time.deltaTime * 2f;
				float x = Mathf.Lerp(chat.scale.x, 1f * Mathf.Sign(chat.scale.x), chatBoxAnimateLerp * 8f);
				float y = Mathf.Lerp(chat.scale.y, 1f, (chatBoxAnimateLerp - 0.125f) * 8f);
				chat.dimensions = new Vector2(Mathf.Lerp(chat.dimensions.x, targetChatBoxWidth, (chatBoxAnimateLerp - 0.125f) * 2.667f), Mathf.Lerp(chat.dimensions.y, targetChatBoxHeight, (chatBoxAnimateLerp - 0.625f) * 2.667f));
				if (line != null)
				{
					line.dimensions = new Vector2(3f, Mathf.Lerp(line.dimensions.y, Mathf.Abs(Mathf.RoundToInt(talkerLoc - sub)), (chatBoxAnimateLerp - 0.625f) * 2.667f));
				}
				if (chatBoxLine)
				{
					// The line is repositioned every frame because its vertical attachment depends
					// on the box height as it grows: half the height above 88 pixels, in units, is
					// subtracted.
					chatBoxLine.localPosition = new Vector3(Mathf.Sign(chat.scale.x) * -0.046785f, ((!(line.scale.y > 0f)) ? 0.046875f : (-0.015625f)) - (chat.dimensions.y - 88f) / 2f / 64f, 0f);
				}
				chat.scale = new Vector3(x, y, 1f);
				if (line != null)
				{
					line.scale = new Vector3(x, y * Mathf.Sign(line.scale.y), 1f);
				}
				chat.Build();
				yield return false;
			}
			// Text appears only after the growth finishes, and the appear callback runs once and
			// is then cleared.
			showingText = true;
			if (OnChatBoxAppear != null)
			{
				OnChatBoxAppear();
				OnChatBoxAppear = null;
			}
			yield break;
		}
		// The line length at the start of closing is kept so it can shrink from that value down to
		// 4 pixels.
		float oldLineLength = 0f;
		if (line != null)
		{
			oldLineLength = line.dimensions.y;
		}
		// Closing reverses the open curves toward an x scale of 0, a y scale of 0.02 and a 128 by
		// 90 pixel size.
		while (chatBoxAnimateLerp > 0f)
		{
			chatBoxAnimateLerp -= Time.deltaTime * 2f;
			float x = Mathf.Lerp(0f, 1f * Mathf.Sign(chat.scale.x), chatBoxAnimateLerp * 8f);
			float y = Mathf.Lerp(0.02f, 1f, (chatBoxAnimateLerp - 0.125f) * 8f);
			if (line != null)
			{
				line.dimensions = new Vector2(3f, Mathf.Lerp(4f, oldLineLength, (chatBoxAnimateLerp - 0.625f) * 2.667f));
			}
			chat.dimensions = new Vector2(Mathf.Lerp(128f, targetChatBoxWidth, (chatBoxAnimateLerp - 0.25f) * 2.667f), Mathf.Lerp(90f, targetChatBoxHeight, (chatBoxAnimateLerp - 0.625f) * 2.667f));
			if (chatBoxLine != null)
			{
				chatBoxLine.localPosition = new Vector3(Mathf.Sign(chat.scale.x) * -0.046785f, (!(line.scale.y > 0f)) ? (0.046875f - (chat.dimensions.y - 88f) / 2f / 64f) : (-0.015625f), 0f);
			}
			chat.scale = new Vector3(x, y, 1f);
			if (line != null)
			{
				line.scale = new Vector3(x, y * Mathf.Sign(line.scale.y), 1f);
			}
			chat.Build();
			yield return false;
		}
		// After closing the box is parked at a fixed local position, marked hidden, and the
		// disappear callback runs once.
		chatBox.localPosition = new Vector3(0f, -20f, 0f);
		chatBoxDisplayed = false;
		if (OnChatBoxDisappear != null)
		{
			OnChatBoxDisappear();
			OnChatBoxDisappear = null;
		}
	}

	public void YesButtonIn()
	{
		// drawYes also makes Update relabel the no button "No".
		drawYes = true;
		tk2dSlicedSprite chatBoxSprite = chatBox.GetComponent<tk2dSlicedSprite>();
		// The yes button goes near the box's far end: facing right at 450 pixels that is 7.03125 -
		// 0.25 = 6.78125 units, at y 0.40625. Anchors other than MiddleLeft and MiddleCenter leave
		// it where it was.
		if (chatBoxSprite.anchor == tk2dBaseSprite.Anchor.MiddleLeft)
		{
			if (chatBoxSprite.scale.x > 0f)
			{
				float widthUnits = targetChatBoxWidth / 64f;
				yesButton.localPosition = new Vector3(widthUnits - 0.25f, 0.40625f, -0.1f);
			}
			else
			{
				float widthUnits = targetChatBoxWidth / 64f;
				yesButton.localPosition = new Vector3(-widthUnits + 0.9f, 0.40625f, -0.1f);
			}
		}
		else if (chatBoxSprite.anchor == tk2dBaseSprite.Anchor.MiddleCenter)
		{
			float halfWidthUnits = targetChatBoxWidth / 2f / 64f;
			yesButton.localPosition = new Vector3(halfWidthUnits - 0.25f, 0.40625f, -0.1f);
		}
		tk2dSprite yesSprite = yesButton.GetComponent<tk2dSprite>();
		if (yesSprite)
		{
			yesSprite.color = Color.white;
		}
	}

	public void YesButtonOut()
	{
		drawYes = false;
		// Hiding parks the button below the visible area and clears its colour.
		yesButton.localPosition = new Vector3(4f, -30f, -0.1f);
		tk2dSprite yesSprite = yesButton.GetComponent<tk2dSprite>();
		if (yesSprite)
		{
			yesSprite.color = Color.clear;
		}
	}

	public void EndButtonIn(bool noButton)
	{
		// noButton picks the Cache action glyph; otherwise the Cancel glyph is shown.
		if (noButton)
		{
			endButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Cache", false, true));
		}
		else
		{
			endButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Cancel", false, true));
		}
		showingEndButton = true;
		tk2dSlicedSprite chatBoxSprite = chatBox.GetComponent<tk2dSlicedSprite>();
		// The end button uses the same horizontal rule as the yes button but sits at y 0, below
		// it.
		if (chatBoxSprite.anchor == tk2dBaseSprite.Anchor.MiddleLeft)
		{
			if (chatBoxSprite.scale.x > 0f)
			{
				float widthUnits = targetChatBoxWidth / 64f;
				endButton.localPosition = new Vector3(widthUnits - 0.25f, 0f, -0.1f);
			}
			else
			{
				float widthUnits = targetChatBoxWidth / 64f;
				endButton.localPosition = new Vector3(-widthUnits + 0.90625f, 0f, -0.1f);
			}
		}
		else if (chatBoxSprite.anchor == tk2dBaseSprite.Anchor.MiddleCenter)
		{
			float halfWidthUnits = targetChatBoxWidth / 2f / 64f;
			endButton.localPosition = new Vector3(halfWidthUnits - 0.25f, 0f, -0.1f);
		}
		tk2dSprite endSprite = endButton.GetComponent<tk2dSprite>();
		if (endSprite)
		{
			endSprite.color = Color.white;
		}
	}

	public void EndButtonOut()
	{
		endButton.localPosition = new Vector3(7.5f, -30f, -0.1f);
		showingEndButton = false;
		tk2dSprite endSprite = endButton.GetComponent<tk2dSprite>();
		if (endSprite)
		{
			endSprite.color = Color.clear;
		}
	}

	public void ChipCoinIn()
	{
		// Moves the chip asset and coin text into their shown positions and makes them visible;
		// ChipCoinOut moves them back and clears them.
		chipAsset.transform.localPosition = new Vector3(0f, 0f, 0f);
		coinCountText.transform.localPosition = new Vector3(-21f, 10.1f, 0f);
		tk2dSprite chipSprite = chipAsset.GetComponent<tk2dSprite>();
		if (chipSprite)
		{
			chipSprite.color = Color.white;
		}
		if (coinSprite)
		{
			coinSprite.color = Color.white;
		}
		tk2dSprite coinTextSprite = coinCountText.GetComponent<tk2dSprite>();
		if (coinTextSprite)
		{
			coinTextSprite.color = Color.white;
		}
	}

	public void ChipCoinOut()
	{
		chipAsset.transform.localPosition = new Vector3(-32.5f, 12f, 0f);
		coinCountText.transform.localPosition = new Vector3(-32.8f, 10.1f, 0f);
		tk2dSprite chipSprite = chipAsset.GetComponent<tk2dSprite>();
		if (chipSprite)
		{
			chipSprite.color = Color.clear;
		}
		tk2dSprite coinSpriteComponent = coinSprite.GetComponent<tk2dSprite>();
		if (coinSpriteComponent)
		{
			coinSpriteComponent.color = Color.clear;
		}
		tk2dSprite coinTextSprite = coinCountText.GetComponent<tk2dSprite>();
		if (coinTextSprite)
		{
			coinTextSprite.color = Color.clear;
		}
	}

	public void BlipOut()
	{
		if (blipOutSprite)
		{
			// Moving the sprite to layer 0 lets the dissolve be seen, and the coroutine lowers its
			// material's "_Cutoff" from 1 to 0.
			blipOutSprite.gameObject.layer = 0;
			StartCoroutine(BlipOutTime(0.25f));
		}
	}

	private IEnumerator BlipOutTime(float time)
	{
		float amount = 1f;
		while (amount > 0f)
		{
			// MoveTowards with deltaTime / time covers the full range in the given time, here 0.25
			// seconds.
			amount = Mathf.MoveTowards(amount, 0f, Time.deltaTime / time);
			blipOutSprite.renderer.material.SetFloat("_Cutoff", amount);
			yield return false;
		}
	}

	public void WholeUIIn()
	{
		// Opens both panels for three seconds and replaces the flags with coins, new coins and
		// gems, adding the notification if one is active.
		if (fadeState != FadeboxScript.FadeboxState.fadingGameOut)
		{
			rightUIFadeTime = 3f;
			leftUIFadeTime = 3f;
			currentUIState = (UIState.CoinsIn | UIState.GemsIn | UIState.NewCoinsIn);
			if (notificationActive)
			{
				notificationPulseTime = notificationPulseTimer;
				currentUIState |= UIState.NotificationIn;
			}
		}
	}

	public void WholeUIOut()
	{
		if (fadeState != FadeboxScript.FadeboxState.fadingGameOut)
		{
			// Zeroing both timers makes Update start fading both panels out on the next frame.
			rightUIFadeTime = 0f;
			leftUIFadeTime = 0f;
		}
	}

	public void Fade(FadeboxScript.FadeboxState newState, float time)
	{
		// Unlike WholeUIOut this always closes the panels; storing fadingGameOut then blocks the
		// calls that would reopen them.
		rightUIFadeTime = 0f;
		leftUIFadeTime = 0f;
		fadeState = newState;
	}

	public void FinalGem(int plateNumber)
	{
		// Nothing happens unless the FinalGem animation was found in Awake; otherwise the HUD
		// fades out, the audio fades, any open map is forced closed and the animation plays.
		if (finalGemAnim)
		{
			Fade(FadeboxScript.FadeboxState.fadingGameOut, 1f);
			LevelAudioManager.FadeListenerFinalGem();
			GameObject mapManager = GameObject.FindGameObjectWithTag("MapManager");
			if (mapManager)
			{
				mapManager.GetComponent<MapManager>().ForceMapCloseOverride();
			}
			if (playerMechanics)
			{
				playerMechanics.FinalGemHatBack();
			}
			finalGemAnim.Play("FinalGemAnimation");
		}
	}

	/// <summary>
	/// Only ever lowers alpha, so fading out never brightens a sprite that is already dimmer.
	/// </summary>
	private void AdjustAlphaIfAbove(tk2dBaseSprite sprite, float targetAlpha)
	{
		Color color = sprite.color;
		if (color.a > targetAlpha)
		{
			color.a = targetAlpha;
			sprite.color = color;
		}
	}

	/// <summary>
	/// Only ever raises alpha, so fading in never dims a sprite that is already brighter.
	/// </summary>
	private void AdjustAlphaIfBelow(tk2dBaseSprite sprite, float targetAlpha)
	{
		Color color = sprite.color;
		if (color.a < targetAlpha)
		{
			color.a = targetAlpha;
			sprite.color = color;
		}
	}

	/// <summary>
	/// Returns the screen pixel position of target plus each offset; with no target and a main
	/// camera the offsets are used as world positions. Each x and y is moved toward zero to a
	/// multiple of 0.015625. Without a main camera, the first camera whose view contains the target
	/// is used; if none does, or there is no target, the results stay zero.
	/// </summary>
	public Vector3[] WorldToUIPixels(Transform target, params Vector3[] positions)
	{
		Vector3[] results = new Vector3[positions.Length];
		if (Camera.main)
		{
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = Camera.main.WorldToScreenPoint(target ? (target.position + positions[i]) : positions[i]);
				float remainder = results[i].x % 0.015625f;
				results[i].x -= remainder;
				remainder = results[i].y % 0.015625f;
				results[i].y -= remainder;
			}
		}
		else if (target)
		{
			if (camList == null)
			{
				camList = UnityEngine.Object.FindObjectsOfType<Camera>();
			}
			for (int j = 0; j < camList.Length; j++)
			{
				if (camList[j].ContainedInView(target))
				{
					for (int k = 0; k < results.Length; k++)
					{
						results[k] = camList[j].WorldToScreenPoint(target.position + positions[k]);
						float remainder = results[k].x % 0.015625f;
						results[k].x -= remainder;
						remainder = results[k].y % 0.015625f;
						results[k].y -= remainder;
					}
					break;
				}
			}
		}
		return results;
	}

	/// <summary>
	/// Like WorldToUIPixels but returns positions in the UI camera's space: pixels divided by 64
	/// and added to the UI camera position, or ScreenToWorldPoint on the fallback camera. The
	/// screen depth carries through as z.
	/// </summary>
	public Vector3[] WorldToUICameraLocal(Transform target, params Vector3[] positions)
	{
		Vector3[] results = new Vector3[positions.Length];
		if (Camera.main)
		{
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = Camera.main.WorldToScreenPoint(target ? (target.position + positions[i]) : positions[i]);
				results[i] = uiCamera.transform.position + new Vector3(results[i].x / 64f, results[i].y / 64f, results[i].z);
				float remainder = results[i].x % 0.015625f;
				results[i].x -= remainder;
				remainder = results[i].y % 0.015625f;
				results[i].y -= remainder;
			}
		}
		else if (target)
		{
			if (camList == null)
			{
				camList = UnityEngine.Object.FindObjectsOfType<Camera>();
			}
			for (int j = 0; j < camList.Length; j++)
			{
				if (camList[j].ContainedInView(target))
				{
					for (int k = 0; k < results.Length; k++)
					{
						results[k] = camList[j].WorldToScreenPoint(target.position + positions[k]);
						results[k] = uiCamera.camera.ScreenToWorldPoint(results[k]);
						float remainder = results[k].x % 0.015625f;
						results[k].x -= remainder;
						remainder = results[k].y % 0.015625f;
						results[k].y -= remainder;
					}
					break;
				}
			}
		}
		return results;
	}

	/// <summary>
	/// Same as the overload above, but adds additionalUIMetres in UI units before snapping.
	/// </summary>
	public Vector3[] WorldToUICameraLocal(Transform target, Vector2 additionalUIMetres, params Vector3[] positions)
	{
		Vector3[] results = new Vector3[positions.Length];
		if (Camera.main)
		{
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = Camera.main.WorldToScreenPoint(target ? (target.position + positions[i]) : positions[i]);
				results[i] = uiCamera.transform.position + new Vector3(results[i].x / 64f, results[i].y / 64f, results[i].z);
				results[i] += additionalUIMetres.AsVector3();
				float remainder = results[i].x % 0.015625f;
				results[i].x -= remainder;
				remainder = results[i].y % 0.015625f;
				results[i].y -= remainder;
			}
		}
		else if (target)
		{
			if (camList == null)
			{
				camList = UnityEngine.Object.FindObjectsOfType<Camera>();
			}
			for (int j = 0; j < camList.Length; j++)
			{
				if (camList[j].ContainedInView(target))
				{
					for (int k = 0; k < results.Length; k++)
					{
						results[k] = camList[j].WorldToScreenPoint(target.position + positions[k]);
						results[k] = uiCamera.camera.ScreenToWorldPoint(results[k]);
						results[k] += additionalUIMetres.AsVector3();
						float remainder = results[k].x % 0.015625f;
						results[k].x -= remainder;
						remainder = results[k].y % 0.015625f;
						results[k].y -= remainder;
					}
					break;
				}
			}
		}
		return results;
	}

	/// <summary>
	/// Clamps each point so it stays at least bleeds UI units inside the target resolution: a
	/// 1280-pixel target with a bleed of 1 keeps x between 1 and 19. It only works with a main
	/// camera, returns zeros otherwise, and does not snap.
	/// </summary>
	public Vector3[] WorldToUICameraLocalClamped(Transform target, Vector2 bleeds, params Vector3[] positions)
	{
		Vector3[] results = new Vector3[positions.Length];
		if (Camera.main)
		{
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = Camera.main.WorldToScreenPoint(target ? (target.position + positions[i]) : positions[i]);
				results[i] = uiCamera.transform.position + new Vector3(Mathf.Clamp(results[i].x / 64f, bleeds.x, uiCamera.TargetResolution.x / 64f - bleeds.x), Mathf.Clamp(results[i].y / 64f, bleeds.y, uiCamera.TargetResolution.y / 64f - bleeds.y), results[i].z);
			}
		}
		return results;
	}

	public bool Paused
	{
		set
		{
			// Pausing deactivates the chat box object; unpausing restores it as it was.
			chatBox.gameObject.SetActive(!value);
		}
	}

	private void DisplayedInputChanged()
	{
		// Glyphs are replayed from the stored action names so they follow the new input device;
		// the end button matches the choice EndButtonIn makes from drawYes.
		if (bannerButton1Anim != string.Empty)
		{
			button.Play(GameInputManager.GetButtonName(bannerButton1Anim, false, false));
		}
		if (bannerButton2Anim != string.Empty)
		{
			button2.Play(GameInputManager.GetButtonName(bannerButton2Anim, false, false));
		}
		yesButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", false, true));
		if (drawYes)
		{
			endButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Cache", false, true));
		}
		else
		{
			endButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Cancel", false, true));
		}
	}

	private void ResizeScreenRecalculate()
	{
		// Only an open box is repositioned; a closed one is placed afresh the next time it opens.
		if (chatBoxDisplayed)
		{
			StartCoroutine(RecalculateTexBoxPos());
		}
	}

	private IEnumerator RecalculateTexBoxPos()
	{
		// Waits one frame so the new screen size is in effect before ChatBoxAppear reads
		// Screen.width and Screen.height.
		yield return false;
		ChatBoxAppear();
	}

	private void OnDestroy()
	{
		// Unsubscribes both handlers registered in Awake.
		GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
		GameStats.stats.OnResolutionChanged -= ResizeScreenRecalculate;
	}
}
