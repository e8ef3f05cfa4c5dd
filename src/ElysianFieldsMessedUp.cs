/*
 * Slows the player's run speed, air speed, jump and gravity to a quarter and, when an OST source
 * is set, slides its pitch down to reverse play before changing track. Each child becomes a
 * MessedUpLine that Update ticks so it blinks between random spots, while this object's own audio
 * is scrubbed to a point chosen by the player's horizontal distance.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ElysianFieldsMessedUp : MonoBehaviour {
	#region Private Variables
	private AudioSource myAudio;

	private float timer;
	private float myX;
	private float lerp;

	private Transform playerTrans;

	// Script
	private PlayerController playerCont;

	private MessedUpLine[] messedUpLines;
	#endregion

	// Sound Effect that this object will affect over time
	public AudioSource ost;


	#region Initialization
	void Start() {

		// Fast / Reverse OST
		if(ost) {
			// MoveTowards at 0.5 per second, so from a pitch of 1 the slide to -0.25 takes 2.5
			// seconds.
			StartCoroutine(OSTPitchShift(-0.25f, 0.5f));
		}

		myX = transform.position.x;

		GameObject ObjectFindMethod = GameObject.FindGameObjectWithTag("Player");
        playerTrans = ObjectFindMethod.transform;
		playerCont = playerTrans.GetComponent<PlayerController>();

		playerCont.characterMovement.runSpeed /= 4f;
		playerCont.characterMovement.maxInAirSpeed /= 4f;
		playerCont.characterMovement.jumpPower /= 4f;
		playerCont.characterMovement.gravity /= 4f;
		playerCont.GetComponent<Animations>().ElysianFieldsSlow = true;

		// Load up AudioSource - loops permanently on start
		myAudio = GetComponent<AudioSource>();
		myAudio.volume = GameStats.stats.SFXVolume;

		Transform door = transform;
		messedUpLines = new MessedUpLine[door.childCount];

		for(int i = 0;i < messedUpLines.Length;i++) {
			// Each line hides or jumps every 0.5 to 2 seconds, 3 to 7 units wide, within 20 units
			// either side of world x 0 rather than this object's position.
			messedUpLines[i] = new MessedUpLine(door.GetChild(i), 3, 7, 20, 0.5f, 2f);
		}
	}

	#endregion

	#region Update
	void Update() {

		timer -= Time.deltaTime;

		for(int i = 0;i < messedUpLines.Length;i++) {
			messedUpLines[i].Update();
		}

		if(timer <= 0) {

			// Gives 1 when the player stands at the captured myX, falling to 0 at 65 units or more
			// away; 32.5 units away gives 0.5.
			lerp = Mathf.InverseLerp(65, 0, Mathf.Abs(myX - playerTrans.position.x));

			// Jumps playback to between 17.5 and 23.5 seconds by proximity, plus up to half a
			// second of jitter; at lerp 0.5 that lands between 20 and 21 seconds, with volume 0.85
			// times the SFX setting.
			audio.time = (Mathf.Lerp(17.5f, 23.5f, lerp)) + Random.Range(-0.5f, 0.5f);
			audio.volume = (0.7f + (lerp * 0.3f)) * GameStats.stats.SFXVolume;

			timer = Random.Range(0.05f, 0.3f);

		}

	}
	#endregion

	#region Coroutines

	// Slowly fades the OST's pitch to target pitch
	private IEnumerator OSTPitchShift(float targetPitch, float speed) {

		// The exact comparison can end the loop because MoveTowards returns the target itself once
		// it is within one step.
		while(ost.pitch != targetPitch) {
			ost.pitch = Mathf.MoveTowards(ost.pitch, targetPitch, speed * Time.deltaTime);
			yield return false;
		}

		LevelAudioManager.ChangeOST("Doomed (Intro)");
		ost.pitch = targetPitch;
	}


	#endregion

	#region Private Classes

	// Basically a struct, but being a struct wasn't fancy enough
	private class MessedUpLine {
		private Transform lineTrans;

		private float minWidth;
		private float maxWidth;
		private float xExtents;
		private float minTime;
		private float maxTime;
		private float currentTime;

		// Constructor
		public MessedUpLine(Transform newTrans, float newMinWidth, float newMaxWidth, float newExtents, float newMinTime, float newMaxTime) {

			lineTrans = newTrans;
			minWidth = newMinWidth;
			maxWidth = newMaxWidth;
			xExtents = newExtents;
			minTime = newMinTime;
			maxTime = newMaxTime;

			NewLocation();

		}

		// Getter/Setter
		public Transform LineTrans { 
			get { return lineTrans; } 
			set { lineTrans = value; }
		}

		// Called by main object update
		public void Update() {

			currentTime -= Time.deltaTime;

			if(currentTime <= 0) {
				// Change location!
				NewLocation();
			}

		}

		private void NewLocation() {
			currentTime = Random.Range(minTime, maxTime);
			
			// Integer Range excludes 3, so each relocation hides the line one time in three.
			int rand = Random.Range(0, 3);
			
			// Adjust
			if(rand == 0) {
				lineTrans.gameObject.SetActive(false);
			} else {
				lineTrans.gameObject.SetActive(true);
				
				lineTrans.position = new Vector3(Random.Range(-xExtents, xExtents), 9, -2);
				lineTrans.localScale = new Vector3(Random.Range(minWidth, maxWidth), 30, 1);
			}
		}
	}

	#endregion
}
