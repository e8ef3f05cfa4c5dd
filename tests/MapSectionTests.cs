/*
 * Builds a small level in the test engine with a hero, ground, a wall, two checkpoints, two
 * map-section trigger areas and a phone map, then drives the hero with simulated keys and checks
 * the save. Node finds or creates objects by slash paths and Parts hangs components on them. Box,
 * Animator and PlacedCheckpoint build the level's pieces, and PhoneMap links the two checkpoints
 * to its two sections. The scene is only registered at first and is built when Engine.LoadScene
 * runs it, so the captured hero and first checkpoint are set before any assertion reads them.
 */
using UnityEngine;
using Xunit;
using static TestScene;

// The hero walking into a map section's area tells the level's MapManager, so the checkpoints it
// touches there become fast-travel points on the phone's map.
public class MapSectionTests
{
	public MapSectionTests()
	{
		// xUnit makes a new instance for each test, so every test starts from a reset engine.
		Engine.Reset();
	}

	// The object at path under root, made with its parents where missing.
	static Transform Node(Transform root, string path)
	{
		// Each segment is looked up among root's direct children and made when absent. For
		// "Sections/Section1", an existing Sections is reused and only Section1 is added, and a
		// second call with the same path returns the same object.
		foreach (string name in path.Split('/'))
		{
			Transform child = root.FindChild(name);
			if (!child)
			{
				child = new GameObject(name).transform;
				// Passing false keeps the new object's local position at zero, so it sits at its
				// parent's origin.
				child.SetParent(root, false);
			}
			root = child;
		}
		return root;
	}

	static void Parts<T>(Transform root, string folder, params string[] names) where T : Component
	{
		// Because Node reuses existing objects, two calls naming the same path, as for "Select
		// Button", put both components on one object. A name holding slashes nests further below
		// folder.
		foreach (string name in names) Node(root, folder + name).gameObject.AddComponent<T>();
	}

