/*
 * Sets the particle system's start rotation to match the parent's tilt from world up, once in
 * Awake or every frame when eachUpdate is set, and also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticlesFaceForward : MonoBehaviour {

    public bool eachUpdate = false;

    void Awake() {
        float angleBetween = Vector3.Angle(Vector3.up, transform.parent.up);

        // Vector3.Angle gives 0 to 180 degrees with no sign, so the parent's z angle picks it:
        // above 180 gives a positive rotation, otherwise negative; e.g. z 30 gives -30 degrees,
        // converted to radians.
        if (transform.parent.eulerAngles.z % 360 > 180) {
            particleSystem.startRotation = Mathf.Deg2Rad * angleBetween;
        } else {
            particleSystem.startRotation = Mathf.Deg2Rad * -angleBetween;
        }

        if(!eachUpdate) {
            // Disabling the component stops Update, which leaves the value set here.
            enabled = false;
        }
    }

	// Update is called once per frame
	void Update () {
        float angleBetween = Vector3.Angle(Vector3.up, transform.parent.up);

        if (transform.parent.eulerAngles.z % 360 > 180) {
            particleSystem.startRotation = Mathf.Deg2Rad * angleBetween;
        } else {
            particleSystem.startRotation = Mathf.Deg2Rad * -angleBetween;
        }
	}
}
