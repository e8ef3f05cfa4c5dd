/*
 * When a Player-tagged collider enters, passes height and resetDelay to the bin's NewReset.
 */
using UnityEngine;

public class RecycleBinReset : MonoBehaviour {

	public float height;
	public RecycleBinScript bin;
	public bool resetDelay;
	
	void OnTriggerEnter(Collider other) {
		if(other.tag == "Player"){
			bin.NewReset(height, resetDelay);
		}
	}
}
