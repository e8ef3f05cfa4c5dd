/*
 * Controls the OST volume from a trigger: TriggerFade fades it to silence when the player enters,
 * while LerpFade sets it between fadeMin and fadeMax by how far the player has crossed the box,
 * only while the player is inside.
 */
using UnityEngine;
using System.Collections;

public class FadeOST : MonoBehaviour {

	public enum FadeType {
		TriggerFade,
		LerpFade
	}

	private AudioSource OSTAudio;
	private Transform player;

	[Tooltip("Only related to LerpFade")]
	public bool TopToBottom;
	public float fadeMin;
	public float fadeMax;
	public float fadeDur;

	private float extent;

	public FadeType type;

	// Initialization
	void Start() {

		Debug.LogError("Lamplight Error: Stop using this script, use the rolloff on the AudioManager script instead", gameObject);

		GameObject ostFind = GameObject.FindGameObjectWithTag("OST");

		if(ostFind) {
			OSTAudio = ostFind.audio;
		}

		if(type == FadeType.LerpFade) {
			if(TopToBottom) {
				// Half the collider's local size along the chosen axis is the span either side of
				// the centre.
				extent = GetComponent<BoxCollider>().size.y / 2;
			} else {
				extent = GetComponent<BoxCollider>().size.x / 2;
			}
		}

	}

	// Update
	void Update() {

		if(type == FadeType.LerpFade && player) {

			float toLerp = 0f;

			if(TopToBottom) {
				// Vertical runs from top 0 to bottom 1, horizontal from left 0 to right 1; extent
				// 5 with the player 2.5 right of centre gives 0.75.
				toLerp = Mathf.InverseLerp(extent, -extent, player.position.y - transform.position.y);
			} else {
				toLerp = Mathf.InverseLerp(-extent, extent, player.position.x - transform.position.x);
			}

			OSTAudio.volume = GameStats.stats.MusicVolume * Mathf.Lerp(fadeMin, fadeMax, toLerp);

		}

	}

	// Player has entered collider
	void OnTriggerEnter(Collider other) {

		if(other.tag == "Player") {

			switch(type) {
				case FadeType.TriggerFade:
					StartCoroutine(FadeAudio(fadeDur));
					break;
				case FadeType.LerpFade:
					player = other.transform;
					break;
				default:
					break;
			}
		}

	}

	// Player has exited collider
	void OnTriggerExit(Collider other) {

		if(other.tag == "Player") {
			switch(type) {
				case FadeType.LerpFade:
					player = null;
					break;
				default:
					break;
			}
		}

	}

	#region Coroutines

	// Fades the audio clip based on the fade time
	private IEnumerator FadeAudio(float fadeTime) {

		float currentAudioLevel = OSTAudio.volume;

		// Gradually lower volume
		while(currentAudioLevel > 0) {
			// The drop per second is MusicVolume divided by fadeTime, so from full volume with
			// MusicVolume 1 and fadeTime 2 it reaches 0 in 2 seconds.
			currentAudioLevel -= GameStats.stats.MusicVolume * (Time.deltaTime / fadeTime);
			OSTAudio.volume = currentAudioLevel;
			yield return false;
		}

		yield break;

	}

	#endregion

}
