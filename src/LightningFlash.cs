/*
 * Randomly flashes the camera background white with a shake and a sound, then restores the
 * original colour after a moment. This repeats until the player touches the trigger and the object
 * deactivates itself.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic;

public class LightningFlash : MonoBehaviour
{
	//Cam stuff
	Camera cam;
	Cam camScript;
	float originalR;
	float originalG;
	float originalB;
	int multiFlash;

	//Lightning Flash Control Variables
	public int delayTime = 3;
	public int maxDelay = 15;
	public int minDelay = 8;
	bool canFlash = true;
	float flashLength = 0.15f;

	// Use this for initialization
	void Awake ()
	{
		cam = Camera.main;
		camScript = cam.GetComponent<Cam> ();

		originalR = cam.backgroundColor.r;
		originalG = cam.backgroundColor.g;
		originalB = cam.backgroundColor.b;
	}

	void Update ()
	{
		// canFlash lets only one DelayLightning wait run at a time; it is set back to true after
		// each flash.
		if (canFlash)
		{
			StartCoroutine ("DelayLightning");
			canFlash = false;
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player")
		{
			gameObject.SetActive (false);
		}
	}

	// Controls the random delay between lightning flashes
	IEnumerator DelayLightning ()
	{
		yield return new WaitForSeconds(delayTime);

		// The integer Range excludes its upper bound, so this gives 1 to 4, and only 4 adds a
		// second flash half a second later: one flash in four is a double.
		multiFlash = UnityEngine.Random.Range (1, 5);
		Flash ();
		// With the defaults, the next gap is a whole number of seconds from 8 to 14.
		delayTime = UnityEngine.Random.Range (minDelay, maxDelay);
		canFlash = true;
	}

    // Controls the length time of the flash
	IEnumerator FlashLength ()
	{
		yield return new WaitForSeconds(flashLength);
		// Only the first flash lasts 0.15 seconds; every later one lasts 0.02 to 0.025 seconds.
		flashLength = UnityEngine.Random.Range (0.02f, 0.025f);
		ResetColour ();
	}

    // flash control
	void Flash ()
	{
		cam.backgroundColor = Color.white;
		camScript.ShakeCamera (new Vector3 (0.1f, 0.1f, 0f), 0.75f, 0.05f, false, true);
		StartCoroutine ("FlashLength");
        LevelAudioManager.Play("Robot Guard Shoot FX", cam.transform.position);

        if (multiFlash == 4)
		{
			StartCoroutine ("FlashAgain");
			multiFlash = 0;
		}
	}

	IEnumerator FlashAgain ()
	{
		yield return new WaitForSeconds (0.5f);
		cam.backgroundColor = Color.white;
		camScript.ShakeCamera (new Vector3 (0.1f, 0.1f, 0f), 0.75f, 0.05f, false, true);
		StartCoroutine ("FlashLength");
        LevelAudioManager.Play("Robot Guard Shoot FX", cam.transform.position);
    }

	// Reset Colour
	void ResetColour ()
	{
	 	// Restores the stored red, green and blue with alpha set to 0.3.
	 	cam.backgroundColor = new Color(originalR, originalG, originalB, 0.3f);
	}
}
