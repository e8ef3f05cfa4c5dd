/*
 * Runs a take-off tutorial as a chain of stages, starting once the player is in the trigger and
 * presses buttonName. Each stage plays its cinematic if one is set, then creates a ButtonEvent
 * with EventCinematic as its callback. When actualScore reaches maxScore, the next stage starts.
 * After the last stage, the component disables itself and deletes the jet sound loop.
 * eventCinematics is indexed alongside eventInfos, and a null entry skips that stage's cinematic.
 */
using UnityEngine;
using System.Collections.Generic;

public class TakeOffTutorial : MonoBehaviour {
	public string buttonName;
	public float revealTime;
	public ParticleSystem rocketPrimer;
	private int currentStage = 0;
	private bool inTrigger;
	private bool tutorialInitiated;
	public Animation revsAnim;
	public Animation speedAnim;
	private tk2dSpriteAnimator playerSprite;
	private int jetRevAudioIndex = -1;
	public List<ButtonEventInfo> eventInfos = new List<ButtonEventInfo>();
	public List<CinematicManager> eventCinematics = new List<CinematicManager>();

	// Update is called once per frame
	void Update () {
		if(inTrigger && !tutorialInitiated && GameInputManager.StringInputCheck(buttonName)){
			StartTutorial();
		}
	}
	
	void StartTutorial(){
		tutorialInitiated = true;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		player.GetComponent<PlayerInventory>().TakeItem("PowerCell");
		// Passing 1, 1 meets the score threshold, so stage 0 starts at once.
		EventCinematic(1, 1);
	}

	void EventCinematic(int actualScore, int maxScore){
		if(actualScore >= maxScore){
			//disable self once the last event is done
			if(currentStage >= eventInfos.Count){
				this.enabled = false;
				LevelAudioManager.Delete(jetRevAudioIndex);
			}else if(eventCinematics[currentStage] != null){
				eventCinematics[currentStage].OnCinematicComplete += CinematicComplete;
				eventCinematics[currentStage].StartCinematic();
			}else{CinematicComplete();}
		}
	}
	
	/// <summary>
	/// Unsubscribes from this stage's cinematic, then starts the stage's button event. currentStage
	/// is incremented only after BeginEvent, so both steps use the same index.
	/// </summary>
	void CinematicComplete(){
		//turn off the activated CinematicManager
		if(eventCinematics[currentStage] != null){
			eventCinematics[currentStage].OnCinematicComplete -= CinematicComplete;
		}
		//begin this stage's event
		BeginEvent();
		//update the event index
		currentStage++;
	}

	void BeginEvent(){
		//create a ButtonEvent object.
		ButtonEvent buttonEventObject = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();
		//feed it data from the desired ButtonEventStage and also tie up any events it must like in the CinematicManager.
		ButtonEventInfo data = eventInfos[currentStage];
		
		buttonEventObject.Setup(data.buttonType, 0, data.mashButtonScoreRate, data.mashButtonDropRate, revealTime, data.failTime, true, false, 
		                        EventCinematic, data.buttonInputs.ToArray());
		// Mash stages also drive the dial animation, the jet loop and the rocket primer from the
		// live mash score.
		if(data.buttonType == ButtonEvent.ButtonType.Mash){
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			playerSprite = player.GetComponent<tk2dSpriteAnimator>();
			rocketPrimer.Play();
			revsAnim["DialUp"].enabled = true;
			revsAnim["DialUp"].weight = 1;
			jetRevAudioIndex = LevelAudioManager.PlayLoop("Jet Sound");
			LevelAudioManager.AdjustLoopingVolume(jetRevAudioIndex, 0.5f, 9999);
			buttonEventObject.AttachToMashScore(WeightedThings);
		}
	}

	/// <summary>
	/// Example: a score of 0.5 sets the loop volume to 0.75 and the primer size to 0.95. The dial
	/// time also gets ±0.01 of jitter.
	/// </summary>
	void WeightedThings(float score){
		if(revsAnim){revsAnim["DialUp"].normalizedTime = score + Random.Range(-0.01f, 0.01f);}
		if(jetRevAudioIndex != -1){LevelAudioManager.AdjustLoopingVolume(jetRevAudioIndex, 0.5f + (score / 2), 9999);}
		if(rocketPrimer){rocketPrimer.startSize = Mathf.Lerp(0.7f, 1.2f, score);}
		
	}

	void OnTriggerEnter(Collider other){
		if(other.tag == "Player"){
			inTrigger = true;
		}
	}
	void OnTriggerExit(Collider other){
		if(other.tag == "Player"){
			inTrigger = false;
		}
	}
}
