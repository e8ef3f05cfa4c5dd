/*
 * Covers four hub paths: loads run through LoadSceneScript from GameStats.EndLevel, the DLCStore
 * screen, HubLevelSelect on Gen4Core2, and NameInput's wheel writing a winner's file. The store
 * and level-select tests share Hub, which builds the objects a terminal reaches around a trigger,
 * and OpenInGen4, which opens the screen from inside that trigger. Dispose registers an empty
 * LoadScene builder, replacing the one the first test registers.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static TestScene;

// Loads after a seamless one, the hub's store and Gen4 terminal, the winners' names.
public class HubStoreLoadTests : System.IDisposable
{
	public HubStoreLoadTests()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
		// Deleting the save and the winners folder first means the solves, level states and
		// written file come only from what this test does.
		DeleteSave();
		if (Directory.Exists("Challenge Room Winners")) Directory.Delete("Challenge Room Winners", true);
	}

	public void Dispose()
	{
		Engine.RegisterScene("LoadScene", delegate { });
	}

	/// <summary>
	/// The frame run right after the press is the one in which scripts see the key down.
	/// </summary>
	static void Press(KeyCode key)
	{
		Input.Press(key);
		Engine.Frame();
	}

	// A hub terminal's trigger (returned) and what it reaches: the stats and input, the hero standing in the
	// trigger (its own scripts held still: only the terminal's calls on them run) and the generation split.
	static GameObject Hub(out HubGenerationSelect level)
	{
		// The terminal object carries only a trigger collider here; each test adds its own screen
		// script to the returned object.
		GameObject stats = new GameObject("GameStats");
		stats.AddComponent<GameInputManager>();
		stats.AddComponent<GameStats>();
		GameObject terminal = new GameObject("Terminal");
		terminal.AddComponent<BoxCollider>().isTrigger = true;
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.AddComponent<CharacterController>();
		hero.AddComponent<MeshRenderer>();
		hero.AddComponent<PlayerController>().enabled = false;
		hero.AddComponent<PlayerMechanics>().enabled = false;
		hero.AddComponent<Animations>().enabled = false;
		level = new GameObject("Level").AddComponent<HubGenerationSelect>();
		level.enabled = false;
		// gen1Player is the hero's PlayerController, the one reference from the level to the hero.
		level.gen1Player = hero.GetComponent<PlayerController>();
		return terminal;
	}

	// The hero steps into the trigger in the hub's overview, then the view enters Gen4 and Interact opens the screen.
	static void OpenInGen4(HubGenerationSelect level)
	{
		// Two frames let the trigger register the hero standing in it before the generation is
		// switched to Gen4.
		Engine.RunFrames(2);
		level.currentGen = HubGenerationSelect.Generation.Gen4;
		Press(KeyCode.E);
		// Half a second is left for the screen to open before the test reads or presses anything.
		Engine.RunSeconds(0.5f);
	}

	[Fact]
	public void AnOrdinaryLoadAfterASeamlessOneShowsItsLoadingText()
	{
		// This LoadScene builder gives LoadSceneScript a fadebox sprite and a Loading child
		// holding a MeshRenderer and a TextMesh, which the asserts find as LoadScene/Loading.
		Engine.RegisterScene("LoadScene", delegate
		{
			GameObject screen = new GameObject("LoadScene");
			screen.AddComponent<LoadSceneScript>().fadeBox = new GameObject("Fadebox").AddComponent<tk2dSprite>();
			Part<MeshRenderer>(screen.transform, "Loading").gameObject.AddComponent<TextMesh>();
		});
		// Gen1Core1 brings its own GameStats, so GameStats.stats exists once it is loaded; the
		// narrative scene holds only a disabled Pause tagged Pause.
		Engine.RegisterScene("Gen1Core1", delegate { new GameObject("GameStats").AddComponent<GameStats>(); });
		Engine.RegisterScene("Gen1Core1Narrative", delegate { GameObject pause = new GameObject("Pause"); pause.tag = "Pause"; pause.AddComponent<Pause>().enabled = false; });
		Engine.LoadScene("Gen1Core1");

		// This EndLevel call, with its two extra arguments, is the seamless load: three frames in
		// the game is in LoadScene with the Loading renderer off, and three seconds later in the
		// narrative scene.
		GameStats.stats.EndLevel("Gen1Core1", "Gen1Core1Narrative", false, false, true, 0);
		Engine.RunFrames(3);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.False(GameObject.Find("LoadScene/Loading").renderer.enabled);
		Engine.RunSeconds(3f);
		Assert.Equal("Gen1Core1Narrative", Application.loadedLevelName);

		// The plain four-argument EndLevel is the ordinary load that follows, and two frames in
		// its LoadScene is expected to show the Loading renderer again.
		GameStats.stats.EndLevel("Gen1Core1Narrative", "Hub", false, false);
		Engine.RunFrames(2);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.True(GameObject.Find("LoadScene/Loading").renderer.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AReloadedStoreWithAnItemOnTurnsItOffWithOneSelect()
	{
		DLCStore store = null;
		Engine.Build(delegate
		{
			HubGenerationSelect level;
			GameObject terminal = Hub(out level);
			store = terminal.AddComponent<DLCStore>();
			store.level = level;
			// Each Part call adds an object with the named component at the given path under the
			// screen or terminal, giving the store the children it needs.
			store.storeCamera = Part<tk2dCamera>(terminal.transform, "Store Camera");
			Transform screen = store.storeCamera.transform;
			screen.gameObject.AddComponent<Camera>().enabled = false;
			Part<Transform>(screen, "Static Outline Sprites");
			foreach (string s in new[] { "Options/Store_Fish", "Options/Store_Fish/Tick", "Options/Store_Fish/Lock", "Options/Store_Fish/Select", "Key/Displaying Icon", "Key/TickIcon", "Key/LockIcon" })
				Part<tk2dSprite>(screen, "Static Objects/" + s);
			Part<tk2dTextMesh>(screen, "Static Objects/Key/Item Description");
			foreach (string s in new[] { "Arrow Button 1", "Arrow Button 2", "Select Button", "Cancel Button" })
				Part<tk2dSpriteAnimator>(screen, "Static Objects/Controls/" + s);
			store.yButton = Part<tk2dSprite>(terminal.transform, "Y Button");
			Part<tk2dSpriteAnimator>(terminal.transform, "Y Button");
			Part<tk2dSpriteAnimator>(terminal.transform, "Popup");
			// One Popup MeshRenderer is given to all five popup fields at once.
			store.popupOutline = store.popupText = store.popupText2 = store.popupButton = store.fade = Part<MeshRenderer>(terminal.transform, "Popup");
			store.glynFish = new GameObject("Glyn Fish");
			store.glynFish.SetActive(false);
			// Store_Fish is the one store item, the same tag as the Options/Store_Fish sprites and
			// as the solve set in the save below.
			store.storeItems.Add(new DLCStore.StoreItem { internalTag = "Store_Fish" });
		});
		// The save the hub reloads: the store open and the fish on.
		foreach (string solve in new[] { "UnlockedStore", "Store_Fish" }) { GameStats.stats.save.CheckSolve(solve); GameStats.stats.save.SetSolve(solve); }

		// Opening in Gen4 shows the saved state, tick on and fish active; one Return then turns
		// the item off, hides the tick, deactivates the fish and clears the Store_Fish solve.
		OpenInGen4(store.level);
		Assert.True(store.storeItems[0].tick.renderer.enabled);
		Assert.True(store.glynFish.activeSelf);
		Press(KeyCode.Return);

		Assert.False(store.storeItems[0].tick.renderer.enabled);
		Assert.False(store.glynFish.activeSelf);
		Assert.False(GameStats.stats.save.CheckSolve("Store_Fish"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SelectOnGen4Core2LoadsItOnceWhenTheMuralRoomAllowsItAndNotWhileItShowsLocked()
	{
		HubLevelSelect select = null;
		Engine.RegisterScene("Hub", delegate
		{
			HubGenerationSelect level;
			GameObject terminal = Hub(out level);
			// The hero's cachebackMarker is a prefab tagged ReturnMarker, so the count of objects
			// with that tag shows whether a load into a level has started.
			GameObject marker = Engine.NewPrefab("Return Marker");
			marker.tag = "ReturnMarker";
			level.gen1Player.GetComponent<PlayerMechanics>().cache.cachebackMarker = marker;
			new GameObject("Gen1Core1MapManager").AddComponent<MapManager>().enabled = false;
			Fadebox().fadeboxState = FadeboxScript.FadeboxState.idle;

			select = terminal.AddComponent<HubLevelSelect>();
			select.level = level;
			select.generation = HubGenerationSelect.Generation.Gen4;
			select.levelSelects.Add(new HubLevelSelect.LevelSelect { levelName = "Gen4Core2" });
			select.computerCamera = Part<tk2dCamera>(terminal.transform, "Computer Camera");
			Transform screen = select.computerCamera.transform;
			screen.gameObject.AddComponent<Camera>().enabled = false;
			Part<Transform>(screen, "Static Outline Sprites");
			foreach (string s in new[] { "Level Title", "Gems", "Coins", "Item Text", "Primary Quest Title", "Primary Quest Description" })
				Part<tk2dTextMesh>(screen, "Static Objects/Key/" + s);
			Part<MeshRenderer>(screen, "Static Objects/Key/CoinIcon");
			foreach (string s in new[] { "Static Objects/Key/Item Icon", "Static Objects/Key/DisplayingIcon", "Static Objects/Key/LockIcon", "Gen4/Gen4Core2", "Gen4/Gen4Core2/Lock", "Gen4/Gen4Core2/Select" })
				Part<tk2dSprite>(screen, s);
			foreach (string s in new[] { "Arrow Button", "Select Button", "Cancel Button" })
				Part<tk2dSpriteAnimator>(screen, "Static Objects/Controls/" + s);
			select.yButton = Part<tk2dSprite>(terminal.transform, "Y Button");
			Part<tk2dSpriteAnimator>(terminal.transform, "Y Button");
		});
		// Loading Hub runs the builder above; the level list is replaced only afterwards, so the
		// select screen reads this list.
		Engine.LoadScene("Hub");
		// Gen4Core1 is completed, which unlocks the level list's Gen4Core2 entry; no mural room, no plate.
		GameStats.stats.save.levelsCompleted = TitleScene.LevelList();
		GameStats.stats.save.levelsCompleted.Find(l => l.levelName == "Gen4Core2").state = GameStats.Levels.levelState.unlocked;

		// With no mural room the Gen4Core2 entry shows its lock, and Return on it starts nothing:
		// 3.5 s later the scene is still Hub with no ReturnMarker spawned.
		OpenInGen4(select.level);
		Assert.True(select.levelSelects[0].locked.renderer.enabled);
		Press(KeyCode.Return);
		Engine.RunSeconds(3.5f);
		Assert.Equal("Hub", Application.loadedLevelName);
		Assert.Empty(GameObject.FindGameObjectsWithTag("ReturnMarker"));

		// Once muralRoomUnlocked is set, the same Return spawns exactly one ReturnMarker within
		// half a second, so the load starts only once, and 3 s later the game is in LoadScene with
		// Gen4Core2 as nextScene.
		GameStats.stats.save.muralRoomUnlocked = true;
		Press(KeyCode.Return);
		Engine.RunSeconds(0.5f);
		Assert.Single(GameObject.FindGameObjectsWithTag("ReturnMarker"));
		Engine.RunSeconds(3f);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.Equal("Gen4Core2", GameStats.stats.nextScene);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AWinnersNameEnteredOnTheWheelIsWrittenToAFileInTheWinnersFolder()
	{
		NameInput wheel = null;
		Engine.Build(delegate
		{
			// InactiveStats, a 20-wide ground, a full hero with its scripts enabled and a disabled
			// Pause give the wheel a hero that can walk, land and interact.
			InactiveStats();
			Ground(20f);
			GameObject hero = new GameObject("Hero");
			hero.tag = "Player";
			hero.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
			hero.AddComponent<tk2dSpriteAnimator>();
			hero.AddComponent<PlayerAudio>();
			hero.AddComponent<PlayerMechanics>();
			hero.AddComponent<Animations>();
			hero.AddComponent<PlayerController>();
			GameObject pause = new GameObject("Pause");
			pause.tag = "Pause";
			pause.AddComponent<Pause>().enabled = false;

			GameObject terminal = new GameObject("Name Input");
			terminal.transform.position = new Vector3(0f, 1f, 0f);
			terminal.AddComponent<BoxCollider>().isTrigger = true;
			Part<tk2dSprite>(terminal.transform, "Button");
			Part<tk2dSpriteAnimator>(terminal.transform, "Button");
			wheel = terminal.AddComponent<NameInput>();
			wheel.cinematic = new GameObject("Cinematic").AddComponent<CinematicManager>();
			wheel.flowerInput = Part<Transform>(terminal.transform, "Flower");
			Part<tk2dTextMesh>(wheel.flowerInput, "Name");
			// Eight segments numbered 1 to 8; every down entry is A except the eighth's Z and
			// every up entry is L, so each letter of the name shows which segment and which button
			// gave it.
			for (int i = 1; i <= 8; i++)
			{
				Part<Transform>(wheel.flowerInput, "Segment " + i);
				wheel.wheelSegments.Add(new NameInput.InputWheelSegment { positionOnWheel = i, downInput = i < 8 ? "A" : "Z", upInput = "L" });
			}
		});
		Engine.RunSeconds(1.2f);   // the hero lands in the trigger and its controls unlock
		Press(KeyCode.E);
		Engine.RunSeconds(1.1f);   // the wheel fades in

		// The stick right picks the third segment: Jump adds its down entry, Interact its up entry.
		Input.Hold(KeyCode.RightArrow, true);
		Press(KeyCode.Space);
		Press(KeyCode.E);
		Input.Hold(KeyCode.RightArrow, false);
		// Up+Left picks the eighth segment (the sector between left and up): Jump adds its down entry.
		Input.Hold(KeyCode.UpArrow, true);
		Input.Hold(KeyCode.LeftArrow, true);
		Press(KeyCode.Space);
		Input.Hold(KeyCode.UpArrow, false);
		Input.Hold(KeyCode.LeftArrow, false);
		// P ends the entry; the name ALZ is then expected as both the name and the whole content
		// of ALZ.txt in the Challenge Room Winners folder.
		Press(KeyCode.P);

		Assert.Equal("ALZ", File.ReadAllText(Path.Combine("Challenge Room Winners", "ALZ.txt")));
		Assert.Empty(Engine.exceptions);
	}
}
