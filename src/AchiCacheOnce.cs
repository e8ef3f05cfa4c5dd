/*
 * Awards the cache-once achievement the first time the player's cache delegate fires, then
 * destroys its own object. If the achievement is already triggered at start, it destroys itself
 * without subscribing.
 */
using UnityEngine;

/// <summary>
/// Achi cache once.
/// </summary>
public class AchiCacheOnce : MonoBehaviour {

	PlayerMechanics player;

	// Use this for initialization
	void Start () {

		if (SteamAchievements.steamAchievements && SteamAchievements.steamAchievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_CACHEONCE)) {
			GameObject.Destroy(gameObject);
		}
		else {
			player = GameObject.FindWithTag("Player").GetComponent<PlayerMechanics>();
			player.CacheDelegate += JustCached;
		}
	
	}

	/// <summary>
	/// Just cached.
	/// </summary>
	void JustCached () {

		// Unsubscribing first stops this handler from running again through the delegate.
		player.CacheDelegate -= JustCached;

		if (SteamAchievements.steamAchievements) {
			SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_CACHEONCE);
		}
		GameObject.Destroy(gameObject);

	}

}
