/*
 * Shifts one object per listed tag by the matching offsetY vector while a Player is inside this
 * trigger, adding it on enter and subtracting it on exit. tags and offsetY are paired by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxOffset : MonoBehaviour {

    public List<string> tags;
    public List<Vector3> offsetY;

    void OnTriggerEnter (Collider other) {
        if (other.tag == "Player") {
            for (int i = 0; i < tags.Count; i++) {
                // FindGameObjectWithTag returns a single object, so only one object per tag is
                // moved.
                GameObject.FindGameObjectWithTag (tags[i]).transform.position += offsetY[i];
            }
        }
    }

    void OnTriggerExit (Collider other) {
        if (other.tag == "Player") {
            for (int i = 0; i < tags.Count; i++) {
                GameObject.FindGameObjectWithTag (tags[i]).transform.position -= offsetY[i];
            }
        }
    }
}
