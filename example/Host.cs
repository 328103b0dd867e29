// The host: plays the engine's part for the app. It loads the scenes, runs frames in real time
// and turns typed commands into what the camera, the touch screen and the GUI toolkit would do.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Vuforia;

public static class Host
{
	/// <summary>
	/// Invariant culture for the number parsing below, so "0.5" reads as one half on any machine,
	/// whatever its decimal separator.
	/// </summary>
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	/// <summary>Starts the app with the splash scene; the data folders default to the working directory.</summary>
	public static void Start(string persistentDataPath, string streamingAssetsPath)
	{
		Engine.Reset();
		Application.persistentDataPath = persistentDataPath;
		Application.streamingAssetsPath = streamingAssetsPath;
		// The data folder is the parent of the streaming folder: for /app/streaming it is /app.
		Application.dataPath = Path.GetDirectoryName(streamingAssetsPath);
		// CreateDirectory returns quietly when the folder already exists, so a second start with
		// the same folders works.
		Directory.CreateDirectory(persistentDataPath);
		Directory.CreateDirectory(streamingAssetsPath);
		LayerMask.names["Lightmap"] = 8;
		// Later level loads go through Scenes.Build, which builds the main scene for level 1 and
		// the splash scene for any other number.
		Engine.LevelLoader = level => Engine.LoadScene(() => Scenes.Build(level));
		Engine.LoadScene(Scenes.BuildSplash);
	}

	/// <summary>Runs frames in real time for the given seconds.</summary>
	public static void Run(float seconds)
	{
		// Each pass sleeps about 15 ms and then runs one frame whose delta time is the wall-clock
		// time since the previous frame, so tweens and timers keep real time. The do-while runs at
		// least one frame even for zero or negative seconds, and the last frame may end a little
		// past the limit; Run(0.1f) gives roughly six or seven frames.
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		do
		{
			Thread.Sleep(15);
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)(now - last));
			last = now;
		} while (last < seconds);
	}

	/// <summary>Carries out one typed command; returns false for quit.</summary>
	public static bool Execute(string line)
	{
		// Runs of spaces count as one separator; a blank or all-space line gives no words and is
		// skipped.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0])
		{
			case "wait": Run(float.Parse(w[1], inv)); break;
			case "screen":
				// screen WIDTH HEIGHT ORIENTATION [DPI]; the orientation name is matched ignoring
				// case, and a missing word throws, which Program reports as a failed command.
				Screen.width = int.Parse(w[1]);
				Screen.height = int.Parse(w[2]);
				Screen.orientation = (ScreenOrientation)Enum.Parse(typeof(ScreenOrientation), w[3], true);
				if (w.Length > 4) Screen.dpi = float.Parse(w[4], inv);
				break;
			// The first word goes alone and the rest is rejoined with single spaces: "recognize a
			// b  c" passes "a" and "b c".
			case "recognize": CloudRecoBehaviour.Recognize(w[1], string.Join(" ", w.Skip(2))); break;
			case "track": find(w[1]).GetComponent<TrackableBehaviour>().SetFound(w[2] == "found"); break;
			case "tap": FingerGestures.Tap(new Vector2(float.Parse(w[1], inv), float.Parse(w[2], inv))); break;
			case "pinch": FingerGestures.Pinch(phase(w[1]), float.Parse(w[2], inv)); break;
			case "twist": FingerGestures.Twist(phase(w[1]), float.Parse(w[2], inv)); break;
			case "swipe": FingerGestures.Swipe((FingerGestures.SwipeDirection)Enum.Parse(typeof(FingerGestures.SwipeDirection), w[1], true)); break;
			case "send":
				// With more words the rest is rejoined and typed by argument, so "send Obj Method
				// 3" sends the int 3; without them the message goes with no argument.
				if (w.Length > 3) find(w[1]).SendMessage(w[2], argument(string.Join(" ", w.Skip(3))));
				else find(w[1]).SendMessage(w[2]);
				break;
			case "show": Console.WriteLine(Show(find(w[1]))); break;
			case "quit": Engine.Quit(); return false;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	/// <summary>
	/// Numbers map 0 to Started, 1 to Updated and any other integer, such as 2 or -1, to Ended;
	/// other words are enum names matched ignoring case, which is the only way to get None.
	/// </summary>
	static ContinuousGesturePhase phase(string word)
	{
		int n;
		if (int.TryParse(word, out n)) return n == 0 ? ContinuousGesturePhase.Started : n == 1 ? ContinuousGesturePhase.Updated : ContinuousGesturePhase.Ended;
		return (ContinuousGesturePhase)Enum.Parse(typeof(ContinuousGesturePhase), word, true);
	}

	/// <summary>
	/// Int is tried before float, so "3" becomes int 3, "3.5" float 3.5, "1e3" float 1000, and
	/// anything else stays a string.
	/// </summary>
	static object argument(string text)
	{
		int i;
		float f;
		if (int.TryParse(text, NumberStyles.Integer, inv, out i)) return i;
		if (float.TryParse(text, NumberStyles.Float, inv, out f)) return f;
		return text;
	}

	static GameObject find(string name)
	{
		GameObject go = Engine.FindAny(name);
		if (go == null) throw new ArgumentException("no object named " + name);
		return go;
	}

	/// <summary>The object's active state, transform and components with their enabled state.</summary>
	public static string Show(GameObject go)
	{
		StringBuilder sb = new StringBuilder();
		Transform t = go.transform;
		sb.AppendLine(go.name + " active=" + go.activeInHierarchy + " parent=" + (t.parent == null ? "-" : t.parent.name)
			+ " position=" + t.position + " localPosition=" + t.localPosition + " localScale=" + t.localScale + " rotation=" + t.rotation.eulerAngles);
		// Each component gets one indented line; the type checks are independent, so a component
		// matching several of them gets every matching part.
		foreach (Component c in go.GetComponents(typeof(Component)))
		{
			sb.Append("  " + c.GetType().Name);
			if (c is Behaviour b) sb.Append(" enabled=" + b.enabled);
			if (c is Renderer r) sb.Append(" enabled=" + r.enabled + (r.material.mainTexture != null ? " texture=" + r.material.mainTexture.name : "") + (r.lightmapIndex >= 0 ? " lightmapIndex=" + r.lightmapIndex : ""));
			if (c is Collider col) sb.Append(" enabled=" + col.enabled);
			if (c is UILabel l) sb.Append(" text=\"" + l.text + "\"");
			if (c is UIWidget w) sb.Append(" size=" + w.width + "x" + w.height + " alpha=" + w.color.a.ToString(inv));
			if (c is MMT.MobileMovieTexture m) sb.Append(" Path=" + m.Path + " playing=" + m.IsPlaying);
			if (c is VideoPlaybackBehaviour v) sb.Append(" m_path=" + v.m_path + " state=" + v.CurrentState);
			if (c is AudioSource a) sb.Append(" clip=" + (a.clip == null ? "-" : a.clip.name) + " playing=" + a.isPlaying);
			if (c is Animation an) foreach (AnimationState s in an) sb.Append(" " + s.name + (s.enabled ? "=playing" : "=stopped") + (s.speed == 0 ? ",paused" : ""));
			if (c is ParticleSystem ps) sb.Append(ps.isPlaying ? " playing" : ps.isPaused ? " paused" : " stopped");
			sb.AppendLine();
		}
		return sb.ToString().TrimEnd();
	}
}
