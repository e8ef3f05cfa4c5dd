/*
 * Keeps this bone upright when its parent is mirrored. A negative parent x scale rotates it 180°
 * about z and zeroes its local y. Otherwise it resets the rotation and restores the y offset
 * recorded in Start.
 */
using UnityEngine;

public class RotateBoneBasedOnParentXScale : MonoBehaviour {
	private Transform myTransform;
	private Transform parent;
	private float yOffset;
	
	void Start () {
		myTransform = transform;
		parent = myTransform.parent;
		yOffset = myTransform.localPosition.y;
	}
	
	void Update () {
		if(parent.localScale.x < 0){
			myTransform.rotation = Quaternion.Euler(0, 0, 180);
			myTransform.localPosition = new Vector3(myTransform.localPosition.x, 0, myTransform.localPosition.z);
		}else{
			myTransform.rotation = Quaternion.Euler(0, 0, 0);
			myTransform.localPosition = new Vector3(myTransform.localPosition.x, yOffset, myTransform.localPosition.z);
		}
	}
}
