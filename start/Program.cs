using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host: opens the title scene and runs the engine loop. Each line of standard input names keys
/// to press for one frame, then half a second passes; the screen is then printed as text.
/// </summary>
public static class Program
{
	public static int Main()
	{
		Engine.sceneLoaded = name => Console.WriteLine("== scene loaded: " + name);
		TitleScene.Register();
		Engine.LoadScene(TitleScene.Name);
		Engine.RunSeconds(0.5f);
		PrintScreen();

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			List<KeyCode> keys = new List<KeyCode>();
			foreach (string word in line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				KeyCode key;
				if (Enum.TryParse(word, true, out key)) keys.Add(key);
				else Console.WriteLine("(no key named " + word + ")");
			}
			Console.WriteLine("> " + line);
			Input.Press(keys.ToArray());
			Engine.Frame();
			Engine.RunSeconds(0.5f);
			if (!Engine.quitRequested) PrintScreen();
		}
		Console.WriteLine(Engine.quitRequested ? "== the game quit" : "== input ended");
		return 0;
	}

	/// <summary>Each enabled text mesh's text, with its colour where it isn't white.</summary>
	static void PrintScreen()
	{
		Console.WriteLine("-- screen (" + Application.loadedLevelName + ") --");
		foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (!mesh.renderer || mesh.renderer.enabled) Print(mesh.text, mesh.color);
		foreach (tk2dTextMesh mesh in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
			if (mesh.enabled && (!mesh.renderer || mesh.renderer.enabled)) Print(mesh.text, mesh.color);
	}

	static void Print(string text, Color color)
	{
		if (string.IsNullOrEmpty(text)) return;
		Console.WriteLine(color == Color.white ? "  " + text : "  " + text + "   " + color);
	}
}
