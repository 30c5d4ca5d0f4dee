// Stand-in for the Unity engine: the host side that the start and the tests call (scenes,
// resources, layer names, frames, touches, typing, application pause) and the frame loop
// that sends the scripts their messages. Not the engine itself: nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static bool buildingAsset;
		private static bool deferAwake;
		private static readonly List<Component> awakeQueue = new List<Component>();
		private static List<GameObject> objects = new List<GameObject>();
		private static List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static readonly string[] layers = new string[32];
		internal static readonly HashSet<int> ignoredLayerPairs = new HashSet<int>();
		internal static AsyncOperation loading;
		internal static int frameCount;

		/// <summary>Forgets every object, scene, resource, layer, input and time: a fresh player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Live().Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
			objects = new List<GameObject>();
			coroutines = new List<Coroutine>();
			awakeQueue.Clear();
			destroys.Clear();
			scenes.Clear();
			resources.Clear();
			ignoredLayerPairs.Clear();
			Array.Clear(layers, 0, layers.Length);
			string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
			for (int i = 0; i < builtIn.Length; i++) layers[i] = builtIn[i];
			loading = null;
			frameCount = 0;
			Time.time = 0f;
			Time.timeScale = 1f;
			Time.deltaTime = 1f / 60f;
			Input.Clear();
			TouchScreenKeyboard.current = null;
			PlayerPrefs.Clear();
			Physics.Clear();
			Application.loadedLevelName = "";
			Application.platform = RuntimePlatform.WindowsPlayer;
		}

		public static void SetLayer(int index, string name) { layers[index] = name; }
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void SetPrefsFile(string path) { PlayerPrefs.Load(path); }
		public static void AddScene(string name, Action build) { scenes[name] = build; }
		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		/// <summary>Builds a prefab: objects made inside build are assets, never awoken or updated.</summary>
		public static GameObject AddPrefab(string path, Action<GameObject> build)
		{
			bool was = buildingAsset;
			buildingAsset = true;
			try
			{
				var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build(go);
				resources[path] = go;
				return go;
			}
			finally { buildingAsset = was; }
		}

		/// <summary>Loads a scene at once, as the player loads its first scene.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in Live().Where(o => o.transform.parent == null && !o.dontDestroy).ToArray()) DestroyNow(go);
			Application.loadedLevelName = name;
			deferAwake = true;
			try { scenes[name](); }
			finally { deferAwake = false; }
			Component[] queued = awakeQueue.ToArray();
			awakeQueue.Clear();
			foreach (Component c in queued) if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
		}

		public static IEnumerable<GameObject> Live() { return objects.Where(o => !o.destroyed && !o.isAsset); }
		internal static void Add(GameObject go) { objects.Add(go); }

		internal static void Awaken(Component c)
		{
			var b = c as Behaviour;
			if (deferAwake) { awakeQueue.Add(c); return; }
			if (b != null)
			{
				if (b.awoken) return;
				b.awoken = true;
				Call(b, "Awake", null, false);
				if (b.enabled && !b.destroyed) Call(b, "OnEnable", null, false);
			}
			var a = c as AudioSource;
			if (a != null && a.playOnAwake && a.clip != null) a.Play();
		}

		internal static void AwakenTree(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			foreach (Component c in root.components.ToArray()) if (!c.destroyed) Awaken(c);
			foreach (Transform child in root.transform.children.ToArray()) AwakenTree(child.gameObject);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset) return;
			if (nowActive) { AwakenTree(go); return; }
			foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				coroutines.RemoveAll(co => co.owner == b);
				if (b.awoken && b.enabled) Call(b, "OnDisable", null, false);
			}
		}

		// ---------------- messages ----------------

		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		private static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[key] = m;
		}

		/// <summary>Calls a message method by name; an IEnumerator it returns runs as a coroutine.</summary>
		internal static bool Call(Component c, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { arg };
			object result;
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			return true;
		}

		private static IEnumerable<MonoBehaviour> Running()
		{
			return Live().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
		}

		private static void Each(string message, bool needStarted)
		{
			foreach (MonoBehaviour b in Running())
				if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && (!needStarted || b.started))
					Call(b, message, null, false);
		}

		/// <summary>Sends OnApplicationPause to every running script, as the player does.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Running())
				if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused, true);
		}

		// ---------------- the frame ----------------

		/// <summary>Runs one frame of the given real length (1/60 s unless the host runs a slow frame).</summary>
		public static void Frame(float seconds = 1f / 60f)
		{
			frameCount++;
			Time.unscaledDeltaTime = seconds;
			// Any frame length passes through, where Unity caps deltaTime at
			// Time.maximumDeltaTime; a slow frame here moves Time.time by its full scaled length.
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			foreach (MonoBehaviour b in Running())
				if (!b.destroyed && !b.started && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start", null, false);
				}
			Each("Update", true);
			StepCoroutines(false);
			Each("LateUpdate", true);
			// Physics steps once here, after LateUpdate, where Unity runs its fixed physics steps
			// before Update and may run several or none in a frame.
			Physics.Step(Time.deltaTime);
			AudioSource.Step(seconds);
			GUI.BeginFrame();
			Each("OnGUI", true);
			StepCoroutines(true);
			RunDestroys();
			TouchScreenKeyboard.EndFrame();
			if (loading != null && loading.allowSceneActivation)
			{
				AsyncOperation op = loading;
				loading = null;
				// The whole scene loads at the end of the frame in which activation is allowed,
				// where Unity loads it over several frames.
				LoadScene(op.sceneName);
				op.isDone = true;
				op.progress = 1f;
			}
			else if (loading != null) loading.progress = 0.9f;
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		/// <summary>Touches a screen point for one frame, then releases it in the next.</summary>
		public static void Tap(Vector2 point)
		{
			Input.Press(point);
			Frame();
			Input.Release();
			Frame();
		}

		public static void Type(string text) { if (TouchScreenKeyboard.current != null) TouchScreenKeyboard.current.text = text; }
		public static void Enter() { if (TouchScreenKeyboard.current != null) TouchScreenKeyboard.current.Close(false); }
		public static void Cancel() { if (TouchScreenKeyboard.current != null) TouchScreenKeyboard.current.Close(true); }

		// ---------------- coroutines ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner)) co.done = true;
			coroutines.RemoveAll(c => c.owner == owner);
		}

		private static void Advance(Coroutine co)
		{
			co.frame = frameCount;
			if (!co.routine.MoveNext())
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object w = co.routine.Current;
			if (w is IEnumerator) w = StartCoroutine(co.owner, (IEnumerator)w);
			if (w is WaitForSeconds) ((WaitForSeconds)w).until = Time.time + ((WaitForSeconds)w).seconds;
			co.waiting = w;
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || !coroutines.Contains(co)) continue;
				if (Object.IsNull(co.owner) || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
				object w = co.waiting;
				bool ready = (w is WaitForEndOfFrame) ? endOfFrame
					: !endOfFrame && co.frame < frameCount && (w == null
					|| (w is WaitForSeconds && Time.time >= ((WaitForSeconds)w).until)
					|| (w is Coroutine && ((Coroutine)w).done)
					|| (w is AsyncOperation && ((AsyncOperation)w).isDone));
				if (ready) Advance(co);
			}
		}

		// ---------------- destroy ----------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void RunDestroys()
		{
			foreach (var d in destroys.Where(d => d.Value <= Time.time + 1e-5f).ToArray())
			{
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			var go = obj as GameObject;
			if (go == null)
			{
				var c = (Component)obj;
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				CallDestroy(c);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) CallDestroy(c);
			foreach (Component c in go.components) c.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			go.destroyed = true;
			objects.Remove(go);
		}

		private static void CallDestroy(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			coroutines.RemoveAll(co => co.owner == b);
			if (b.awoken) Call(b, "OnDestroy", null, false);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waiting;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds, until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get { return Host.frameCount; } }
		public static float timeScale = 1f;
	}

	/// <summary>
	/// Only three platforms exist in this stub, far fewer than Unity's RuntimePlatform.
	/// </summary>
	public enum RuntimePlatform { WindowsPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation { sceneName = levelName };
			Host.loading = op;
			return op;
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { Object o; return Host.resources.TryGetValue(path, out o) ? o : null; }
		public static Object LoadAssetAtPath(string assetPath, Type type) { Object o = Load(assetPath); return type.IsInstanceOfType(o) ? o : null; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 640 by 960 until the host sets another size, where Unity reports the device's
		/// screen.
		/// </summary>
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private static string file;

		internal static void Clear() { values.Clear(); file = null; }

		internal static void Load(string path)
		{
			file = path;
			values.Clear();
			if (!System.IO.File.Exists(path)) return;
			foreach (string line in System.IO.File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}

		private static void Set(string key, string value)
		{
			values[key] = value;
			// Each set rewrites the whole file at once, where Unity keeps changes in memory until
			// PlayerPrefs.Save or the application quits; with no file loaded, values live only in
			// memory.
			if (file != null) System.IO.File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
	}
}
