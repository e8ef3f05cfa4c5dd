/*
 * Builds the title scene's objects as code. Register hands Build to the Engine under Name, and
 * Program then loads that scene. Build makes GameStats only when none exists yet, so its save
 * lasts across scenes. It then adds the camera, audio, fade and menu objects. Child finds or
 * creates a named child, so Text and Prompt can look up objects already made without making
 * duplicates.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// What the title scene ("MainMenu") holds, built as Unity would load it: the managers the menu
/// reaches and the menu with the child objects it looks up. Art is blank.
/// </summary>
public static class TitleScene
{
	public const string Name = "MainMenu";

	/// <summary>
	/// Each entry becomes a text mesh under the middle anchor, named and labelled by the entry,
	/// with a hidden Cursor child.
	/// </summary>
	static readonly string[] menuEntries = { "Continue", "New Game", "Challenge", "Settings", "Credits", "Exit Game", "Yes", "No" };
	/// <summary>
	/// These are made under the settings panel and start inactive.
	/// </summary>
	static readonly string[] settingsEntries = { "Controls", "Music Volume", "SFX Volume", "Vibration", "Resolution", "Fullscreen", "VSync", "Confirm No", "Confirm Yes" };
	static readonly string[] menuSounds = { "Level_Map Select", "Level_Map Move", "Level_Map Cancel" };

	/// <summary>The level list a scene holds on GameStats' save (src/SceneData/Levels.txt).</summary>
	public static List<GameStats.Levels> LevelList()
	{
		List<GameStats.Levels> levels = new List<GameStats.Levels>();
		// Each line that is not blank and not a # comment holds five '|' fields. For "A|S|B,
		// C|3|-", where S names a levelState value, the level A needs B and C, costs 3 and keeps
		// levelBoughtIn unset. A line with fewer fields, an unknown state or a non-numeric price
		// throws.
		foreach (string raw in File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "SceneData", "Levels.txt")))
		{
			if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
			string[] f = raw.Split('|');
			GameStats.Levels level = new GameStats.Levels();
			level.levelName = f[0].Trim();
			level.state = (GameStats.Levels.levelState)System.Enum.Parse(typeof(GameStats.Levels.levelState), f[1].Trim());
			level.requiredCompletedLevels = new List<string>();
			if (f[2].Trim() != "-") foreach (string r in f[2].Split(',')) level.requiredCompletedLevels.Add(r.Trim());
			level.price = int.Parse(f[3].Trim());
			if (f[4].Trim() != "-") level.levelBoughtIn = f[4].Trim();
			levels.Add(level);
		}
		return levels;
	}

	public static void Register() { Engine.RegisterScene(Name, Build); }

	static void Build()
	{
		// When GameStats.stats is already set, the existing stats and save are kept.
		if (!GameStats.stats)
		{
			GameObject master = new GameObject("GameStats");
			master.AddComponent<GameInputManager>();
			master.AddComponent<GameStats>().save.levelsCompleted = LevelList();
		}

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		GameObject oneShot = Engine.NewPrefab("OneShot");
		oneShot.AddComponent<AudioSource>();
		oneShot.AddComponent<AudioManager>().managedByLAM = true;
		oneShot.AddComponent<NPCTalkGenerator>().enabled = false;
		LevelAudioManager audio = new GameObject("LevelAudioManager").AddComponent<LevelAudioManager>();
		audio.OneShot = oneShot;
		// Each clip is 4410 samples at 44100 Hz on one channel, so a tenth of a second long.
		foreach (string sound in menuSounds) audio.audioClips.Add(AudioClip.Create(sound, 4410, 1, 44100, false));

		GameObject fadebox = new GameObject("Fadebox");
		fadebox.AddComponent<tk2dSprite>();
		fadebox.AddComponent<FadeboxScript>().fadeboxState = FadeboxScript.FadeboxState.fadingGameIn;

		// The settings panel is created first so that it reads a frame's input before the menu does:
		// the press that opens it is then not read again as a choice inside it.
		Transform settings = new GameObject("Game Settings").transform;
		GameObject menu = new GameObject("MainMenu");
		// Child creates tk2dCamera here, and the Score Text lookup below reuses it.
		Transform anchor = Child(Child(menu.transform, "tk2dCamera"), "Anchor (MiddleCenter)");
		settings.parent = anchor;
		foreach (string entry in menuEntries) Text(anchor, entry, entry);
		Child(anchor, "New Game Check").gameObject.AddComponent<MeshRenderer>();
		Child(anchor, "Exit Game Check").gameObject.AddComponent<MeshRenderer>();
		Text(Child(Child(menu.transform, "tk2dCamera"), "Anchor (UpperCenter)"), "Score Text", null);

		foreach (string entry in settingsEntries) Text(settings, entry, entry).gameObject.SetActive(false);
		// The loop above has already created Confirm No, so Find succeeds here. Its message has no
		// cursor.
		Text(settings.Find("Confirm No"), "Confirmation Message", null, false);
		Text(settings, "ControlType", null, false).gameObject.SetActive(false);
		Child(settings, "PadControls").gameObject.SetActive(false);
		Child(settings, "KeyboardControls").gameObject.SetActive(false);
		GameSettings gameSettings = settings.gameObject.AddComponent<GameSettings>();
		gameSettings.selectButton = Child(settings, "Select Button").gameObject;

		MainMenu mainMenu = menu.AddComponent<MainMenu>();
		mainMenu.selectButton = Prompt(anchor, "Select Button");
		mainMenu.cancelButton = Prompt(anchor, "Cancel Button");
		mainMenu.moveButton = Prompt(anchor, "Move Button");
		// cancel is the Cancel Button prompt's own object.
		mainMenu.cancel = mainMenu.cancelButton.gameObject;
	}

	static Transform Child(Transform parent, string name)
	{
		// With a plain name, Find checks direct children only.
		Transform found = parent.Find(name);
		if (found) return found;
		Transform child = new GameObject(name).transform;
		child.parent = parent;
		return child;
	}

	/// <summary>A text mesh, with the cursor beneath it that each menu entry has.</summary>
	static TextMesh Text(Transform parent, string name, string text, bool cursor = true)
	{
		Transform t = Child(parent, name);
		TextMesh mesh = t.gameObject.AddComponent<TextMesh>();
		// A null text leaves the mesh's default, and PrintScreen skips empty text.
		if (text != null) mesh.text = text;
		if (cursor) Child(t, "Cursor").gameObject.AddComponent<MeshRenderer>().enabled = false;
		return mesh;
	}

	/// <summary>A button prompt: a blank sprite whose animator holds a clip for each input's icon.</summary>
	static tk2dSpriteAnimator Prompt(Transform parent, string name)
	{
		GameObject go = Child(parent, name).gameObject;
		go.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
		List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
		// Two devices times three actions gives six one-frame clips, such as
		// BUTTON_KEY_SELECT_NOBKG.
		foreach (string device in new[] { "KEY", "XBOX" })
			foreach (string action in new[] { "SELECT", "CANCEL", "ALLDIRECTIONS" })
				clips.Add(tk2dSpriteAnimationClip.Blank("BUTTON_" + device + "_" + action + "_NOBKG", 1, 1f, tk2dSpriteAnimationClip.WrapMode.Single));
		animator.Library = tk2dSpriteAnimation.CreateBlank(go, clips.ToArray());
		return animator;
	}
}
