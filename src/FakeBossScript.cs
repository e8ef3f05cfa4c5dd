using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A button prompt that always ends in failure: whatever happens calls AutoFail. It shows once, and
/// the second time it is enabled it plays its closing messages.
/// </summary>
public class FakeBossScript : MonoBehaviour {

	// Hardlink
	private tk2dSpriteAnimator playerSprite;

	public Animation helmetUI;
	private Animation endAnimation;

	// Attempt Variables
	private ButtonEvent currentEvent;
	private int attemptNumber;

	// Delegates
    public Action OnComplete;

	// Initialization
	void OnEnable() {

		// Initial Helmet Stuff
		if(attemptNumber == 0) {
			helmetUI.Play("HelmetUITopIn");
			endAnimation = animation;
		}

		NextEvent();
	}

	// Creates the next event
	private void NextEvent() {

		currentEvent = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();

		string[] possibleButtons = new string[3];
		// The same three buttons are used each time, but in a different order after the first
		// attempt.
		if(attemptNumber == 0) {
			possibleButtons[0] = "Interact";
			possibleButtons[1] = "Cache";
			possibleButtons[2] = "Cancel";
		} else {
			possibleButtons[0] = "Cache";
			possibleButtons[1] = "Cancel";
			possibleButtons[2] = "Interact";
		}

		// Setup ButtonEvent (HAHA HARD CODED)
		currentEvent.Setup(ButtonEvent.ButtonType.Multiple, 0, 0, 0, 0.5f, 3.5f, false, true, AutoFail, possibleButtons);

	}

	// Fades the fake boss out and destroys it
	private void AutoFail(int score, int goal) {

		// Alert Level Header
        if(OnComplete != null) {
            OnComplete();
        }

		// The first failure just hides the prompt. Enabling it again increments attemptNumber
		// through the else path.
		if(attemptNumber == 0) {
			attemptNumber++;
			gameObject.SetActive(false);
			return;
		}

		// UI
		StartCoroutine(UIOutDelay());

		// TEXT POPUP!

		UINotificationManager.NewNotification(UINotificationManager.NotificationType.FakeBoss, "Let the futility of your efforts soak in", string.Empty);

	}

	// UI Out and Destroy
	private IEnumerator UIOutDelay() {

		yield return new WaitForSeconds(1);

		helmetUI.Play("HelmetUITopOut");

		gameObject.SetActive(false);
	}
}
