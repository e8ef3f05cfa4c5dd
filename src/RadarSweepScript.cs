/*
 * Plays RadarEntityPulse on the Animation of any collider entering this trigger.
 */
using UnityEngine;

public class RadarSweepScript : MonoBehaviour {

	void OnTriggerEnter(Collider other){
		other.animation.Play("RadarEntityPulse");
	}
}
