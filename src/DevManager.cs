using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts how many of five narrative interactions the player has completed and grants an
/// achievement once all five are done. Each known name sets its own flag, so a name counts only
/// once and repeats change nothing.
/// </summary>
public class DevManager : MonoBehaviour
{
    /// <summary>
    /// One flag per accepted name. They keep repeated interactions from raising devCount again.
    /// </summary>
    bool alex, sam, jordan, casey, robin;

    public int devCount;

    static Dictionary<string, int> gw;

    public void NarrativeComplete(string name)
    {
        // Names that match no case are ignored. Each case sets its flag, adds one to devCount and
        // checks for the achievement.
        switch (name)
        {
            case "AlexTT":
                if (!alex)
                {
                    alex = true;
                    devCount += 1;
                    AchievementCheck();

                }
                break;

            case "SamTT":
                if (!sam)
                {
                    sam = true;
                    devCount += 1;
                    AchievementCheck();
                }
                break;

            case "JordanTT":
                if (!jordan)
                {
                    jordan = true;
                    devCount += 1;
                    AchievementCheck();
                }
                break;
            case "CaseyTT":
                if (!casey)
                {
                    casey = true;
                    devCount += 1;
                    AchievementCheck();
                }
                break;

            case "RobinTT":
                if (!robin)
                {
                    robin = true;
                    devCount += 1;
                    AchievementCheck();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// This runs only when devCount changes, so the achievement is triggered at most once per
    /// instance. Nothing happens if the achievements manager is missing.
    /// </summary>
    void AchievementCheck()
    {
        if (devCount == 5)
            if (SteamAchievements.steamAchievements)
                SteamAchievements.steamAchievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_MEETDEVTEAM);
    }
}
