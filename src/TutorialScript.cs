/*
 * Runs a tutorial as a graph of events, each entered and exited through flag-driven banner and
 * hat-cache changes. While the player is inside the trigger, the component is enabled and
 * LateUpdate checks the current event. Failing a non-empty minimum condition steps back to
 * previousIndex, and meeting a non-empty move-on condition steps to nextIndex. Conditions
 * subscribe to scene objects on Enter and unsubscribe on Exit, so the two calls must stay paired.
 */
using UnityEngine;

public class TutorialScript : MonoBehaviour {

	PlayerMechanics playerMechs;
	
	[System.Serializable]
	public class Condition{
		[System.Flags]
		public enum ConditionType{
			HasHatOn = 1<<0,
			HasHatOff = 1<<1,
			TrackArea = 1<<2,
			PlayerIn = 1<<3,
			RecordingClone = 1<<4,
			HasRecording = 1<<5,
			CloneHasHat = 1<<6,
			CloneDoesntHaveHat = 1<<7,
			InteractWithObject = 1<<8,
			ClonePlaying = 1<<9
		}
		
		/// <summary>
		/// Zero means the condition is unused, and LateUpdate skips it.
		/// </summary>
		public ConditionType conditions;
		public TrackHatPlacement listeningObject;
		public CloneRecordTrigger cloneTrigger;
		public ClonePlayTrigger interactObject;
		/// <summary>
		/// Set true by the TrackArea callback and never cleared here, so once reached it stays
		/// satisfied.
		/// </summary>
		private bool listenerBool;
		private bool isPlayerIn;
		private bool isInteracted;
		
		/// <summary>
		/// Only flags that need callbacks subscribe, and the matching object field must be assigned
		/// for those flags.
		/// </summary>
		public void Setup(){
			if((conditions & ConditionType.TrackArea) > 0){
				listeningObject.myDelegate += Complete;
			}
			
			if((conditions & ConditionType.PlayerIn) > 0){
				listeningObject.PlayerInDelegate += PlayerIn;
			}
			
			if((conditions & ConditionType.InteractWithObject) > 0){
				interactObject.Interacted += Interacted;
			}
		}
		
		/// <summary>
		/// Uses the same flags as Setup; changing conditions between the two calls would leave
		/// handlers attached.
		/// </summary>
		public void Deconstruct(){
			if((conditions & ConditionType.TrackArea) > 0){
				listeningObject.myDelegate -= Complete;
			}
			
			if((conditions & ConditionType.PlayerIn) > 0){
				listeningObject.PlayerInDelegate -= PlayerIn;
			}
			
			if((conditions & ConditionType.InteractWithObject) > 0){
				interactObject.Interacted -= Interacted;
			}
		}
		
		private void PlayerIn(bool isTrue){
			isPlayerIn = isTrue;
		}
		
		private void Complete(){
			listenerBool = true;
		}
		
		private void Interacted(GameObject caller){
			isInteracted = true;
		}
		
		public bool Check(PlayerMechanics mechs){
			if((conditions & ConditionType.HasHatOn) > 0){
				if(!mechs.cache.hasHat)
					return false;
			}
			
			if((conditions & ConditionType.HasHatOff) > 0){
				if(mechs.cache.hasHat)
					return false;
			}
			
			if((conditions & ConditionType.TrackArea) > 0){
				if(!listenerBool)
					return false;
			}
			
			if((conditions & ConditionType.PlayerIn) > 0){
				if(!isPlayerIn)
					return false;
			}
			
			if((conditions & ConditionType.RecordingClone) > 0){
				if(cloneTrigger.CurrentState != CloneRecordTrigger.CloneStates.Recording)
					return false;
			}
			
			if((conditions & ConditionType.HasRecording) > 0){
				// Requires at least one entry in rightButton and that recording has stopped.
				if(cloneTrigger.rightButton.Count < 1 || cloneTrigger.CurrentState == CloneRecordTrigger.CloneStates.Recording){
					return false;
				}
			}
			
			if((conditions & ConditionType.CloneHasHat) > 0){
				if(!cloneTrigger.CloneHasHat)
					return false;
			}
			
			if((conditions & ConditionType.CloneDoesntHaveHat) > 0){
				if(cloneTrigger.CloneHasHat)
					return false;
			}
			
			if((conditions & ConditionType.InteractWithObject) > 0){
				if(isInteracted)
					return false;
			}
			
			if((conditions & ConditionType.ClonePlaying) > 0){
				if(cloneTrigger.CurrentState != CloneRecordTrigger.CloneStates.Playing)
					return false;
			}
			
			
			return true;
		}
	}
	
