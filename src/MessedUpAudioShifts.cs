/*
 * Makes this object's sound louder and clearer as the player nears its x position, scaled by the
 * SFX volume setting.
 */
using UnityEngine; using System.Collections; 

public class MessedUpAudioShifts : MonoBehaviour 
{
	AudioSource myAudio;
	AudioReverbFilter reverb;
	float myX;
	float lerp;
	Transform playerTrans;

	void Start () 
	{
		myX = transform.position.x;
		GameObject thePlayer = GameObject.FindGameObjectWithTag ("Player");
		playerTrans = thePlayer.transform;
		reverb = GetComponent <AudioReverbFilter> ();
		myAudio = GetComponent <AudioSource> ();
        myAudio.volume = GameStats.stats.SFXVolume;
	}

	void Update ()
	{
		// lerp is 1 at zero distance and 0 at 65 or more; at 32.5 it is 0.5, giving a volume of
		// 0.85 times SFXVolume and a roomHF of -2900.
		lerp = Mathf.InverseLerp (65f, 0f, Mathf.Abs (myX - playerTrans.position.x));
		myAudio.volume = (0.7f + (lerp * 0.3f)) * GameStats.stats.SFXVolume;
		reverb.roomHF = Mathf.Lerp (-5800f, 0f, lerp);
	}
}
