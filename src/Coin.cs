/*
 * Handles a collectible coin that hides itself if the save already lists it as collected. When a
 * player or clone touches it, it plays a sound, adds the coin to the UI and the stats, and runs
 * Collect. Collect dips the coin, lifts it and then hides it. ResetCoin restores it after a delay.
 * Dispensed coins ride a parent rigidbody, so their motion works in local space and the parent's
 * physics is frozen and restored around it.
 */
using UnityEngine; 
using System.Collections;
 
public class Coin : MonoBehaviour 
{
	private Transform player;
	private string coinName;
	private Vector3 startPosition;
	private Vector3 startVelocity;
	
	public Transform myTransform;
	public GameObject particle;
	public bool dispensedCoin;
	
	protected virtual void Start()
	{
		myTransform = gameObject.transform;
		
		if (dispensedCoin)
		{
			coinName = gameObject.name;
			startVelocity = myTransform.parent.rigidbody.velocity;
			startPosition = myTransform.parent.position;
		}
		else
		{	
			// Placed coins are keyed by level, object name and position, so identically named
			// coins in different spots are saved separately.
			coinName = Application.loadedLevelName+","+gameObject.name+","+myTransform.position.x+","+myTransform.position.y+","+myTransform.position.z;
			startPosition = myTransform.position;
		}
		
		BeginAnim();
		
		// Coins already collected stay in the scene but are hidden and not collidable.
		if (GameStats.stats.save.CheckIfCollected(coinName))
		{
			Active = false;
		}
	}
	
	protected virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Clone")
		{
			LevelAudioManager.Play("Coin");
			GameStats.stats.UI.AddCoin();
			GameStats.stats.PickedUpCoin(this);
			// Started by name so Reset can stop it with StopCoroutine("Collect").
			StartCoroutine("Collect");
		}
	}
	
	IEnumerator Collect()
	{
		if (dispensedCoin)
		{
			myTransform.parent.rigidbody.useGravity = false;
			myTransform.parent.rigidbody.isKinematic = true;
			myTransform.parent.collider.enabled = false;
		}

		collider.enabled = false;
		// Moves one unit toward the camera so the coin draws in front while it animates.
		myTransform.Translate(new Vector3(0, 0 , -1));
		Vector3 targetPos1 = Vector3.zero;
		Vector3 targetPos2 = Vector3.zero;
		if (dispensedCoin)
		{
			targetPos1 = myTransform.localPosition + new Vector3(0, -0.5f, 0);
			targetPos2 = myTransform.localPosition + new Vector3(0, 2, 0);
		}
		else
		{
			targetPos1 = myTransform.position + new Vector3(0, -0.5f, 0);
			targetPos2 = myTransform.position + new Vector3(0, 2, 0);
		}
		
		// At 30 units/s, the 0.5 dip takes about a sixtieth of a second and the 2.5 rise to 2
		// above the start takes about 0.08 s.
		yield return new WaitForSeconds(0.1f);
		if (dispensedCoin)
		{
			while (myTransform.localPosition != targetPos1)
			{
				myTransform.localPosition = Vector3.MoveTowards(myTransform.localPosition, targetPos1, 30*Time.deltaTime);
				yield return false;
			}
		}
		else
		{
			while (myTransform.position != targetPos1)
			{
				myTransform.position = Vector3.MoveTowards(myTransform.position, targetPos1, 30*Time.deltaTime);
				yield return false;
			}
		}
		
		if (dispensedCoin)
		{
			while (myTransform.localPosition != targetPos2)
			{
				myTransform.localPosition = Vector3.MoveTowards(myTransform.localPosition, targetPos2, 30*Time.deltaTime);
				yield return false;
			}
		}
		else
		{
			while (myTransform.position != targetPos2)
			{
				myTransform.position = Vector3.MoveTowards(myTransform.position, targetPos2, 30*Time.deltaTime);
				yield return false;
			}
		}

		tk2dSpriteAnimator spriteAnim = GetComponentInChildren<tk2dSpriteAnimator>();
		// When GenInt is 3 a particle replaces the collect animation; otherwise the sprite
		// animator plays it if one exists.
		if (spriteAnim && GameStats.stats.GenInt == 3)
		{
			if (particle)
                Instantiate(particle, myTransform.position, Quaternion.identity);
		}
		else if (spriteAnim)
		{
			spriteAnim.Play("CoinCollect");
    		yield return new WaitForSeconds(0.5f);
		}
		
		Active = false;
	}
	
	IEnumerator Reset()
	{
		// The 0.9 s wait runs before Collect is stopped, so a collect still in progress can finish
		// or is cut off at this point.
		yield return new WaitForSeconds(0.9f);
		StopCoroutine("Collect");
		Active = true;
		if (dispensedCoin)
		{
			Transform parent = myTransform.parent;
			parent.rigidbody.useGravity = true;
			parent.rigidbody.isKinematic = false;
			parent.collider.enabled = true;
			parent.rigidbody.velocity = startVelocity;
			parent.position = startPosition;
			myTransform.localPosition = Vector3.zero;
		}
		else
		{
			myTransform.position = startPosition;
		}
		collider.enabled = true;
		BeginAnim();
	}
	
	public void ResetCoin()
	{
		StartCoroutine("Reset");
	}
	
	/// <summary>
	/// Hides the coin by switching off its collider and the first renderer found on it or its
	/// children.
	/// </summary>
	bool Active
	{
		set
		{
			collider.enabled = value;
			GetComponentInChildren<Renderer>().enabled = value;
		}
	}	
	
	public void BeginAnim()
	{
		// The integer Random.Range excludes its upper bound, so this picks one of Coin1, Coin2 or
		// Coin3.
		int i = Random.Range(1, 4);
		tk2dSpriteAnimator anim = GetComponentInChildren<tk2dSpriteAnimator>();
		if (anim)
			anim.Play("Coin" + i);
	}
	
	public virtual string GetName { get { return coinName; } }
}
