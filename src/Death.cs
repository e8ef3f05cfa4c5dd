/*
 * Kills any player or clone that enters its trigger, and can play a saw or laser sound. For most
 * hazards, it first checks that the other collider really reaches inside this one's bounds. Laser
 * hazards also play on and off sounds when they are enabled or disabled near the player.
 */
using UnityEngine;

public class Death : MonoBehaviour
{
	private Vector3 pos;
	private Vector3 playerEdge;
	private Vector3 meEdge;
	private Transform myTrans;
	private Transform player;
	private float audioDistance;
	
	public enum deathSFXType
	{
		none,
		sawBlade,
		laser
	}
	public deathSFXType sFXType;
	
	
	void OnEnable()
	{
		if (sFXType == deathSFXType.laser)
		{
			if (myTrans == null)
			{
				myTrans = base.transform;
				player = GameObject.FindGameObjectWithTag("Player").transform;
				BoxCollider b = GetComponent<BoxCollider>();
				if (b)
				{
					// The hearing range is four times the scaled box diagonal, capped at 15; for
					// example, a 1×1 box scaled 2×0.5 gives √4.25 × 4 ≈ 8.2.
					audioDistance = Mathf.Min(15, Mathf.Sqrt(Mathf.Pow(b.size.x*myTrans.localScale.x, 2) + Mathf.Pow(b.size.y*myTrans.localScale.y, 2))*4);
				}
				else
				{
					audioDistance = 15;
				}
			}
			
			// The on sound plays only when the player is within the hearing range.
			if ((player.position - myTrans.position).sqrMagnitude < Mathf.Pow(audioDistance, 2) )
				LevelAudioManager.Play("Laser Turn On", audioDistance, myTrans.position);
		}
	}
	
	void OnDisable()
	{
		// Skipped while a level loads or outside play mode, when objects are disabled for
		// teardown.
		if (sFXType == deathSFXType.laser && Application.isPlaying && !Application.isLoadingLevel)
		{
			LevelAudioManager.Play("Laser Turn Off", audioDistance, myTrans.position);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Clone")
		{
			// Fireballs, AutoPlatforms2 objects and their children skip the overlap check.
			if (this.GetComponent<FireBallScript>() == null) 
			{
				if (this.GetComponent<AutoPlatforms2>() == null)
				{
					if (!(this.transform.parent && this.transform.parent.GetComponent<AutoPlatforms2>()))
					{
						Bounds b = this.collider.bounds;
		        		// The other collider's closest point to this collider's center must lie
		        		// inside these bounds, or the touch does not count.
		        		if (!b.Contains(other.collider.ClosestPointOnBounds(this.collider.bounds.center)))
						{
							Debug.Log("You just tried to cheat me");
							return;
						}
					}
				}
			}
			PlayerMechanics mechanics = other.GetComponent<PlayerMechanics>();
			if (mechanics)
			{
				DeathAudio();
				mechanics.Death();
			}
		}
	}
	
	private void DeathAudio()
	{
		switch (sFXType)
		{
			case deathSFXType.sawBlade:
				LevelAudioManager.Play("Chainsaw");
				break;
		}
	}
}
