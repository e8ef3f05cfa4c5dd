using System.Reflection;
using UnityEngine;
using Xunit;
using static TestScene;

// The data the game loads beside its code (src/Resources, src/ProjectSettings, src/SceneData), read
// through the game's own readers.
public class DataTests
{
	public DataTests()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
	}

	// The master object the title scene holds: the input manager and the stats, whose Awake loads
	// LevelNames. The level list is filled after Awake so that a leftover save can't replace it.
	static GameStats Stats()
	{
		GameStats stats = null;
		Engine.Build(() =>
		{
			GameObject master = new GameObject("GameStats");
			master.AddComponent<GameInputManager>();
			stats = master.AddComponent<GameStats>();
		});
		stats.save.levelsCompleted = TitleScene.LevelList();
		return stats;
	}

	[Fact]
	public void GameStatsNamesEveryLevelOfTheListAndEveryPlate()
	{
		GameStats stats = Stats();

		Assert.Equal("Generation 1 Core 1", stats.GetLevelDisplayName("Gen1Core1"));
		foreach (GameStats.Levels level in stats.save.levelsCompleted) Assert.NotEqual("", stats.GetLevelDisplayName(level.levelName));
		for (int plate = 1; plate <= 8; plate++) Assert.NotEqual("", stats.GetPlateDisplayName(plate));
	}

	[Fact]
	public void TheLevelListUnlocksTheNextLevelOnCompletionAndPricesItsFifteenChallengeRooms()
	{
		GameStats stats = Stats();

		stats.save.Completed("Gen1Core1");
		Assert.Equal(GameStats.Levels.levelState.unlocked, stats.save.CheckLevelState("Gen1Core1Narrative"));
		Assert.Equal(GameStats.Levels.levelState.locked, stats.save.CheckLevelState("Gen1Core2"));

		Assert.Equal(100, stats.ChallengeRoomPrice("Gen2Chal3"));
		Assert.False(stats.BoughtAllChalRooms());
		stats.UnlockAllLevels();
		Assert.True(stats.BoughtAllChalRooms());
	}

	[Fact]
	public void MapManagerReadsAnItemAQuestAndThePlateLoreOfCollectedGems()
	{
		GameStats stats = Stats();
		MapManager map = null;
		Engine.Build(() =>
		{
			map = new GameObject("Map").AddComponent<MapManager>();
			Transform plate = new GameObject("Plate").transform;
			plate.parent = new GameObject("Memory Objects").transform;
			plate.parent.parent = new GameObject("Memory").transform;
			plate.parent.parent.parent = new GameObject("MainCam").transform;
			plate.root.parent = map.transform;
			for (int gem = 1; gem <= 8; gem++) new GameObject("Gem " + gem).AddComponent<tk2dSprite>().transform.parent = plate;
		});
		// The files Start loads for the map and inventory screens, whose scene is far larger.
		Set(map, "itemDescFile", Resources.Load("ItemDescriptions"));
		Set(map, "questFile", Resources.Load("Quests"));
		map.SendMessage("InitMemory");

		string name, desc, title;
		bool main;
		map.GetItemDisplayDetails("Gen2Core2_Decree", out name, out desc);
		Assert.Equal("Decree", name);
		Assert.Equal("A decree.", desc);
		map.GetQuestTitleAndDescription("Gen1Core1_FindSeagull_1", out title, out desc);
		Assert.Equal("Find Seagull 1", title);
		Assert.Equal("Find the seagull.", desc);
		map.GetQuestTitleAndMain("Gen1Core1_A_DEFAULT_PRIMARY_QUEST", out title, out main);
		Assert.True(main);

		// Plate 1 shown with its gem of slot 3 collected, as the memory screen sets it up.
		stats.save.collectables.Add(new GameStats.BoolSave("Gen1Core1,Chip,0,0,0,Plate1,Slot3", true));
		tk2dTextMesh plateName = new GameObject("Plate Name").AddComponent<tk2dTextMesh>();
		Set(map, "plateNameText", plateName);
		Set(map, "plateNumberSelected", 1);
		map.SendMessage("SetupNewPlate");
		string[] lore = (string[])typeof(MapManager).GetField("loreTextArray", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map);
		Assert.Equal("Lore text for plate 1, gem 3.", lore[2]);
		Assert.Equal("Collect The Gem To View The Lore", lore[0]);
		Assert.Equal(stats.GetPlateDisplayName(1), plateName.text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GameInputManagerTurnsTheKeysOfTheInputSettingsIntoItsInputs()
	{
		Stats();

		Input.Press(KeyCode.Space);
		Engine.Frame();
		Assert.True(GameInputManager.JumpInput);
		Engine.Frame();
		Assert.False(GameInputManager.JumpInput);

		Input.Hold(KeyCode.LeftArrow, true);
		Engine.Frame();
		Assert.Equal(-1f, GameInputManager.LeftRightAxis);
		Assert.True(GameInputManager.LeftInput);
	}
}
