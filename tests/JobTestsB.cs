/*
 * These tests check the HUD coin counter and banner, quick-time events, the intro, the hub's level
 * terminal and the mural dispenser by running the game's own scripts on small scenes. Each test
 * builds its objects inside Engine.Build, which lets the test capture them in locals. It then
 * moves time forward with Engine.Frame, RunSeconds or RunFrames and presses keys through
 * Input.Press. Finally it asserts on component state, on the save in GameStats.stats and on
 * Engine.exceptions being empty. xUnit makes a new instance for each test and disposes it
 * afterwards, so the constructor and Dispose run around every test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

// The HUD, the hub's level select, the mural room, quick-time events and the intro,
// each through the game's own scripts with the objects a level holds for them (art blank).
public class JobTestsB : System.IDisposable
{
	/// <summary>
	/// Resets the engine before the save is deleted. Later Builds then start from an empty scene.
	/// </summary>
	public JobTestsB()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
		// Calling Dispose here also removes a save left from an earlier run, not only one left by
		// the previous test.
		Dispose();
	}

	// A load from the hub saves the game: no save is left for the next test.
	public void Dispose()
	{
		DeleteSave();
	}

	// A button prompt: a blank sprite and its animator, with the clips given.
	static tk2dSpriteAnimator Prompt(Transform root, string path, params string[] clips)
	{
		// The prompt sprite is created at the path under root, and the animator goes on that
		// sprite's own object.
		tk2dSprite sprite = Part<tk2dSprite>(root, path);
		tk2dSpriteAnimator animator = sprite.gameObject.AddComponent<tk2dSpriteAnimator>();
		// Each clip name becomes a blank clip of one frame at 1 fps that loops. With no names
		// given, ConvertAll returns an empty array and the library has no clips, as in every Hud
		// call.
		animator.Library = tk2dSpriteAnimation.CreateBlank(sprite.gameObject, System.Array.ConvertAll(clips, c => tk2dSpriteAnimationClip.Blank(c, 1, 1f, tk2dSpriteAnimationClip.WrapMode.Loop)));
		return animator;
	}

	// The HUD (Interface) with the panels, chat box and banner a level sets on it.
	static Interface Hud()
	{
		// Starts from the shared HUD and fills the fields the Interface reads. The parts hang
		// under three anchors of its UICamera.
		Interface ui = TestScene.Hud();
		Transform t = ui.transform;
		string left = "UICamera/Anchor (UpperLeft)/", right = "UICamera/Anchor (UpperRight)/", mid = "UICamera/Anchor (MiddleCenter)/";
		ui.notificationSprite = Part<tk2dSprite>(t, left + "Notification");
		ui.greyedOutNotification = Part<tk2dSprite>(t, left + "Greyed Notification");
		ui.gemHolderSprite = Part<tk2dSprite>(t, left + "Gems");
		// Eight chip sprites, ChipSprite1 to ChipSprite8, go under the gem holder. chipAsset is
		// then the gem holder object itself.
		for (int i = 1; i <= 8; i++) Part<tk2dSprite>(ui.gemHolderSprite.transform, "ChipSprite" + i);
		ui.chipAsset = ui.gemHolderSprite.gameObject;
		ui.leftTab1 = Part<tk2dSprite>(t, left + "Tab1");
		ui.leftTab2 = Part<tk2dSprite>(t, left + "Tab2");
		ui.leftBody = Part<tk2dSlicedSprite>(t, left + "Body");
		ui.leftEnd = Part<tk2dSprite>(t, left + "End");
		ui.rightTab1 = Part<tk2dSprite>(t, right + "Tab1");
		ui.rightBody = Part<tk2dSlicedSprite>(t, right + "Body");
		ui.rightEnd = Part<tk2dSprite>(t, right + "EndTab");
		ui.chatBox = Part<tk2dSlicedSprite>(t, mid + "ChatBox").transform;
		ui.chatTextMesh = Part<tk2dTextMesh>(ui.chatBox, "Chat Text");
		ui.nameTextMesh = Part<tk2dTextMesh>(ui.chatBox, "Name Text");
		ui.yesButton = Prompt(ui.chatBox, "Yes Button").transform;
		ui.endButton = Prompt(ui.chatBox, "End Button").transform;
		ui.yesButtonText = Part<tk2dTextMesh>(ui.yesButton, "Text");
		ui.noButtonText = Part<tk2dTextMesh>(ui.endButton, "Text");
		ui.banner = Part<tk2dSlicedSprite>(t, mid + "Banner").transform;
		tk2dTextMesh text = Part<tk2dTextMesh>(ui.banner, "Text");
		// The banner text starts fully transparent. The banner test can then see it rise to full
		// alpha and fade back to zero.
		text.color = Color.clear;
		// This one field is filled through Set with the member name "text", not by direct
		// assignment like the fields around it.
		Set(ui, "text", text);
		ui.symbol = Part<tk2dTextMesh>(ui.banner, "Symbol");
		ui.button = Prompt(ui.banner, "Button");
		ui.button2 = Prompt(ui.banner, "Button2");
		ui.questIcon = Prompt(ui.banner, "Quest Icon");
		return ui;
	}

	// The hero as the levels hold it (feet at its position) with the cache-back marker it leaves on blipping out.
	static PlayerController Hero(float x, float y)
	{
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.transform.position = new Vector3(x, y, 0f);
		// The capsule centre sits one unit up, so the collider stands above the position that
		// marks the feet.
		hero.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		hero.AddComponent<tk2dSprite>();
		// The idle and fall clips have four frames looping at 10 fps. The land clip has two frames
		// and plays once.
		hero.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.CreateBlank(hero,
			tk2dSpriteAnimationClip.Blank("idleHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("fallHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop),
			tk2dSpriteAnimationClip.Blank("landHatless", 2, 10f, tk2dSpriteAnimationClip.WrapMode.Once));
		hero.AddComponent<PlayerAudio>();
		// The cacheback marker is a prefab made by the engine and hung on the mechanics' cache.
		hero.AddComponent<PlayerMechanics>().cache.cachebackMarker = Engine.NewPrefab("Cacheback Marker");
		hero.AddComponent<Animations>();
		return hero.AddComponent<PlayerController>();
	}

	/// <summary>
	/// Builds a coin: a trigger sphere with an animated sprite child holding three coin clips and a
	/// collect clip.
	/// </summary>
	static void Coin(string name, float x, float y)
	{
		GameObject coin = new GameObject(name);
		coin.transform.position = new Vector3(x, y, 0f);
		coin.AddComponent<SphereCollider>().isTrigger = true;
		tk2dSpriteAnimator anim = Prompt(coin.transform, "Sprite", "Coin1", "Coin2", "Coin3", "CoinCollect");
		// Prompt makes every clip loop, so the collect clip is switched back to play once.
		anim.GetClipByName("CoinCollect").wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
		coin.AddComponent<Coin>();
	}

	[Fact]
	public void CoinsCountUpOnTheCounterAndABannerZoneShowsItsTextAndFadesItOnLeaving()
	{
		Interface ui = null;
		Transform hero = null;
		Engine.Build(delegate
		{
			Stats();
			ui = Hud();
			// The walker is a bare CharacterController tagged Player with no PlayerController. The
			// test moves it by setting its position directly.
			GameObject walker = new GameObject("Hero");
			walker.tag = "Player";
			walker.transform.position = new Vector3(-10f, 0f, 0f);
			walker.AddComponent<CharacterController>();
			hero = walker.transform;
			// All three coins sit at the origin, so one move of the walker touches all of them
			// together.
			for (int i = 1; i <= 3; i++) Coin("Coin" + i, 0f, 0f);
			GameObject zone = new GameObject("Banner Zone");
			zone.transform.position = new Vector3(10f, 0f, 0f);
			zone.AddComponent<BoxCollider>().isTrigger = true;
			// The banner zone is a trigger at x = 10, clear of the coins at the origin.
			zone.AddComponent<BannerScript>().words = "Press to read";
		});
		tk2dTextMesh counter = ui.transform.Find("UICamera/Anchor (UpperRight)/Coins/Coin Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh banner = ui.banner.Find("Text").GetComponent<tk2dTextMesh>();
		// After one frame the counter already shows zero before anything is touched.
		Engine.Frame();
		Assert.Equal("0", counter.text);

		// Three coins touched at once wait on the stack for 3 s, then count up one by one into the save.
		hero.position = Vector3.zero;
		// At 2.5 s the counter still reads zero. At 3.5 s it reads 3, and the save holds the same
		// count.
		Engine.RunSeconds(2.5f);
		Assert.Equal("0", counter.text);
		Engine.RunSeconds(1f);
		Assert.Equal("3", counter.text);
		Assert.Equal(3, GameStats.stats.save.coins);

		// Moving to x = 10 puts the walker inside the zone. After 1.5 s the words are shown at
		// full alpha.
		hero.position = new Vector3(10f, 0f, 0f);
		Engine.RunSeconds(1.5f);
		Assert.Equal("Press to read", banner.text);
		Assert.True(banner.color.a >= 1f);
		// Moving to x = 20 leaves the zone. Within 1.2 s both the text and the banner's sliced
		// sprite reach zero alpha.
		hero.position = new Vector3(20f, 0f, 0f);
		Engine.RunSeconds(1.2f);
		Assert.True(banner.color.a <= 0f);
		Assert.True(ui.banner.GetComponent<tk2dSlicedSprite>().color.a <= 0f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AQuickTimeEventIsCompletedByTheShownButtonAndFailedByAWrongOne()
	{
		HelmetUI helmet = null;
		// The clip the helmet should show is the input manager's name for Interact with "_LARGE"
		// added. It is worked out before Build so the button's library holds exactly that clip.
		string shownClip = GameInputManager.GetButtonName("Interact", true) + "_LARGE";
		Engine.Build(delegate
		{
			new GameObject("Input").AddComponent<GameInputManager>();
			GameObject timer = new GameObject("Timer");
			// The timer gets a one-second TimerCountdown clip and a Shell child with an animation
			// adapter.
			timer.AddComponent<Animation>().AddClip(new AnimationClip { name = "TimerCountdown", length = 1f }, "TimerCountdown");
			Part<tk2dAnimationAdapter>(timer.transform, "Shell");
			helmet = new GameObject("Helmet").AddComponent<HelmetUI>();
			helmet.timer = timer.AddComponent<Timer>();
			helmet.warningSprite = Part<tk2dSprite>(helmet.transform, "Warning");
			// The helmet has a single button slot, whose sprite carries the expected clip.
			helmet.buttons = new HelmetUI.buttonInfo[] { new HelmetUI.buttonInfo { sprite = (tk2dSprite)Prompt(helmet.transform, "Button", shownClip).Sprite } };
		});
		Engine.Frame();
		List<string> results = new List<string>();
		ButtonEvent qte = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();
		// The callback records done and needed as text, so the asserts can check both the order
		// and the values of each report.
		qte.Setup(ButtonEvent.ButtonType.Single, 0f, 0f, 0f, 0.5f, 2f, false, false, (done, needed) => results.Add(done + "/" + needed), "Interact");
		// After 0.6 s the prompt is showing: the helmet plays the expected clip on a white sprite.
		Engine.RunSeconds(0.6f);
		tk2dSpriteAnimator shown = helmet.buttons[0].sprite.GetComponent<tk2dSpriteAnimator>();
		Assert.Equal(shownClip, shown.CurrentClip.name);
		Assert.Equal(Color.white, shown.Sprite.color);
		// Pressing E completes the event in one frame. It reports 1/1, destroys the ButtonEvent
		// and clears the prompt sprite.
		Input.Press(KeyCode.E);
		Engine.Frame();
		Assert.Equal(new[] { "1/1" }, results);
		// Unity's bool conversion is false for a destroyed object, so this checks that the event
		// removed itself.
		Assert.False(qte);
		Assert.Equal(Color.clear, shown.Sprite.color);

		// A wrong button takes 0.2 s off the time left: with 0.25 s left it fails the event at once.
		qte = new GameObject("Notification Button", typeof(ButtonEvent)).GetComponent<ButtonEvent>();
		qte.Setup(ButtonEvent.ButtonType.Single, 0f, 0f, 0f, 0.5f, 0.3f, false, false, (done, needed) => results.Add(done + "/" + needed), "Interact");
		// C is pressed after 0.55 s. Within 0.1 s the second event reports 0/1, is destroyed and
		// turns the warning sprite red.
		Engine.RunSeconds(0.55f);
		Input.Press(KeyCode.C);
		Engine.RunSeconds(0.1f);
		Assert.Equal(new[] { "1/1", "0/1" }, results);
		Assert.False(qte);
		Assert.Equal(Color.red, helmet.warningSprite.color);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheIntroTypesItsLinesThenLoadsTheStartMenuWithTheSaveResetFromTheTemplate()
	{
		GameStats.SaveData template = new GameStats.SaveData();
		// The template's completed-levels list comes from TitleScene.LevelList. That is the list a
		// reset save starts with.
		template.levelsCompleted = TitleScene.LevelList();
		IntroNarrative intro = null;
		Engine.Build(delegate
		{
			GameStats stats = Stats();
			// Coins and music volume are set before the intro starts. This shows which values the
			// reset keeps: after Build the save is the template itself with zero coins, but the
			// volume of 0.2 carries over.
			stats.save.coins = 40;
			stats.save.volumeMusic = 0.2f;
			intro = new GameObject("Intro").AddComponent<IntroNarrative>();
			intro.gameObject.AddComponent<MeshRenderer>();
			intro.textMesh = new GameObject("Text").AddComponent<tk2dTextMesh>();
			// The blip starts inactive. It is active once the last line has been typed.
			intro.blip = new GameObject("Blip");
			intro.blip.SetActive(false);
			intro.blankSaveTemplate = template;
		});
		Assert.Same(template, GameStats.stats.save);
		Assert.Equal(0, GameStats.stats.save.coins);
		Assert.Equal(0.2f, GameStats.stats.save.volumeMusic);

		Engine.RunSeconds(0.5f);
		// Half a second in, only the first line has started typing.
		Assert.StartsWith("Intro line 1.", intro.textMesh.text);
		Assert.DoesNotContain("Intro line 2", intro.textMesh.text);
		// Runs at most 60 × 30 = 1800 frames and stops as soon as the next scene becomes
		// StartMenu.
		for (int i = 0; i < 60 * 30 && GameStats.stats.nextScene != "StartMenu"; i++) Engine.Frame();
		Assert.Contains("Intro line 5.", intro.textMesh.text);
		Assert.Contains("Message 18.", intro.textMesh.text);
		Assert.Contains("Intro line 6.", intro.textMesh.text);
		Assert.True(intro.blip.activeSelf);
		// Two more frames are enough for the load to go through LoadScene. The save is still the
		// template afterwards.
		Engine.RunFrames(2);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.Same(template, GameStats.stats.save);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ALockedTerminalEntryShowsItsLockAndSelectDoesNothingWhileAnUnlockedOneLoads()
	{
		HubLevelSelect terminal = null;
		HubGenerationSelect hub = null;
		PlayerController hero = null;
		Engine.Build(delegate
		{
			Stats();
			Hud();
			Fadebox();
			// The hub's map manager is only asked for the quest text here.
			new GameObject("Gen1Core1MapManager").AddComponent<MapManager>().enabled = false;
			Ground(20f);
			hero = Hero(0f, 0f);
			hub = new GameObject("Hub").AddComponent<HubGenerationSelect>();
			Prompt(hub.transform, "Button");
			hub.gen1Player = hero;
			hub.currentGen = HubGenerationSelect.Generation.Gen1;   // the hero has entered Gen1's part of the hub

			GameObject computer = new GameObject("Computer Camera");
			// The terminal's camera starts off. Interacting with the terminal switches it on.
			computer.AddComponent<Camera>().enabled = false;
			Transform screen = computer.transform;
			// These text meshes and sprites fill the key panel. LockIcon is the large lock the
			// test checks for each entry.
			foreach (string text in new[] { "Level Title", "Gems", "Coins", "Item Text", "Primary Quest Title", "Primary Quest Description" })
				Part<tk2dTextMesh>(screen, "Static Objects/Key/" + text);
			Part<MeshRenderer>(screen, "Static Objects/Key/CoinIcon");
			foreach (string sprite in new[] { "Item Icon", "DisplayingIcon", "LockIcon" }) Part<tk2dSprite>(screen, "Static Objects/Key/" + sprite);
			foreach (string button in new[] { "Arrow Button", "Select Button", "Cancel Button" }) Prompt(screen, "Static Objects/Controls/" + button);
			Part<Transform>(screen, "Static Outline Sprites");
			// Each of the two levels has a map node with Lock and Select child sprites under the
			// Gen1 group.
			foreach (string node in new[] { "Chal1", "Core1" })
			{
				Part<tk2dSprite>(screen, "Gen1/" + node);
				Part<tk2dSprite>(screen, "Gen1/" + node + "/Lock");
				Part<tk2dSprite>(screen, "Gen1/" + node + "/Select");
			}

			GameObject desk = new GameObject("Terminal");
			// The 2×2 trigger centred at y = 1 covers the hero standing at the origin.
			desk.transform.position = new Vector3(0f, 1f, 0f);
			desk.AddComponent<BoxCollider>().isTrigger = true;
			desk.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
			terminal = desk.AddComponent<HubLevelSelect>();
			terminal.level = hub;
			terminal.generation = HubGenerationSelect.Generation.Gen1;
			terminal.computerCamera = computer.AddComponent<tk2dCamera>();
			terminal.yButton = (tk2dSprite)Prompt(desk.transform, "Y Button").Sprite;
			// The two entries point at each other: Core1 leads right to Chal1, and Chal1 leads
			// left back to Core1.
			terminal.levelSelects = new List<HubLevelSelect.LevelSelect> {
				new HubLevelSelect.LevelSelect { levelName = "Gen1Core1", levelSelectRight = "Gen1Chal1" },
				new HubLevelSelect.LevelSelect { levelName = "Gen1Chal1", levelSelectLeft = "Gen1Core1" } };
		});
		// The big lock renderer is fetched once and checked after each move through the list.
		Renderer bigLock = terminal.computerCamera.transform.Find("Static Objects/Key/LockIcon").renderer;
		Engine.RunSeconds(1.2f);   // the hero's controls are locked for a second after it spawns
		// With the hero inside the trigger, the terminal shows its Y prompt.
		Assert.True(terminal.yButton.renderer.enabled);

		// E opens the terminal. It switches on the computer camera, marks the hub as in level
		// select and starts on the first entry, which is unlocked.
		Input.Press(KeyCode.E);
		Engine.RunSeconds(1f);
		Assert.True(terminal.computerCamera.camera.enabled);
		Assert.True(hub.inLevelSelect);
		Assert.Equal("Gen1Core1", terminal.currentLevelSelect.levelName);
		Assert.False(bigLock.enabled);
		Assert.False(terminal.levelSelects[0].locked.renderer.enabled);

		// The right arrow follows levelSelectRight to Chal1. That entry is locked, so both the big
		// lock and its own lock sprite show.
		Input.Press(KeyCode.RightArrow);
		Engine.RunSeconds(0.5f);
		Assert.Equal("Gen1Chal1", terminal.currentLevelSelect.levelName);
		Assert.True(bigLock.enabled);
		Assert.True(terminal.levelSelects[1].locked.renderer.enabled);
		// Selecting the locked entry sets no next scene, even after 3.5 s, and the terminal stays
		// open.
		Input.Press(KeyCode.Return);
		Engine.RunSeconds(3.5f);
		Assert.Equal("", GameStats.stats.nextScene);
		Assert.True(terminal.computerCamera.camera.enabled);

		Input.Press(KeyCode.LeftArrow);
		Engine.RunSeconds(0.5f);
		Assert.False(bigLock.enabled);
		// Selecting Core1 sets it as the next scene, starts the fadebox fading the game out and
		// hides the hero.
		Input.Press(KeyCode.Return);
		Engine.RunSeconds(0.5f);
		Assert.Equal("Gen1Core1", GameStats.stats.nextScene);
		Assert.Equal(FadeboxScript.FadeboxState.fadingGameOut, FadeboxScript.fadebox.fadeboxState);
		Assert.False(hero.renderer.enabled);   // blipped out
		// After the fade the game has moved to LoadScene.
		Engine.RunSeconds(3f);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	// A cinematic started by a script, standing for its steps with one pause of a second.
	static CinematicManager Cinematic(Transform root, string path)
	{
		CinematicManager cinematic = Part<CinematicManager>(root, path);
		cinematic.calledByEvent = true;
		cinematic.events = new List<CinematicManager.ObjectInfo> { new CinematicManager.ObjectInfo { eventType = CinematicManager.eventTypes.Nothing, preEventDelay = 1f } };
		return cinematic;
	}

	[Fact]
	public void PlacingThePlateAtTheWaitingDispenserRaisesTheTotemAndBringsUpTheDoor()
	{
		MuralSymbolDispenser dispenser = null;
		Transform totem = null, door = null;
		GoldPlate plate = null;
		MuralDoor muralDoor = null;
		Engine.Build(delegate
		{
			// Back from the level whose eighth gem completed plate 1.
			GameStats stats = Stats();
			// The save starts with Plate1 completed and MuralPlateEntry marked solved. After the
			// entry runs, that mark is checked as cleared.
			stats.save.SetCompletedPlate("Plate1");
			stats.save.CheckSolve("MuralPlateEntry");
			stats.save.SetSolve("MuralPlateEntry");
			Hud();
			Fadebox();
			GameObject camera = MainCamera().gameObject;
			Ground(40f);
			PlayerController hero = Hero(0f, 0f);
			Cam cam = camera.AddComponent<Cam>();
			// Camera bounds of 50 on each side keep the camera free across the 40-unit ground.
			cam.bounds = new CameraBounds(50f, -50f, -50f, 50f);

			dispenser = Part<MuralSymbolDispenser>(new GameObject("Mural").transform, "Dispenser1");
			dispenser.transform.position = new Vector3(10f, 1f, 0f);
			dispenser.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			// The plate level matches the completed plate, so this dispenser is the one waiting.
			dispenser.plateLevel = "Plate1";
			Cinematic(dispenser.transform, "CinematicNoPan");
			Cinematic(dispenser.transform, "FollowLineCinematic");
			Animation animation = Part<Animation>(dispenser.transform, "Animation");
			// WaitingStart plays once and Waiting loops. The test checks that Waiting is playing
			// while the dispenser waits.
			animation.AddClip(new AnimationClip { name = "WaitingStart", length = 1f }, "WaitingStart");
			animation.AddClip(new AnimationClip { name = "Waiting", length = 1f, wrapMode = WrapMode.Loop }, "Waiting");
			Prompt(dispenser.transform, "button");
			dispenser.gemSprite = Prompt(dispenser.transform, "Gem");
			dispenser.energyLine = Part<PixelPathManager>(dispenser.transform, "Energy Line");
			// The energy line's material gets a 4×4 ARGB32 texture.
			dispenser.energyLine.gameObject.AddComponent<MeshRenderer>().material.SetTexture(0, new Texture2D(4, 4, TextureFormat.ARGB32, false));
			// The recording has one pixel, at the origin on frame 0, at 32 pixels per unit.
			dispenser.energyLine.ppm = 32f;
			dispenser.energyLine.addPixelAtLocation.Add(Vector2.zero);
			dispenser.energyLine.addPixelOnFrame.Add(0);
			// A spark where the line starts, after (sorted first) a trigger the recording never reached.
			dispenser.energyLine.spawnedParticleEffect = Engine.NewPrefab("Spark");
			dispenser.energyLine.particlePixelTriggers.AddRange(new[] { Vector2.one, Vector2.zero });
			dispenser.energyLine.particleTriggeredFrame.AddRange(new[] { -1, 0 });

			// The mural's door, shut (its collider off) while any dispenser waits for a plate.
			muralDoor = new GameObject("Mural Door").AddComponent<MuralDoor>();
			// The door's collider is the one checked off while the dispenser waits and on after
			// the plate is placed.
			muralDoor.gameObject.AddComponent<BoxCollider>();
			muralDoor.dispensers.Add(dispenser);

			GameObject doorway = new GameObject("Mural Room Door");
			doorway.tag = "MuralRoomDoor";
			doorway.AddComponent<BoxCollider>();
			MuralRoomDoor roomDoor = doorway.AddComponent<MuralRoomDoor>();
			// The curve runs from 0 at time 0 to 1 at time 1, with tangents of 1 at both ends.
			roomDoor.verticalPosition.keys = new[] { new Keyframe { time = 0f, value = 0f, outTangent = 1f }, new Keyframe { time = 1f, value = 1f, inTangent = 1f } };
			Prompt(doorway.transform, "Button");
			door = doorway.transform;

			MuralRoomManager manager = new GameObject("Mural Room Manager").AddComponent<MuralRoomManager>();
			manager.gen1Player = hero.transform;
			manager.gen1Cam = cam;
			// The totem starts at height 0. It rises only after the plate is placed.
			manager.totem = totem = new GameObject("Totem").transform;
			manager.transitionCinematic = Cinematic(manager.transform, "Transition");
			manager.doorAppearCinematic = Cinematic(manager.transform, "Door Appear");
			manager.hatIcon = Part<tk2dAnimationAdapter>(manager.transform, "Hat Icon");
			manager.hatIcon.gameObject.SetActive(false);
			plate = manager.goldPlate = Part<GoldPlate>(manager.transform, "Gold Plate");
			plate.plate = Part<tk2dSprite>(plate.transform, "Plate").transform;
			plate.gemSprite = Part<tk2dSprite>(plate.transform, "Gem");
			plate.gem = plate.gemSprite.transform;
			Part<tk2dSprite>(plate.transform, "WhiteOut");
			plate.gameObject.AddComponent<MeshRenderer>();
			// The gold plate starts inactive. At the 15 s check it is inactive again after its
			// flight to the hero.
			plate.gameObject.SetActive(false);
		});
		// The gold plate flies to the hero, who is put by the dispenser; the dispenser then waits for it.
		Engine.RunSeconds(15f);
		Assert.False(plate.gameObject.activeSelf);
		Assert.False(GameStats.stats.save.CheckSolve("MuralPlateEntry"));
		Assert.True(dispenser.WaitingForPlate());
		Assert.True(dispenser.transform.Find("Animation").animation.IsPlaying("Waiting"));
		Assert.Equal(0f, totem.position.y);
		Assert.False(door.collider.enabled);
		Assert.False(muralDoor.collider.enabled);

		// E places the plate. Within 2 s a copy of the Spark prefab exists; Unity names instances
		// with "(Clone)".
		Input.Press(KeyCode.E);
		Engine.RunSeconds(2f);
		Assert.NotNull(GameObject.Find("Spark(Clone)"));
		Engine.RunSeconds(6f);
		// Six seconds later the dispenser is marked solved, the totem and door have risen to 2.25
		// and 3.5 (to three decimals), and both door colliders are on again.
		Assert.True(GameStats.stats.save.CheckSolve("Dispenser1"));
		Assert.Equal(2.25f, totem.position.y, 3);
		Assert.Equal(3.5f, door.position.y, 3);
		Assert.True(door.collider.enabled);
		Assert.True(muralDoor.collider.enabled);
		Assert.Empty(Engine.exceptions);
	}
}
