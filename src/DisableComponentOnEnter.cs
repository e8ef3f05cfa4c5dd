/*
 * Sets the named MonoBehaviour on targetObject to the enable flag when the player enters; it can
 * enable components as well as disable them.
 */
using UnityEngine;

public class DisableComponentOnEnter : MonoBehaviour
{
	public bool enable;
	
	public GameObject targetObject;
	public string componentName;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			Debug.Log("Disabling");
			MonoBehaviour comment = targetObject.GetComponent(componentName) as MonoBehaviour;
			comment.enabled = enable;
		}
	}
}
