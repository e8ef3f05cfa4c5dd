using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests : System.IDisposable
{
	const string SaveName = "APS-SaveSlot1.dat";
	const string LocalSave = "Saves\\" + SaveName;
	/// <summary>
	/// A new GUID per test instance keeps each test's remote files apart from every other test's.
	/// </summary>
	readonly string remoteFolder = Path.Combine(Path.GetTempPath(), "SteamTests-" + System.Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Read when the field is initialised, before the constructor overwrites localFolder, so
	/// Dispose can put it back.
	/// </summary>
	readonly string oldRemoteFolder = SteamRemoteStorage.localFolder;

	public SteamTests()
	{
		Engine.Reset();
		SteamAPI.Reset();
		Debug.lines.Clear();
		SteamRemoteStorage.localFolder = remoteFolder;
		DeleteLocalSave();
	}

	public void Dispose()
	{
		SteamAPI.Reset();
		SteamRemoteStorage.localFolder = oldRemoteFolder;
		DeleteLocalSave();
		if (Directory.Exists(remoteFolder)) Directory.Delete(remoteFolder, true);
	}

	static void DeleteLocalSave()
	{
		// The attributes are reset first because File.Delete throws on a read-only file.
		if (File.Exists(LocalSave)) { File.SetAttributes(LocalSave, FileAttributes.Normal); File.Delete(LocalSave); }
	}

	static SteamAchievements StartAchievements()
	{
		SteamManager.StartStandIn();
		Engine.Build(() => new GameObject("Steam").AddComponent<SteamAchievements>());
		// One frame lets the component start up before the static steamAchievements instance is
		// read.
		Engine.RunFrames(1);
		return SteamAchievements.steamAchievements;
	}

	static GameStats.SaveData SaveWithCoins(int coins)
	{
		GameStats.SaveData save = new GameStats.SaveData();
		save.coins = coins;
		// The key is checked before it is set, the same order the stats test uses for its castle
		// keys.
		save.CheckSolve("SaveComplete");
		save.SetSolve("SaveComplete");
		return save;
	}

	[Fact]
	public void TriggeredAchievementIsStoredAndReportedBySteam()
	{
		SteamAchievements achievements = StartAchievements();

		achievements.TriggerAchievement(SteamAchievements.Achievements.ACHI_GETCLOTHES);
		// The frame lets the store callbacks run, which produce the unlock and StoreStats log
		// lines asserted below.
		Engine.Frame();

		bool achieved;
		Assert.True(SteamUserStats.GetAchievement("ACHI_GETCLOTHES", out achieved));
		Assert.True(achieved);
		Assert.True(achievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_GETCLOTHES));
		Assert.False(achievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_RIDETHEPIG));
		// The store answered through the callbacks registered in OnEnable, matched to this app's id.
		Assert.Contains("Achievement 'ACHI_GETCLOTHES' unlocked!", Debug.lines);
		Assert.Contains("StoreStats - success", Debug.lines);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CompletedCoreRoomUnlocksItsAchievementChallengeRoomsDoNotAndWipeClearsThem()
	{
		SteamAchievements achievements = StartAchievements();

		// A challenge room name must not unlock the core achievement it contains, so only
		// Gen2Core1 is expected to unlock.
		achievements.CompletedLevel("Gen1Core1Chal");
		achievements.CompletedLevel("Gen2Core1");
		Engine.Frame();
		Assert.False(achievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_GEN1CORE1_COMPLETE));
		Assert.True(achievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_GEN2CORE1_COMPLETE));

		achievements.WipeAllAchievements();
		Engine.Frame();
		Assert.False(achievements.AchievementTriggered(SteamAchievements.Achievements.ACHI_GEN2CORE1_COMPLETE));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ASavedGameStoresTheStatsOfCrashedCastlesAndCollectedIconicItemsOnly()
	{
		TestScene.InactiveStats();
		SteamAchievements achievements = StartAchievements();
		// AchiCastle1 is checked but never solved and Iconic1 is never picked up, so each stat is
		// expected to be exactly 1.
		GameStats.stats.save.CheckSolve("AchiCastle1");
		GameStats.stats.save.CheckSolve("AchiCastle2");
		GameStats.stats.save.SetSolve("AchiCastle2");
		GameStats.stats.save.CheckItem("Iconic1");
		GameStats.stats.save.CheckItem("Iconic2");
		GameStats.stats.save.SetItem("Iconic2", Item.ItemState.PickedUp);

		achievements.GameSaved();
		Engine.Frame();
		int crashed;
		Assert.True(SteamUserStats.GetStat("TOTAL_CASTLES_CRASHED", out crashed));
		Assert.Equal(1, crashed);
		int iconic;
		Assert.True(SteamUserStats.GetStat("TOTAL_ICONIC_ITEMS", out iconic));
		Assert.Equal(1, iconic);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WithSteamRunningTheSaveGoesToRemoteStorageAndLoadsBack()
	{
		SteamManager.StartStandIn();

		Assert.False(SaveLoad.HasSaveFile());
		SaveLoad.SaveFile(SaveName, SaveWithCoins(42));

		Assert.True(SteamRemoteStorage.FileExists(SaveName));
		Assert.True(SteamRemoteStorage.GetFileSize(SaveName) > 0);
		// With Steam running, the save goes only to remote storage and no local file is written.
		Assert.False(File.Exists(LocalSave));
		Assert.Contains("Steam Save Success: True", Debug.lines);
		Assert.True(SaveLoad.HasSaveFile());
		GameStats.SaveData loaded = (GameStats.SaveData)SaveLoad.LoadFile(SaveName);
		Assert.Equal(42, loaded.coins);
		Assert.True(loaded.CheckSolve("SaveComplete"));
	}

	[Fact]
	public void WithoutSteamTheLocalFileIsUsedAndTheRemoteSaveIgnored()
	{
		SteamManager.StartStandIn();
		SaveLoad.SaveFile(SaveName, SaveWithCoins(7));
		SteamManager.StopStandIn();

		// Once Steam stops, the remote save written above is not visible to HasSaveFile.
		Assert.False(SaveLoad.HasSaveFile());
		SaveLoad.SaveFile(SaveName, SaveWithCoins(42));
		Assert.True(File.Exists(LocalSave));
		Assert.Equal(42, ((GameStats.SaveData)SaveLoad.LoadFile(SaveName)).coins);

		// Back on Steam, the remote save is the one read again.
		SteamManager.StartStandIn();
		Assert.Equal(7, ((GameStats.SaveData)SaveLoad.LoadFile(SaveName)).coins);
	}
}