	[System.Flags]
	public enum EventTypes{
		BannerIn = 1<<0,
		BannerOut = 1<<1,
		DisableHat = 1<<2,
		EnableHat = 1<<3,
		DisableCancel = 1<<4,
		EnableCancel = 1<<5
	}
	
	[System.Serializable]
	public class TutorialEvent{
		public bool showing;
		public Condition minimumCondition;
		public Condition moveOnCondition;
		public EventTypes enterEvent;
		public EventTypes exitEvent;
		
		public string bannerText;
		public string bannerButton1;
		public string bannerButton2;
		public string bannerSymbol;
		
		/// <summary>
		/// Indices into events that LateUpdate follows when stepping back or moving on.
		/// </summary>
		public int previousIndex;
		public int nextIndex;
		
		public void Enter(TutorialScript caller){
			caller.CallEvent(enterEvent, bannerText, bannerButton1, bannerButton2, bannerSymbol);
			minimumCondition.Setup();
			moveOnCondition.Setup();
		}
		
		public void Exit(TutorialScript caller){
			caller.CallEvent(exitEvent, bannerText, bannerButton1, bannerButton2, bannerSymbol);
			minimumCondition.Deconstruct();
			moveOnCondition.Deconstruct();
		}
	}
	
	public TutorialEvent[] events;
	private int currentIndex;
	
	void Awake(){
		// Uses the first object tagged Player.
		playerMechs = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMechanics>();
	}
	
	void LateUpdate () {
		
		// Index 0 is never stepped back from. After stepping back, the previous event's move-on
		// condition is checked in the same frame.
		if(currentIndex != 0){
			if(events[currentIndex].minimumCondition.conditions > 0 && !events[currentIndex].minimumCondition.Check(playerMechs)){
				events[currentIndex].Exit(this);
				currentIndex = events[currentIndex].previousIndex;
				events[currentIndex].Enter(this);
			}
		}
		
		if(events[currentIndex].moveOnCondition.conditions > 0 && events[currentIndex].moveOnCondition.Check(playerMechs)){
			events[currentIndex].Exit(this);
			currentIndex = events[currentIndex].nextIndex;
			events[currentIndex].Enter(this);
		}
	}
	
	/// <summary>
	/// Entering re-enables LateUpdate and re-enters the current event. Leaving disables it and
	/// exits the event, but keeps currentIndex so the tutorial resumes where it stopped.
	/// </summary>
	void OnTriggerEnter(Collider other){
		if(other.tag == "Player"){
			enabled = true;
			events[currentIndex].Enter(this);
		}
	}
	
	void OnTriggerExit(Collider other){
		if(other.tag == "Player"){
			enabled = false;
			events[currentIndex].Exit(this);
		}
	}
	
	void CallEvent(EventTypes newEvent, string bannerText, string bannerButton1, string bannerButton2, string bannerSymbol){
		if((newEvent & EventTypes.BannerIn) > 0){
			GameStats.stats.UI.BannerIn(bannerText, bannerButton1, bannerButton2, bannerSymbol);
		}
		
		if((newEvent & EventTypes.BannerOut) > 0){
			GameStats.stats.UI.BannerOut();
		}
		
		if((newEvent & EventTypes.EnableCancel) > 0){
			playerMechs.cache.cancelCacheEnabled = true;
		}
		
		if((newEvent & EventTypes.DisableCancel) > 0){
			playerMechs.cache.cancelCacheEnabled = false;
		}
		
		if((newEvent & EventTypes.DisableHat) > 0){
			playerMechs.cache.cacheEnabled = false;
		}
		
		if((newEvent & EventTypes.EnableHat) > 0){
			playerMechs.cache.cacheEnabled = true;
		}
	}
}
