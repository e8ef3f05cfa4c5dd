using UnityEngine;
using System.Collections;

/// <summary>
/// A physical item the level puts back when the player respawns. It registers itself with the
/// LevelManager as a PhysicalItem, so LevelManager.DoReset returns it to the place, rotation and
/// active state it had at Start (stopping it if it has a Rigidbody), then calls ExternalReset so scripts on the object (a
/// FloorCrumbleTrigger, for one) can reset their own state.
/// </summary>
public class ResetableObject : MonoBehaviour
{
	public System.Action ExternalReset;

	private Vector3 startPosition;
	private Quaternion startRotation;
	private bool startActive;

	void Start()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		startActive = gameObject.activeSelf;

		// Without a LevelManager in the scene nothing resets this object.
		GameObject levelManager = GameObject.FindGameObjectWithTag("LevelManager");
		if (levelManager)
		{
			levelManager.GetComponent<LevelManager>().AddToList(gameObject, LevelManager.ResetType.PhysicalItem);
		}
	}

	public void DoReset()
	{
		transform.position = startPosition;
		transform.rotation = startRotation;
		if (rigidbody)
		{
			rigidbody.velocity = Vector3.zero;
		}
		gameObject.SetActive(startActive);

		if (ExternalReset != null)
		{
			ExternalReset();
		}
	}
}
