/*
 * Logs trigger enters and exits and keeps the rigidbody awake so they keep firing.
 */
using UnityEngine;

public class CollisionDebug : MonoBehaviour
{
    void Update()
    {
        // A sleeping rigidbody may stop raising trigger events, so it is woken every frame.
        rigidbody.WakeUp();
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("ENTERED");
    }

    void OnTriggerExit(Collider other)
    {
        Debug.Log("EXIT");
    }
}
