// Stand-in for the Unity engine's runtime services: Time, Screen, Debug, PlayerPrefs,
// Application, layers and lightmap settings. The host sets what the device would report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static partial class Screen
	{
		// Set by the host, as the device reports them.
		public static int width = 800;
		public static int height = 480;
		public static float dpi;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static partial class Debug
	{
		// Every logged line, for the host and tests to read; each is also printed.
		public static readonly List<string> lines = new List<string>();

		static void write(string kind, object message)
		{
			string line = kind + (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " ");
			lock (lines) lines.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message) { write("", message); }
		public static void LogWarning(object message) { write("[warning] ", message); }
		public static void LogError(object message) { write("[error] ", message); }
		public static void LogException(Exception e) { write("[exception] ", e.GetType().Name + ": " + e.Message + " " + firstFrame(e)); }

		static string firstFrame(Exception e)
		{
			string st = e.StackTrace ?? string.Empty;
			int end = st.IndexOf('\n');
			return (end < 0 ? st : st.Substring(0, end)).Trim();
		}
	}

	public static partial class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> prefs
		{
			get
			{
				if (values == null || loadedFrom != file)
				{
					loadedFrom = file;
					values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void set(string key, object value) { prefs[key] = JsonSerializer.SerializeToElement(value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return prefs.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}
		public static void SetInt(string key, int value) { set(key, value); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		// Forgets what was read, so the next access reads the file again (a new start of the app).
		internal static void Unload() { values = null; }
	}

	public static partial class Application
	{
		// Set by the host.
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
		public static string streamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "streaming");
		public static string dataPath = Directory.GetCurrentDirectory();

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
	}

	public partial struct LayerMask
	{
		// Layer names the host registers, as the project settings would hold them.
		public static readonly Dictionary<string, int> names = new Dictionary<string, int> { { "Default", 0 } };

		public static int NameToLayer(string layerName)
		{
			int layer;
			return names.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}

	public enum LightmapsMode { Single, Dual, Directional }

	[Serializable]
	public partial class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}

	public static partial class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightmapsMode lightmapsMode;
	}
}
