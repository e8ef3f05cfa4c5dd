/*
 * A trigger zone that, while the player stands in it, matches input against Up Up Down Down Left
 * Right Left Right B A. Completing the sequence plays an animation, shakes the camera, plays a
 * sound, grants the achievement and destroys the object once the clip ends. If the achievement is
 * already earned, the object is destroyed at start.
 */
using UnityEngine;

public class KonamiCheatCode : MonoBehaviour
{
	private bool inTrigger;

	private int cheatCodeProgress;

	private Animation anim;

	private Cam cam;

	private bool canEnterCode = true;

	private void Start()
	{
		if (SteamAchievements.steamAchievements && SteamAchievements.steamAchievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_KONAMICODE))
		{
			Destroy(gameObject);
		}
		cam = Camera.main.GetComponent<Cam>();
		anim = GetComponentInChildren<Animation>();
	}

	private void Update()
	{
		if (inTrigger)
		{
			GetInput();
		}
	}

	private void GetInput()
	{
		if (!canEnterCode)
		{
			return;
		}
		string inputString = GameInputManager.GetInputString();
		// Even steps expect an input, and odd steps expect string.Empty, a frame with no input. A
		// held key therefore counts once, and each press must be released before the next one.
		switch (cheatCodeProgress)
		{
		case 0:
			ProgressCode("Up", inputString);
			break;
		case 1:
			ProgressCode(string.Empty, inputString);
			break;
		case 2:
			ProgressCode("Up", inputString);
			break;
		case 3:
			ProgressCode(string.Empty, inputString);
			break;
		case 4:
			ProgressCode("Down", inputString);
			break;
		case 5:
			ProgressCode(string.Empty, inputString);
			break;
		case 6:
			ProgressCode("Down", inputString);
			break;
		case 7:
			ProgressCode(string.Empty, inputString);
			break;
		case 8:
			ProgressCode("Left", inputString);
			break;
		case 9:
			ProgressCode(string.Empty, inputString);
			break;
		case 10:
			ProgressCode("Right", inputString);
			break;
		case 11:
			ProgressCode(string.Empty, inputString);
			break;
		case 12:
			ProgressCode("Left", inputString);
			break;
		case 13:
			ProgressCode(string.Empty, inputString);
			break;
		case 14:
			ProgressCode("Right", inputString);
			break;
		case 15:
			ProgressCode(string.Empty, inputString);
			break;
		case 16:
			ProgressCode("B", inputString);
			break;
		case 17:
			ProgressCode(string.Empty, inputString);
			break;
		case 18:
			ProgressCode("A", inputString);
			break;
		}
		// Matching A at step 18 moves progress to 19, the finished state. Clearing canEnterCode
		// stops further input while the delayed Destroy waits out the clip.
		if (cheatCodeProgress == 19)
		{
			anim.Play("KonamiCode");
			cam.ShakeCamera(new Vector3(0.125f, 0.125f, 0f), 1.2f, 0f, false, false);
			LevelAudioManager.Play("Temple Door Grind");
			canEnterCode = false;
			if (SteamAchievements.steamAchievements)
			{
				SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_KONAMICODE);
			}
			Destroy(gameObject, anim.clip.length);
		}
	}

	/// <summary>
	/// Advances on a match. It resets to 0 only when a step expects a real input and a different
	/// non-empty input arrives, so idle frames never reset progress and waiting steps ignore held
	/// keys.
	/// </summary>
	private void ProgressCode(string progressString, string buttonPressed)
	{
		if (buttonPressed == progressString)
		{
			cheatCodeProgress++;
		}
		else if (progressString != string.Empty && buttonPressed != string.Empty)
		{
			cheatCodeProgress = 0;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			inTrigger = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			inTrigger = false;
			// Leaving the zone discards partial progress.
			cheatCodeProgress = 0;
		}
	}
}
