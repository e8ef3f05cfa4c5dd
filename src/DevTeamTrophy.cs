/*
 * When the player is in range and presses interact, sends this object's name to the "Trophy"
 * DevManager.
 */
using UnityEngine;

public class DevTeamTrophy : MonoBehaviour
{
    DevManager devManager;

    bool inTrigger;

    void Awake()
    {
        devManager = GameObject.Find("Trophy").GetComponent<DevManager>();
    }

    void Update()
    {
        if(inTrigger && GameInputManager.InteractInput)
        {
            // The GameObject's name must match one of DevManager's case labels, or the press does
            // nothing.
            devManager.NarrativeComplete(this.name);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            inTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player")
        {
            inTrigger = false;
        }
    }
}
