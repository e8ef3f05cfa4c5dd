/*
 * When the player enters this trigger, applies the locks chosen in the inspector to that player's
 * PlayerController: locking the script, locking input with the lockInput value, and locking to
 * land.
 */
using UnityEngine;

public class LockPlayer : MonoBehaviour {

    [Tooltip("Locks the script for the player to prevent movement during a cinematic for example")]
    public bool lockPlayerScript;
    [Tooltip("Locks the potions directional input for cinematic player movement. Does NOT stop the player listening to shoot input")]
    public float lockInput;
    [Tooltip("If checked this box stops the player from listening to standard directional input")]
    public bool keepLockingInput;
    [Tooltip("Sets a direction the player becomes fozen at")]
    public bool lockToLand;

    PlayerController playerController;

    void OnTriggerEnter(Collider other)
    {
        // The controller is fetched again on each entry by the Player tag, so the locks always go
        // to whichever player touched the trigger.
        if(other.tag == "Player")
        {
            playerController = other.GetComponent<PlayerController>();
            LockPlayerElements();
        }
    }

    void LockPlayerElements()
    {
        LockPlayerScript();
        LockInput();
        LockToLand();
    }

    void LockPlayerScript()
    {
        if(lockPlayerScript)
        {
            playerController.PlayerLocked = true;
        }
    }

    void LockInput()
    {
        // A lockInput of zero or less leaves input alone; only positive values are passed on,
        // together with keepLockingInput.
        if(lockInput > 0)
        {
            playerController.LockInput(lockInput, keepLockingInput);
        }
    }

    void LockToLand()
    {
        if(lockToLand)
        {
            playerController.LockToLand = true;
        }
    }
}
