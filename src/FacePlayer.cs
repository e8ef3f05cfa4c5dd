/*
 * Turns this object toward the Player-tagged object each frame and flips its sprite vertically
 * when it faces left.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour 
{
	private Transform myTransform;
	private Transform playerTrans;
	private tk2dSprite mySprite;

	void Start()
	{
		myTransform = transform;
		mySprite = GetComponent<tk2dSprite>();

		playerTrans = GameObject.FindGameObjectWithTag("Player").transform;
	}

	void Update()
	{
		if (playerTrans)
		{
			myTransform.LookAt2D(playerTrans.position);

			if (mySprite)
			{
                // Between 90 and 270 degrees the sprite's local up points downward, so FlipY keeps
                // it upright.
                if ((myTransform.rotation.eulerAngles.z > 90 && myTransform.rotation.eulerAngles.z < 270) ||
                    (myTransform.rotation.eulerAngles.z < -90 && myTransform.rotation.eulerAngles.z > -270))
                {
                    mySprite.FlipY = true;
                }
                else
                {
                    mySprite.FlipY = false;
                }
			}
		}
	}
}
