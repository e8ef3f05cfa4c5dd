using UnityEngine;
using System;
using Steamworks;

public class SteamAchievements : MonoBehaviour
{
	/// <summary>
	/// Each member's name is sent to Steam as the API name via ToString(), and the member's
	/// position is used as an index into achiStates, so renaming or reordering changes both.
	/// </summary>
	public enum Achievements
	{
		ACHI_GETCLOTHES,				//Collect Deltatron
		ACHI_VETERANSTORIES,			//Speed to Blaster
		ACHI_RIDETHEPIG,				//Get the cookie from Pig Hut
		ACHI_GEN1CORE1_COMPLETE,		//Complete Room 1
		ACHI_CACHEONCE,					//Cache Once
		ACHI_KONAMICODE,				//Collect Iconic 1
		ACHI_GEN1CORE2_COMPLETE,		//Complete Room 2
		ACHI_PARTYDANCE,				//Collect Iconic 2
		ACHI_GIANTMECH,					//Collect Iconic 3
		ACHI_GEN2CORE1_COMPLETE,		//Complete Room 3
		ACHI_RETURNTOKELLY,				//Collect Iconic 4
		ACHI_GEN2CORE2_COMPLETE,		//Complete Room 4
		ACHI_ZOMBIEMUSHROOM,			//Collect Iconic 5
		ACHI_BOUNCYROOM,				//Bounce High O.O
		ACHI_RELEASESONIC,				//Collect Iconic 6
		ACHI_GEN3CORE1_COMPLETE,		//Complete Room 5
		ACHI_STUCKATCLONE,
		ACHI_GEN3CORE2_COMPLETE,		//Complete Room 6
		ACHI_COREPATH_COMPLETE,			//Complete Game
		ACHI_ICONICITEMS_COLLECTED,		//Collect All Iconic Items
		ACHI_CACHE2048,					//Cache 2048 Times
		ACHI_CASTLESCRASHED,			//Crash All Castles
		ACHI_MEETDEVTEAM,				//Get to the Dev Team Room
		ACHI_GETDLC,					//Get to Liberation Maze
		ACHI_ALLCOINS_COLLECTED,		//Get 2048 Coins
		ACHI_CHALROOM_COMPLETE,			//Complete a Challenge Room
		ACHI_CHALROOM_TOPSYTURVY,		//Complete Arrow Spinners
		ACHI_CHALROOMS_DEATHRUN,		//Complete Ablaze
		ACHI_GAME_COMPLETE_TIMED,		//Complete Game in 3 Hours
		ACHI_ALLCHALROOMS_COMPLETE,		//New Complete All Rooms
		ACHI_ALLMEMORY_COLLECTED,		//Collected All Chips
		ACHI_GAME_COMPLETE,				//Complete Game under 35 Minutes
	};
	
	/// <summary>
	/// Assigned in Start, so it stays null until this object's first frame; callers before that
	/// must not rely on it.
	/// </summary>
	public static SteamAchievements steamAchievements;

	private CGameID myGameID;
	//	Our GameID

	// Callbacks
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;

	bool storeStats = false;
	bool storeAchi = false;

	int totalTimesCached = 0;

	bool showAchiStates = false;
	/// <summary>
	/// Sized from the enum so the debug overlay has one slot per achievement.
	/// </summary>
	bool[] achiStates = new bool[Enum.GetNames(typeof(Achievements)).Length];

	/// <summary>
	/// Called on game start, sets up all callbacks
	/// </summary>
	void OnEnable ()
	{
		if (!SteamManager.Initialized)
			return;

		// Kept so callbacks can be filtered to this app's game ID.
		myGameID = new CGameID(SteamUtils.GetAppID());

		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
	}

	/// <summary>
	/// Sets the global steamAchievements reference to this
	/// </summary>
	void Start()
	{
		steamAchievements = this;
	}

	/// <summary>
	/// Removes all steam achievements for the user
	/// </summary>
	public void WipeAllAchievements()
	{
		if (!SteamManager.Initialized)
			return;

		// Casting the index back to the enum assumes the members keep their default values 0..n-1.
		for(int i=0; i<Enum.GetNames(typeof(Achievements)).Length; i++)
		{
			Achievements achi = (Achievements)i;
			SteamUserStats.ClearAchievement(achi.ToString());
		}

		// The clears only take effect on Steam once StoreStats runs in Update.
		storeAchi = true;
	}

