/*
 * A play pad under a CloneRecordTrigger parent. While the player is inside it and the record is
 * not Empty, it shows an Interact prompt placed above the pad in UI space. CloneButtonPressed
 * raises Interacted and forwards the press to the record's PlayPadPressed, at most once per
 * allowPlayDelay second. Switch animations requested before Start are stored and played once the
 * switch sprite is found.
 */
using UnityEngine;

public class ClonePlayTrigger : MonoBehaviour {

    private CloneRecordTrigger myCloneRecord;

    public event System.Action<GameObject> Interacted;
    
    private tk2dSpriteAnimator switchSprite;
    private tk2dSpriteAnimator button;

    private Transform myTransform;
    private bool canPlayerInteract = true;
	private bool displayButton = false;
	private float allowPlayDelay = 1f;
	private float nextAllowPlayTime;
    private string initialClip = string.Empty;

    private PlayerMechanics player;

	// Use this for initialization
	void Start () {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMechanics>();
        player.GetComponent<PlayerController>().CanInteractChange += InteractChange;

        // Requires the parent object to carry a CloneRecordTrigger.
        myCloneRecord = transform.parent.GetComponent<CloneRecordTrigger>();

        switchSprite = transform.FindChild("CloneMachineSprites/CapsuleSwitch").GetComponent<tk2dSpriteAnimator>();

        button = transform.FindChild("CloneMachineSprites/Button").GetComponent<tk2dSpriteAnimator>();
        // Plays a clip that AnimateSwitch stored before the switch sprite was found.
        if (initialClip != string.Empty) {
            AnimateSwitch(initialClip);
        }
        // The prompt starts hidden and parked at local up * 2. Its label follows the current input
        // display and is refreshed whenever that display changes.
        if (button) {
            button.Sprite.color = Color.clear;
            button.transform.localPosition = Vector3.up * 2;
            button.Play(GameInputManager.GetButtonName("Interact", true));
            GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
            DisplayedInputChanged();
        }

        myTransform = transform;
    }
	
	// Update is called once per frame
	void Update () {
        // With an Empty record, the prompt keeps whatever state it already has.
        if(myCloneRecord.CurrentState == CloneRecordTrigger.CloneStates.Empty) {
            return;
        }

        if (button) {
            // Shown only when the player is inside, able to interact and past the cooldown;
            // otherwise it is hidden and parked.
            if (displayButton && canPlayerInteract && Time.time >= nextAllowPlayTime) {
                button.Sprite.color = Color.white;
                button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(myTransform, new Vector2(0, 0.5f), Vector3.up * 2)[0];
            }
            else {
                button.Sprite.color = Color.clear;
                button.transform.localPosition = Vector3.up * 2;
            }
        }
	}

    public void CloneButtonPressed() {
        // For example, a press accepted at time 10 blocks further presses until time 11.
        if (Time.time >= nextAllowPlayTime) {
            if (Interacted != null) {
                Interacted(gameObject);
            }
            myCloneRecord.PlayPadPressed();
            nextAllowPlayTime = Time.time + allowPlayDelay;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            // The player is given this pad even when the record is Empty; only the prompt depends
            // on the record's state.
            player.SetClonePlayTrigger = this;
			if (myCloneRecord.CurrentState != CloneRecordTrigger.CloneStates.Empty) {
				displayButton = true;
                if (button) {
                    button.Sprite.color = Color.white;
                }
			}
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            ExitedTrigger();
        }
    }

    public void ExitedTrigger() {
        // Clears the player's pad reference and hides the prompt, the reverse of OnTriggerEnter.
        player.SetClonePlayTrigger = null;
        displayButton = false;
        if (button) {
            button.Sprite.color = Color.clear;
            button.transform.localPosition = Vector3.up * 2;
        }
    }

    public void AnimateSwitch(string clip) {
		if (switchSprite) {
			switchSprite.Play (clip);
        }
        else {
            initialClip = clip;
        }
    }

    private void InteractChange(bool canInteract) {
        canPlayerInteract = canInteract;
    }

    private void DisplayedInputChanged() {
        button.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Interact", true));
    }

    private void OnDestroy() {
        // Removes the display-change handler that Start registered.
        GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
    }
}
