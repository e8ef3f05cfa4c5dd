/*
 * Hosts the whack-a-mushroom minigame. When the player stands in the trigger and presses interact,
 * it locks the player, starts a fade, switches to its child camera and ducks every mushroom. A
 * 30-second countdown then runs in Update, showing a banner each time the rounded seconds change.
 * At zero it restores the main camera and player control. Mushrooms report hits through
 * MushroomGotWhacked, which adds to the score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WhackAMushroomManager : MonoBehaviour {
	
	private List<WhackAMushroom> mushrooms = new List<WhackAMushroom>();
	
	private bool whackingStarted;
	private bool canPlayerInteract = true;
	private bool inTrigger;
	
	private float timer;
	private int score;
	
	private PlayerController playerController;
	
	public tk2dSpriteAnimator button;
	
	private Camera mushroomCam;
	private Camera mainCam;
	
	void Start() {
		mainCam = Camera.main;
		mushroomCam = GetComponentInChildren<Camera>();
		
		button.renderer.enabled = false;
		button.transform.localPosition = Vector3.up * 2;
		button.Play(GameInputManager.GetButtonName("Interact", true));
		
		playerController = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
		
		ResetTimerAndScore();
		
		WhackAMushroom[] trueMushrooms = GetComponentsInChildren<WhackAMushroom>();
		for(int i = 0; i < trueMushrooms.Length; i++) {
			mushrooms.Add(trueMushrooms[i]);
			// Each child receives its list index as its id, so ids match list positions.
			mushrooms[i].SetManager(this, i);
		}
	}
	
	void Update() {
		if(GameStats.stats.Paused) {
			return;
		}
		if(inTrigger && canPlayerInteract && !whackingStarted) {
			button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0, 0.5f), new Vector3[] { Vector3.up * 2 })[0];
			if(GameInputManager.InteractInput) {
				StartCoroutine(StartWhacking());
			}
		}
		
		if(!whackingStarted)
			return;
		
		// Comparing rounded seconds before and after the tick fires the banner once per
		// whole-second change; for example, 29.6 to 29.4 goes from 30 to 29.
		string prevTime = Mathf.RoundToInt(timer).ToString();
		timer -= Time.deltaTime;
		
		if(prevTime != Mathf.RoundToInt(timer).ToString()) {
			GameStats.stats.UI.BannerIn("Time Remaining: " + Mathf.RoundToInt(timer).ToString(), string.Empty, string.Empty, string.Empty);
		}
		if(timer <= 0)
			StopWhacking();
	}
	
	public void MushroomGotWhacked(int scoreChange) {
		score += scoreChange;
	}
	
	IEnumerator StartWhacking() {
		ResetTimerAndScore();
		playerController.PlayerLocked = true;
		playerController.ChangeAnimation("idle");
		FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOutIn,2.0f);
		// The camera swap happens one second into the two-second fade.
		yield return new WaitForSeconds(1);
		mainCam.enabled = false;
		mushroomCam.enabled = true;
		whackingStarted = true;
		for(int i = 0; i < mushrooms.Count; i++) {
			mushrooms[i].Duck();
		}
	}
	
	private void StopWhacking() {
		whackingStarted = false;
		mainCam.enabled = true;
		mushroomCam.enabled = false;
		playerController.PlayerLocked = false;
	}
	
	private void ResetTimerAndScore() {
		timer = 30;
		score = 0;
	}
	
	private void OnTriggerEnter(Collider other) {
		if(other.tag == "Player") {
			inTrigger = true;
			button.renderer.enabled = true;
		}
	}
	
	private void OnTriggerExit(Collider other) {
		if(other.tag == "Player") {
			inTrigger = false;
			button.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// The prompt's visibility only changes while the player is in the trigger; outside it, only
	/// the flag is updated.
	/// </summary>
	private void InteractChange(bool canInteract) {
		canPlayerInteract = canInteract;
		
		if(inTrigger) {
			button.renderer.enabled = canInteract ? true : false;
		}
	}
	
	/// <summary>
	/// Replays the prompt animation so that it matches whatever GetButtonName now returns for
	/// Interact.
	/// </summary>
	private void DisplayedInputChanged()
	{
		button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true));
	}
}