	/// <summary>
	/// Resets all of the user's steam stats
	/// </summary>
	public void WipeAllStats()
	{
		if (!SteamManager.Initialized)
			return;

		SteamUserStats.SetStat("TOTAL_ICONIC_ITEMS", 0);
		// The cache counter is written as it stands rather than reset to zero, so the counter
		// survives a wipe.
		SteamUserStats.SetStat("TOTAL_TIMESCACHED", totalTimesCached);
		SteamUserStats.SetStat("TOTAL_CASTLES_CRASHED", 0);
		SteamUserStats.SetStat("TOTAL_COINS", 0);
		SteamUserStats.SetStat("TOTAL_MEMORY", 0);

		storeStats = true;
	}

	/// <summary>
	/// Called each game frame, checks to see if stats or achievements are
	/// waiting to be updated
	/// </summary>
	void Update ()
	{
		if (!SteamManager.Initialized)
			return;

		// A pending stats store also stores achievements, so this branch only runs when no stats
		// store is queued.
		if (storeAchi && !storeStats)
		{
			bool success = SteamUserStats.StoreStats();
			// On failure the flag stays set and the store is retried next frame.
			storeAchi = !success;
		}

		// Updates the steam stats
		if (storeStats)
		{
			//icon item values
			int iconCount = GameStats.stats.save.NumberOfIconicItems();
			SteamUserStats.SetStat("TOTAL_ICONIC_ITEMS", iconCount);
			// Exact-equality checks assume each count can never pass its maximum; a count above it
			// would never unlock the achievement.
			if (iconCount == 6)
			{ // triggers achievement for collecting all the icon items
				SteamUserStats.SetAchievement(Achievements.ACHI_ICONICITEMS_COLLECTED.ToString());
			}

			//cache count values
			SteamUserStats.SetStat("TOTAL_TIMESCACHED", totalTimesCached);
			if (totalTimesCached >= 2048)
			{ //triggers achievement for caching 2048 times
				SteamUserStats.SetAchievement(Achievements.ACHI_CACHE2048.ToString());
			}

			//castles crashed values
			int castleCrashCount = GameStats.stats.save.NumberOfCastlesCrashed();
			SteamUserStats.SetStat("TOTAL_CASTLES_CRASHED", castleCrashCount);
			if (castleCrashCount == 6)
			{ //triggers achievement for crashing the 6 castles
				SteamUserStats.SetAchievement(Achievements.ACHI_CASTLESCRASHED.ToString());
			}

			//coin count values
			int totalCoinCount = GameStats.stats.TotalCoinCount();
			SteamUserStats.SetStat("TOTAL_COINS", totalCoinCount);
			if (totalCoinCount == 2048)
			{ //triggers achievement for collecting all the coins
				SteamUserStats.SetAchievement(Achievements.ACHI_ALLCOINS_COLLECTED.ToString());
			}

			//chip count values
			int totalChipCount = GameStats.stats.OverallChipCount();
			SteamUserStats.SetStat("TOTAL_MEMORY", totalChipCount);
			if (totalChipCount == 64)
			{ //triggers achievement for collecting all the memory chips
				SteamUserStats.SetAchievement(Achievements.ACHI_ALLMEMORY_COLLECTED.ToString());
			}

			//chal room values
			int totalCompleteGen1 = GameStats.stats.GenerationChalRoomsComplete(1);
			int totalCompleteGen2 = GameStats.stats.GenerationChalRoomsComplete(2);
			int totalCompleteGen3 = GameStats.stats.GenerationChalRoomsComplete(3);
			// Summed over generations 1 to 3; all 15 are needed for the all-rooms achievement
			// below.
			int totalComplete = totalCompleteGen1 + totalCompleteGen2 + totalCompleteGen3;
			
			if (totalComplete > 0)
			{ //triggers achievement for beating at least one chal room
				SteamUserStats.SetAchievement(Achievements.ACHI_CHALROOM_COMPLETE.ToString());
			}
			
			if (totalComplete == 15)
			{ //triggers achievement for beating all the chal rooms
				SteamUserStats.SetAchievement(Achievements.ACHI_ALLCHALROOMS_COMPLETE.ToString());
			}

			//store the stats
			bool success = SteamUserStats.StoreStats();
			// A failed store leaves the flag set, so every stat is pushed again next frame.
			storeStats = !success;

			// The stats store also covers pending achievements, so they clear together and retry
			// together.
			if (storeAchi)
				storeAchi = storeStats;
		}
	}

	/// <summary>
	/// Sends a steam achievement trigger for the given achievement name
	/// </summary>
	/// <param name="achi">achievement name</param>
	public void TriggerAchievement(Achievements achi)
	{
		Debug.Log("Attempting to trigger achievement: " + achi.ToString());

		if (!SteamManager.Initialized)
			return;

		SteamUserStats.SetAchievement(achi.ToString());

		// The timed achievement is only checked at the moment the core path completes, not later.
		if (achi == Achievements.ACHI_COREPATH_COMPLETE)
		{ //trigger the timed completion achievement if the player has beaten the devs
			if (GameStats.stats.BeatTheDevs())
			SteamUserStats.SetAchievement(Achievements.ACHI_GAME_COMPLETE_TIMED.ToString());
		}

		// Storing is deferred to Update, so several triggers in one frame share a single
		// StoreStats call.
		storeAchi = true;
	}

