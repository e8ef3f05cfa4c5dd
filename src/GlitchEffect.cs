/*
 * Drives a glitch shader on this object's own renderer. While the player is inside its trigger, it
 * also shakes the main camera and loops a distortion sound. Each time the object is about to
 * render, three timers advance by deltaTime scaled by intensity. When a timer passes its random
 * threshold, the matching shader value is rerolled and a new threshold is drawn. An intensity of
 * zero freezes all three timers and keeps displace at zero.
 */
using UnityEngine;

public class GlitchEffect : MonoBehaviour {
	
	private Material myMat;
	public Texture2D displacementMap;
	private float glitchup;
	private float glitchupTime = 0.05f;
	private float glitchdown;
	private float glitchdownTime = 0.05f;
	private float flicker;
	private float flickerTime = 0.5f;
	public float intensity;
	
	private Cam camScript;
	
	/// <summary>
	/// The value -1 means no loop index is held. Each enter deletes the previous index before
	/// storing the new one, so only one is ever kept.
	/// </summary>
	private int loopingAudioIndex = -1;
	
	void Start() {
		camScript = Camera.main.GetComponent<Cam>();
		myMat = renderer.material;
	}
	
	void OnDisable() {
		LevelAudioManager.Delete(loopingAudioIndex);
		loopingAudioIndex = -1;
		if(camScript) {
			camScript.StopShake();
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.tag == "Player") {
			camScript.ShakeCameraPermanent(new Vector3(Random.Range(0.1f,0.2f), Random.Range(0.1f,0.2f)), 0.02f);
			LevelAudioManager.Delete(loopingAudioIndex);
			loopingAudioIndex = LevelAudioManager.PlayLoop("Distortion");
		}
	}
	
	void OnTriggerExit(Collider other) {
		if(other.tag == "Player") {
			camScript.StopShake();
			LevelAudioManager.Delete(loopingAudioIndex);
			loopingAudioIndex = -1;
		}
	}
	
	void OnWillRenderObject() {
		myMat.SetFloat("_Intensity", intensity);
		myMat.SetTexture("_DispTex", displacementMap);
		glitchup += Time.deltaTime * intensity;
		glitchdown += Time.deltaTime * intensity;
		flicker += Time.deltaTime * intensity;
		
		if(flicker > flickerTime) {
			myMat.SetFloat("filterRadius", Random.Range(-3f,3f) * intensity);
			flicker = 0;
			flickerTime = Random.value;
		}
		
		if(glitchup > glitchupTime) {
			if(Random.value < 0.1f*intensity) {
				myMat.SetFloat("flip_up", Random.Range(0f,1f) * intensity);
			}
			else {
				myMat.SetFloat("flip_up", 0);
			}
			glitchup = 0f;
			// The new threshold falls between 0 and 0.1 units of intensity-scaled time. At
			// intensity 1, flip_up is therefore rerolled at least ten times a second.
			glitchupTime = Random.value / 10f ;
		}
		
		if(glitchdown > glitchdownTime) {
			if(Random.value < 0.1f*intensity) {
				myMat.SetFloat("flip_down", 1 - Random.Range(0f,1f) * intensity);
			}
			else {
				myMat.SetFloat("flip_down", 1);
			}
			glitchdown = 0f;
			glitchdownTime = Random.value / 10f ;
		}
		
		// At intensity 1 this gives a 5% chance per render of a displace spike with a matching
		// scale shrink.
		if (Random.value < 0.05*intensity) {
			myMat.SetFloat("displace", Random.value*intensity);
			myMat.SetFloat ("scale", 1 - Random.value*intensity);
		} else 
			myMat.SetFloat("displace", 0);
	}
}
