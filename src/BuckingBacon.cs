/*
 * Runs a pig-riding balance minigame: walking into the trigger and pressing Interact fades to a
 * pig camera, plays an intro, then keeps a dial in the range -1 to 1 that the player steers
 * against random timed pushes. Update drives the ride each frame, sharing dial, force and timer
 * fields with the StartBucking and StopBucking coroutines, and bucking is the gate between them.
 * The ride ends when the dial hits either end. A summary then shows the ride time and a title
 * before control returns to the player.
 */
using UnityEngine;
using System.Collections;

public class BuckingBacon : MonoBehaviour 
{	
	public bool bucking = false;
	public float forceMultiplier = 2;
	public float minForce = 1;
	public float maxForce = 3;
	
	public int timeForceAppliedOver = 3;
	public float timeToNextForce = 3;
	public int minTimeBetweenForces = 2;
	public int maxTimeBetweenForces = 4;
	
	public tk2dSprite mainMeterLeft;
	public tk2dSprite mainMeterRight;
	public tk2dSprite dial;
	public AnimationCurve uiAlphaFade;
	/// <summary>
	/// Seconds left in the after-ride meter fade; StopBucking sets it to 2 and Update counts it
	/// down.
	/// </summary>
	private float uiAlphaFadeTime = 0;
	[Range(-1, 1)]
	public float dialValue;
	public float dialSpeed;
	public float dialAccel;
	public float playerInput;
	public float minInertia = 0.25f;
	public float maxInertia = 0.75f;
	public AnimationCurve forceCurve;
	/// <summary>
	/// Progress through forceCurve from 0 to 1; values above 1 mean no push is running.
	/// </summary>
	private float curveProgress = 1;
	public float force;
	public float timeThisRide;
	public AnimationCurve introInertiaCurve;
	public float inertia;
	
	public TextMesh encouragementText;
	private float minEncourangementTime = 3;
	private float maxEncourangementTime = 6;
	/// <summary>
	/// Picks for the floating text; warnings are used when the dial is past 0.6, the same point
	/// where the meter turns orange.
	/// </summary>
	private string[] encouragements = { "GREAT!",			"AWESOME!",			"SUPER DUPER!",
										"FAB!",				"PIG IN A BLANKET!","RIDE IT!",
										"THAT'LL DO!",		"SQUEAL!",			"DANCE FOR ME!", };
	private string[] warnings = { "WATCH OUT!", "DANGER!", "REIGN IT IN!", };
	private int lastTextIndex = 0;
	private float encouragementTimer;
	
	private Camera pigCam;
	private Camera mainCam;
	private tk2dSpriteAnimator button;
	public tk2dSpriteAnimator pigInLevel;
	private tk2dSpriteAnimator pig;
	private bool inTrigger = false;
	private bool canPlayerInteract = true;
	private PlayerController playerController;
	
	private bool pigArmour = false; 

	private struct ScoreTitle
	{
		public float score;
		public string title;
		
		public ScoreTitle(float newScore, string newTitle)
		{
			score = newScore;
			title = newTitle;
		}
	}
	
	/// <summary>
	/// Kept in ascending score order, because the title lookup in StopBucking stops at the first
	/// score the ride time fails to reach.
	/// </summary>
	private ScoreTitle[] titles =
	{
		new ScoreTitle(0,	"Piglet"),
		new ScoreTitle(5,	"Oinker"),
		new ScoreTitle(10,	"Pig Rustler"),
		new ScoreTitle(15,	"Swine Swindler"),
		new ScoreTitle(20,	"Hog Handler"),
		new ScoreTitle(25,	"Professional Wrangler"),
		new ScoreTitle(30,	"King Bucker"),
	};
	
