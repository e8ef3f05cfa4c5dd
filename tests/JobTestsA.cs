using UnityEngine;
using Xunit;
using static TestScene;

// One test per job, through the game's own scripts as a scene holds them (art blank).
public class JobTestsA
{
	public JobTestsA()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
		GameInputManager.displayedControlMethod = GameInputManager.ControlMethods.Keyboard;   // a static the engine's reset leaves
		DeleteSave();
	}

	// A sprite with blank clips by name: idle, run and fall loop, the rest play once.
	static tk2dSpriteAnimator Clips(GameObject host, params string[] names)
	{
		tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[names.Length];
		for (int i = 0; i < names.Length; i++)
			clips[i] = tk2dSpriteAnimationClip.Blank(names[i], 4, 10f, names[i].StartsWith("idle") || names[i].StartsWith("run") || names[i].StartsWith("fall")
				? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once);
		if (!host.GetComponent<tk2dBaseSprite>()) host.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator animator = host.GetComponent<tk2dSpriteAnimator>() ?? host.AddComponent<tk2dSpriteAnimator>();
		animator.Library = tk2dSpriteAnimation.CreateBlank(host, clips);
		return animator;
	}

	// The hero as the levels hold it: feet at its position, a 2-high controller above them.
	static PlayerController Hero(float x)
	{
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.transform.position = new Vector3(x, 0f, 0f);
		hero.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		System.Collections.Generic.List<string> clips = new System.Collections.Generic.List<string>();
		foreach (string state in new[] { "idle", "run", "jump", "fall", "land", "wallPush", "computer" }) clips.AddRange(new[] { state, state + "Hatless" });
		Clips(hero, clips.ToArray());
		hero.AddComponent<PlayerAudio>();
		hero.AddComponent<PlayerMechanics>();
		hero.AddComponent<PlayerKey>();
		hero.AddComponent<PlayerInventory>();
		hero.AddComponent<Animations>();
		return hero.AddComponent<PlayerController>();
	}

	// The HUD as a level holds it: the panels the interface fades, the paths it looks up, blank prompts,
	// and the gem panel's eight slots (a Gen1 level's gems play the yellow clip).
	static Interface Hud()
	{
		Interface ui = TestScene.Hud();
		Transform t = ui.transform;
		ui.gemHolderSprite = Part<tk2dSprite>(t, "UICamera/Anchor (UpperLeft)/Chip Asset/Gems");
		ui.chipAsset = ui.gemHolderSprite.gameObject;
		for (int i = 1; i <= 8; i++) Clips(Part<tk2dSprite>(ui.chipAsset.transform, "ChipSprite" + i).gameObject, "YellowGemCollect");
		ui.notificationSprite = Part<tk2dSprite>(t, "UICamera/Notification");
		ui.greyedOutNotification = Part<tk2dSprite>(t, "UICamera/Greyed Notification");
		ui.leftTab1 = Part<tk2dSprite>(t, "UICamera/Left Tab 1");
		ui.leftTab2 = Part<tk2dSprite>(t, "UICamera/Left Tab 2");
		ui.leftBody = Part<tk2dSlicedSprite>(t, "UICamera/Left Body");
		ui.leftEnd = Part<tk2dSprite>(t, "UICamera/Left End");
		ui.rightTab1 = Part<tk2dSprite>(t, "UICamera/Right Tab 1");
		ui.rightBody = Part<tk2dSlicedSprite>(t, "UICamera/Right Body");
		ui.rightEnd = Part<tk2dSprite>(t, "UICamera/Right End");
		ui.button = Clips(Part<Transform>(t, "UICamera/Banner/Button").gameObject, "BUTTON_KEY_INTERACT_NOBKG");
		ui.button2 = Clips(Part<Transform>(t, "UICamera/Banner/Button2").gameObject, "BUTTON_KEY_INTERACT_NOBKG");
		ui.yesButton = Clips(Part<Transform>(t, "UICamera/ChatBox/Yes").gameObject, "BUTTON_KEY_INTERACT_NOBKG_SMALL").transform;
		ui.endButton = Clips(Part<Transform>(t, "UICamera/ChatBox/End").gameObject, "BUTTON_KEY_CANCEL_NOBKG_SMALL").transform;
		ui.chatBox = Part<Transform>(t, "UICamera/ChatBox");
		ui.chatTextMesh = Part<tk2dTextMesh>(t, "UICamera/ChatBox/Text");
		ui.nameTextMesh = Part<tk2dTextMesh>(t, "UICamera/ChatBox/Name");
		ui.noButtonText = Part<tk2dTextMesh>(t, "UICamera/ChatBox/No");
		new GameObject("Notifications").AddComponent<UINotificationManager>();
		return ui;
	}

	[Fact]
	public void OptionsAVolumeStepSetsTheMusicAndAConfirmedResolutionIsApplied()
	{
		TitleScene.Register();
		Engine.LoadScene(TitleScene.Name);
		AudioSource music = null;
		Engine.Build(delegate
		{
			// The scene's soundtrack: an OST AudioManager on its own source.
			GameObject ost = new GameObject("OST");
			music = ost.AddComponent<AudioSource>();
			AudioManager manager = ost.AddComponent<AudioManager>();
			manager.isSFX = false;
			manager.controlOstFromStart = true;
		});
		Engine.RunSeconds(0.5f);
		Assert.Equal(1920, Screen.width);
		Assert.Equal(0.25f, music.volume, 4);

		// Settings, Music Volume, one step up.
		Press(KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.RightArrow);
		Assert.Equal(0.3f, music.volume, 4);

		// Resolution, one step back to the next size down, close: the new size is applied and waits for a Yes.
		Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.Escape);
		Assert.Equal(1600, Screen.width);
		Assert.True(GameObject.Find("Confirm Yes").activeInHierarchy);
		Press(KeyCode.RightArrow, KeyCode.Return);
		Assert.Null(GameObject.Find("Confirm Yes"));
		Engine.RunSeconds(16f);   // past the revert countdown
		Assert.Equal(1600, Screen.width);
		Assert.Equal(900, Screen.height);
		Assert.Equal(GameStats.Resolutions.w1600h0900, GameStats.stats.currentResolution);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void InputPromptsFollowAPluggedPadAndGoBackOnAKeyPress()
	{
		TitleScene.Register();
		Engine.LoadScene(TitleScene.Name);
		Engine.RunSeconds(0.5f);
		MainMenu menu = GameObject.Find("MainMenu").GetComponent<MainMenu>();
		tk2dSpriteAnimator[] prompts = { menu.selectButton, menu.cancelButton, menu.moveButton };
		string[] actions = { "SELECT", "CANCEL", "ALLDIRECTIONS" };
		for (int i = 0; i < 3; i++) Assert.Equal("BUTTON_KEY_" + actions[i] + "_NOBKG", prompts[i].CurrentClip.name);

		Input.PlugJoysticks("Controller (Xbox 360 For Windows)");
		Engine.Frame();
		for (int i = 0; i < 3; i++) Assert.Equal("BUTTON_XBOX_" + actions[i] + "_NOBKG", prompts[i].CurrentClip.name);

		Press(KeyCode.DownArrow);
		for (int i = 0; i < 3; i++) Assert.Equal("BUTTON_KEY_" + actions[i] + "_NOBKG", prompts[i].CurrentClip.name);
		Assert.Equal(GameInputManager.ControlMethods.Keyboard, GameInputManager.displayedControlMethod);

		// The stick held right with a key down keeps the key prompts; unplugged, the pad no longer moves anything.
		Input.SetAxis("Xbox Horizontal", 1f);
		Input.Hold(KeyCode.LeftArrow, true);
		Engine.Frame();
		Assert.Equal(GameInputManager.ControlMethods.Keyboard, GameInputManager.displayedControlMethod);
		Input.PlugJoysticks();
		Input.Hold(KeyCode.LeftArrow, false);
		Engine.RunFrames(2);
		Assert.False(GameInputManager.RightInput);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ThePauseKeyStopsTimeAndLocksTheHeroAndResumeRestoresBoth()
	{
		PlayerController hero = null;
		Engine.Build(delegate
		{
			Stats();
			Ground(40f);
			hero = Hero(0f);
			// The pause menu with the children it looks up (its settings panel kept shut: not opened here).
			GameObject menu = new GameObject("Pause");
			menu.tag = "Pause";
			Part<Transform>(menu.transform, "PauseCamera");
			foreach (string entry in new[] { "Resume", "Settings", "Exit game", "Are You Sure?/Yes", "Are You Sure?/No" })
			{
				Part<TextMesh>(menu.transform, entry);
				Part<MeshRenderer>(menu.transform, entry + "/Cursor");
			}
			foreach (string prompt in new[] { "Select", "Cancel", "Move" })
				Clips(Part<Transform>(menu.transform, prompt + "/Button").gameObject, "BUTTON_KEY_" + prompt.ToUpper() + "_NOBKG", "BUTTON_KEY_ALLDIRECTIONS_NOBKG");
			Part<GameSettings>(menu.transform, "Game Settings").gameObject.SetActive(false);
			Pause pause = menu.AddComponent<Pause>();
			pause.pausedBackground = Part<tk2dSprite>(menu.transform, "Background");
			pause.pausedForeground = Part<tk2dSprite>(menu.transform, "Foreground");
		});
		Engine.RunSeconds(1.2f);   // the menu takes keys a second after the level starts

		Press(KeyCode.P);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(hero.PlayerLocked);
		Assert.True(GameStats.stats.Paused);
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.5f);
		Input.Hold(KeyCode.RightArrow, false);
		Assert.Equal(0f, hero.transform.position.x);

		Press(KeyCode.Return);   // Resume
		Assert.Equal(1f, Time.timeScale);
		Assert.False(hero.PlayerLocked);
		Assert.False(GameStats.stats.Paused);
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.5f);
		Assert.True(hero.transform.position.x > 2f, "the hero runs again: x = " + hero.transform.position.x);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AMemoryGemIsSavedOnItsPlateShownInItsSlotAndNotCollectedAgainAfterAReload()
	{
		GameObject gem = null;
		Interface ui = null;
		Engine.RegisterScene("Gen1Core1", delegate
		{
			if (!GameStats.stats) Stats();
			Ground(40f);
			Hero(0f);
			ui = Hud();
			// The bead a gem bursts into (a prefab): it flies to the gem's slot in the panel.
			GameObject bead = Engine.NewPrefab("Bead");
			bead.AddComponent<ParticleSystem>();
			bead.AddComponent<ChipBeads>();
			tk2dSpriteCollectionData sections = bead.AddComponent<tk2dSpriteCollectionData>();
			sections.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "SECTION1" }, new tk2dSpriteDefinition { name = "SECTION2" }, new tk2dSpriteDefinition { name = "SECTION3" } };
			Part<tk2dSprite>(bead.transform, "Sprite").SetSprite(sections, 0);
			// The gem: plate 1, slot 3, its bobbing asset with the particles and the sprite.
			gem = new GameObject("Gem");
			gem.transform.position = new Vector3(4f, 1f, 0f);
			gem.AddComponent<SphereCollider>().isTrigger = true;
			Part<Transform>(gem.transform, "Asset/Particle2");
			Part<Transform>(gem.transform, "Asset/Particle3");
			Clips(Part<Transform>(gem.transform, "Asset/ChipSprite").gameObject, "GemYellowCollect", "GemYellowIdle");
			Chip chip = gem.AddComponent<Chip>();
			chip.bead = bead;
			chip.colour = "Yellow";
			chip.slotNumber = 3;
			chip.beadTimeToCorner = 0.5f;
		});
		Engine.LoadScene("Gen1Core1");
		Engine.RunSeconds(1.1f);
		tk2dSpriteAnimator slot = ui.chipAsset.transform.Find("ChipSprite3").GetComponent<tk2dSpriteAnimator>();
		Assert.Null(slot.CurrentClip);

		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.8f);
		Input.Hold(KeyCode.RightArrow, false);
		Engine.RunSeconds(3f);   // the gem rises, bursts, and its eight beads reach the slot
		Assert.False(gem.activeSelf);
		Assert.Equal(1, GameStats.stats.save.PlateChipCount(1));
		Assert.Equal("YellowGemCollect", slot.CurrentClip?.name);
		Assert.True(slot.GetComponent<tk2dSprite>().color.a >= 1f);   // the panel has faded its gems in

		// Reloaded, the level's gem starts hidden and its slot filled.
		Application.LoadLevel("Gen1Core1");
		Engine.RunFrames(2);
		Assert.False(gem.activeSelf);
		Assert.Equal("YellowGemCollect", ui.chipAsset.transform.Find("ChipSprite3").GetComponent<tk2dSpriteAnimator>().CurrentClip?.name);
		Assert.Equal(1, GameStats.stats.save.PlateChipCount(1));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnItemTakenWithInteractIsInTheInventoryAndTheSaveAndAKeyLockOpensItsDoorOnlyWithAKey()
	{
		PlayerController hero = null;
		DoorScript door = null;
		Engine.Build(delegate
		{
			Stats();
			Ground(40f);
			hero = Hero(0f);
			MainCamera();
			new GameObject("LevelManager") { tag = "LevelManager" }.AddComponent<LevelManager>();
			new GameObject("Notifications").AddComponent<UINotificationManager>();

			// An item where the hero stands, with its sprite, its fade, and the cutscene that waits for the pickup.
			GameObject item = new GameObject("Gen1Core1_Lantern");
			item.AddComponent<BoxCollider>().isTrigger = true;
			Part<tk2dSprite>(item.transform, "ItemSprite");
			Part<tk2dSprite>(item.transform, "FocusFade");
			item.AddComponent<Item>();
			CinematicManager cutscene = item.AddComponent<CinematicManager>();
			cutscene.calledByEvent = true;
			cutscene.events = new System.Collections.Generic.List<CinematicManager.ObjectInfo> { new CinematicManager.ObjectInfo { eventType = CinematicManager.eventTypes.WaitForAction } };
			cutscene.animActionWait = item.AddComponent<CinematicWaitForAction>();
			CinematicWaitForAction.ObjectInfo wait = new CinematicWaitForAction.ObjectInfo { eventNumber = 1, type = CinematicWaitForAction.ListenType.ItemPickup };
			wait.listenObjects.Add(item);
			cutscene.animActionWait.instances = new[] { wait };

			// A key lock the hero walks over (at 4), its key further on (at 8), and the door it opens (at 14).
			GameObject keyLock = new GameObject("Key Lock");
			keyLock.transform.position = new Vector3(4f, 1f, 0f);
			keyLock.AddComponent<BoxCollider>().isTrigger = true;
			Switch lockSwitch = keyLock.AddComponent<Switch>();
			lockSwitch.requiresKey = true;
			lockSwitch.ActivatedOnMovement = true;
			lockSwitch.switchEra = Switch.SwitchType.KeySwitch;
			SwitchAction2 opens = Part<SwitchAction2>(keyLock.transform, "Action");
			opens.type = SwitchAction2.SwitchType.openDoor;
			GameObject key = new GameObject("Key");
			key.transform.position = new Vector3(8f, 1f, 0f);
			key.AddComponent<SphereCollider>().isTrigger = true;
			Clips(Part<Transform>(key.transform, "Sprite").gameObject, "KeySpin");
			key.AddComponent<Key>();
			door = new GameObject("Door").AddComponent<DoorScript>();
			door.transform.position = new Vector3(14f, 2f, 0f);
			door.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
			opens.MovedObjects.Add(door.transform);
		});
		Engine.RunSeconds(1.1f);

		Press(KeyCode.E);
		Engine.RunSeconds(3f);   // the pickup shows the item, then stores it
		Assert.True(hero.GetComponent<PlayerInventory>().CheckItem("Lantern"));
		Assert.Equal(Item.ItemState.PickedUp, GameStats.stats.save.CheckItem("Gen1Core1_Lantern"));
		Assert.Contains(GameStats.stats.save.GetInventory(), i => i.name == "Gen1Core1_Lantern");

		// Over the lock without a key, on to the key and against the shut door.
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(2f);
		Input.Hold(KeyCode.RightArrow, false);
		Assert.False(door.open);
		Assert.True(hero.GetComponent<PlayerKey>().GotKey());
		Assert.True(hero.transform.position.x < 14f, "the shut door stops the hero: x = " + hero.transform.position.x);

		// Back over the lock with the key: the key is used and the door opens.
		Input.Hold(KeyCode.LeftArrow, true);
		Engine.RunSeconds(1.2f);
		Input.Hold(KeyCode.LeftArrow, false);
		Engine.RunSeconds(0.5f);
		Assert.True(door.open);
		Assert.False(door.collider.enabled);
		Assert.False(hero.GetComponent<PlayerKey>().GotKey());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TwoPartnerSwitchesWhoseActionTurnsByItselfKeepItGoing()
	{
		Transform block = null;
		Engine.Build(delegate
		{
			Stats();
			Ground(40f);
			Hero(0f);
			new GameObject("LevelManager") { tag = "LevelManager" }.AddComponent<LevelManager>();
			// Two switches, each the other's partner; the first one's action moves a block 2 right and back,
			// 0.5 s each way, turning with no press.
			Switch first = new GameObject("Switch A").AddComponent<Switch>();
			Switch second = new GameObject("Switch B").AddComponent<Switch>();
			first.gameObject.AddComponent<BoxCollider>().isTrigger = second.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			first.partnerSwitches.Add(second);
			second.partnerSwitches.Add(first);
			SwitchAction2 moves = Part<SwitchAction2>(first.transform, "Action");
			moves.type = SwitchAction2.SwitchType.move;
			moves.IsContinuous = moves.fwd = true;
			moves.MoveBy = new Vector3(2f, 0f, 0f);
			moves.MovementTimeFwd = moves.MovementTimeBkwd = 0.5f;
			block = new GameObject("Block").transform;
			moves.MovedObjects.Add(block);
		});
		Engine.RunSeconds(1.2f);   // out, back, and 0.2 s out again
		Assert.InRange(block.position.x, 0.7f, 0.9f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AChallengeRoomExitDoorWithoutAPromptIsLeftWithInteract()
	{
		Engine.Build(delegate
		{
			Stats();
			Interface ui = Hud();
			ui.banner = Part<tk2dSlicedSprite>(ui.transform, "UICamera/Banner").transform;   // the exit takes the banner out
			tk2dTextMesh bannerText = Part<tk2dTextMesh>(ui.banner, "Text");
			bannerText.color = Color.clear;
			Set(ui, "text", bannerText);
			Fadebox();
			Ground(20f);
			Hero(0f);
			MainCamera();

			// An exit door (no "Button" prompt child) where the hero stands; Interact starts its exit.
			GameObject exit = new GameObject("Challenge Room Exit");
			exit.transform.position = new Vector3(0f, 1f, 0f);
			exit.AddComponent<BoxCollider>().isTrigger = true;
			Clips(Part<Transform>(exit.transform, "ChallengeRoomSprite").gameObject, "ChallengeRoomDoorUnlockSewer");
			LoadNewLevel loader = exit.AddComponent<LoadNewLevel>();
			loader.callSetupExternally = true;
			loader.exitMethod = LoadNewLevel.ExitMethod.Door;
			loader.leeway = 0.5f;
			loader.nextLevel = LoadNewLevel.NextLevel.HUB;
			exit.AddComponent<ChallengeRoomTrigger>().challengeRoomExitDoor = true;
		});
		Engine.RunSeconds(1.1f);

		Press(KeyCode.E);
		Assert.Equal(FadeboxScript.FadeboxState.fadingGameOut, FadeboxScript.fadebox.fadeboxState);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ARecordedCloneRunIsReplayedToTheSameEndPoint()
	{
		GameObject clone = null;
		Engine.RegisterScene("Gen3Core1", delegate
		{
			Stats();
			Ground(60f);
			Hero(3f);   // the sprite hero: the machine itself looks up only its clone's model
			Hud();
			MainCamera().gameObject.AddComponent<Cam>().bounds = new CameraBounds(100f, -100f, -100f, 100f);

			// The clone machine: its record area (where the hero stands), its chamber (the clone steps out at 6),
			// its play pad (at 0), and the clone, a gen3 model parked out of the level until it runs.
			GameObject machine = new GameObject("Clone Machine");
			machine.transform.position = new Vector3(3f, 1f, 0f);
			machine.AddComponent<BoxCollider>().isTrigger = true;
			Part<Transform>(machine.transform, "CloneMachineSprites/CloneChamber").position = new Vector3(6f, 1.5625f, 0f);
			Transform pad = Part<BoxCollider>(machine.transform, "Play Pad").transform;
			pad.position = new Vector3(0f, 1f, 0f);
			pad.collider.isTrigger = true;
			Clips(Part<Transform>(pad, "CloneMachineSprites/CapsuleSwitch").gameObject, "CapsuleSwitchRecorded", "CapsuleSwitchRecording", "CapsuleSwitchPlaying");
			Clips(Part<Transform>(pad, "CloneMachineSprites/Button").gameObject, "BUTTON_KEY_INTERACT_BKG");
			pad.gameObject.AddComponent<ClonePlayTrigger>();
			clone = Part<Transform>(machine.transform, "Clone").gameObject;
			clone.tag = "Clone";
			clone.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
			SmoothMoves.BoneAnimation model = Part<SmoothMoves.BoneAnimation>(clone.transform, "Model");
			model.gameObject.AddComponent<SkinnedMeshRenderer>();
			foreach (string loop in new[] { "idleHatless", "runHatless", "fallHatless" }) model.AddClip(loop, 10, 30f, WrapMode.Loop);
			foreach (string once in new[] { "jumpHatless", "landHatless", "spawnHatless", "shutdownHatless" }) model.AddClip(once, 30, 30f, WrapMode.Once);
			model.AddUserTrigger("landHatless", 9, "EndOfAnim");
			Part<Animation>(clone.transform, "Timer").AddClip(new AnimationClip { name = "TimerCountdown", length = 1f }, "TimerCountdown");
			Part<Timer>(clone.transform, "Timer");
			Part<tk2dAnimationAdapter>(clone.transform, "Timer/Shell").gameObject.AddComponent<Animation>();
			clone.AddComponent<PlayerAudio>();
			PlayerMechanics mechanics = clone.AddComponent<PlayerMechanics>();
			mechanics.isClone = true;
			mechanics.characterGen = PlayerMechanics.CharacterGenerations.gen3;
			clone.AddComponent<Animations>();
			clone.AddComponent<PlayerController>();
			CloneRecordTrigger record = machine.AddComponent<CloneRecordTrigger>();
			record.lightSprite = Clips(Part<Transform>(machine.transform, "CloneMachineSprites/Light").gameObject, "CapsuleLightOn", "CapsuleLightOff");
			record.chamberSprite = Clips(Part<Transform>(machine.transform, "CloneMachineSprites/Chamber").gameObject, "ChamberOpen");
			record.screenSprite = Clips(Part<Transform>(machine.transform, "CloneMachineSprites/Screen").gameObject, "ScreenOn");
			record.button = Clips(Part<Transform>(machine.transform, "CloneMachineSprites/Button").gameObject, "BUTTON_KEY_RECORD_BKG");
		});
		Engine.LoadScene("Gen3Core1");
		Engine.RunSeconds(1.1f);
		CloneRecordTrigger machineTrigger = clone.transform.parent.GetComponent<CloneRecordTrigger>();

		// Record: the clone steps out, runs right and jumps, then Record again ends the run.
		Press(KeyCode.R);
		Assert.Equal(CloneRecordTrigger.CloneStates.Recording, machineTrigger.CurrentState);
		Engine.RunSeconds(0.6f);
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.4f);
		Input.Press(KeyCode.Space);
		Engine.RunSeconds(0.4f);
		Input.Hold(KeyCode.RightArrow, false);
		Engine.RunSeconds(0.6f);
		Press(KeyCode.R);
		Vector3 recordedEnd = LastActivePosition(clone, 3f);
		Assert.Equal(CloneRecordTrigger.CloneStates.Recorded, machineTrigger.CurrentState);
		Assert.True(recordedEnd.x > 9f, "the recorded run: x = " + recordedEnd.x);

		// Play: the hero steps onto the pad and interacts; the clone runs the recording again.
		Input.Hold(KeyCode.LeftArrow, true);
		Engine.RunSeconds(0.3f);
		Input.Hold(KeyCode.LeftArrow, false);
		Press(KeyCode.E);
		Assert.Equal(CloneRecordTrigger.CloneStates.Playing, machineTrigger.CurrentState);
		Vector3 replayedEnd = LastActivePosition(clone, 6f);
		Assert.Equal(CloneRecordTrigger.CloneStates.Recorded, machineTrigger.CurrentState);
		Assert.Equal(recordedEnd.x, replayedEnd.x, 3);
		Assert.Equal(recordedEnd.y, replayedEnd.y, 3);
		Assert.Empty(Engine.exceptions);
	}

	// Runs up to the given seconds and gives where the clone was last seen in the level (before it is parked again).
	static Vector3 LastActivePosition(GameObject clone, float seconds)
	{
		Vector3 last = clone.transform.position;
		for (int i = 0; i < seconds * 60f; i++)
		{
			if (clone.transform.position.z < 50f) last = clone.transform.position;
			Engine.Frame();
		}
		return last;
	}
}
