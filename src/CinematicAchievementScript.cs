using UnityEngine;
using System.Collections;

/// <summary>
/// The Achievement step of a cutscene: unlocks its achievements through SteamAchievements, then
/// completes the step. Every Achievement step of the scene unlocks the whole list again, which
/// Steam ignores for achievements already unlocked.
/// </summary>
public class CinematicAchievementScript : MonoBehaviour
{
	public SteamAchievements.Achievements[] achievements;

	public void Execute(CinematicManager manager)
	{
		// Without Steam (no SteamAchievements object yet) the step still completes.
		if (SteamAchievements.steamAchievements)
		{
			for (int i = 0; i < achievements.Length; i++)
			{
				SteamAchievements.steamAchievements.TriggerAchievement(achievements[i]);
			}
		}

		manager.ExecuteComplete();
	}
}