	private void Start()
	{
		mainCam = Camera.main;
		pigCam = GetComponentInChildren<Camera>();
		
		mainMeterLeft = transform.FindChild("MeterLeft").GetComponent<tk2dSprite>();
		mainMeterRight = mainMeterLeft.transform.FindChild("MeterRight").GetComponent<tk2dSprite>();
		dial = mainMeterLeft.transform.FindChild("Dial").GetComponent<tk2dSprite>();
		pig = transform.FindChild("Pig").GetComponent<tk2dSpriteAnimator>();
		
		// The armour purchase adds an "Armour" suffix to every pig clip name played by this
		// component.
		pigArmour = GameStats.stats.save.CheckSolve("Store_PigArmor");
		pigInLevel.Play("pigIdle"+(pigArmour ? "Armour" : string.Empty) );
		
		playerController = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
		playerController.CanInteractChange += InteractChange;
		button = transform.FindChild("Button").GetComponent<tk2dSpriteAnimator>();
		button.renderer.enabled = false;
		button.transform.localPosition = Vector3.up * 2;
		button.Play(GameInputManager.GetButtonName("Interact", true));
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		DisplayedInputChanged();
	}
	
	private void Update()
	{
		if(GameStats.stats.Paused) {
			return;
		}
		
		// Only while no ride is running, the prompt follows the pig in UI space and Interact
		// starts a ride.
		if (inTrigger && canPlayerInteract && !bucking) 
		{
			button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0, 0.5f), Vector3.up * 2)[0];
			if (GameInputManager.InteractInput) 
			{
				StartCoroutine(StartBucking());
			}
		}
		// Outside a ride, only the after-ride fade runs, sampling uiAlphaFade at the time left (2
		// down to 0).
		if (!bucking) 
		{
			if (uiAlphaFadeTime > 0) 
			{
				uiAlphaFadeTime -= Time.deltaTime;
				Color newColor = mainMeterLeft.color;
				mainMeterRight.color = mainMeterLeft.color = dial.color = new Color(newColor.r, newColor.g, newColor.b, uiAlphaFade.Evaluate(uiAlphaFadeTime));
			}
			return;
		}
		
		// dialValueAbs is taken before this frame's move, so the text, colour and end checks below
		// use last frame's dial.
		encouragementTimer -= Time.deltaTime;
		float dialValueAbs = Mathf.Abs(dialValue);
		if (encouragementTimer <= 0) 
		{
			encouragementTimer = Random.Range(minEncourangementTime, maxEncourangementTime);
			if (dialValueAbs > 0.6f) 
			{
				int newTextIndex = lastTextIndex;
				while (newTextIndex == lastTextIndex) {
					newTextIndex = Random.Range(0, warnings.Length);
				}
				encouragementText.color = new Color(1, 0.5f, 0, 1);
				encouragementText.text = warnings[newTextIndex];
			} else {
				int newTextIndex = lastTextIndex;
				while (newTextIndex == lastTextIndex) {
					newTextIndex = Random.Range(0, encouragements.Length);
				}
				encouragementText.color = new Color(0, 1, 1, 1);
				encouragementText.text = encouragements[newTextIndex];
			}
			StartCoroutine(Encourage());
		}
		
		Color newColor2 = mainMeterLeft.color;
		// While the meters are still see-through from StartBucking, their alpha follows
		// uiAlphaFade at the ride time; any colour-tier switch below writes alpha 1 and ends this.
		if (newColor2.a < 1) 
		{
			Color newColor = mainMeterLeft.color;
			mainMeterRight.color = mainMeterLeft.color = dial.color = new Color(newColor.r, newColor.g, newColor.b, uiAlphaFade.Evaluate(timeThisRide));
		}
		
		timeThisRide += Time.deltaTime;
		
		playerInput = -GameInputManager.LeftRightAxis;
		
		// With no input the dial speed eases to 0 at half the acceleration rate, without passing
		// it.
		if (playerInput == 0) 
		{
			dialSpeed = FloatMoveTowards(dialSpeed, 0, dialAccel * (Time.deltaTime*0.5f));
		} else {
			dialSpeed += dialAccel * Time.deltaTime * playerInput;
		}
		
		// A push starts once the wait runs out and lasts timeForceAppliedOver seconds, since
		// progress gains deltaTime divided by it; with 3, a push spans three seconds before a new
		// wait and force are rolled.
		if (timeToNextForce < 0) 
		{
			force = forceCurve.Evaluate(curveProgress) * forceMultiplier * Time.deltaTime;
			curveProgress += Time.deltaTime/timeForceAppliedOver;
			if (curveProgress > 1) 
			{
				force = 0;
				GetNewWaitTime();
				GetNewForce();
			}
		} else {
			timeToNextForce -= Time.deltaTime;
		}
		
		// The dial gets heavier toward the ends: with min 0.25 and max 0.75, a dial at 0.5 gives
		// inertia 0.5, halving this frame's move.
		inertia = Mathf.Lerp(minInertia, maxInertia, Mathf.Abs(dialValue));
		dialValue = Mathf.Clamp(dialValue + ((dialSpeed + force) * (1f - inertia) * introInertiaCurve.Evaluate(timeThisRide) ), -1, 1);
		// A dial of ±1 turns the needle ±90 degrees.
		float dialZRot = dialValue * 90;
		dial.transform.localRotation = Quaternion.Euler(0,0,dialZRot);
		
		// Colour and clip change only when the tier changes, so the pig clip is not restarted each
		// frame.
		if (dialValueAbs > 0.8f) 
		{
			if (!pig.CurrentClip.name.Contains("bucking3") ) 
			{
				mainMeterRight.color = mainMeterLeft.color = dial.color = new Color(1, 0, 0);
				PlayPigAnim("bucking3");
			}
		} else if (dialValueAbs > 0.6f) 
		{
			if (!pig.CurrentClip.name.Contains("bucking2") ) 
			{
				mainMeterRight.color = mainMeterLeft.color = dial.color = new Color(1, 0.5f, 0);
				PlayPigAnim("bucking2");
			}
		} else 
		{
			if (!pig.CurrentClip.name.Contains("bucking1") ) 
			{
				mainMeterRight.color = mainMeterLeft.color = dial.color = new Color(0, 1, 1);
				PlayPigAnim("bucking1");
			}
		}
		
		// StopBucking clears bucking at once, so this check starts it only once per ride.
		if (dialValueAbs >= 1) {
			StartCoroutine(StopBucking());
		}
	}
	
	/// <summary>
	/// Starts the new clip at the current frame so a tier change keeps the pig's motion in step.
	/// </summary>
	void PlayPigAnim(string anim)
	{
		int frame = pig.CurrentFrame;
		pig.PlayFromFrame(anim+(pigArmour ? "Armour" : string.Empty), frame);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") {
			inTrigger = true;
			button.renderer.enabled = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") {
			inTrigger = false;
			button.renderer.enabled = false;
		}
	}
	
	private void GetNewForce()
	{
		// Float Random.Range gives a strength between minForce and maxForce + 1, then a coin flip
		// picks the push direction.
		forceMultiplier = Random.Range(minForce, maxForce + 1);
		forceMultiplier *= (Random.value > 0.5f) ? -1 : 1;
		// Resetting progress to 0 arms the next push, which Update starts when timeToNextForce
		// drops below 0.
		curveProgress = 0;
	}
	
	private void GetNewWaitTime()
	{
		// The int overload excludes the maximum, so with 2 and 4 the wait is 2 or 3 seconds.
		timeToNextForce = Random.Range(minTimeBetweenForces, maxTimeBetweenForces);
	}

	/// <summary>
	/// Tilts the text by a random angle of -40 to 39 degrees, then over about one second floats it
	/// up, grows it and fades its alpha to 0.
	/// </summary>
	private IEnumerator Encourage()
	{
		Transform encouragementTrans = encouragementText.transform;
		
		encouragementTrans.parent.rotation = Quaternion.Euler(0,0, Random.Range(-40, 40));
		encouragementTrans.localPosition = Vector3.up * 5;
		encouragementTrans.localScale = Vector3.one;
		float lerp = 0;
		Color textCol = encouragementText.color;		
		while (lerp < 1) 
		{
			lerp += Time.deltaTime;
			encouragementTrans.localPosition += Vector3.up * Time.deltaTime;
			encouragementTrans.localScale += Vector3.one * Time.deltaTime/4f;
			textCol.a = 1-lerp;
			encouragementText.color = textCol;
			yield return false;
		}

	}
	
	/// <summary>
	/// The waits line up with the fade: the camera swap happens one second in, while the screen is
	/// covered. bucking is set last, after timers and force are ready, so Update runs no ride logic
	/// on stale values during the three-second intro.
	/// </summary>
	private IEnumerator StartBucking()
	{
		playerController.PlayerLocked = true;
		playerController.ChangeAnimation("idle");
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 2);
		
		yield return new WaitForSeconds(1.0f);
		
		transform.FindChild("PigIntroAnims").animation.Play("PigMinigameIntro");
		
		mainCam.enabled = false;
		pigCam.enabled = true;
		mainMeterLeft.renderer.enabled = true;
		mainMeterRight.renderer.enabled = true;
		dial.renderer.enabled = true;
		mainMeterLeft.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, Vector2.zero, Vector3.up * 6)[0];
		mainMeterRight.color = dial.color = mainMeterLeft.color = new Color(0, 1, 1, 0);
		PlayPigAnim("bucking1");
		
		yield return new WaitForSeconds(3);
		
		encouragementTimer = Random.Range(minEncourangementTime, maxEncourangementTime);
		timeThisRide = 0;
		bucking = true;
		GetNewWaitTime();
		GetNewForce();
	}
	
	/// <summary>
	/// Rolls the pig, shows the summary for six seconds, fades, swaps cameras back under cover,
	/// then unlocks the player a second later.
	/// </summary>
	private IEnumerator StopBucking()
	{
		bucking = false;
		
		uiAlphaFadeTime = 2;
		dialSpeed = dialValue = force = 0;
		pig.Play("pigRoll"+(pigArmour ? "Armour" : string.Empty));
		
		yield return new WaitForSeconds(2);
		
		
		// Thirty seconds is also the King Bucker threshold.
		if (SteamAchievements.steamAchievements && timeThisRide >= 30)
			SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_RIDETHEPIG);
		
		Transform pigAnimTrans = transform.FindChild("PigIntroAnims");
		pigAnimTrans.animation.Play("PigSummary");
		
		// Shows one decimal by truncation: 17.34 s becomes 173, then 17.3.
		pigAnimTrans.FindChild("Number2").GetComponent<TextMesh>().text = ((int)(timeThisRide*10))/10f + " Seconds";
		int lowestIndex = 0;
		// Example: 17.3 s passes 0, 5, 10 and 15 but fails 20, so the title is Swine Swindler.
		for (int i=0;i<titles.Length;i++)
		{
			if (timeThisRide >= titles[i].score)
			{
				lowestIndex = i;
			} else {
				break;
			}
		}
		pigAnimTrans.FindChild("Number4").GetComponent<TextMesh>().text = titles[lowestIndex].title;
		
		yield return new WaitForSeconds(6);
		
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn, 3, 0);
		
		yield return new WaitForSeconds(1.5f);
		
		mainCam.enabled = true;
		pigCam.enabled = false;
		mainMeterLeft.renderer.enabled = false;
		mainMeterRight.renderer.enabled = false;
		dial.renderer.enabled = false;
		
		yield return new WaitForSeconds(1.0f);
		
		playerController.PlayerLocked = false;
	}
	
	/// <summary>
	/// Steps toward the target without passing it. From 0.5 to 0 by 0.1 gives 0.4; from 0.05 it
	/// gives 0. Mathf.Sign treats 0 as positive, so a zero gap returns the start unchanged.
	/// </summary>
	private float FloatMoveTowards(float from, float to, float amount)
	{
		float delta = to-from;
		float d = Mathf.Sign(delta);
		if (d == 1) {
			return from + Mathf.Min(amount, delta);
		} else {
			return from + Mathf.Max(-amount, delta);
		}
	}
	
	/// <summary>
	/// Follows the player's interact permission; the prompt is shown only if the player is also
	/// inside the trigger.
	/// </summary>
	private void InteractChange(bool canInteract) 
	{
		canPlayerInteract = canInteract;
		if (inTrigger) 
		{
			button.renderer.enabled = canInteract ? true : false;
		}
	}

	private void DisplayedInputChanged() 
	{
		button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true));
	}

}
