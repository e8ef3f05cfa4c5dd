/*
 * Builds a cutscene object holding a CinematicManager and whichever step components a test needs,
 * then drives it through the static Engine by frames, seconds and simulated key presses. Each test
 * makes its objects inside Engine.Build, waits out the hero's control lock, subscribes to
 * OnCinematicComplete, calls StartCinematic and then advances time. HeroAndCamera, Steps, Cutscene
 * and Phone are the shared builders. Assertions check step counters, completion counts, the
 * phone's state and positions, and that Engine.exceptions stays empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

// Cutscenes: a CinematicManager with its step components on one object, as a level holds them.
public class CinematicTests
{
	/// <summary>
	/// The engine is one static world, so it is reset before every test. Tests run one at a time,
	/// so no objects carry over from a previous test.
	/// </summary>
	public CinematicTests()
	{
		Engine.Reset();
	}

	// The master object (input and the stats, whose Awake loads the level names), the main camera, and the hero.
	static void HeroAndCamera()
	{
		GameObject master = new GameObject("GameStats");
		master.AddComponent<GameInputManager>();
		master.AddComponent<GameStats>();
		MainCamera();
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		// The hero's animator library has one looping clip, idleHatless, of 4 frames at 10 fps, so
		// one loop lasts 0.4 s.
		hero.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.CreateBlank(hero,
			tk2dSpriteAnimationClip.Blank("idleHatless", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop));
		hero.AddComponent<PlayerAudio>();
		hero.AddComponent<PlayerMechanics>();
		hero.AddComponent<Animations>();
		hero.AddComponent<PlayerInventory>();
		hero.AddComponent<PlayerController>();
	}

	/// <summary>
	/// Makes one ObjectInfo for each type, in the given order, and sets only its eventType. A test
	/// that needs a per-step setting, such as preEventDelay, sets it afterwards through
	/// events[index].
	/// </summary>
	static List<CinematicManager.ObjectInfo> Steps(params CinematicManager.eventTypes[] types)
	{
		List<CinematicManager.ObjectInfo> steps = new List<CinematicManager.ObjectInfo>();
		foreach (CinematicManager.eventTypes type in types) steps.Add(new CinematicManager.ObjectInfo { eventType = type });
		return steps;
	}

	// A cutscene object that runs the given steps when it is started.
	static CinematicManager Cutscene(params CinematicManager.eventTypes[] types)
	{
		// The step list's order is the run order: events[0] is the first step and events[1] the
		// second.
		CinematicManager manager = new GameObject("Cutscene").AddComponent<CinematicManager>();
		manager.calledByEvent = true;
		manager.events = Steps(types);
		return manager;
	}

	/// <summary>
	/// Three frames follow each press, so the assertions after a Press see the state once the
	/// scripts have had frames to react to the key.
	/// </summary>
	static void Press(KeyCode key)
	{
		Input.Press(key);
		Engine.RunFrames(3);
	}

	[Fact]
	public void EachWaitForInputWaitsOnItsOwnInputAndAReplayRunsTheStatsWriteAgain()
	{
		CinematicManager manager = null;
		MapManager map = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			// The phone, inactive: the StatsWrite command only sets its GotMap.
			GameObject phone = new GameObject("MapManager");
			phone.SetActive(false);
			map = phone.AddComponent<MapManager>();

			// Two waits and then the write. The input component's instances match the waits in
			// order: Cache for the first and Jump for the second.
			manager = Cutscene(CinematicManager.eventTypes.WaitForInput, CinematicManager.eventTypes.WaitForInput, CinematicManager.eventTypes.StatsWriteCommand);
			manager.cineInput = manager.gameObject.AddComponent<CinematicInput>();
			manager.cineInput.instances = new[] { new CinematicInput.ObjectInfo { input = CinematicInput.InputCommand.Cache }, new CinematicInput.ObjectInfo { input = CinematicInput.InputCommand.Jump } };
			manager.statsWrite = manager.gameObject.AddComponent<CinematicStatsWrite>();
			manager.statsWrite.mapManager = phone;
			manager.statsWrite.commands = new[] { CinematicStatsWrite.CommandType.DisableMap };
		});
		// The hero's controls unlock a second after it spawns.
		Engine.RunSeconds(1.1f);
		// Subscribed after the setup and the unlock wait, so the count covers only the runs below.
		int completed = 0;
		manager.OnCinematicComplete += () => { completed++; };

		// Run 1: C moves eventCounter to 1, a second C leaves it at 1, and Space ends the second
		// wait. The third step then clears GotMap, and completed becomes 1. Run 2 repeats this,
		// and completed must reach 2.
		for (int run = 1; run <= 2; run++)
		{
			// Set back to true before each run, so a false value afterwards can only come from
			// that run's DisableMap write.
			map.GotMap = true;
			manager.StartCinematic();
			Press(KeyCode.C);
			Assert.Equal(1, manager.eventCounter);
			// The second wait is for Jump: Cache does nothing.
			Press(KeyCode.C);
			Assert.Equal(1, manager.eventCounter);
			Press(KeyCode.Space);
			Assert.Equal(run, completed);
			Assert.False(map.GotMap);
		}
		Assert.Empty(Engine.exceptions);
	}

	// The phone as a level without a map screen holds it: the objects its Start, area select, inventory and
	// memory screens look up, with its camera off until it opens.
	static MapManager Phone()
	{
		// Created before the phone so that it already exists when the phone's scripts run.
		new GameObject("Notifications").AddComponent<UINotificationManager>();
		GameObject phone = new GameObject("MapManager");
		phone.tag = "MapManager";
		MapManager map = phone.AddComponent<MapManager>();
		map.mapAccessible = false;
		Transform root = phone.transform;
		// Part returns the component of the given type at a slash path under the phone's root. The
		// phone's camera starts disabled, as a closed phone.
		Part<Camera>(root, "MainCam").enabled = false;
		foreach (string empty in new[] { "Static Objects/Static Outline Sprites", "Inventory/Inventory Outline Sprites", "Memory/Memory Outline Sprites", "Inventory/Inventory Objects/Inventory Item Select Sprite", "Memory/Memory Objects/Memory Select Sprite" })
			Part<Transform>(root, "MainCam/" + empty);
		Part<tk2dSlicedSprite>(root, "MainCam/Area Select/Area Select Outline");
		foreach (string text in new[] { "Static Objects/Static Objects/Arrow Text", "Static Objects/Static Objects/Select Text", "Static Objects/Static Objects/Cancel Text", "Static Objects/Static Objects/Title Text",
			"Inventory/Inventory Objects/Selected Item Name Text", "Inventory/Inventory Objects/Selected Item Desc Text", "Inventory/Inventory Objects/Selected Item Notification Text",
			"Memory/Memory Objects/Lore Text", "Memory/Memory Objects/Plate Name", "Memory/Memory Objects/Overall Gems Count Text", "Memory/Memory Objects/Overall Gems Remaining Text",
			"Memory/Memory Objects/Upgrade Gems Target Count", "Memory/Memory Objects/Upgrade Available Text", "Memory/Memory Objects/Upgrade Gems Support Text" })
			Part<tk2dTextMesh>(root, "MainCam/" + text);
		Part<tk2dSprite>(root, "MainCam/Static Objects/Static Objects/Select Button");
		foreach (string button in new[] { "Select Button", "Arrow Button", "Cancel Button" })
			Part<tk2dSpriteAnimator>(root, "MainCam/Static Objects/Static Objects/" + button);
		foreach (string icon in new[] { "Map", "Inventory", "Memory", "Hub", "Mural Room" })
		{
			Part<tk2dSprite>(root, "MainCam/Area Select/Area Select Objects/" + icon + " Icon");
			Part<tk2dSprite>(root, "MainCam/Area Select/Area Select Objects/" + icon + " Icon/Lock Icon");
		}
		foreach (string icon in new[] { "Map", "Inventory", "Memory" })
			Part<ParticleSystem>(root, "MainCam/Area Select/Area Select Objects/" + icon + " Icon/" + icon + " Particle System");
		foreach (string sprite in new[] { "Area Select/Area Select Objects/Area Select Icon", "Inventory/Inventory Objects/Selected Item Notification",
			"Memory/Memory Objects/Plate Navigate Arrow 1", "Memory/Memory Objects/Plate Navigate Arrow 2" })
			Part<tk2dSprite>(root, "MainCam/" + sprite);
		// Gems 1 to 8 of the memory plate.
		for (int gem = 1; gem <= 8; gem++) Part<tk2dSprite>(root, "MainCam/Memory/Memory Objects/Plate/Gem " + gem);
		// The inventory slots show blank art: the empty slot's sprite, selected or not.
		tk2dSpriteCollectionData items = phone.AddComponent<tk2dSpriteCollectionData>();
		// Index 0 is UI_ITEM_EMPTY and index 1 is UI_ITEM_EMPTY_SELECTED. SetSprite(items, 0)
		// assigns the collection and clamps the id into 0..1, so each slot below shows the empty
		// sprite.
		items.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "UI_ITEM_EMPTY" }, new tk2dSpriteDefinition { name = "UI_ITEM_EMPTY_SELECTED" } };
		Part<tk2dSprite>(root, "MainCam/Inventory/Inventory Objects/Selected Item Sprite").SetSprite(items, 0);
		// Sixteen inventory slots, numbered 0 to 15.
		for (int slot = 0; slot < 16; slot++) Part<tk2dSprite>(root, "MainCam/Inventory/Inventory Objects/Inventory Item Sprite " + slot).SetSprite(items, 0);
		return map;
	}

	[Fact]
	public void OpeningTheInventoryOnThePhoneCompletesAWaitForEnteredInventory()
	{
		CinematicManager manager = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			MapManager map = Phone();
			manager = Cutscene(CinematicManager.eventTypes.WaitForAction);
			manager.animActionWait = manager.gameObject.AddComponent<CinematicWaitForAction>();
			// The wait belongs to step 1 and listens on the phone object for the EnteredInventory
			// event.
			CinematicWaitForAction.ObjectInfo wait = new CinematicWaitForAction.ObjectInfo { eventNumber = 1, type = CinematicWaitForAction.ListenType.EnteredInventory };
			wait.listenObjects.Add(map.gameObject);
			manager.animActionWait.instances = new[] { wait };
		});
		// Unlocks the inventory before any keys are pressed, so the area select can open it.
		GameStats.stats.save.inventoryUnlocked = true;
		Engine.RunSeconds(1.1f);
		bool complete = false;
		manager.OnCinematicComplete += () => { complete = true; };
		manager.StartCinematic();

		// M opens the area select, right picks Inventory, Return opens it.
		Press(KeyCode.M);
		// Half a second with only the area select open is not enough to complete the step.
		Engine.RunSeconds(0.5f);
		Assert.False(complete);
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		// The wait completes within 0.7 s of Return opening the inventory screen.
		Engine.RunSeconds(0.7f);
		Assert.True(complete);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void StatsWriteOpenMemoryThenCloseMemoryOpensAndClosesThePhoneAtTheMemoryScreen()
	{
		CinematicManager manager = null;
		MapManager map = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			map = Phone();
			manager = Cutscene(CinematicManager.eventTypes.StatsWriteCommand, CinematicManager.eventTypes.StatsWriteCommand);
			// The second command, CloseMemory, runs only after a 1 s delay.
			manager.events[1].preEventDelay = 1f;
			manager.statsWrite = manager.gameObject.AddComponent<CinematicStatsWrite>();
			manager.statsWrite.commands = new[] { CinematicStatsWrite.CommandType.OpenMemory, CinematicStatsWrite.CommandType.CloseMemory };
		});
		Engine.RunSeconds(1.1f);
		manager.StartCinematic();

		Camera phoneCamera = map.transform.FindChild("MainCam").GetComponent<Camera>();
		// At 0.5 s the first command has opened the memory screen and the close has not yet run.
		// At 1.5 s the 1 s delay has passed, and the phone is disabled with its camera off.
		Engine.RunSeconds(0.5f);
		Assert.Equal(MapManager.MapStates.Memory, map.MapState);
		Assert.True(phoneCamera.enabled);
		Engine.RunSeconds(1f);
		Assert.Equal(MapManager.MapStates.Disabled, map.MapState);
		Assert.False(phoneCamera.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AOneShotMimicCommandFinishedAtStartCompletesItsStepOnlyOnce()
	{
		CinematicManager manager = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			manager = Cutscene(CinematicManager.eventTypes.MimicMovement, CinematicManager.eventTypes.Nothing);
			// The second step waits 1 s, so completion cannot come before then.
			manager.events[1].preEventDelay = 1f;
			manager.cineMimic = manager.gameObject.AddComponent<CinematicMimicPlayerInput>();
			// An empty players array: the jump command is given no player transforms.
			manager.cineMimic.players = new Transform[0];
			manager.cineMimic.instances.Add(new CinematicMimicPlayerInput.Command { eventNumber = 1, command = CinematicMimicPlayerInput.CommandType.jump, finishExecuteAtStart = true });
		});
		Engine.RunSeconds(1.1f);
		int completed = 0;
		manager.OnCinematicComplete += () => { completed++; };
		manager.StartCinematic();
		// The jump's step is done at once; the next step still waits out its second.
		Engine.RunSeconds(0.5f);
		// At 0.5 s the count is 0 because the Nothing step is still delayed. At 1.5 s it is
		// exactly 1, so the step that finished at once was completed only once.
		Assert.Equal(0, completed);
		Engine.RunSeconds(1f);
		Assert.Equal(1, completed);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ALocalNavigateUnderAnOffsetParentWalksTheHeroToTheLocalPoint()
	{
		CinematicManager manager = null;
		Transform hero = null;
		Engine.Build(() =>
		{
			Stats();
			MainCamera();
			Ground(40f);
			Transform rig = new GameObject("Rig").transform;
			// The rig sits at x 2, so local x 3 for the hero is world x 5.
			rig.position = new Vector3(2f, 0f, 0f);
			hero = Hero(2f, "idleHatless", "runHatless").transform;
			hero.parent = rig;
			manager = Cutscene(CinematicManager.eventTypes.MimicMovement);
			manager.cineMimic = manager.gameObject.AddComponent<CinematicMimicPlayerInput>();
			manager.cineMimic.players = new Transform[0];
			// leeway 0.1 lets the walk stop within 0.1 of local x 3.
			manager.cineMimic.instances.Add(new CinematicMimicPlayerInput.Command { eventNumber = 1, command = CinematicMimicPlayerInput.CommandType.leftRightNavigateToPoint, navigateXPoint = 3f, leeway = 0.1f, localMovement = true });
		});
		Engine.RunSeconds(1.2f);
		bool complete = false;
		manager.OnCinematicComplete += () => { complete = true; };
		manager.StartCinematic();
		// A walk of three units: well inside the five-second failsafe.
		Engine.RunSeconds(1f);
		Assert.True(complete);
		// Checked to one decimal place, which the leeway allows.
		Assert.Equal(3f, hero.localPosition.x, 1);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AReplayedLocalMoveEndsAtTheSameOffsetFromWhereTheObjectStarts()
	{
		CinematicManager manager = null;
		Transform box = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			box = new GameObject("Box").transform;
			box.position = new Vector3(5f, 1f, 0f);
			manager = Cutscene(CinematicManager.eventTypes.Move);
			manager.move = manager.gameObject.AddComponent<CinematicMove>();
			// The box starts at (5, 1, 0) and the local target is (0, 2, 0). The move should end
			// at (5, 3, 0) on every run.
			manager.move.instances = new[] { new CinematicMove.ObjectInfo { eventNumber = 1, objects = box.gameObject, targetPosition = new Vector3(0f, 2f, 0f), objectSpeed = 4f, localMovement = true, movingAudio = "", finishedAudio = "" } };
		});
		Engine.Frame();
		// Each play puts the box back where it started and moves it 2 up again.
		for (int run = 1; run <= 2; run++)
		{
			manager.StartCinematic();
			Engine.RunSeconds(1f);
			// Both runs must end at y 3. A second move from the first run's end would reach y 5.
			Assert.Equal(5f, box.position.x, 3);
			Assert.Equal(3f, box.position.y, 3);
		}
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AFallerMovingRightReachesItsLastPointAndStartsItsCutscene()
	{
		FallingNPC faller = null;
		CinematicManager manager = null;
		Engine.Build(() =>
		{
			HeroAndCamera();
			manager = Cutscene(CinematicManager.eventTypes.Nothing);
			GameObject go = new GameObject("Faller");
			go.AddComponent<tk2dSprite>();
			faller = go.AddComponent<FallingNPC>();
			faller.currentDirection = FallingNPC.MovementDirection.Right;
			// Moving right through x 5 and then x 10. Within 2 s the faller reaches the last
			// point, disables itself, completes the one Nothing step and ends past x 9.
			faller.points = new List<Vector3> { new Vector3(5f, 0f, 0f), new Vector3(10f, 0f, 0f) };
			faller.cinematic = manager;
		});
		bool complete = false;
		manager.OnCinematicComplete += () => { complete = true; };
		Engine.RunSeconds(2f);
		Assert.False(faller.enabled);
		Assert.True(complete);
		Assert.True(faller.transform.position.x > 9f, "the faller moved right: x = " + faller.transform.position.x);
		Assert.Empty(Engine.exceptions);
	}
}
