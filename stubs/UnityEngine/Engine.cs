// Stand-in for the Unity engine: input, cameras, layers, drawing and sound as plain state, the
// immediate-mode GUI button and the touch keyboard. Not the engine itself: nothing is drawn or
// heard, the host feeds the touches and the typing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static Touch? pressed;
		private static bool press, release, down, up, held;
		private static Touch[] current = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		/// <summary>
		/// Only button 0 has state in this stub, and it follows the single fed touch; any other
		/// button gives false, unlike Unity, which also reports the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		internal static void Clear() { pressed = null; press = release = down = up = held = false; current = new Touch[0]; }
		internal static void Press(Vector2 p) { pressed = new Touch { position = p, phase = TouchPhase.Began }; press = true; }
		internal static void Release() { release = true; }

		// A touch begins in the frame after Press, stays while held, ends in the frame after Release.
		internal static void BeginFrame()
		{
			down = up = false;
			if (pressed == null) { current = new Touch[0]; return; }
			Touch t = pressed.Value;
			if (press) { t.phase = TouchPhase.Began; down = held = true; press = false; }
			else if (release) { t.phase = TouchPhase.Ended; up = true; held = false; release = false; pressed = null; }
			else t.phase = TouchPhase.Stationary;
			mousePosition = t.position;
			current = new[] { t };
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(Host.layers, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Host.layers[layer] ?? "" : ""; }
	}

	// An orthographic camera looking along its forward axis.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		/// <summary>
		/// A camera is orthographic from the start here, where a new Unity camera is perspective;
		/// the conversions below do only orthographic math, whatever this field holds.
		/// </summary>
		public bool orthographic = true;
		public int cullingMask = -1;
		public float depth;

		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		private float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float x = (p.x / Screen.width * 2f - 1f) * orthographicSize * Aspect;
			float y = (p.y / Screen.height * 2f - 1f) * orthographicSize;
			return transform.position + transform.right * x + transform.up * y + transform.forward * p.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 d = w - transform.position;
			float x = Vector3.Dot(d, transform.right) / (orthographicSize * Aspect);
			float y = Vector3.Dot(d, transform.up) / orthographicSize;
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, Vector3.Dot(d, transform.forward));
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			// The ray starts on the camera's own plane, where Unity starts it on the near clip
			// plane.
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
		}
	}

	public class Texture : Object { }
	public class Sprite : Object
	{
		public Vector2 size = Vector2.one;
	}
	public class Mesh : Object
	{
		public void CombineMeshes(CombineInstance[] combine) { }
	}
	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>
		/// A plain field: reading it gives the assigned material itself, shared by every renderer
		/// holding it, where Unity's material makes a copy for this renderer on first read.
		/// </summary>
		public Material material;
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		// The sprite's box in world space (the transform's rotation left aside).
		public Bounds bounds
		{
			get { return new Bounds(transform.position, sprite == null ? Vector3.zero : Vector3.Scale(sprite.size, transform.lossyScale)); }
		}
	}
	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh;
	}
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	// Remembers the state it was told to play and its bool parameters.
	public class Animator : Behaviour
	{
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public string state = "";
		public void Play(string stateName) { state = stateName; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		internal override void Cloned() { bools = new Dictionary<string, bool>(bools); }
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
	}

	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> states = new List<AnimationState>();
		public bool isPlaying { get; private set; }
		public void Play(string name)
		{
			// An unknown name still makes a state and sets isPlaying, which never turns false
			// again; Unity plays nothing for an unknown name and clears isPlaying when the clip
			// ends.
			if (!states.Any(s => s.name == name)) states.Add(new AnimationState { name = name });
			isPlaying = true;
		}
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
		internal override void Cloned() { states = states.Select(s => new AnimationState { name = s.name, speed = s.speed }).ToList(); }
	}

	// Every particle system comes with its renderer, as in Unity.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; } = true;
		public bool isPaused { get; private set; }
		public void Play(bool withChildren = true) { isPlaying = true; isPaused = false; }
		public void Pause(bool withChildren = true) { isPlaying = false; isPaused = true; }
		public void Stop(bool withChildren = true) { isPlaying = false; isPaused = false; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	// Keeps a source's play state; time runs on while it plays and a clip that is not looped ends.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		public bool isPlaying { get; private set; }
		internal List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

		public void Play() { if (clip == null) return; if (!isPaused) time = 0f; isPlaying = true; isPaused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
		public void Stop() { isPlaying = false; isPaused = false; time = 0f; oneShots.Clear(); }
		public void PlayOneShot(AudioClip clip) { if (clip != null) oneShots.Add(new KeyValuePair<AudioClip, float>(clip, clip.length)); }
		internal bool isPaused;

		/// <summary>The clips this source is sounding now: its own and its one-shots.</summary>
		public IEnumerable<AudioClip> Sounding()
		{
			if (isPlaying) yield return clip;
			foreach (var shot in oneShots) yield return shot.Key;
		}

		internal static void Step(float seconds)
		{
			foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
			{
				if (!a.enabled) continue;
				a.oneShots = a.oneShots.Select(s => new KeyValuePair<AudioClip, float>(s.Key, s.Value - seconds * a.pitch)).Where(s => s.Value > 0f).ToList();
				if (!a.isPlaying) continue;
				a.time += seconds * a.pitch;
				if (a.time < a.clip.length) continue;
				if (a.loop) a.time %= Mathf.Max(a.clip.length, 1e-3f);
				else { a.isPlaying = false; a.time = 0f; }
			}
		}

		internal override void Cloned() { oneShots = new List<KeyValuePair<AudioClip, float>>(); }
	}

	public class GUIStyle
	{
		public int fontSize;
	}

	// Immediate-mode GUI: a button is pressed when a click is released inside it in this frame.
	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		private static bool clicked;
		private static Vector2 click;

		internal static void BeginFrame()
		{
			clicked = Input.GetMouseButtonUp(0);
			click = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		/// <summary>
		/// Only the release point counts: a press begun elsewhere that ends inside still clicks,
		/// unlike Unity, which needs the press inside too; text and style are ignored.
		/// </summary>
		public static bool Button(Rect position, string text) { return clicked && position.Contains(click); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard current;
		public string text;
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return current = new TouchScreenKeyboard { text = text, active = true };
		}

		internal void Close(bool cancel) { done = !cancel; wasCanceled = cancel; active = false; }

		// A closed keyboard is gone from the screen once its frame has been seen.
		internal static void EndFrame() { if (current != null && !current.active) current = null; }
	}
}

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get; internal set; }
	}
}
