using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The app as the host example starts it, with fresh data folders and the content server
// stand-in as the HTTP proxy.
public sealed class World : IDisposable
{
	public readonly string Content, Persistent, Streaming;
	public readonly CdnServer Cdn;

	public World(bool tutorialDone = true)
	{
		string root = Path.Combine(Path.GetTempPath(), "flapp-" + Guid.NewGuid().ToString("N"));
		Content = Path.Combine(root, "content");
		Persistent = Path.Combine(root, "persistent");
		Streaming = Path.Combine(root, "streaming");
		Directory.CreateDirectory(Content);
		Cdn = CdnServer.Start(Content, 0);
		Environment.SetEnvironmentVariable("HTTP_PROXY", Cdn.Url);
		Host.Start(Persistent, Streaming);
		if (tutorialDone) { PlayerPrefs.SetInt("firstStart", 1); PlayerPrefs.Save(); }
	}

	/// <summary>Loads the main scene as the splash screen does, and runs a few frames.</summary>
	public World Main()
	{
		Application.LoadLevel(1);
		Engine.Frame(0.02f);
		Frames(3);
		return this;
	}

	public void Frames(int n, float dt = 0.02f) { for (int i = 0; i < n; i++) Engine.Frame(dt); }

	/// <summary>Runs frames until the condition holds, failing after the given real seconds.</summary>
	public void Until(Func<bool> condition, float seconds = 10)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.Now > end) throw new TimeoutException("condition not reached");
			Host.Run(0.02f);
		}
	}

	public static GameObject Get(string name) { return Engine.FindAny(name); }

	public static bool Logged(string text) { lock (Debug.lines) return Debug.lines.Any(l => l.Contains(text)); }

	public void Dispose() { Cdn.Dispose(); Environment.SetEnvironmentVariable("HTTP_PROXY", null); }
}
