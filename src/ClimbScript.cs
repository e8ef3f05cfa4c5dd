/*
 * Runs a vertical flight sequence. Each frame while flying, it scrolls the parallax backgrounds
 * down at currentSpeed, tilts the player bone and booster flames by the player's sideways motion,
 * and updates the helmet dials, progress bar and radar. Progression time runs only outside
 * scripted animations; when it passes the next ClimbEvent's displayTime, BeginEvent spawns a
 * ButtonEvent, DecideAnimation picks a pass or fail clip and FinishedAnimation advances
 * currentIndex. The last event ties the mash weight to bloom, shake, audio and speed, and
 * finishing every event runs the white-out ending. PlayerRespawn rewinds backgrounds, timers and
 * currentIndex to checkpointTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClimbScript : MonoBehaviour {

	[System.Serializable]
	public class ParallaxBackground{
		public float multiplier;
		public Transform trans;
		public float height;
		public float totalMovement;
		public float parallaxOffset;
		public bool doOffsetForParallax;
		
		/// <summary>
		/// Translates the layer, then wraps y back into [-height, height] in steps of 2*height;
		/// with height 5, a y of -6 becomes 4. totalMovement accumulates only the scaled y
		/// component.
		/// </summary>
		public void Move(Vector3 movement){
			
			trans.Translate(movement * multiplier);
			totalMovement += movement.y * multiplier;
			int safetyNet = 0;
			if(height != 0){
				while(trans.localPosition.y < -height || trans.localPosition.y > height){
					if(trans.localPosition.y < -height){
						trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y + (height * 2), trans.localPosition.z);
					}
					
					if(trans.localPosition.y > height){
						trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y - (height * 2), trans.localPosition.z);
					}
					
					safetyNet++;
					// The loop stops after 11 passes, so a single very large move can leave the
					// layer outside the range.
					if(safetyNet > 10){
						break;
					}
				}
			}
		}
	}
	
	[System.Serializable]
	public class ClimbEvent{
		public string name;
		public float displayTime;
		[System.NonSerialized]
		public bool displaying;
		public ButtonEventInfo buttonEvent;
		public int[] robots;
		public Vector3[] laserPoints;
		
	}
	public Transform player;
	private Transform playerBone;
	private Vector3 lastPlayerPos;
	private Vector3 playerPos;
	public ParticleSystem[] rain;
	public ParticleSystem[] boosters;
	private PlayerMechanics playerMechs;
	public BloomCSharp bloomScript;
	public List<ParallaxBackground> backgrounds = new List<ParallaxBackground>();
	public List<ClimbEvent> events = new List<ClimbEvent>();
	public GameObject playerDeathExplosion;
	public float leftRightRange;
	public float superSpeed;
	public float maxSpeed;
	/// <summary>
	/// Scroll speed in units per second. It is set to maxSpeed at start and on respawn, and the
	/// final event's mash weight lerps it toward superSpeed.
	/// </summary>
	public float currentSpeed;
	private float actualBackgroundTime;
	/// <summary>
	/// Advances only while flying and outside event animations; it is compared against displayTime
	/// and fills the 28-second progress bar.
	/// </summary>
	private float progressionTime;
	/// <summary>
	/// Total downward scroll since the last respawn, used to move the backgrounds back up when the
	/// player respawns.
	/// </summary>
	private float distancedMoved;
	private float checkpointTime;
	private int currentIndex;
	private int randomBobClipCount;
	private Animation myAnimation;
	public CinematicManager finishedCinematic;
	private Cam camScript;
	public float buttonRevealTime;
	public Animation helmetUI;
	public Animation speedometer;
	public Animation revs;
	public Animation progressBar;
	public Animation statusReadout;
	public MeshRenderer hyperDriveText;
	public tk2dSprite whiteOut;
	public AnimationCurve whiteOutRamp;
	private Transform radar;
	private Transform[] robots;
	private Transform[] radarEnemyEntities;
	private Transform[] radarLaserEntities;
	private string currentWeightedAnimation = string.Empty;
	private float randomBobTimer = 1.5f;
	private int airRushIndex = -1;
	private int jetSoundIndex = -1;
	private int weightedAudioIndex = -1;
	private Transform[] currentEnemies = new Transform[0];
	private bool flying = true;
	private bool inAnimation;
	private bool notAtEnd = true;
	private ButtonEvent currentEvent;
	/// <summary>
	/// Local positions of every direct child, captured in Start and restored by ResetBones.
	/// </summary>
	private Vector3[] savedBonePositions;
	
	void Start(){
		currentSpeed = maxSpeed;
		
		myAnimation = animation;
		// Counts the clips whose name contains RandomBob. RandomBob builds the names RandomBob-1
		// to RandomBob-count, so the clips must be numbered without gaps.
		foreach(AnimationState state in animation){
			if(state.name.Contains("RandomBob"))
				randomBobClipCount++;
		}
		
		// These clips are enabled at full weight but never played, so Update scrubs them by
		// setting normalizedTime.
		progressBar["FlightProgressMeter"].enabled = true;
		progressBar["FlightProgressMeter"].weight = 1;
		revs["DialUp"].enabled = true;
		revs["DialUp"].weight = 1;
		speedometer["DialUp"].enabled = true;
		speedometer["DialUp"].weight = 1;
		
		// Radar icons and robots are found by numbered child names. Four enemies and two lasers
		// are fixed limits that event data must stay within.
		radar = helmetUI.transform.FindChild("Anchor (LowerLeft)/MiscInfo/Radar");
		radarEnemyEntities = new Transform[4];
		robots = new Transform[4];
		Transform myTransform = transform;
		for(int i = 0; i < radarEnemyEntities.Length; i++){
			robots[i] = myTransform.FindChild("Robot" + (i+1).ToString());
			radarEnemyEntities[i] = radar.FindChild("RadarEnemyEntity" + (i+1).ToString());
		}
		radarLaserEntities = new Transform[2];
		for(int i = 0; i < radarLaserEntities.Length; i++){
			radarLaserEntities[i] = radar.FindChild("RadarLaserEntity" + (i+1).ToString());
		}
		
		camScript = Camera.main.GetComponent<Cam>();
		camScript.ShakeCameraPermanent(new Vector3(0.1f, 0.1f), 0.02f);
		
		airRushIndex = LevelAudioManager.PlayLoop("Air Rushing");
		jetSoundIndex = LevelAudioManager.PlayLoop("Jet Sound");
		
		// Saved before any event animation runs, so ResetBones can undo the offsets that
		// animations apply.
		savedBonePositions = new Vector3[myTransform.childCount];
		playerBone = myTransform.FindChild("PlayerBone");
		for(int i = 0; i < savedBonePositions.Length; i++){
			savedBonePositions[i] = myTransform.GetChild(i).localPosition;
		}
		
		for(int i = 0; i < backgrounds.Count; i++){
			if(backgrounds[i].doOffsetForParallax){
				// Shifts the layer up once by its scaled offset.
				backgrounds[i].trans.position += new Vector3(0, backgrounds[i].parallaxOffset * backgrounds[i].multiplier);
				if(!backgrounds[i].trans.gameObject.activeSelf)
					backgrounds[i].trans.gameObject.SetActive(true);
			}
		}
		
		if(player){
			playerMechs = player.GetComponent<PlayerMechanics>();
			playerMechs.RespawnDelegate += PlayerRespawn;
		}
	}
	
	void Update () {
	
		// When paused, or once the ending has begun, only the backgrounds keep scrolling; timers,
		// events and UI stop.
		if(notAtEnd && !Pause.gamePaused){
			if(flying){
				actualBackgroundTime += Time.deltaTime;
				
				if(!inAnimation){
					progressionTime += Time.deltaTime;
					randomBobTimer -= Time.deltaTime;
					if(randomBobTimer <= 0){
						RandomBob();
					}
					// Events are spaced in uninterrupted flight time because progressionTime
					// stalls during animations. currentIndex must be below events.Count here;
					// FinishAnim clears notAtEnd before this can run again past the last event.
					if(events[currentIndex].displayTime < progressionTime && !events[currentIndex].displaying){
						BeginEvent();
					}
				}
				
				lastPlayerPos = playerPos;
				playerPos = player.transform.position;
				Vector3 movement = playerPos - lastPlayerPos;
				// Turns this frame's displacement into velocity divided by 75. At 37.5 units/s to
				// the right, x is 0.5, the lerp factor is 0.75, and the target roll is -45
				// degrees, approached at 90 degrees per second.
				movement /= 75 * Time.deltaTime;
				
				playerBone.localRotation = Quaternion.RotateTowards(playerBone.localRotation, Quaternion.Euler(0, 0, Mathf.Lerp(90, -90, movement.x * 0.5f + 0.5f)), 90 * Time.deltaTime);
				
				// The left and right booster pairs grow and shrink opposite each other with
				// sideways speed; this needs at least four boosters.
				if(boosters.Length > 3){
					boosters[0].startSize = Mathf.Lerp(0.4f, 0.6f, movement.x * 0.5f + 0.5f);
					boosters[1].startSize = Mathf.Lerp(0.25f, 1f, movement.x * 0.5f + 0.5f);
					boosters[2].startSize = Mathf.Lerp(0.6f, 0.4f, movement.x * 0.5f + 0.5f);
					boosters[3].startSize = Mathf.Lerp(1f, 0.25f, movement.x * 0.5f + 0.5f);
				}
				
				for(int i = 0; i < backgrounds.Count; i++){
					backgrounds[i].Move(Vector3.down * currentSpeed * Time.deltaTime);
				}
				distancedMoved += currentSpeed * Time.deltaTime;
				
				for(int i = 0; i < currentEnemies.Length; i++){
					// Radar icons show each enemy's offset from the player bone, scaled by 0.7/25.
					radarEnemyEntities[i].localPosition = ((currentEnemies[i].position - playerBone.position) / 25) * 0.7f;
				}
			}
			
			// Both dials jitter by up to 0.05 of normalized time. Revs reaches full at one third
			// of superSpeed and is clamped, while the speedometer is not.
			speedometer["DialUp"].normalizedTime = currentSpeed / superSpeed - 0.05f + Random.Range(0, 0.05f);
			revs["DialUp"].normalizedTime = Mathf.Clamp01(currentSpeed * 3 / superSpeed - 0.05f + Random.Range(0f, 0.05f));
			
			// The progress bar and bloom ramp cover the first 28 seconds, then hold their last
			// values; at 14 s the bloom is 1.15.
			if(progressionTime < 28){
				progressBar["FlightProgressMeter"].normalizedTime = progressionTime / 28;
				if(bloomScript){
					bloomScript.bloomIntensity = Mathf.Lerp(0.8f, 1.5f, progressionTime / 28f);
				}
			}
		}
		else{
			for(int i = 0; i < backgrounds.Count; i++){
				backgrounds[i].Move(Vector3.down * currentSpeed * Time.deltaTime);
			}
		}
	}
	
	/// <summary>
	/// Retries random numbers until it finds a bob clip that is not already enabled. It schedules
	/// the next bob 0.5 s before this clip ends, which matches the cross-fade length.
	/// </summary>
	void RandomBob(){
		string animName;
		do{
			animName = "RandomBob-" + Random.Range(1, randomBobClipCount + 1).ToString();}
		while(myAnimation[animName].enabled);
		myAnimation.CrossFade(animName, 0.5f);
		randomBobTimer = myAnimation[animName].length - 0.5f;
	}
	
	/// <summary>
	/// Creates a ButtonEvent for the current event, with DecideAnimation as its callback. It marks
	/// the event as displaying so Update won't start it twice, and places the radar icons for its
	/// robots and lasers.
	/// </summary>
	void BeginEvent(){
		currentEvent = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();
		ButtonEventInfo info = events[currentIndex].buttonEvent;
		currentEvent.Setup(info.buttonType, 0, info.mashButtonScoreRate, info.mashButtonDropRate, buttonRevealTime, info.failTime, false, false, DecideAnimation, info.buttonInputs.ToArray());
		events[currentIndex].displaying = true;
		
		currentEnemies = new Transform[events[currentIndex].robots.Length];
		for(int i = 0; i < currentEnemies.Length; i++){
			currentEnemies[i] = robots[events[currentIndex].robots[i]];
			radarEnemyEntities[i].localPosition = ((currentEnemies[i].position - playerBone.position) / 30) * 0.7f;
		}
		
		for(int i = 0; i < events[currentIndex].laserPoints.Length; i++){
			radarLaserEntities[i].localPosition = ((events[currentIndex].laserPoints[i] - playerBone.position) / 30) * 0.7f;
		}
		
		// Clip names are one-based, so currentIndex 0 uses Event1-Enter. When the clip exists,
		// inAnimation stops progression.
		string animName = "Event" + (currentIndex + 1).ToString() + "-Enter";
		if(myAnimation[animName] != null){
			inAnimation = true;
			myAnimation.CrossFade(animName, 0.5f, PlayMode.StopAll);
		}
		
		// On the last event, the permanent shake stops and the hyperdrive text flashes.
		if(currentIndex == events.Count - 1){
			camScript.StopShake();
			StartCoroutine("HyperDriveText");
		}
	}
	
	/// <summary>
	/// Blinks the text for two seconds, on for the first 0.125 s of every 0.25 s, then hides it.
	/// </summary>
	IEnumerator HyperDriveText(){
		float time = 0;
		while(time < 2){
			time += Time.deltaTime;
			hyperDriveText.enabled = time % 0.25f < 0.125f;
			yield return false;
		}
		hyperDriveText.enabled = false;
	}
	
	/// <summary>
	/// Switches to the event's Weighted clip, which is held at full weight and scrubbed by
	/// AnimationWeight through AttachToMashScore rather than played. At index 3 it also starts a
	/// looping beam sound at zero volume, which the weight then raises.
	/// </summary>
	void BeginWeightedAnimation(){
		if(myAnimation["Event" + (currentIndex + 1).ToString() + "-Weighted"] != null){
			currentWeightedAnimation = "Event" + (currentIndex + 1).ToString() + "-Weighted";
			if(currentIndex == 3){
				weightedAudioIndex = LevelAudioManager.PlayLoop("Big Beam");
				LevelAudioManager.AdjustLoopingVolume(weightedAudioIndex, 0.0f);
			}
			myAnimation.Stop();
			myAnimation[currentWeightedAnimation].enabled = true;
			myAnimation[currentWeightedAnimation].weight = 1f;
			currentEvent.AttachToMashScore(AnimationWeight);
		}
		else Debug.LogError("Lamplight Error: Missing weighted animation");
	}
	
	/// <summary>
	/// An empty string means no weighted clip is active.
	/// </summary>
	void RemovedWeightedAnimation(){
		if(currentWeightedAnimation != string.Empty){
			myAnimation[currentWeightedAnimation].enabled = false;
			myAnimation[currentWeightedAnimation].weight = 0f;
			currentWeightedAnimation = string.Empty;
		}
	}
	
	void FadeOutWeightedAudio(float time){
		if(weightedAudioIndex > -1)
			StartCoroutine("WeightedAudioFade", time);
	}
	
	/// <summary>
	/// Lowers the volume linearly from 1 to 0 over time seconds, so a time of 2 drops it by 0.5 per
	/// second. It then deletes the loop and resets the index so later calls skip it.
	/// </summary>
	IEnumerator WeightedAudioFade(float time){
		float lerp = 1;
		while(lerp > 0){
			lerp -= Time.deltaTime / time;
			LevelAudioManager.AdjustLoopingVolume(weightedAudioIndex, lerp);
			yield return false;
		}
		LevelAudioManager.Delete(weightedAudioIndex);
		weightedAudioIndex = -1;
	}
	
	/// <summary>
	/// Takes the mash weight as 0..1. On the last event, weight 0.5 gives bloom 3.25, air and jet
	/// volume 0.5, and a speed halfway from maxSpeed to superSpeed. Any active weighted clip is
	/// scrubbed to the weight.
	/// </summary>
	void AnimationWeight(float weight){
		if(currentIndex >= events.Count - 1){
			bloomScript.bloomIntensity = Mathf.Lerp(1.5f, 5, weight);
			camScript.ShakeCameraConstant(weight, 0.02f, new Vector3(0.25f, 0.25f));
			LevelAudioManager.AdjustLoopingVolume(airRushIndex, 1 - weight, 1f);
			LevelAudioManager.AdjustLoopingVolume(jetSoundIndex, 1 - weight, 1f);
			currentSpeed = Mathf.Lerp(maxSpeed, superSpeed, weight);
		}
		if(currentWeightedAnimation != string.Empty){
			myAnimation[currentWeightedAnimation].normalizedTime = weight;
			if(weightedAudioIndex != -1){
				LevelAudioManager.AdjustLoopingVolume(weightedAudioIndex, weight);
			}
		}
		
	}
	
	/// <summary>
	/// Parks the radar icons at (-2,-1,0) and clears the enemies. It stops flying, so scrolling and
	/// event checks pause, spawns the explosion and hands off to PlayerMechanics.Death.
	/// </summary>
	void PlayerDeath(){
		if(weightedAudioIndex != -1){
			LevelAudioManager.Delete(weightedAudioIndex);
			weightedAudioIndex = -1;
		}
		for(int i = 0; i < currentEnemies.Length; i++){
			radarEnemyEntities[i].localPosition = new Vector3(-2, -1, 0);
		}
		for(int i = 0; i < radarLaserEntities.Length; i++){
			radarLaserEntities[i].localPosition = new Vector3(-2, -1, 0);
		}
		currentEnemies = new Transform[0];
		flying = false;
		statusReadout.Play("FlightStatusDisplayDeath");
		
		Instantiate(playerDeathExplosion, player.position, Quaternion.identity);
		playerMechs.Death();
	}
	
	/// <summary>
	/// Registered on RespawnDelegate in Start. Moves each background up by distancedMoved to undo
	/// the scrolling since the last respawn, then resets timers to checkpointTime.
	/// </summary>
	void PlayerRespawn(){
		currentSpeed = maxSpeed;
		
		for(int i = 0; i < backgrounds.Count; i++){
			backgrounds[i].Move(Vector3.up * distancedMoved);
		}
		
		LevelAudioManager.AdjustLoopingVolume(airRushIndex, 1f, 9999f);
		LevelAudioManager.AdjustLoopingVolume(jetSoundIndex, 1f, 9999f);
		
		boosters[0].emissionRate = 200;
		boosters[1].emissionRate = 200;
		boosters[2].emissionRate = 200;
		boosters[3].emissionRate = 200;
		
		progressionTime = checkpointTime;
		actualBackgroundTime = checkpointTime;
		distancedMoved = 0;
		
		currentIndex = 0;
		// currentIndex becomes the count of leading events whose displayTime has passed; event
		// times 5, 10 and 20 with a checkpoint of 12 give index 2.
		for(int i = 0; i < events.Count; i++){
			if(progressionTime > events[i].displayTime){
				currentIndex++;
			}
			else break;
		}
		
		// Clears displaying from currentIndex up to the first event not yet shown, so those events
		// can start again.
		for(int i = currentIndex; i < events.Count; i++){
			if(events[i].displaying){
				events[i].displaying = false;
			}
			else break;
		}
		
		for(int i = 0; i < rain.Length; i++){
			rain[i].emissionRate = 300;
		}
		
		GetComponent<AudioFilterConnection>().AudioFiltersOff();
		
		playerBone.FindChild("Distortion").gameObject.SetActive(false);
		playerBone.FindChild("SuperRocket").gameObject.SetActive(false);
		transform.FindChild("SpeedLines").gameObject.SetActive(false);
		
		
		camScript.ShakeCameraPermanent(new Vector3(0.1f, 0.1f), 0.02f);
		myAnimation.Stop();
		// If the final weighted clip had advanced, it is sampled at time zero so its pose is
		// rewound before the bones are reset.
		if(myAnimation["Event7-Weighted"].time > 0){
			myAnimation["Event7-Weighted"].time = 0;
			myAnimation["Event7-Weighted"].time = 0;
			myAnimation["Event7-Weighted"].enabled = true;
			myAnimation["Event7-Weighted"].weight = 1;
			myAnimation.Sample();
			myAnimation["Event7-Weighted"].enabled = false;
		}
		ResetBones();
		
		inAnimation = false;
		flying = true;
	}
	
	/// <summary>
	/// Restores child positions by index, so the children must keep the order they had in Start;
	/// then moves the player onto the player bone.
	/// </summary>
	void ResetBones(){
		Transform myTransform = transform;
		for(int i = 0; i < savedBonePositions.Length; i++){
			myTransform.GetChild(i).localPosition = savedBonePositions[i];
		}
		
		player.position = playerBone.position;
		
	}
	
	/// <summary>
	/// For multi-step events, a shortfall picks a fail clip numbered by score plus one; a score of
	/// 1 of 3 at currentIndex 1 plays Event2-Fail2. A full score plays Pass, and single-step events
	/// use a plain Fail or Pass.
	/// </summary>
	void DecideAnimation(int actualScore, int maxScore){
		RemovedWeightedAnimation();
		string result;
		if(maxScore > 1){
			if(actualScore < maxScore)
				result = "Fail" + (actualScore + 1).ToString();
			else result = "Pass";
		}
		else if(actualScore < maxScore){
			result = "Fail";
		}
		else result = "Pass";
		
		myAnimation.CrossFade("Event" + (currentIndex + 1).ToString() + "-" + result, 0.5f);
		inAnimation = true;
	}
	
	/// <summary>
	/// Advances to the next event and clears the radar; after the last event it starts the ending.
	/// </summary>
	public void FinishedAnimation(){
		inAnimation = false;
		currentIndex++;
		for(int i = 0; i < currentEnemies.Length; i++){
			radarEnemyEntities[i].localPosition = new Vector3(-2, -1, 0);
		}
		for(int i = 0; i < radarLaserEntities.Length; i++){
			radarLaserEntities[i].localPosition = new Vector3(-2, -1, 0);
		}
		currentEnemies = new Transform[0];
		
		if(currentIndex >= events.Count){
			StartCoroutine(FinishAnim());
		}
	}
	
	/// <summary>
	/// notAtEnd is cleared before the first yield, so Update stops at once. whiteOut alpha follows
	/// the curve over 5 seconds. The coroutine then deletes the loops, waits a second, starts the
	/// cinematic and disables this component.
	/// </summary>
	IEnumerator FinishAnim(){
		helmetUI.Play("HelmetUIOut");
		notAtEnd = false;
		camScript.ShakeCameraPermanent(new Vector3(0.25f, 0.25f), 0.02f);
		
		float lerp = 0;
		while(lerp < 1){
			lerp += Time.deltaTime * 0.2f;
			whiteOut.color = new Color(1,1,1,whiteOutRamp.Evaluate(lerp));
			yield return false;
		}
		camScript.StopShake();
		
		LevelAudioManager.Delete(airRushIndex);
		LevelAudioManager.Delete(jetSoundIndex);
		airRushIndex = -1;
		jetSoundIndex = -1;
		
		yield return new WaitForSeconds(1f);
		finishedCinematic.StartCinematic();
		enabled = false;
	}
}
