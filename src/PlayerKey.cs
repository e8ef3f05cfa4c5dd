/*
 * Tracks the key the player holds and makes a copy of its sprite follow the player. HasKey stores
 * the key and clones its "Sprite" child; ReturnKey destroys the clone and clears both fields
 * through HasKey(null). FixedUpdate then pulls the clone toward the collider centre on each
 * physics step. Start must have cached the PlayerController first, because the horizontal pull
 * reads its run speed.
 */
using UnityEngine;

public class PlayerKey : MonoBehaviour
{
	GameObject key = null;
	public GameObject Key{get{return key;}}

	GameObject playersKey = null;
	PlayerController controller;
	
	void Start()
	{	
		controller = GetComponent<PlayerController>();
	}

	void FixedUpdate()
	{
		if(playersKey)
		{
			//Smoothly pull transform towards player
			Vector3 difference = (collider.bounds.center - playersKey.transform.position);
			
			// A clone more than 30 units away jumps straight to the player instead of being
			// dragged across the level.
			if(difference.magnitude > 30f)
				playersKey.transform.position = collider.bounds.center;
			
			//Horizontal
			if(Mathf.Abs(difference.x) > 1f)
			{
				// A gap of 1 unit gives a modifier of 0 and a gap of 6 or more gives 1, so the
				// clone moves at up to twice run speed. For example, a gap of 3.5 gives 0.5, which
				// is exactly run speed. Z is pinned to 0.05.
				float speedModifier = Mathf.InverseLerp(1f,6f, Mathf.Abs(difference.x));
				
				if(collider.bounds.center.x > playersKey.transform.position.x )
				{
					playersKey.transform.position = new Vector3(playersKey.transform.position.x + (controller.characterMovement.runSpeed * Time.fixedDeltaTime * (speedModifier * 2f)), playersKey.transform.position.y, 0.05f);
				}
				else
				{
					playersKey.transform.position = new Vector3(playersKey.transform.position.x - (controller.characterMovement.runSpeed * Time.fixedDeltaTime * (speedModifier * 2f)), playersKey.transform.position.y, 0.05f);
				}
			}
			
			//Vertical
			if(Mathf.Abs(collider.bounds.center.y - playersKey.transform.position.y) > 0.1f)
			{
				// A vertical gap of 0.25 or less moves at 1 unit per second, and a gap of 5 or
				// more moves at 10.
				float speedModifier = Mathf.InverseLerp(0.25f,5f, Mathf.Abs(difference.y));
				float verticalSpeed = Mathf.Lerp(1f,10, speedModifier);
				
				if(collider.bounds.center.y > playersKey.transform.position.y)
				{
					playersKey.transform.position = new Vector3(playersKey.transform.position.x, playersKey.transform.position.y + (verticalSpeed) * Time.fixedDeltaTime , 0.05f);
				}
				else
				{
					playersKey.transform.position = new Vector3(playersKey.transform.position.x, playersKey.transform.position.y - (verticalSpeed) * Time.fixedDeltaTime , 0.05f);
				}
			}
		}
	}

	public void HasKey(GameObject newKey)
	{
		key = newKey;

		if(key != null)
		{
			GameObject spriteObj = newKey.transform.FindChild("Sprite").gameObject;
			playersKey = Instantiate(spriteObj,spriteObj.transform.position, spriteObj.transform.rotation) as GameObject;			
			playersKey.GetComponent<tk2dSpriteAnimator>().Play();
		}
		else
		{
			playersKey = null;
		}
	}

	public bool GotKey()
	{
		if(key)
			return true;
		else
			return false;
	}

	public void ReturnKey()
	{
		if(key)
		{
			if(playersKey)
				Destroy(playersKey);
				
			HasKey(null);
		}
	}
	
	public GameObject KeySprite{get{return playersKey;}}
}
