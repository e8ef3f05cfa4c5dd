/*
 * Each test starts with no files in the Saves folder and no slot file. The first test round-trips
 * a string through the encryptor. The second saves a SaveData to the slot file and checks the
 * loaded copy.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
	public SaveTests()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
		// Attributes are reset first because File.Delete fails on a read-only file.
		if (Directory.Exists("Saves")) foreach (string f in Directory.GetFiles("Saves")) { File.SetAttributes(f, FileAttributes.Normal); File.Delete(f); }
		TestScene.DeleteSave();
	}

	[Fact]
	public void EncryptDecryptRoundTripsAString()
	{
		string secret = EncryptDecrypt.Encrypt("coins=12;level=Gen1Core1");
		Assert.NotEqual("coins=12;level=Gen1Core1", secret);
		Assert.Equal("coins=12;level=Gen1Core1", EncryptDecrypt.Decrypt(secret));
	}

	[Fact]
	public void SaveLoadWritesTheSaveToItsLocalFileAndReadsTheSameValuesBack()
	{
		GameStats.SaveData save = new GameStats.SaveData();
		save.coins = 42;
		save.volumeMusic = 0.3f;
		save.CheckSolve("Dispenser1");
		save.SetSolve("Dispenser1");
		save.levelsCompleted.Add(new GameStats.Levels { levelName = "Gen1Core1", state = GameStats.Levels.levelState.completed, requiredCompletedLevels = new System.Collections.Generic.List<string>() });

		// This holds only because the constructor deleted any earlier slot file.
		Assert.False(SaveLoad.HasSaveFile());
		SaveLoad.SaveFile("APS-SaveSlot1.dat", save);
		Assert.True(SaveLoad.HasSaveFile());

		GameStats.SaveData loaded = (GameStats.SaveData)SaveLoad.LoadFile("APS-SaveSlot1.dat");
		Assert.Equal(42, loaded.coins);
		Assert.Equal(0.3f, loaded.volumeMusic);
		Assert.True(loaded.CheckSolve("Dispenser1"));
		Assert.Equal(GameStats.Levels.levelState.completed, loaded.levelsCompleted[0].state);
	}
}