	/// <summary>
	/// Returns whether or not the user has unlocked the given achievement
	/// </summary>
	/// <param name="achi">achievement name</param>
	/// <returns>triggered state</returns>
	public bool AchievementTriggered(Achievements achi)
	{
		if (!SteamManager.Initialized)
			return false;

		bool result = false;
		SteamUserStats.GetAchievement(achi.ToString(), out result);
		return(result);
	}

	/// <summary>
	/// Call this to increment times cache in the steam stats
	/// </summary>
	public void Cached()
	{
		// Only held locally; it reaches Steam on the next stats store, e.g. after GameSaved.
		totalTimesCached++;
	}

	/// <summary>
	/// Call this with each completed room to unlock the appropriate achievement
	/// </summary>
	/// <param name="levelName">current scene name</param>
	public void CompletedLevel(string levelName)
	{
		// Any scene whose name contains "Chal" is skipped, and names not listed below do nothing.
		if (!levelName.Contains("Chal"))
		{ //if we're not in a challenge room
			switch(levelName)	//trigger appropriate achievement
			{
			case "Gen1Core1":
				TriggerAchievement(Achievements.ACHI_GEN1CORE1_COMPLETE);
				break;
				
			case "Gen1Core2":
				TriggerAchievement(Achievements.ACHI_GEN1CORE2_COMPLETE);
				break;
				
			case "Gen2Core1":
				TriggerAchievement(Achievements.ACHI_GEN2CORE1_COMPLETE);
				break;
				
			case "Gen2Core2":
				TriggerAchievement(Achievements.ACHI_GEN2CORE2_COMPLETE);
				break;
				
			case "Gen3Core1":
				TriggerAchievement(Achievements.ACHI_GEN3CORE1_COMPLETE);
				break;
				
			case "Gen3Core2":
				TriggerAchievement(Achievements.ACHI_GEN3CORE2_COMPLETE);
				break;
				
			// Finishing Gen4Core1 counts as completing the core path, which also checks the timed
			// achievement.
			case "Gen4Core1":
				TriggerAchievement(Achievements.ACHI_COREPATH_COMPLETE);
				break;
			}
		}
	}

	/// <summary>
	/// Call this to store stats on the next frame update
	/// </summary>
	public void GameSaved()
	{
		storeStats = true;
	}

	/// <summary>
	/// Called when stats arrive from Steam, reads the totalTimesCached var
	/// </summary>
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;
		
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)myGameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");

				// Seeds the local cache counter from Steam so later increments continue from the
				// stored total.
				SteamUserStats.GetStat("TOTAL_TIMESCACHED", out totalTimesCached);
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	/// <summary>
	/// Called when Steam has stored the stats, reloads them if some failed to validate
	/// </summary>
	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)myGameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - some failed to validate");

				// Load stats again to refresh
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)myGameID;
				OnUserStatsReceived(callback);
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	/// <summary>
	/// Called when Steam has stored an achievement, logs unlock or progress
	/// </summary>
	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)myGameID == pCallback.m_nGameID)
		{
			// A max progress of zero marks a full unlock rather than a progress notification.
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}

	/// <summary>
	/// Toggles debug info on or off
	/// </summary>
	public void ToggleShowAchiStates()
	{
		showAchiStates = !showAchiStates;
		// States are read once when the overlay is shown, so they go stale until it is toggled
		// again.
		if (showAchiStates == true)
		{
			for (int i = 0; i < achiStates.Length; i++)
			{
				achiStates[i] = AchievementTriggered((Achievements)i);
			}
		}
	}
	
	/// <summary>
	/// Draws the debug info on the GUI for stat and achievement triggering.
	/// </summary>
	void OnGUI()
	{
		if (!showAchiStates)
			return;

		if (!SteamManager.Initialized)
		{
			GUI.Label(new Rect(Screen.width * .4f, 30f, 300f, 30f), "STEAM NOT INITIALIZED");
		}
		else
		{
			GUI.Label(new Rect(Screen.width * .4f, 20f, 300f, 20f), "Times Cached: " + totalTimesCached);
			
			for (int i = 0; i < achiStates.Length; i++)
			{
				// Rows start at y = 40 (index 0 gives (0+2)*20) to leave room for the cache count
				// row.
				GUI.Label(new Rect(Screen.width * .4f, (i+2) * 20, 300f, 20f), ((Achievements)i) + ": " + achiStates[i]);
			}
		}
	}
}
