/*
 * Grants the bouncy-room Steam achievement when the player moves fast enough inside this trigger,
 * and destroys itself once granted or if it was already unlocked.
 */
using UnityEngine;

public class BouncyRoomAchievement : MonoBehaviour {

	PlayerController player;

	bool inTrigger;

	void Start()
	{
		if (SteamAchievements.steamAchievements && SteamAchievements.steamAchievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_BOUNCYROOM))
		{
			// Destroy is deferred, so Start still goes on to find the player.
			Destroy(gameObject);
		}
		player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
	}

	void Update () {
		
		if(inTrigger)
		{
			float sqrMag = player.characterMovement.velocity.sqrMagnitude;
			
			// Squared speed above 20000 means a speed above about 141 units per second.
			if(sqrMag > 20000 && SteamAchievements.steamAchievements)
			{
				SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_BOUNCYROOM);

				Destroy(gameObject);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag=="Player")
		{
			inTrigger=true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.tag=="Player")
		{
			inTrigger=false;
		}
	}
}
