/*
 * Watches for the player idling inside its trigger. After 300 seconds without any input, it grants
 * a Steam achievement and removes the parent object. A copy flagged puzzleCompleteTrigger instead
 * records this object's name as solved when the player enters. At start, objects that are already
 * solved, or whose achievement is already granted, remove themselves.
 */
using UnityEngine;

public class YouDontKnowWhatYoureDoing : MonoBehaviour {

	public bool puzzleCompleteTrigger = false;
	private float timer = 0;
	
	private bool inTrigger;
	
	private void Start() {
		if(SteamAchievements.steamAchievements != null && SteamAchievements.steamAchievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_STUCKATCLONE)) {
			Destroy(transform.parent.gameObject);
		}
		else if(GameStats.stats.save.CheckSolve(name)) {
			Destroy(gameObject);
		}
	}
	
	void Update() {
		if(inTrigger) {
			if(!GameInputManager.AnyInputThisFrame) {
				timer += Time.deltaTime;
				if(timer >= 300) {
					if(SteamAchievements.steamAchievements != null) {
						SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_STUCKATCLONE);
						Destroy(transform.parent.gameObject);
					}
					
				}
			}
			else {
				// Any input restarts the 300-second count from zero.
				if(timer > 0) {
					timer = 0;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		
		if(other.tag == "Player") {
			if(puzzleCompleteTrigger) {
				GameStats.stats.save.SetSolve(name);
				Destroy(gameObject);
			}
			else if(GameStats.stats.save.CheckSolve(name)) {
				Destroy(gameObject);
			}
			else {
				inTrigger = true;
				timer = 0;
			}
		}
		
	}
	
	void OnTriggerExit(Collider other) {
		
		if(other.tag == "Player" && !puzzleCompleteTrigger) {
			inTrigger = false;
			timer = 0;
		}
		
	}
}
