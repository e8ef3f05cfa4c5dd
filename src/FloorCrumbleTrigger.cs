/*
 * Crumbles a set of floor pieces once when the player enters this trigger and plays a falling
 * sound at their average position. It restores the pieces when an attached ResetableObject raises
 * its external reset.
 */
using UnityEngine;

public class FloorCrumbleTrigger : MonoBehaviour
{
    public FloorCrumble[] crumbleList;
    public float maxSpeed;
    public float destroyTime;
    public float maxAcceleration;
    public float minAcceleration;

    [HideInInspector]
    public bool playAudio = true;

    FloorCrumble crumbleScript;
    bool crumbled = false;

    void Awake()
    {
        // Replaces any inspector list with every FloorCrumble under this object's parent.
        crumbleList = this.transform.parent.GetComponentsInChildren<FloorCrumble>();
        ApplyResetToDelegate();
    }

    void ApplyResetToDelegate()
    {
        ResetableObject ro = this.GetComponent<ResetableObject>();
        if (ro)
        {
            ro.ExternalReset += this.Reset;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // crumbled makes this fire once until Reset. The length check also keeps the average below
        // from dividing by zero.
        if (other.tag == "Player" && !crumbled && crumbleList.Length > 0)
        {
            Vector3 middlePosition = Vector3.zero;
            for (int i = 0; i < crumbleList.Length; i++)
            {
                crumbleList[i].Crumble(maxSpeed, destroyTime, maxAcceleration, minAcceleration);
                middlePosition += crumbleList[i].transform.position;
            }
            // This extract the middle of where the block will fall to play the sound.
            middlePosition = middlePosition / crumbleList.Length;
            if (playAudio)
            {
                // Integer Random.Range excludes 3, so this picks clip 1 or 2.
                LevelAudioManager.Play("Tiles Falling Apart " + UnityEngine.Random.Range(1, 3).ToString(), 20.0f, middlePosition);
            }
            crumbled = true;
        }
    }

    /// <summary>
    /// Hooked to ExternalReset in Awake; re-arms the trigger and resets each piece.
    /// </summary>
    void Reset()
    {
        crumbled = false;
        for (int i = 0; i < crumbleList.Length; i++)
        {
            crumbleList[i].Reset();
        }
    }
}
