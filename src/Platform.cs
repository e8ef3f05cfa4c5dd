/*
 * Tracks players touching a platform with per-player countdowns that the Player setter renews and
 * FixedUpdate decrements, dropping a player after two physics steps without renewal. First contact
 * stores the player's vertical velocity, which NewPlayerCheck returns once before reporting zero.
 */
using UnityEngine;
using System.Collections.Generic;


public class Platform : MonoBehaviour {
	private Transform myTransform;
	public bool newPlayerOnPlatformThisFrame;
	public float newPlayerYVelocity;
	public List<PlayerController> players = new List<PlayerController>();
	public List<int> tickers = new List<int>();
	public bool keepHorizontal = true;
	
	void Awake() {
		this.myTransform = this.transform;
	}
	
	void FixedUpdate () {
		if(myTransform.parent != null && keepHorizontal) {
			myTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
		
		if(tickers.Count > 0) {
			for(int i = 0; i < tickers.Count; i++) {
				tickers[i]--;
				if(tickers[i] == 0) {
					players.RemoveAt(i);
					tickers.RemoveAt(i);
					// Step back so the entry that shifted into slot i is still decremented this
					// step.
					i--;
				}
			}
		}
	}
	
	public PlayerController Player {
		set {
			for(int i = 0; i < players.Count; i++) {
				if(players[i] == value) {
					// A known player only gets its countdown renewed, so the velocity and flag are
					// set on first contact alone.
					tickers[i] = 2;
					return;
				}
			}
			players.Add(value);
			tickers.Add(2);
			newPlayerOnPlatformThisFrame = true;
			newPlayerYVelocity = value.characterMovement.velocity.y;
		}
	}
	
	public float NewPlayerCheck() {
		if(newPlayerOnPlatformThisFrame) {
			newPlayerOnPlatformThisFrame = false;
			return newPlayerYVelocity;
		}
		return 0f;
	}
}
