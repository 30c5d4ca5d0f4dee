/*
 * Runs the game without the Unity player, driven by text commands. Main resets Host, applies the
 * command-line options, registers the layers, scenes and prefabs, loads Title, and then passes
 * each line of standard input to Execute until input ends or a command returns false. Execute
 * turns each command into Host calls, message sends or frame steps. Show reports the scene, its
 * texts, its playing sounds, the score and the trains' cells, and Tap finds the camera whose
 * projection gives an object's screen point.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using velrera;

// The start: does the Unity player's part for the built game. It loads the first scene (Title)
// and runs frames with the commands typed on standard input, one a line (see README.md).
public static class Program
{
	public static void Main(string[] args)
	{
		Host.Reset();
		// Arguments are read in pairs, a trailing unpaired argument is skipped, and unknown flags
		// are ignored. Enum.Parse throws on a platform name it doesn't know.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--platform") Host.SetPlatform((RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]));
			else if (args[i] == "--prefs") Host.SetPrefsFile(args[i + 1]);
		}
		// Registration must come first, because building a scene reads the layers and prefabs it
		// sets up.
		Setup.Register();
		Host.LoadScene("Title");
		string line;
		while ((line = Console.ReadLine()) != null && Execute(line, Console.Out)) { }
	}

	// Runs one typed command; false on quit.
	public static bool Execute(string line, TextWriter output)
	{
		// Everything from the first '#' to the end of the line is dropped.
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0])
		{
		// With no count given, it steps one frame.
		case "wait": Host.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
		case "tap":
			// Two numbers tap a screen point, and one word taps a named object.
			if (w.Length == 3) Host.Tap(new Vector2(Number(w[1]), Number(w[2])));
			else if (w.Length == 2) Tap(w[1], output);
			else output.WriteLine("tap NAME or tap X Y");
			break;
		// The text is whatever follows "type " on the trimmed line, so "type hello" types "hello"
		// and a bare "type" types "". One frame follows.
		case "type": Host.Type(line.Trim().Length > 4 ? line.Trim().Substring(5) : ""); Host.Frame(); break;
		case "enter": Host.Enter(); Host.Frame(); break;
		case "cancel": Host.Cancel(); Host.Frame(); break;
		case "background": Host.ApplicationPause(true); break;
		case "foreground": Host.ApplicationPause(false); break;
		case "slow": Host.Frame(Number(w[1])); break;
		// Any word other than "in" counts as unplugged, and the same rule applies to "on" below.
		case "headphones": MusicPlayerInterface.HeadPhonePlugged = w[1] == "in"; break;
		case "osvolume": MusicPlayerInterface.OSVolume = Number(w[1]); break;
		case "othermusic": MusicPlayerInterface.MusicPlaying = w[1] == "on"; break;
		case "send":
			// GameObject.Find only finds active objects. A fourth word is passed as one parsed
			// argument.
			GameObject target = GameObject.Find(w[1]);
			if (target == null) output.WriteLine("no active object " + w[1]);
			else if (w.Length > 3) target.SendMessage(w[2], Argument(w[3]));
			else target.SendMessage(w[2]);
			break;
		case "show": output.Write(Show()); break;
		case "quit": return false;
		default: output.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	/// <summary>
	/// The invariant culture means "0.5" parses the same under any locale, and a malformed number
	/// throws.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static object Argument(string s)
	{
		int i;
		float f;
		bool b;
		// Parsing tries int first, then float, then bool, so "3" becomes an int, "0.5" a float,
		// "true" a bool, and anything else stays a string.
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		if (bool.TryParse(s, out b)) return b;
		return s;
	}

	// Touches where the named object shows: its collider's centre, or its position, on the
	// topmost enabled camera that draws its layer.
	static void Tap(string name, TextWriter output)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) { output.WriteLine("no active object " + name); return; }
		Vector3 p = go.transform.position;
		Collider c = go.GetComponent<Collider>();
		BoxCollider2D box = go.GetComponent<BoxCollider2D>();
		// A 3D collider wins over a 2D box, and an object with neither uses its transform's
		// position.
		if (c != null) p = c.bounds.center;
		else if (box != null) p = go.transform.TransformPoint(box.offset);
		// For a UI-layer button, the main camera's mask leaves it out, so the GUI camera (depth 1)
		// is chosen.
		Camera cam = UnityEngine.Object.FindObjectsOfType<Camera>().Where(k => k.enabled && (k.cullingMask & (1 << go.layer)) != 0)
			.OrderByDescending(k => k.depth).FirstOrDefault();
		if (cam == null) { output.WriteLine("no camera shows " + name); return; }
		Host.Tap(cam.WorldToScreenPoint(p));
	}

	// A sound player is heard when its own volume and its chain up to SoundController allow it.
	static bool Loud(AudioSource a)
	{
		c03cmn.SoundPlayer p = a.GetComponent<c03cmn.SoundPlayer>();
		// With a SoundPlayer, both its volume and its master volume must be above zero. Without
		// one, the AudioSource's volume decides.
		return p != null ? p.GetVolume() * p.MasterVolume > 0f : a.volume > 0f;
	}

	// What a player would see and hear, as text.
	public static string Show()
	{
		var s = new StringBuilder();
		s.Append("scene: " + Application.loadedLevelName);
		if (TitleManager.Instance != null) s.Append("  title: " + TitleManager.Instance.getState());
		if (StateManager.Instance != null) s.Append("  state: " + StateManager.Instance.getState());
		s.AppendLine();
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			s.AppendLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
		NameInput name = UnityEngine.Object.FindObjectOfType<NameInput>();
		if (name != null) s.AppendLine("name: " + Ranking.GetMyName() + (name.keyboard != null ? "  keyboard: " + name.keyboard.text : ""));
		var sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.enabled)
			.SelectMany(a => a.Sounding().Select(c => c.name + (Loud(a) ? "" : " (silent)")));
		s.AppendLine("sounds: " + string.Join(", ", sounds));
		SystemManager system = SystemManager.Instance;
		if (system != null) s.AppendLine("lives: " + system.leftLife + "  score: " + system.score + "  time: " + (int)system.leftTime);
		string enemies = "";
		foreach (Train train in UnityEngine.Object.FindObjectsOfType<Train>())
		{
			RailManager.MapChipConnection from;
			int x, y;
			byte point;
			float timer;
			train.getPositionOnRail(out from, out x, out y, out point, out timer);
			string cell = "(" + x + "," + y + ")";
			// Trains that belong to neither a Player nor a BaseEnemy are left out of the report.
			if (train.GetComponent<Player>() != null) s.AppendLine("player: " + cell);
			else if (train.GetComponent<BaseEnemy>() != null) enemies += " " + train.name + " " + cell;
		}
		if (enemies != "") s.AppendLine("enemies:" + enemies);
		return s.ToString();
	}
}
