// Stand-in for the Unity engine: UnityEngine.Object, GameObject, Component, Behaviour and
// MonoBehaviour as the game's scripts use them. Not the engine itself: objects live in the
// Host's lists and get their messages from Host.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed;
		private string mName = "";

		public virtual string name { get { return mName; } set { mName = value; } }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? destroyed : ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Clone.Copy(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone.Copy(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Host.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub marks the root of whatever object it is given, while Unity applies
			// DontDestroyOnLoad only to root objects or components on them and logs a warning for
			// anything else.
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Host.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			}
			return list.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isAsset;
		internal bool dontDestroy;
		private bool mActive = true;
		private readonly Transform mTransform;

		/// <summary>
		/// This stub accepts any layer number and any tag string, while Unity logs an error for a
		/// layer outside 0 to 31 and throws when a tag is not defined in its tag list.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Host.buildingAsset;
			mTransform = new Transform();
			Attach(mTransform);
			Host.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy
		{
			get { return mActive && !destroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			bool was = activeInHierarchy;
			mActive = value;
			if (was != activeInHierarchy) Host.ActiveChanged(this, !was);
		}

		internal void Attach(Component c) { c.mGameObject = this; components.Add(c); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!isAsset && activeInHierarchy) Host.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(mTransform, includeInactive, list);
			return list.ToArray();
		}
		private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.activeInHierarchy) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			// This stub compares the whole name only, while Unity's GameObject.Find treats a name
			// containing '/' as a path and walks the hierarchy by it, so a path matches here only
			// an object literally named that way.
			return Host.Live().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Host.Call(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver on " + name);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		internal virtual void Cloned() { }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Behaviour : Component
	{
		private bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (awoken && gameObject.activeInHierarchy) Host.Call(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
		internal bool awoken, started;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Host.StopCoroutines(this); }
	}

	// Copies an object or a whole hierarchy as Instantiate does: the game's scripts keep their
	// serialized fields, the stand-in's own components all their state, and every reference into
	// the copied hierarchy points at the copy.
	internal static class Clone
	{
		public static Object Copy(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = Host.buildingAsset;
			Host.buildingAsset = false;
			GameObject copy;
			try { copy = CopyTree(source.transform, null, map); }
			finally { Host.buildingAsset = wasBuilding; }
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
			Host.AwakenTree(copy);
			return original is GameObject ? copy : map[original];
		}

		private static GameObject CopyTree(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.gameObject.name);
			go.layer = source.gameObject.layer;
			go.tag = source.gameObject.tag;
			if (!source.gameObject.activeSelf) go.SetActive(false);
			map[source.gameObject] = go;
			map[source] = go.transform;
			if (parent != null) { go.transform.mParent = parent; parent.children.Add(go.transform); }
			foreach (Component c in source.gameObject.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.children) CopyTree(child, go.transform, map);
			return go;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine ? Skipped.Contains(f.Name) : !Serialized(f)) continue;
					f.SetValue(to, Map(f.GetValue(from), map, engine));
				}
			}
			to.Cloned();
		}

		private static readonly string[] Skipped = { "awoken", "started", "mParent", "children" };

		private static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			Type t = f.FieldType;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			else if (t.IsArray) t = t.GetElementType();
			// Any struct passes this check, while Unity serializes a struct of the game's own only
			// when it is marked Serializable, so this stub copies fields that Unity would leave at
			// the new object's own values.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType || t == typeof(AnimationCurve) || t.IsSerializable;
		}

		private static object Map(object value, Dictionary<Object, Object> map, bool engine)
		{
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			// A null array, list or serializable-class field stays null in this stub's copy, while
			// Unity's serializer gives the copy an empty array or list or a new object instead.
			if (engine || value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Array)
			{
				var a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), map, false), i);
				return a;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				var l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in (IList)value) l.Add(Map(o, map, false));
				return l;
			}
			if (value.GetType().IsSerializable && !(value is AnimationCurve))
			{
				object n = Activator.CreateInstance(value.GetType(), true);
				// This stub copies every instance field of the nested object, private and
				// NonSerialized ones included, while Unity carries over only the fields its
				// serialization rules accept.
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(n, Map(f.GetValue(value), map, false));
				return n;
			}
			return value;
		}
	}
}
