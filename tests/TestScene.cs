using System.IO;
using System.Reflection;
using UnityEngine;

// What several test classes build or do the same way: the save slot cleared, keys pressed, a scene's
// common objects (art blank).
static class TestScene
{
	// A load or a menu saves the game: no save is left for the next test.
	public static void DeleteSave()
	{
		if (File.Exists("Saves\\APS-SaveSlot1.dat")) { File.SetAttributes("Saves\\APS-SaveSlot1.dat", FileAttributes.Normal); File.Delete("Saves\\APS-SaveSlot1.dat"); }
	}

	// Each key pressed for a frame, then half a second.
	public static void Press(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			Input.Press(key);
			Engine.Frame();
			Engine.RunSeconds(0.5f);
		}
	}

	// The child at path under root (made where missing), with a T on it.
	public static T Part<T>(Transform root, string path) where T : Component
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = root.Find(name);
			if (!child) { child = new GameObject(name).transform; child.parent = root; }
			root = child;
		}
		T found = root.GetComponent<T>();
		return found ? found : root.gameObject.AddComponent<T>();
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	// The managers every scene keeps: input and the stats with the level list on their save.
	public static GameStats Stats()
	{
		GameObject master = new GameObject("GameStats");
		master.AddComponent<GameInputManager>();
		GameStats stats = master.AddComponent<GameStats>();
		stats.save.levelsCompleted = TitleScene.LevelList();
		return stats;
	}

	// Input, and the stats with their interface (returned), kept inactive: only their members are called.
	public static Interface InactiveStats()
	{
		new GameObject("Input").AddComponent<GameInputManager>();
		GameObject stats = new GameObject("GameStats");
		stats.SetActive(false);
		GameStats.stats = stats.AddComponent<GameStats>();
		return GameStats.stats.UI = stats.AddComponent<Interface>();
	}

	// The HUD (Interface) with the parts its Awake looks up by path; the panels a level sets on it are the caller's.
	public static Interface Hud()
	{
		GameObject go = new GameObject("Interface");
		go.tag = "Interface";
		Transform t = go.transform;
		Part<tk2dCamera>(t, "UICamera");
		Part<tk2dTextMesh>(t, "UICamera/Anchor (UpperRight)/Coins/Coin Text");
		Part<tk2dTextMesh>(t, "UICamera/Anchor (UpperRight)/EndTab/Newly Collected Coin Text");
		Part<Transform>(t, "UICamera/Anchor (MiddleCenter)/FinalGem");
		Interface ui = go.AddComponent<Interface>();
		ui.coinSprite = Part<tk2dSprite>(t, "UICamera/Anchor (UpperRight)/Coins/Coin Sprite");
		return ui;
	}

	public static Camera MainCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		return camera.AddComponent<Camera>();
	}

	public static FadeboxScript Fadebox()
	{
		GameObject fadebox = new GameObject("Fadebox");
		fadebox.AddComponent<tk2dSprite>();
		return fadebox.AddComponent<FadeboxScript>();
	}

	// A floor whose top is at y 0, centred on x 0.
	public static void Ground(float width)
	{
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(width, 1f, 1f);
	}

	// The hero as the levels hold it: feet at (x, 0), a 2-high controller above them, a blank sprite with the
	// clips named (4 frames each, looping).
	public static PlayerController Hero(float x, params string[] clips)
	{
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.transform.position = new Vector3(x, 0f, 0f);
		hero.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		hero.AddComponent<tk2dSprite>();
		hero.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.CreateBlank(hero,
			System.Array.ConvertAll(clips, c => tk2dSpriteAnimationClip.Blank(c, 4, 10f, tk2dSpriteAnimationClip.WrapMode.Loop)));
		hero.AddComponent<PlayerAudio>();
		hero.AddComponent<PlayerMechanics>();
		hero.AddComponent<Animations>();
		return hero.AddComponent<PlayerController>();
	}
}
