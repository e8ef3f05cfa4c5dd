/*
 * Makes a floor piece fall once Crumble is called, speeding up toward a cap each frame, then
 * deactivates it after a delay; Reset stops the falling and the pending deactivation.
 */
using UnityEngine;
using System.Collections;

public class FloorCrumble : MonoBehaviour {

	bool crumble = false;
	Transform myTransform;
	float maxSpeed, destroyTime, acceleration;
	float fallSpeed = 0.0f;

	// Use this for initialization
	void Start () {
		myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		if(crumble)
		{
			MoveSprite();
			StartCoroutine("DestroyObject");
		}
	}


	void MoveSprite()
	{
		if(fallSpeed< maxSpeed)
		{
			// Speed can pass maxSpeed for one frame before the next call clamps it.
			fallSpeed+= acceleration*Time.deltaTime;
		}else
			fallSpeed = maxSpeed;

		myTransform.Translate(Vector3.down*fallSpeed*Time.deltaTime);
	}

	IEnumerator DestroyObject()
	{
		yield return new WaitForSeconds(destroyTime);
		gameObject.SetActive(false);
	}

	public void Crumble(float max, float destroy, float maxAcc, float minAcc)
	{
		crumble = true;
		maxSpeed = max;
		destroyTime = destroy;
		// Each call draws a new acceleration between the two bounds.
		acceleration = Random.Range(minAcc, maxAcc);
		fallSpeed = 0.0f;
	}

	public void Reset()
	{
		crumble = false;
		StopCoroutine("DestroyObject");
	}
}
