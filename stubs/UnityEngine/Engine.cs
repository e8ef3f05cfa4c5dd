// Stand-in for the Unity engine (UnityEngine): the player loop, scenes, messages, Instantiate and Destroy.
// Engine is the host's handle: the start and the tests register scene builders and run frames through it.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<Component> pendingStarts = new List<Component>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static long orderCounter;
		static int building;
		static string pendingLevel;
		internal static AsyncOperation pendingAsync;

		/// <summary>Length of one frame in unscaled seconds; the host sets it (1/60 s unless told).</summary>
		public static float frameLength = 1f / 60f;
		/// <summary>Set by Application.Quit: the host loop ends.</summary>
		public static bool quitRequested;
		/// <summary>Exceptions the game's scripts threw (logged as Unity does, and kept for the host).</summary>
		public static readonly List<System.Exception> exceptions = new List<System.Exception>();
		/// <summary>Called after each scene has loaded, with its name (the start prints it).</summary>
		public static System.Action<string> sceneLoaded;

		internal static long NextOrder() { return ++orderCounter; }

		// ---- host API ----

		/// <summary>Registers the builder of a scene: it creates that scene's objects.</summary>
		public static void RegisterScene(string name, System.Action builder)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = builder;
		}

		/// <summary>Empties the scene, the clock, input and the queues (tests call it between runs).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if ((object)go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			pendingStarts.Clear();
			Coroutines.all.Clear();
			Invokes.all.Clear();
			pendingLevel = null;
			pendingAsync = null;
			quitRequested = false;
			exceptions.Clear();
			building = 0;
			Time.Reset();
			Input.Reset();
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
		}

		/// <summary>Runs a builder with messages held back, as Unity loads a scene: Awake and OnEnable
		/// reach the new objects once all their fields are set.</summary>
		public static void Build(System.Action builder)
		{
			building++;
			try { builder(); }
			finally { building--; }
			if (building == 0) foreach (GameObject go in objects.ToArray()) if ((object)go.transform.parent == null) Refresh(go);
		}

		/// <summary>A template kept out of the scene, as a prefab asset: it gets no messages and
		/// Instantiate makes live copies of it. Children parented to it belong to it.</summary>
		public static GameObject NewPrefab(string name)
		{
			building++;
			GameObject go = new GameObject(name);
			go.isPrefabAsset = true;
			building--;
			return go;
		}

		/// <summary>Loads a scene at once (the host's first scene).</summary>
		public static void LoadScene(string name) { pendingLevel = name; DoLoadLevel(); }

		public static void RunFrames(int count) { for (int i = 0; i < count && !quitRequested; i++) Frame(); }
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / frameLength - 0.0001f)); }

		/// <summary>One frame of the player loop.</summary>
		public static void Frame()
		{
			Input.BeginFrame();
			Time.BeginFrame(frameLength);
			RunStarts();
			while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 0.00001f)
			{
				Time.BeginFixed();
				RunStarts();
				ForEachBehaviour("FixedUpdate");
				Physics.EngineFixedStep();
				Coroutines.Resume(Coroutines.Phase.Fixed);
				Time.EndFixed();
			}
			RunStarts();
			ForEachBehaviour("Update");
			Invokes.Run();
			Coroutines.Resume(Coroutines.Phase.Update);
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed) Guard(c.EngineUpdate);
			}
			RunStarts();
			ForEachBehaviour("LateUpdate");
			ProcessDestroys();
			RenderImages();
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			ProcessDestroys();
			if (pendingAsync != null) pendingAsync.Advance();
			if (pendingLevel != null) DoLoadLevel();
		}

		// ---- scene ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.IsAsset) yield return go;
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }

		static void DoLoadLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && (object)go.transform.parent == null && !go.keepOnLoad && !go.isPrefabAsset) DestroyNow(go);
			destroyQueue.RemoveAll(p => p.Key.destroyed);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Time.LevelLoaded();
			System.Action builder;
			// A name with no registered builder still tears down the current scene here and leaves
			// an empty one, while Unity's LoadLevel for a scene missing from the build logs an
			// error and keeps the current scene.
			if (scenes.TryGetValue(name, out builder)) Build(builder);
			else Debug.Log("Scene '" + name + "' has no builder here: it loads empty.");
			if (pendingAsync != null) { pendingAsync.Done(); pendingAsync = null; }
			foreach (GameObject go in SceneObjects()) if (go.activeInHierarchy) Send(go, "OnLevelWasLoaded", Application.loadedLevel);
			if (sceneLoaded != null) sceneLoaded(name);
		}

		// ---- components and messages ----

		internal static Component CreateComponent(GameObject go, System.Type type)
		{
			Component c;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null)
				c = (Component)System.Activator.CreateInstance(type, true);
			else
			{
				// A script with no parameterless constructor is created as Unity does: without running one.
				c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				c.InitUnconstructed();
			}
			c.owner = go;
			go.components.Add(c);
			return c;
		}

		internal static System.Type FindType(string name)
		{
			if (name == null) return null;
			foreach (Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				System.Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static MethodInfo FindMethod(System.Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (System.Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 2 && !m.IsGenericMethod) { found = m; break; }
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message on one behaviour, as Unity does: a returned IEnumerator starts a coroutine.</summary>
		internal static bool Call(Component c, string message, object arg = null, object arg2 = null)
		{
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null) return false;
			try
			{
				int count = m.GetParameters().Length;
				object result = m.Invoke(c, count == 0 ? null : count == 1 ? new object[] { arg } : new object[] { arg, arg2 });
				IEnumerator routine = result as IEnumerator;
				MonoBehaviour mb = c as MonoBehaviour;
				if (routine != null && mb != null) Coroutines.Start(mb, routine, null);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return true;
		}

		internal static void Guard(System.Action action)
		{
			try { action(); }
			catch (System.Exception e) { Report(e); }
		}

		internal static void Report(System.Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static bool Send(GameObject go, string message, object arg)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) any |= Call(c, message, arg);
			return any;
		}

		/// <summary>Sends a message to every behaviour of an active object, disabled ones too, as Unity sends
		/// OnTriggerEnter and the like (used by the physics stand-in).</summary>
		internal static void SendToActive(GameObject go, string message, object arg)
		{
			if (!go.destroyed && go.activeInHierarchy) Send(go, message, arg);
		}

		/// <summary>Sends a message to every enabled behaviour of the active objects that have it (used for
		/// OnControllerColliderHit by the physics stand-in).</summary>
		internal static void SendToEnabled(GameObject go, string message, object arg)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && ((Behaviour)c).enabledValue) Call(c, message, arg);
		}

		static void ForEachBehaviour(string message)
		{
			foreach (GameObject go in SceneObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || !mb.started || !mb.enabledValue || !go.activeInHierarchy) continue;
					Call(mb, message);
				}
			}
		}

		// After the scene is drawn: each enabled camera hands its image to the enabled scripts on its object.
		static void RenderImages()
		{
			foreach (GameObject go in SceneObjects())
			{
				Camera cam = go.GetComponent<Camera>();
				if (cam == null || !cam.enabledValue || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.started && mb.enabledValue && go.activeInHierarchy)
						Call(mb, "OnRenderImage", new RenderTexture(), new RenderTexture());
				}
			}
		}

		static void RunStarts()
		{
			while (pendingStarts.Count > 0)
			{
				Component[] batch = pendingStarts.ToArray();
				pendingStarts.Clear();
				foreach (Component c in batch)
				{
					if (c.destroyed || c.started || !c.enabledState) continue;
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		/// <summary>Brings the messages of an object and its children in line with their state: Awake and
		/// OnEnable when they become active and enabled, OnDisable when they stop being so.</summary>
		internal static void Refresh(GameObject go) { Refresh(go, true); }
		internal static void Refresh(GameObject go, bool children)
		{
			if (building > 0 || go.destroyed) return;
			bool live = go.activeInHierarchy && !go.IsAsset;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (live && !go.activeInHierarchy) break;
				if (live)
				{
					if (!c.awoken)
					{
						c.awoken = true;
						if (c is MonoBehaviour) Call(c, "Awake");
						if (c.destroyed || !go.activeInHierarchy) continue;
					}
					if (c.IsEnabled && !c.enabledState)
					{
						c.enabledState = true;
						c.EngineEnabledChanged(true);
						if (c is MonoBehaviour)
						{
							Call(c, "OnEnable");
							if (!c.started) pendingStarts.Add(c);
						}
					}
					else if (!c.IsEnabled && c.enabledState)
					{
						c.enabledState = false;
						c.EngineEnabledChanged(false);
						if (c is MonoBehaviour) Call(c, "OnDisable");
					}
				}
				else if (c.enabledState)
				{
					c.enabledState = false;
					c.EngineEnabledChanged(false);
					if (c is MonoBehaviour) Call(c, "OnDisable");
				}
				if (!go.activeInHierarchy && c is MonoBehaviour) Coroutines.Stop((MonoBehaviour)c, r => true);
			}
			if (children) foreach (Transform t in go.transform) Refresh(t.gameObject, true);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				KeyValuePair<Object, float> p = destroyQueue[i];
				if (p.Key.destroyed) { destroyQueue.RemoveAt(i--); continue; }
				if (p.Value > Time.time + 0.00001f) continue;
				destroyQueue.RemoveAt(i--);
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) Dispose(c);
				go.destroyed = true;
				if ((object)go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null) { Dispose(comp); comp.owner.components.Remove(comp); return; }
			obj.destroyed = true;
		}

		static void Dispose(Component c)
		{
			if (c.destroyed) return;
			if (c.enabledState) { c.enabledState = false; if (c is MonoBehaviour) Call(c, "OnDisable"); }
			if (c is MonoBehaviour)
			{
				if (c.awoken) Call(c, "OnDestroy");
				Coroutines.Stop((MonoBehaviour)c, r => true);
				Invokes.Cancel((MonoBehaviour)c, null);
			}
			c.destroyed = true;
		}

		// ---- Instantiate and the serializer ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new System.ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			Component sourceComp = original as Component;
			if (source == null && sourceComp == null) return CloneAsset(original);
			if (source == null) source = sourceComp.gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> p in map)
					if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
			}
			finally { building--; }
			copy.objectName = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			Refresh(copy);
			return sourceComp == null ? (Object)copy : map[sourceComp];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelfValue;
			Transform st = source.transform, ct = copy.transform;
			if ((object)parent != null) ct.SetParent(parent, false);
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) map[c] = CreateComponent(copy, c.GetType());
			foreach (Transform child in st) CopyTree(child.gameObject, ct, map);
			return copy;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)System.Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.objectName = original.name + "(Clone)";
			return copy;
		}

		static bool IsEngineType(System.Type t) { return t.Assembly == typeof(Engine).Assembly; }

		static IEnumerable<FieldInfo> Fields(System.Type type)
		{
			for (System.Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		static bool Serializable(FieldInfo f)
		{
			return IsEngineType(f.DeclaringType) || !typeof(System.Delegate).IsAssignableFrom(f.FieldType);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				if (Serializable(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, IsEngineType(f.DeclaringType), 0));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if ((object)o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			System.Type t = value.GetType();
			if (t.IsValueType || value is string || depth > 8) return value;
			System.Array array = value as System.Array;
			if (array != null)
			{
				System.Array result = (System.Array)array.Clone();
				for (int i = 0; i < array.Length; i++) result.SetValue(CopyValue(array.GetValue(i), map, engine, depth + 1), i);
				return result;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)System.Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, engine, depth + 1));
				return list;
			}
			if (t.IsDefined(typeof(System.SerializableAttribute), false) && !typeof(System.Delegate).IsAssignableFrom(t) && !(value is IDictionary))
			{
				object copy = NewSerialized(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(System.Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(copy, CopyValue(f.GetValue(value), map, engine, depth + 1));
				return copy;
			}
			// Any other reference value, such as a dictionary or an object not marked
			// Serializable, is shared by reference between the original and the copy here; Unity's
			// Instantiate does not serialize such fields, so a Unity copy keeps whatever its own
			// field initializer made.
			return value;
		}

		/// <summary>What Unity's serializer leaves in a new script's fields: empty strings, lists, arrays and
		/// serializable classes where the code left null (UnityEngine.Object references stay null).</summary>
		internal static void FillSerializedDefaults(object target) { FillSerializedDefaults(target, 0); }
		static void FillSerializedDefaults(object target, int depth)
		{
			if (depth > 7 || IsEngineType(target.GetType())) return;
			for (System.Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (f.GetValue(target) != null) continue;
					object value = DefaultFor(f.FieldType, depth);
					if (value != null) f.SetValue(target, value);
				}
			}
		}

		static object DefaultFor(System.Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return type.GetArrayRank() == 1 ? System.Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return System.Activator.CreateInstance(type);
			if (type == typeof(AnimationCurve)) return new AnimationCurve();
			if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || typeof(System.Delegate).IsAssignableFrom(type)) return null;
			if (type.IsClass && type.IsDefined(typeof(System.SerializableAttribute), false))
			{
				object value = NewSerialized(type);
				FillSerializedDefaults(value, depth + 1);
				return value;
			}
			return null;
		}

		// A serialized class as Unity's serializer makes one: by its parameterless constructor, or where it
		// has none, with its fields at their defaults.
		static object NewSerialized(System.Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null)
				return System.Activator.CreateInstance(type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}
	}

	public static class Time
	{
		static float timeValue, deltaValue, fixedTimeValue, realtime, levelLoadTime, unscaledDelta;
		static bool inFixed;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;

		public static float time { get { return inFixed ? fixedTimeValue : timeValue; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : deltaValue; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float fixedTime { get { return fixedTimeValue; } }
		/// <summary>
		/// Real time here advances by the host's frame length on each frame, not by the wall clock
		/// as Unity's realtimeSinceStartup does, so a slow host still reports 1/60 s per frame by
		/// default.
		/// </summary>
		public static float realtimeSinceStartup { get { return realtime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		internal static void Reset()
		{
			timeValue = deltaValue = fixedTimeValue = realtime = levelLoadTime = unscaledDelta = 0f;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
		internal static void BeginFrame(float length)
		{
			frameCount++;
			unscaledDelta = length;
			realtime += length;
			// deltaTime is the frame length scaled, with no upper cap; Unity limits deltaTime to
			// Time.maximumDeltaTime (a third of a second by default), so a long host frame counts
			// in full here.
			deltaValue = length * timeScale;
			timeValue += deltaValue;
		}
		internal static void BeginFixed() { inFixed = true; fixedTimeValue += fixedDeltaTime; }
		internal static void EndFixed() { inFixed = false; }
		internal static void LevelLoaded() { levelLoadTime = timeValue; }
	}

	public static class Application
	{
		public static string loadedLevelName = "";
		public static int loadedLevel;
		public static int targetFrameRate = -1;
		/// <summary>
		/// This always returns true in this stub, whereas Unity's Application.isPlaying is false
		/// for code running in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get { return Engine.pendingAsync != null; } }

		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation(name);
			Engine.pendingAsync = op;
			return op;
		}
		public static void Quit() { Engine.quitRequested = true; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		readonly string level;
		bool done;
		public bool allowSceneActivation = true;
		public int priority;
		public float progress { get; private set; }
		public bool isDone { get { return done; } }

		internal AsyncOperation(string level) { this.level = level; }

		// One frame after the request the scene is read (progress 0.9); it loads once activation is allowed.
		internal void Advance()
		{
			if (progress < 0.9f) { progress = 0.9f; return; }
			if (allowSceneActivation) Engine.RequestLevel(level);
		}
		internal void Done() { done = true; progress = 1f; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal object waitingOn;
		internal float resumeAt;
		internal int startFrame;
		internal bool done;

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
	}

	internal static class Coroutines
	{
		internal enum Phase { Fixed, Update, EndOfFrame }
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			if (routine == null) { c.done = true; return c; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			all.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, System.Predicate<Coroutine> which)
		{
			foreach (Coroutine c in all.ToArray())
				if (c.owner == (object)owner && which(c)) { c.done = true; all.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e) { Engine.Report(e); Finish(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null) { c.stack.Push(nested); continue; }
				c.waitingOn = current;
				c.startFrame = Time.frameCount;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null) c.resumeAt = Time.time + wait.seconds;
				return;
			}
		}

		static void Finish(Coroutine c) { c.done = true; all.Remove(c); }

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.waitingOn;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt - 0.00001f;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return Time.frameCount > c.startFrame;
		}

		internal static void Resume(Phase phase)
		{
			bool progressed = true;
			for (int pass = 0; progressed && pass < 16; pass++)
			{
				progressed = false;
				foreach (Coroutine c in all.ToArray())
				{
					if (c.done || !Ready(c, phase)) continue;
					if (c.owner.destroyed) { Finish(c); continue; }
					if (pass > 0 && !(c.waitingOn is Coroutine)) continue;
					Step(c);
					progressed = true;
				}
			}
		}
	}

	internal static class Invokes
	{
		internal class Entry { public MonoBehaviour owner; public string method; public float at; public float repeat; }
		internal static readonly List<Entry> all = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
		{
			all.Add(new Entry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
		}
		internal static void Cancel(MonoBehaviour owner, string method)
		{
			all.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}
		internal static bool Pending(MonoBehaviour owner, string method)
		{
			return all.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
		}
		internal static void Run()
		{
			foreach (Entry e in all.ToArray())
			{
				if (!all.Contains(e) || e.at > Time.time + 0.00001f) continue;
				if (e.owner.destroyed) { all.Remove(e); continue; }
				if (!e.owner.gameObject.activeInHierarchy) continue;
				if (e.repeat > 0f) e.at += e.repeat; else all.Remove(e);
				Engine.Call(e.owner, e.method);
			}
		}
	}
}
