/*
 * Keeps a numbered narrative stage for an object in GameStats save data, under a key built from
 * the level and object names unless specificSaveName is set. Start loads the stage and, after the
 * first frame ends, applies that stage's entry from states: it starts the entry's CinematicManager
 * and optionally sets position and rotation. SetState switches stages during play, and CommitSaves
 * writes the current stage back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveStateScript : MonoBehaviour {
	
	int currentState = 0;
	string saveName;
	public string specificSaveName = string.Empty;
	
	public List<State> states = new List<State>();
	
	public int CurrentState {
		get {return currentState;}
	}
	
	private State ThisState {
		get {return states[currentState];}
	}

	void Start () {
		if (specificSaveName != string.Empty) {
			saveName = specificSaveName;
		}
		else {
			// For example, level A and object B give the key A-BSaveState.
			saveName = Application.loadedLevelName + "-" + name + "SaveState";
		}
		currentState = GameStats.stats.save.CheckNarrativeStage(saveName, currentState);
		StartCoroutine(WaitAFrame());
	}

	[System.Serializable]
	public class State {
		public bool setPosition = false;
		public bool localPosition = false;
		public bool setRotation = false;
		public bool localRotation = false;
		

		public Vector3 position;
		public Vector3 rotation;
		
		public CinematicManager manager = null;
	}
	
	public void SetState(int index) {
		
		// An index at or above states.Count is ignored.
		if (states.Count > index) {
			
			currentState = index;
		
			if (ThisState.manager) {
				ThisState.manager.StartCinematic();
			}
		
			if (ThisState.setPosition) {
				if (ThisState.localPosition) {
					transform.localPosition = ThisState.position;
				}
				else {
					transform.position = ThisState.position;
				}
			}
			if (ThisState.setRotation) {
				if (ThisState.localRotation){
					transform.localRotation = Quaternion.Euler(ThisState.rotation);
				}
				else {
					transform.rotation = Quaternion.Euler(ThisState.rotation);
				}
			}
			
			// Unlike the start-up path, switching state here also calls ChipIn on a Chip component
			// if there is one.
			Chip chipper = GetComponent<Chip>();
			if(chipper!=null)
			{
				chipper.ChipIn();
			}
		}
		
	}
	
	public void CommitSaves() {
		// Nothing is saved until this is called.
		GameStats.stats.save.SetNarrativeStage(saveName, currentState);
	}
	
	IEnumerator WaitAFrame() {
		// Runs after the end of the first frame, so the cinematic starts and the transform is
		// placed after that frame's other Start and Update calls.
		yield return new WaitForEndOfFrame();
		if (ThisState.manager) {
			ThisState.manager.StartCinematic();
		}	
		if (ThisState.setPosition) {
			if (ThisState.localPosition) {
				transform.localPosition = ThisState.position;
			}
			else {
				transform.position = ThisState.position;
			}
		}
		if (ThisState.setRotation) {
			if (ThisState.localRotation){
				transform.localRotation = Quaternion.Euler(ThisState.rotation);
			}
			else {
				transform.rotation = Quaternion.Euler(ThisState.rotation);
			}
		}
	}
}
