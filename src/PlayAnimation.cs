/*
 * Plays tk2d, Unity Animation or SmoothMoves animations, chosen by animationType, on Start, at
 * random intervals, or when a Player-tagged collider enters or exits the trigger. Awake collects
 * the targets: the component on this object, or else all of those in its children. If
 * permanentSolve is set and the save already marks it solved, the object is hidden instead. Play
 * drives either one target (with specificAnimation1 if set), one random target, or all of them,
 * and playOnce blocks later Play calls. Trigger handlers record the solve in GameStats so later
 * loads hide the object.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour {

	public enum AnimationTypes{
		tk2d,
		unity,
		smoothMoves
	}
	
	public enum PlayConditions{
		AnimateOnAwake,
		AnimateOnTriggerEnter,
		AnimateAtRandom,
		AnimateOnTriggerExit,
		AnimateOnTriggerEnterExit
	}
	
	public AnimationTypes animationType;
	public PlayConditions playCondition;
	
	public float minRandomTime, maxRandomTime;
	private float nextAnimTime;
	
	private SmoothMoves.BoneAnimation bob;
	
	public bool playOnce;
	public bool permanentSolve;
	public string specificAnimation1;
	public string specificAnimation2;
	
	public float animationMultiplier = 1;
	
	/// <summary>
	/// Each array holds one null slot until Awake fills it or replaces it with the children's
	/// components.
	/// </summary>
	private tk2dSpriteAnimator[] sprites = new tk2dSpriteAnimator[1];
	private Animation[] animations = new Animation[1];
	private SmoothMoves.BoneAnimation[] bones = new SmoothMoves.BoneAnimation[1];
	
	private bool playEnabled = true;
	public bool random = true;
	
	public bool castleCrasher; // Are these the castles crashing into each other.
	public GameObject particle; // Particles planed to be triggered with the castle crash sound.
	
	private Cam cam; // Camera shake control
	
	private string saveName = string.Empty;
	
	void Awake () {
		cam = Camera.main.GetComponent<Cam>();
		
		if(permanentSolve){
			// The key joins the name and position, so two objects with the same name at the same
			// position share one solve flag.
			saveName = name + transform.position.ToString();
			if(GameStats.stats.save.CheckSolve(saveName)){
				gameObject.SetActive(false);
			}
		}
		
		if(IsTk2D()){
			if(GetComponent<tk2dSpriteAnimator>()){
				sprites[0] = GetComponent<tk2dSpriteAnimator>();
			}else{
				sprites = GetComponentsInChildren<tk2dSpriteAnimator>();
			}
			if(animationMultiplier != 1){
				// For tk2d a multiplier other than 1 only logs a message. SmoothMoves ignores it.
				print ("Code for sprite multiplier");
			}
			
		}else if(IsUnity()){
			if(GetComponent<Animation>()){
				animations[0] = GetComponent<Animation>();
			}else{
				animations = GetComponentsInChildren<Animation>();
			}
			if(animationMultiplier != 1){
				for(int i = 0; i < animations.Length; i++){
					foreach(AnimationState state in animations[i]){
						// A multiplier of 2 doubles the speed of every clip on every collected
						// Animation.
						state.speed *= animationMultiplier;
					}
				}
			}
		
		}else if(IsSM()){
			SmoothMoves.BoneAnimation bob2 = GetComponent<SmoothMoves.BoneAnimation>();
			if(bob2){
				bones[0] = bob2;
			}else{
				bones = GetComponentsInChildren<SmoothMoves.BoneAnimation>();
			}
		}
	}
	
	void Start () {
		if(playCondition == PlayConditions.AnimateOnAwake){
			Play ();
		}else{
			if(playCondition == PlayConditions.AnimateAtRandom){
				nextAnimTime = Time.time + RandomTime();
			}
		}
	}
	
	void Update () {
		// The next time comes from a float range that includes both ends. For example, min 2 and
		// max 5 gives a gap between 2 and 5 seconds.
		if(playCondition == PlayConditions.AnimateAtRandom && Time.time > nextAnimTime){
			Play ();
			nextAnimTime = Time.time + RandomTime();
		}
	}
	
	public void Play(){
		if(playEnabled){
			if(IsTk2D()){
				// specificAnimation1 is used only with a single target. With several, Random.Range
				// picks one index below Length, or all of them play their default clip.
				if(sprites.Length == 1){
					if(specificAnimation1 == string.Empty){
						sprites[0].Play();
					}else{
						sprites[0].Play(specificAnimation1);
					}
				}else{
					if(random){
						sprites[Random.Range(0, sprites.Length)].Play();
					}else{
						for(int i = 0; i < sprites.Length; i++){
							sprites[i].Play();
						}	
					}
				}
			}else if(IsUnity()){
				if(animations.Length == 1){
					if(specificAnimation1 == string.Empty){
						animations[0].Play();
					}else{
						animations[0].Play(specificAnimation1);
					}
				}else{
					if(random){
						animations[Random.Range(0, animations.Length)].Play();
					}else{
						for(int i = 0; i < animations.Length; i++){
							animations[i].Play();
						}
					}
				}
			}else if(IsSM()){
				if(bones.Length == 1){
					if(specificAnimation1 == string.Empty){
						bones[0].Play();
					}else{
						bones[0].Play(specificAnimation1);
					}
				}else{
					if(random){
						bones[Random.Range(0, bones.Length)].Play();
					}else{
						for(int i = 0; i < bones.Length; i++){
							bones[i].Play();
						}
					}
				}	
			}
			// Only Play checks playEnabled. The specific-animation calls in the trigger handlers
			// bypass it.
			if(playOnce){
				playEnabled = false;
			}
		}
	}
	
	public void OnTriggerEnter(Collider other){
		if(other.tag == ("Player")){
			if(playCondition == PlayConditions.AnimateOnTriggerEnter || playCondition == PlayConditions.AnimateOnTriggerEnterExit){
				// IsPlaying is always false for SmoothMoves, so entering the trigger replays those
				// each time.
				if(!IsPlaying()){
					if(specificAnimation1 != string.Empty){
						// The first non-null slot decides which system plays the specific clip.
						if(sprites[0] != null){
							sprites[0].Play(specificAnimation1);
						}else if(animations[0] != null){
							animations[0].Play(specificAnimation1);
						}else if(bones.Length > 0 && bones[0] != null){
							bones[0].Play(specificAnimation1);
						}
						Solve ();
					}else{
						// CastleFX clears castleCrasher, so the crash effects happen only once.
						if(castleCrasher){
							CastleFX ();
						}
						Play ();
						Solve ();
					}
				}
			}
		}	
	}
	
	public void OnTriggerExit(Collider other){
		if(other.tag == ("Player")){
			if(playCondition == PlayConditions.AnimateOnTriggerExit || playCondition == PlayConditions.AnimateOnTriggerEnterExit){
				// The exit branches call sprites[0] directly, so they use tk2d only. The exit-only
				// specific clip does not record a solve.
				if(playCondition == PlayConditions.AnimateOnTriggerExit && specificAnimation1 != string.Empty){
					sprites[0].Play(specificAnimation1);
				}else if(playCondition == PlayConditions.AnimateOnTriggerEnterExit && specificAnimation2 != string.Empty){
					sprites[0].Play(specificAnimation2);
					Solve ();
				}else{
					Play ();
					Solve ();
				}
			}
		}
	}
	
	/// <summary>
	/// Writes the save flag that Awake checks to deactivate the object.
	/// </summary>
	private void Solve(){
		if(permanentSolve){
			GameStats.stats.save.SetSolve(saveName, true);
		}
	}
	
	private float RandomTime(){
		float time = Random.Range(minRandomTime, maxRandomTime);
		return time;
	}
	
	/// <summary>
	/// True if any collected target is playing.
	/// </summary>
	private bool IsPlaying(){
		if(IsTk2D()){
			for(int i = 0; i < sprites.Length; i++){
				if(sprites[i].Playing){
					return true;
				}
			}
			return false;
		}else if(IsUnity()){
			for(int i = 0; i < animations.Length; i++){
				if(animations[i].isPlaying){
					return true;
				}
			}
			return false;
		}else{
		return false;
		}
	}
	
	private bool IsTk2D(){
		if(animationType == AnimationTypes.tk2d){
			return true;
		}else{
			return false;
		}
	}
	
	private bool IsUnity(){
		if(animationType == AnimationTypes.unity){
			return true;
		}else{
			return false;
		}
	}
	
	private bool IsSM(){
		if(animationType == AnimationTypes.smoothMoves){
			return true;
		}else{
			return false;
		}
	}
	
	private void CastleFX(){ // These effects occure at the particle emmitter near the top of the Castles Intro room
			// Shakes the main camera's Cam, shows the particle object if one is set, and plays the
			// crash sound.
			cam.ShakeCamera(new Vector3(.125f, .125f, 0), 1.5f, 0.02f, false, false);
			if(particle != null){
				particle.SetActive(true);
			}
			LevelAudioManager.Play("Castles Crashing");
			castleCrasher = false;
	}
}
