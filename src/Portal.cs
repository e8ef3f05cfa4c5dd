/*
 * Moves bullets, the player and clones that touch this trigger to the coupled portal, keeping
 * their height above this portal; moving the player also calls InstantPan on the main camera's Cam
 * component.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
	public Portal coupledPortal;

	private Cam cam;

	public bool enterFromLeft = true;

	/// <summary>
	/// Sets up camera reference, called on level startup
	/// </summary>
	void Start ()
	{
		cam = Camera.main.GetComponent<Cam>();
	}
	
	void Update () {
	
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Bullet" || other.tag == "Player" || other.tag == "Clone")
        {
            Transform theObject = other.transform;

            float verticalDifference = theObject.position.y - transform.position.y;

            // The one-unit sideways offset puts the object beside the exit portal rather than on
            // it; an object 2 units above this portal arrives 2 units above the exit.
            other.transform.position = coupledPortal.transform.position + (enterFromLeft ? Vector3.right : Vector3.left) + (Vector3.up * verticalDifference);

            if (other.tag == "Player")
            {
                cam.InstantPan();
            }
        }
    }
}
