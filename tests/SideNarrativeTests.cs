using UnityEngine;
using Xunit;
using static TestScene;

// An NPC's side narrative reading its lines from the shipped narrative script.
public class SideNarrativeTests
{
	public SideNarrativeTests()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
		DeleteSave();
	}

	// The level's interface with the parts its Awake and chat box reach; the panels share blank sprites.
	static void Interface()
	{
		Interface ui = Hud();
		Transform t = ui.transform;
		ui.notificationSprite = ui.greyedOutNotification = ui.leftTab1 = ui.leftTab2 = ui.leftEnd = ui.rightTab1 = ui.rightEnd = Part<tk2dSprite>(t, "Tab");
		ui.leftBody = ui.rightBody = Part<tk2dSlicedSprite>(t, "Body");
		ui.gemHolderSprite = Part<tk2dSprite>(t, "Gems");
		for (int i = 1; i <= 8; i++)
		{
			Part<tk2dSprite>(t, "Gems/ChipSprite" + i);
			Part<tk2dSpriteAnimator>(t, "Gems/ChipSprite" + i).Library = tk2dSpriteAnimation.CreateBlank(t.gameObject);
		}
		ui.chatBox = Part<tk2dSlicedSprite>(t, "Chat Box").transform;
		ui.chatTextMesh = Part<tk2dTextMesh>(t, "Chat Box/Text");
		ui.nameTextMesh = Part<tk2dTextMesh>(t, "Chat Box/Name");
		ui.noButtonText = Part<tk2dTextMesh>(t, "Chat Box/No");
		ui.endButton = Part<tk2dSpriteAnimator>(t, "Chat Box/End").transform;
		ui.yesButton = Part<tk2dSpriteAnimator>(t, "Chat Box/Yes").transform;
		ui.button = ui.button2 = Part<tk2dSpriteAnimator>(t, "Banner Button");
	}

	[Fact]
	public void AnNpcsEventLinesAppearInTurnAndTheEndFreesTheHero()
	{
		PlayerController hero = null;
		Engine.RegisterScene("Gen1Core1", delegate
		{
			GameObject managers = new GameObject("GameStats");
			managers.AddComponent<GameInputManager>();
			managers.AddComponent<GameStats>();
			managers.AddComponent<UINotificationManager>();
			managers.AddComponent<LevelManager>().tag = "LevelManager";
			MainCamera();
			Interface();
			Ground(40f);
			hero = Hero(0f, "idleHatless", "runHatless");

			// The NPC stands at x 3 inside its narrative's trigger; its first event reads event 1's lines.
			GameObject talk = new GameObject("Villager Talk");
			talk.transform.position = new Vector3(3f, 1f, 0f);
			talk.AddComponent<BoxCollider>().size = new Vector3(10f, 4f, 1f);
			talk.collider.isTrigger = true;
			Part<tk2dSprite>(talk.transform, "button");
			Part<tk2dSpriteAnimator>(talk.transform, "button");
			SideNarrative narrative = talk.AddComponent<SideNarrative>();
			narrative.NPC = new GameObject("Villager").transform;
			narrative.NPC.position = new Vector3(3f, 0f, 0f);
			narrative.letterBoxCamera = Engine.NewPrefab("Letterbox Camera");
			Part<Transform>(narrative.letterBoxCamera.transform, "Blind1");
			Part<Transform>(narrative.letterBoxCamera.transform, "Blind2");
			narrative.narrativeEvents.Add(new SideNarrative.NarrativeEvent { eventNumber = 1, progessionState = SideNarrative.ProgressStateUpon.None });
		});
		Engine.LoadScene("Gen1Core1");
		Engine.RunSeconds(1.2f);   // the hero lands in the trigger and its controls unlock
		tk2dTextMesh chat = GameStats.stats.UI.chatTextMesh, speaker = GameStats.stats.UI.nameTextMesh;

		Input.Press(KeyCode.E);
		Engine.RunSeconds(3f);     // the hero walks to its talk point, the box opens, the line is written
		Assert.Equal("Villager", speaker.text);
		Assert.Equal("Side event 1, line 1.", chat.text);
		Assert.True(hero.GetKeepLockingControls);

		Input.Press(KeyCode.Escape);
		Engine.RunSeconds(2f);
		Assert.Equal("Side event 1, line 2.", chat.text);

		Input.Press(KeyCode.Escape);
		Engine.RunSeconds(1f);
		Assert.Equal("", chat.text);
		Assert.False(hero.GetKeepLockingControls);
		float x = hero.transform.position.x;
		Input.Hold(KeyCode.RightArrow, true);
		Engine.RunSeconds(0.5f);
		Assert.True(hero.transform.position.x > x + 2f);
		Assert.Empty(Engine.exceptions);
	}
}
