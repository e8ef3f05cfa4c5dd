/*
 * Spawns the emitter prefab, unrotated, at any Player-tagged collider entering this trigger.
 */
using UnityEngine;

public class EmitOnHit : MonoBehaviour {

	public GameObject emitter;

	void OnTriggerEnter(Collider other) {

		if(other.tag == "Player") {

			Instantiate(emitter, other.transform.position, Quaternion.identity);

		}

	}

}
