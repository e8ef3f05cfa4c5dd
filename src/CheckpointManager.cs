/*
 * Only logs a warning on Awake asking for this component's removal.
 */
using UnityEngine;

public class CheckpointManager : MonoBehaviour {

	
	void Awake ()
	{
		Debug.LogWarning("Remove the Checkpoint Manager Script", this.gameObject);	
	}
}
