// Stand-in for the Unity engine (UnityEngine): Input, layers, PlayerPrefs, Resources, TextAsset, Debug.
// The input axes and the layer names come from the game's settings files in ProjectSettings/.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
		JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
		JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>(),
			pressOnce = new HashSet<KeyCode>(), holding = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axisValues = new Dictionary<string, float>();
		static Dictionary<string, KeyValuePair<KeyCode[], KeyCode[]>> axes;
		static string[] joysticks = new string[0];

		// ---- host API ----
		/// <summary>Presses keys for the next frame only.</summary>
		public static void Press(params KeyCode[] keys) { foreach (KeyCode k in keys) pressOnce.Add(k); }
		/// <summary>Holds a key down (or lets it go) from the next frame on.</summary>
		public static void Hold(KeyCode key, bool down) { if (down) holding.Add(key); else holding.Remove(key); }
		/// <summary>Sets an axis that has no keys (a pad's stick or trigger) to a value.</summary>
		public static void SetAxis(string name, float value) { axisValues[name] = value; }
		/// <summary>Plugs pads in (their names) or, with none, unplugs them.</summary>
		public static void PlugJoysticks(params string[] names) { joysticks = names; }

		internal static void Reset()
		{
			held.Clear(); heldBefore.Clear(); pressOnce.Clear(); holding.Clear(); axisValues.Clear();
			joysticks = new string[0];
		}
		/// <summary>
		/// Input changes only when the host calls this, unlike Unity, which samples the devices
		/// itself each frame. A key given to Press is in held from the next call until the one
		/// after that, so GetKeyDown reports it for exactly one frame.
		/// </summary>
		internal static void BeginFrame()
		{
			heldBefore.Clear();
			heldBefore.UnionWith(held);
			held.Clear();
			held.UnionWith(holding);
			held.UnionWith(pressOnce);
			pressOnce.Clear();
		}

		static Dictionary<string, KeyValuePair<KeyCode[], KeyCode[]>> Axes
		{
			get
			{
				if (axes != null) return axes;
				axes = new Dictionary<string, KeyValuePair<KeyCode[], KeyCode[]>>();
				string file = Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "InputManager.txt");
				if (!File.Exists(file)) return axes;
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					int eq = line.IndexOf('=');
					if (line.Length == 0 || line[0] == '#' || eq < 0) continue;
					string[] sides = line.Substring(eq + 1).Split(';');
					axes[line.Substring(0, eq).Trim()] = new KeyValuePair<KeyCode[], KeyCode[]>(Keys(sides[0]), sides.Length > 1 ? Keys(sides[1]) : new KeyCode[0]);
				}
				return axes;
			}
		}
		static KeyCode[] Keys(string list)
		{
			List<KeyCode> keys = new List<KeyCode>();
			foreach (string k in list.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries))
				keys.Add((KeyCode)System.Enum.Parse(typeof(KeyCode), k));
			return keys.ToArray();
		}
		static KeyValuePair<KeyCode[], KeyCode[]> Axis(string name)
		{
			KeyValuePair<KeyCode[], KeyCode[]> a;
			// An axis name that is not in the file throws UnityException here, whereas Unity
			// throws an ArgumentException with the same opening text.
			if (!Axes.TryGetValue(name, out a)) throw new UnityException("Input Axis " + name + " is not setup.");
			return a;
		}
		static bool Any(KeyCode[] keys, HashSet<KeyCode> set) { foreach (KeyCode k in keys) if (set.Contains(k)) return true; return false; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }

		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { foreach (KeyCode k in held) if (!heldBefore.Contains(k)) return true; return false; } }

		public static float GetAxisRaw(string axisName)
		{
			KeyValuePair<KeyCode[], KeyCode[]> a = Axis(axisName);
			float value = (Any(a.Key, held) ? 1f : 0f) - (Any(a.Value, held) ? 1f : 0f);
			float set;
			if (value == 0f && axisValues.TryGetValue(axisName, out set)) value = set;
			return value;
		}
		public static bool GetButtonDown(string buttonName)
		{
			KeyCode[] keys = Axis(buttonName).Key;
			return Any(keys, held) && !Any(keys, heldBefore);
		}
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public struct LayerMask
	{
		static Dictionary<string, int> layers;
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.value = intVal; return m; }

		static Dictionary<string, int> Layers
		{
			get
			{
				if (layers != null) return layers;
				layers = new Dictionary<string, int>();
				string file = Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "TagManager.txt");
				if (File.Exists(file))
					foreach (string raw in File.ReadAllLines(file))
					{
						string line = raw.Trim();
						int space = line.IndexOf(' ');
						if (line.Length == 0 || line[0] == '#' || space < 0) continue;
						layers[line.Substring(space + 1).Trim()] = int.Parse(line.Substring(0, space));
					}
				return layers;
			}
		}
		public static int NameToLayer(string layerName) { int n; return Layers.TryGetValue(layerName, out n) ? n : -1; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		/// <summary>The file the preferences are kept in, in the working folder: one "key<tab>value" a line.</summary>
		public static string file = "PlayerPrefs.txt";

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int r;
			string v;
			return Values.TryGetValue(key, out v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public static class Resources
	{
		/// <summary>A text asset the game ships in Resources/ beside the build, or null.</summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(System.AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				TextAsset text = new TextAsset(File.ReadAllText(file));
				text.name = Path.GetFileName(path);
				return text;
			}
			return null;
		}
	}

	public static class Debug
	{
		/// <summary>Every line logged, in order (the host and tests read it).</summary>
		public static readonly List<string> lines = new List<string>();

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			lines.Add(line);
			System.Console.WriteLine(line);
		}
		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// The context object is ignored here and in the other overloads that take one; Unity uses
		/// it to point at that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		/// <summary>
		/// Draws nothing, since the body is empty; Unity draws the ray as a line in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}
}