	/// <summary>
	/// The box is centred on (x, y), so it spans x - width/2 to x + width/2. For Ground at 10 with
	/// width 40 that is -10 to 30, with its top at y 0.
	/// </summary>
	static Transform Box(string name, float x, float y, float width, float height, bool trigger)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1f);
		box.isTrigger = trigger;
		return go.transform;
	}

	static tk2dSpriteAnimator Animator(GameObject go, params string[] clips)
	{
		tk2dSpriteAnimator anim = go.AddComponent<tk2dSpriteAnimator>();
		tk2dSpriteAnimationClip[] blank = new tk2dSpriteAnimationClip[clips.Length];
		// Each clip is a blank loop of four frames at ten a second, under the name the game plays
		// it by.
		for (int i = 0; i < clips.Length; i++) blank[i] = tk2dSpriteAnimationClip.Blank(clips[i], 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop);
		anim.Library = tk2dSpriteAnimation.CreateBlank(go, blank);
		return anim;
	}

	// A checkpoint as the levels hold it: its area, prompt button, lamp sprite and spawn point; the
	// player's pose copy comes from a template.
	static Checkpoint PlacedCheckpoint(string name, float x, GameObject pose)
	{
		// Centred at y 1.5 with height 3, the area covers y 0 to 3 and x - 2 to x + 2, standing on
		// the ground.
		Transform cp = Box(name, x, 1.5f, 4f, 3f, true);
		Node(cp, "Button").gameObject.AddComponent<MeshRenderer>().gameObject.AddComponent<tk2dSpriteAnimator>();
		Animator(Node(cp, "CheckpointSprite").gameObject, "G1_CheckpointIdle", "G1_CheckpointOn").playAutomatically = true;
		Checkpoint checkpoint = cp.gameObject.AddComponent<Checkpoint>();
		checkpoint.SpawnPoint = Node(cp, "SpawnPoint");
		// 1.5 below the checkpoint's centre puts the spawn point at world y 0, the ground's top.
		checkpoint.SpawnPoint.localPosition = new Vector3(0f, -1.5f, 0f);
		checkpoint.animatedSprite = pose;
		return checkpoint;
	}

	// The phone's map as MapManager looks it up, with two sections whose sprites and checkpoint icons
	// (1x1 blank art) lie 6 apart.
	static MapManager PhoneMap(Checkpoint first, Checkpoint second)
	{
		GameObject go = new GameObject("MapManager");
		go.tag = "MapManager";
		go.transform.position = new Vector3(0f, -100f, 0f);
		Transform t = go.transform;
		Node(t, "MainCam").gameObject.AddComponent<Camera>();
		Parts<tk2dTextMesh>(t, "MainCam/Static Objects/Static Objects/", "Arrow Text", "Select Text", "Cancel Text", "Title Text");
		Parts<MeshRenderer>(t, "MainCam/Static Objects/Static Objects/", "Select Button");
		Parts<tk2dSpriteAnimator>(t, "MainCam/Static Objects/Static Objects/", "Select Button", "Arrow Button", "Cancel Button");
		Parts<tk2dSprite>(t, "MainCam/Area Select/Area Select Objects/", "Map Icon/Lock Icon", "Inventory Icon/Lock Icon", "Memory Icon/Lock Icon",
			"Hub Icon/Lock Icon", "Mural Room Icon/Lock Icon", "Map Icon", "Inventory Icon", "Memory Icon", "Hub Icon", "Mural Room Icon", "Area Select Icon");
		Parts<ParticleSystem>(t, "MainCam/Area Select/Area Select Objects/", "Map Icon/Map Particle System", "Inventory Icon/Inventory Particle System", "Memory Icon/Memory Particle System");
		Parts<tk2dSlicedSprite>(t, "MainCam/Area Select/", "Area Select Outline");
		Parts<tk2dTextMesh>(t, "MainCam/Inventory/Inventory Objects/", "Selected Item Name Text", "Selected Item Desc Text", "Selected Item Notification Text");
		Parts<tk2dSprite>(t, "MainCam/Inventory/Inventory Objects/", "Selected Item Sprite", "Selected Item Notification", "Inventory Item Select Sprite");
		for (int i = 0; i < 16; i++) Parts<tk2dSprite>(t, "MainCam/Inventory/Inventory Objects/", "Inventory Item Sprite " + i);
		Parts<tk2dTextMesh>(t, "MainCam/Map/Map Key/", "Primary Quest Title", "Primary Quest Description", "Map Selection Title", "Map Selection Description",
			"Level Gem Text", "Level Coin Text", "Level Name Text");
		Parts<tk2dSprite>(t, "MainCam/Map/", "Map Key/Map Selection Icon", "Map Key/Level Gem Icon", "Primary Quest Pointer/Primary Quest Icon Sprite",
			"Primary Quest Pointer/Primary Quest Pointer Sprite", "Current Section Pointer/Current Section Icon Sprite", "Current Section Pointer/Current Section Pointer Sprite");
		Parts<tk2dSpriteAnimator>(t, "MainCam/Map/", "Crosshair");
		Parts<tk2dTextMesh>(t, "MainCam/Memory/Memory Objects/", "Lore Text", "Plate Name");
		Parts<tk2dSprite>(t, "MainCam/Memory/Memory Objects/", "Memory Select Sprite", "Plate Navigate Arrow 1", "Plate Navigate Arrow 2");
		foreach (string outlines in new[] { "Static Objects/Static Outline Sprites", "Inventory/Inventory Outline Sprites", "Map/Map Outline Sprites", "Memory/Memory Outline Sprites" })
			Node(t, "MainCam/" + outlines);
		Node(t, "Sections/NotificationIcons");

		// One blank sprite definition is enough art for every section sprite, and all of them use
		// index 0.
		tk2dSpriteCollectionData art = go.AddComponent<tk2dSpriteCollectionData>();
		art.spriteDefinitions = new[] { new tk2dSpriteDefinition() };
		MapManager map = go.AddComponent<MapManager>();
		Checkpoint[] checkpoints = { first, second };
		for (int id = 1; id <= 2; id++)
		{
			Parts<tk2dSprite>(t, "Sections/", "Section" + id, "Section" + id + "/Section" + id + "Checkpoint");
			// id * 6 - 9 places section 1 at x -3 and section 2 at x 3 under Sections, 6 apart.
			Node(t, "Sections/Section" + id).localPosition = new Vector3(id * 6f - 9f, 0f, 0f);
			Node(t, "Sections/Section" + id).GetComponent<tk2dSprite>().SetSprite(art, 0);
			Node(t, "Sections/Section" + id + "/Section" + id + "Checkpoint").GetComponent<tk2dSprite>().SetSprite(art, 0);
			// Section ids 1 and 2 match the triggers' sectionID values set in the test, and each
			// section gets the checkpoint at the same index.
			map.sections.Add(new MapManager.Section { sectionID = id, assignedCheckpoint = checkpoints[id - 1] });
		}
		return map;
	}

	[Fact]
	public void SectionsWalkedIntoOfferTheirTouchedCheckpointsForFastTravel()
	{
		PlayerController hero = null;
		Checkpoint first = null;
		Engine.RegisterScene("Gen1Core2", delegate
		{
			new GameObject("Input").AddComponent<GameInputManager>();
			GameObject stats = new GameObject("GameStats");
			// The object is made inactive before its components are added, so Unity runs no Awake
			// or Update on the stats or interface; only their members are set and read.
			stats.SetActive(false);
			GameStats.stats = stats.AddComponent<GameStats>();
			Set(GameStats.stats, "levelNameFile", Resources.Load("LevelNames"));
			GameStats.stats.save.currentPrimaryQuest = "Gen1Core1_A_DEFAULT_PRIMARY_QUEST";
			GameStats.stats.UI = stats.AddComponent<Interface>();
			Set(GameStats.stats.UI, "uiCamera", new GameObject("UICamera").AddComponent<tk2dCamera>());
			MainCamera().gameObject.AddComponent<Cam>().enabled = false;
			Fadebox();

			GameObject pose = Engine.NewPrefab("PlayerPose");
			Animator(pose, "idleHatless");
			pose.AddComponent<tk2dSprite>();
			Box("Ground", 10f, -0.5f, 40f, 1f, false);
			// The wall spans x 17.5 to 18.5, at the right edge of checkpoint 2's area (14 to 18),
			// so walking right stops the hero inside that area.
			Box("Wall", 18f, 2f, 1f, 4f, false);
			hero = Hero(-3f, "idleHatless", "runHatless", "jumpHatless", "fallHatless", "landHatless", "spawnHatless");
			first = PlacedCheckpoint("Checkpoint", 5f, pose);
			Checkpoint second = PlacedCheckpoint("Checkpoint", 16f, pose);
			PhoneMap(first, second);
			// Section 1's area spans x -1 to 9 and section 2's spans 9 to 19, so the walk from -3
			// enters both and passes checkpoint 1 at 5 inside the first.
			Box("Section1Area", 4f, 3f, 10f, 6f, true).gameObject.AddComponent<MapSectionTrigger>().sectionID = 1;
			Box("Section2Area", 14f, 3f, 10f, 6f, true).gameObject.AddComponent<MapSectionTrigger>().sectionID = 2;
		});
		Engine.LoadScene("Gen1Core2");
		Engine.RunSeconds(1.1f);   // the hero's controls are locked for a second after it spawns

		// Through section 1 and its checkpoint, into section 2 up to the wall inside its checkpoint.
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(3f);
		Input.Hold(KeyCode.RightArrow, false);
		Engine.RunSeconds(0.5f);
		// An x above 16 shows the hero reached section 2 and stands in checkpoint 2's area.
		Assert.True(hero.transform.position.x > 16f, "x = " + hero.transform.position.x);
		GameStats.SaveData save = GameStats.stats.save;
		// The save keys each section by the scene name and its section id.
		Assert.Equal((int)MapManager.SectionState.Unlocked, save.CheckSection("Gen1Core2_MAP_1", -1));
		Assert.Equal((int)MapManager.SectionState.Unlocked, save.CheckSection("Gen1Core2_MAP_2", -1));
		// One fast-travel point for each of the two checkpoints touched on the walk.
		Assert.Equal(2, save.GetFastTravelPoints().Count);

		// Interact at checkpoint 2 opens the map on section 2; left to section 1's checkpoint, then Select.
		Input.Press(KeyCode.E);
		Engine.RunSeconds(1f);
		Input.Hold(KeyCode.LeftArrow, true);
		Engine.RunSeconds(1.5f);
		Input.Hold(KeyCode.LeftArrow, false);
		Engine.RunSeconds(0.5f);
		Input.Press(KeyCode.Return);
		Engine.RunSeconds(1f);
		// The hero ends at section 1's checkpoint spawn point, x 5, compared to one decimal place.
		Assert.Equal(first.SpawnPoint.position.x, hero.transform.position.x, 1);
		// The engine's exception list must stay empty through the whole run, so a script error
		// anywhere fails the test.
		Assert.Empty(Engine.exceptions);
	}
}
