/*
 * Builds content objects by hand in the main scene and checks how the host's gestures, taps, sent
 * messages and tracking events drive their scripts. Start loads the scene and runs 55 frames.
 * Content leaves each object inactive, so the test sets fields before activation runs the scripts.
 * Wait steps frames of 0.1 s so that the one-second tap debounce and the three-second clips can be
 * crossed. SwipeProbe exposes swipeRecoDir, which reads 1 for right, 2 left, 3 up and 4 down, and
 * 0 when the mode drops the swipe.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Content scripts on a tracked target in the example's main scene: they register with the
// gesture manager on their Start, and the host's touch commands reach them.
public class ContentTests
{
	// A swipe script as a bundle would carry it, derived from FlAppSwipeScript.
	public class SwipeProbe : FlAppSwipeScript { public int Dir { get { return swipeRecoDir; } } }

	// Content under the built-in target, a 100x100 box at (x, 240), inactive until the test has set it up.
	static GameObject Content(string name, float x, params Type[] types)
	{
		// Made inactive and parented before any component is added, so no Awake or Start runs
		// until the test activates it.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = World.Get("BuiltInTarget").transform;
		go.transform.localPosition = new Vector3(x, 240, 0);
		// The tap tests treat the box at x as spanning x±50 and 240±50 on screen: 440,280 and
		// 360,200 hit a box at 400, while 460,240 and 400,300 miss.
		go.transform.localScale = new Vector3(100, 100, 1);
		go.AddComponent<BoxCollider>();
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] types)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	static World Start() { World w = new World().Main(); w.Frames(55); return w; }

	/// <summary>
	/// Rounds to whole 0.1 s frames: 1.1 s gives 11 frames, 0.5 s gives 5, 1.9 s gives 19.
	/// </summary>
	static void Wait(World w, float seconds) { w.Frames((int)Math.Round(seconds / 0.1f), 0.1f); }

	static void Run(params string[] commands) { foreach (string c in commands) Host.Execute(c); }

	/// <summary>
	/// Counts exact log lines written for Application.OpenURL with that url.
	/// </summary>
	static int Opened(string url) { lock (Debug.lines) return Debug.lines.Count(l => l == "Application.OpenURL: " + url); }

	[Fact]
	public void GestureManagerMakesOneRecognizerPerKindAndRelaysItsEvents()
	{
		using (World w = Start())
		{
			GameObject castle = Content("Castle", 400, typeof(FlAppScale), typeof(FlAppRotate), typeof(SwipeProbe), typeof(FlAppTap3DButtonOpenURL));
			// The high maxScale keeps the pinch step from being undone by the limit.
			castle.GetComponent<FlAppScale>().maxScale = 1000;
			castle.GetComponent<SwipeProbe>().acceptSwipeGesture = FlAppSwipeScript.acceptGesture.All;
			castle.GetComponent<FlAppTap3DButtonOpenURL>().URL = "http://castle.example/";
			castle.SetActive(true);
			w.Frames(2);
			// Each create message names the content object; the asserts then find exactly one
			// recognizer object per kind, named after it.
			World.Get("GestureManager").SendMessage("createSingleTap", castle);
			World.Get("GestureManager").SendMessage("createSwipeGesture", castle);
			World.Get("GestureManager").SendMessage("createScaleGesture", castle);
			World.Get("GestureManager").SendMessage("createRotateGesture", castle);
			foreach (string kind in new[] { "_singleTapReco", "_pinchReco", "_twistReco", "_swipeReco" })
				Assert.Single(GameObject.FindObjectsOfType(typeof(GameObject)), o => o.name == "Castle" + kind);
			// The pinch adds 0.1 to each axis, taking the box from (100,100,1) to
			// (100.1,100.1,1.1); the twist turns it 90 degrees about Y, the swipe down gives code
			// 4, and the tap opens the url once.
			Run("pinch Updated 1", "twist Updated 90", "swipe down", "tap 400 240");
			Assert.Equal(new Vector3(100.1f, 100.1f, 1.1f), castle.transform.localScale);
			Assert.True(Quaternion.Euler(0, 90, 0) == castle.transform.localRotation);
			Assert.Equal(4, castle.GetComponent<SwipeProbe>().Dir);
			Assert.Equal(1, Opened("http://castle.example/"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void PinchScalesOnUpdateOnlyAndUndoesAStepThatLeavesTheLimits()
	{
		using (World w = Start())
		{
			GameObject castle = Content("Castle", 400, typeof(FlAppScale));
			castle.transform.localScale = Vector3.one;
			FlAppScale scale = castle.GetComponent<FlAppScale>();
			scale.scaleFactor = 0.5f;
			scale.minScale = 0.5f;
			scale.maxScale = 2;
			castle.SetActive(true);
			w.Frames(2);
			// A scale factor of 0.5 adds 0.5 per pinch unit on Updated: 1 goes to 1.5, then 2. The
			// next step to 2.5 passes maxScale and is undone, and Started and Ended change
			// nothing. Then -3 gives exactly 0.5, which is kept, and -1 would give 0, below
			// minScale, so it is undone.
			float[] expected = { 1.5f, 2, 2, 2, 2, 0.5f, 0.5f };
			string[] steps = { "Updated 1", "Updated 1", "Updated 1", "Started 4", "Ended 4", "Updated -3", "Updated -1" };
			for (int i = 0; i < steps.Length; i++)
			{
				Run("pinch " + steps[i]);
				Assert.Equal(Vector3.one * expected[i], castle.transform.localScale);
			}
		}
	}

	[Fact]
	public void TwistTurnsTheActiveContentAboutItsLocalYOnUpdateOnly()
	{
		using (World w = Start())
		{
			GameObject castle = Content("Castle", 400, typeof(FlAppRotate));
			castle.transform.localRotation = Quaternion.Euler(90, 0, 0);
			castle.SetActive(true);
			w.Frames(2);
			Run("twist Started 30", "twist Updated 30", "twist Ended 30");
			// Started and Ended leave the rotation alone; Updated turns by 30 degrees about local
			// Y, after the existing 90 about X. Once the object is inactive, a further update does
			// not turn it.
			Quaternion turned = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 30, 0);
			Assert.True(turned == castle.transform.localRotation);
			castle.SetActive(false);
			Run("twist Updated 30");
			Assert.True(turned == castle.transform.localRotation);
		}
	}

	[Fact]
	public void EachSwipeModeKeepsOnlyItsDirections()
	{
		using (World w = Start())
		{
			// One active probe per mode, so each swipe reaches every mode at once.
			var modes = (FlAppSwipeScript.acceptGesture[])Enum.GetValues(typeof(FlAppSwipeScript.acceptGesture));
			SwipeProbe[] probes = modes.Select(m =>
			{
				GameObject go = Content("Swipe" + m, 0, typeof(SwipeProbe));
				go.GetComponent<SwipeProbe>().acceptSwipeGesture = m;
				go.SetActive(true);
				return go.GetComponent<SwipeProbe>();
			}).ToArray();
			w.Frames(2);
			// The modes that keep each direction; every other drops it to 0.
			var keep = new (string dir, int code, string modes)[] {
				("right", 1, "Right LeftAndRight All"), ("left", 2, "Left LeftAndRight All"),
				("up", 3, "Up UpAndDown All"), ("down", 4, "Down UpAndDown All") };
			foreach (var k in keep)
			{
				Run("swipe " + k.dir);
				// For example a swipe up leaves 3 on Up, UpAndDown and All and resets Right, Left
				// and LeftAndRight to 0.
				foreach (SwipeProbe p in probes)
					Assert.Equal(k.modes.Split(' ').Contains(p.acceptSwipeGesture.ToString()) ? k.code : 0, p.Dir);
			}
		}
	}

	[Fact]
	public void TapOnA3DButtonOpensItsUrlAtMostOnceASecondAndATapBesideDoesNothing()
	{
		using (World w = Start())
		{
			GameObject button = Content("Shop", 400, typeof(FlAppTap3DButtonOpenURL));
			button.GetComponent<FlAppTap3DButtonOpenURL>().URL = "http://shop.example/";
			button.SetActive(true);
			w.Frames(2);
			// The second tap comes within a second of the first and is dropped.
			Run("tap 400 240", "tap 440 280");
			Assert.Equal(1, Opened("http://shop.example/"));
			Wait(w, 1.1f);
			// After 1.1 s both taps land outside the box and open nothing; the next tap inside
			// opens the url a second time.
			Run("tap 460 240", "tap 400 300");
			Assert.Equal(1, Opened("http://shop.example/"));
			Run("tap 360 200");
			Assert.Equal(2, Opened("http://shop.example/"));
		}
	}

	static Animation Animated(GameObject go, float length, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		// With playAutomatically off no clip is enabled until a tap, so Playing reports "-". Every
		// clip gets the given length in seconds.
		a.playAutomatically = false;
		a.clips = clips.Select(c => new AnimationClip { name = c, length = length }).ToArray();
		return a;
	}

	// The playing clip ("a paused" when its speed is 0), or "-".
	static string Playing(Animation a)
	{
		foreach (AnimationState s in a) if (s.enabled) return s.name + (s.speed == 0 ? " paused" : "");
		return "-";
	}

	// Each step taps the object after the debounce time; "~" waits for the clip's end instead.
	static void Steps(World w, Animation a, params string[] expected)
	{
		foreach (string e in expected)
		{
			// 3.1 s outlasts the 3 s clips, so a "~" step checks the state after a clip has ended;
			// other steps wait out the debounce and tap at the object's x.
			if (e.StartsWith("~")) Wait(w, 3.1f);
			else { Wait(w, 1.1f); Run("tap " + a.transform.position.x + " 240"); }
			Assert.Equal(e.TrimStart('~'), Playing(a));
		}
	}

	[Fact]
	public void HandleAnimationPausesStopsOrStepsThroughTheClipsOnTapsOnItsObject()
	{
		using (World w = Start())
		{
			Animation[] anims = new Animation[3];
			foreach (HandleAnimation.Select mode in Enum.GetValues(typeof(HandleAnimation.Select)))
			{
				// Boxes sit at 150, 400 and 650 by the mode's number, so a tap on one mode's
				// object misses the others.
				GameObject go = Content(mode + "Anim", 150 + 250 * (int)mode);
				anims[(int)mode] = Animated(go, 3, "a", "b", "c");
				go.AddComponent<HandleAnimation>().Aktion = mode;
				go.SetActive(true);
			}
			w.Frames(2);
			// The first mode toggles pause on clip a and starts it again after it has ended.
			Steps(w, anims[0], "a", "a paused", "a", "~-", "a");
			// A tap only 0.5 s after the previous one is ignored, so the clip keeps playing.
			Wait(w, 0.5f);
			Run("tap 150 240");
			Assert.Equal("a", Playing(anims[0]));
			// The second mode stops on a tap and, after each clip ends, plays the next on the
			// following tap, wrapping from c to a; the third mode steps to the next clip on every
			// tap.
			Steps(w, anims[1], "a", "-", "a", "~-", "b", "~-", "c", "~-", "a");
			Steps(w, anims[2], "a", "b", "c", "a");
			// A copy with the same name is not moved by a tap on the first.
			GameObject twin = Content("PauseAnim", 650);
			Animation twinAnim = Animated(twin, 3, "a");
			twin.AddComponent<HandleAnimation>();
			twin.SetActive(true);
			Wait(w, 1.1f);
			// The tap at 150 reaches the first object, and the twin at 650 with the default mode
			// stays stopped.
			Run("tap 150 240");
			Assert.Equal("-", Playing(twinAnim));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void ControlAnimationPausesOrStopsOnTapsAndPlaysTheNextClipOnceOneEnds()
	{
		using (World w = Start())
		{
			GameObject pause = Content("PauseCtrl", 150);
			Animation paused = Animated(pause, 3, "a", "b");
			FlAppControlAnimation control = pause.AddComponent<FlAppControlAnimation>();
			control.pauseOnTap = true;
			control.animSpeed = 1;
			// Only the pausing object starts its first clip on its own, so its first tap pauses
			// it.
			paused.playAutomatically = true;
			paused.clip = paused.clips[0];
			GameObject stop = Content("StopCtrl", 400);
			Animation stopped = Animated(stop, 3, "a", "b");
			control = stop.AddComponent<FlAppControlAnimation>();
			control.stopOnTap = true;
			control.animSpeed = 1;
			pause.SetActive(true);
			stop.SetActive(true);
			w.Frames(2);
			// Once a clip ends, the next tap plays the following clip; the stopping object also
			// wraps from b back to a.
			Steps(w, paused, "a paused", "a", "~-", "b", "b paused");
			Steps(w, stopped, "a", "-", "a", "~-", "b", "~-", "a");
			Assert.Empty(Engine.exceptions);
		}
	}

	static string Particles(GameObject go)
	{
		// Lists each system, the object's own first and then its child's, as play, pause or stop.
		return string.Join(" ", go.GetComponentsInChildren<ParticleSystem>().Select(p => p.isPlaying ? "play" : p.isPaused ? "pause" : "stop"));
	}

	[Fact]
	public void ParticleControlPausesOrStopsEverySystemOfItsObjectOnTaps()
	{
		using (World w = Start())
		{
			GameObject sparks = Content("Sparks", 150, typeof(ParticleSystem), typeof(FlAppControlParticleSystem));
			Child(sparks, "Glow", typeof(ParticleSystem));
			sparks.GetComponent<FlAppControlParticleSystem>().pauseOnTap = true;
			GameObject smoke = Content("Smoke", 400, typeof(ParticleSystem), typeof(FlAppControlParticleSystem));
			Child(smoke, "Puff", typeof(ParticleSystem));
			smoke.GetComponent<FlAppControlParticleSystem>().stopOnTap = true;
			sparks.SetActive(true);
			smoke.SetActive(true);
			w.Frames(2);
			// Each tap on an object, or beside both (650), after the debounce time.
			string[] steps = { "150 pause pause|play play", "150 play play|play play", "400 play play|stop stop",
				"650 play play|stop stop", "400 play play|play play", "400 play play|stop stop" };
			foreach (string step in steps)
			{
				Wait(w, 1.1f);
				// The first three characters are the x coordinate; the rest is the expected state
				// of both objects, e.g. 650, beside both, changes nothing.
				Run("tap " + step.Substring(0, 3) + " 240");
				Assert.Equal(step.Substring(4), Particles(sparks) + "|" + Particles(smoke));
			}
		}
	}

	[Fact]
	public void HandleSelectionShowsOneEntryAtATimeInEachModeWrapsAndClamps()
	{
		using (World w = Start())
		{
			foreach (HandleSelection.Select mode in Enum.GetValues(typeof(HandleSelection.Select)))
			{
				GameObject root = Content("Sel" + mode, 0);
				GameObject[] entries = new GameObject[3];
				for (int i = 0; i < 3; i++)
				{
					// Each entry carries every part some mode switches, plus a loader child
					// pointing back at it.
					entries[i] = Child(root, "Entry" + i, typeof(MeshRenderer), typeof(BoxCollider), typeof(VideoPlaybackBehaviour));
					Child(entries[i], "Loader", typeof(LoadVideoFromWWW)).GetComponent<LoadVideoFromWWW>().video = entries[i];
				}
				HandleSelection selection = root.AddComponent<HandleSelection>();
				selection.Aktion = mode;
				selection.objects = entries;
				root.SetActive(true);
				w.Frames(2);
				// What the mode switches, per entry: the object, its video, or its collider, renderer and loader.
				Func<GameObject, bool[]> shown = e => mode == HandleSelection.Select.GameObject ? new[] { e.activeSelf }
					: mode == HandleSelection.Select.VideoPlayback ? new[] { e.GetComponent<VideoPlaybackBehaviour>().enabled }
					: new[] { e.GetComponent<Collider>().enabled, e.GetComponent<Renderer>().enabled, e.GetComponentInChildren<LoadVideoFromWWW>().enabled };
				// Expected entry after each step: 0 at the start, OnBackward wraps to 2, OnForward
				// wraps back to 0, OnSelect 7 clamps to 2 and OnSelect -2 clamps to 0.
				string[] sends = { null, "OnBackward", "OnForward", "OnSelect 7", "OnSelect -2" };
				int[] expected = { 0, 2, 0, 2, 0 };
				for (int i = 0; i < sends.Length; i++)
				{
					if (sends[i] != null) Run("send Sel" + mode + " " + sends[i]);
					// Only the expected entry has all its switched parts on; every other entry has
					// them off.
					for (int k = 0; k < 3; k++) Assert.All(shown(entries[k]), on => Assert.Equal(k == expected[i], on));
				}
			}
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void LookAtCamCopiesTheMainCameraRotationEachFrame()
	{
		using (World w = Start())
		{
			GameObject sign = Content("Sign", 400, typeof(FlAppLookAtCam));
			sign.SetActive(true);
			Transform cam = World.Get("ARCamera").transform;
			foreach (float angle in new[] { 20f, -45f })
			{
				// A second angle shows that the rotation follows the camera after each change, not
				// only once.
				cam.rotation = Quaternion.Euler(angle, 10, 0);
				w.Frames(1);
				Assert.True(cam.rotation == sign.transform.rotation);
			}
		}
	}

	[Fact]
	public void LightmapsAreSetWhileTheCloudTargetIsTrackedForRenderersOnTheLightmapLayer()
	{
		using (World w = Start())
		{
			// The recognition command makes imageTarget0, which the lit object is moved under.
			Run("recognize Lit ", "wait 0.1");
			GameObject lit = Content("Lit", 400, typeof(MeshRenderer), typeof(FlAppLightmapping));
			lit.transform.parent = World.Get("imageTarget0").transform;
			// Renderers on this layer get lightmap index 0 on activation, before any tracking; the
			// child left on the default layer keeps -1.
			lit.layer = 8;
			Child(lit, "Roof", typeof(MeshRenderer)).layer = 8;
			Child(lit, "Flag", typeof(MeshRenderer));
			FlAppLightmapping maps = lit.GetComponent<FlAppLightmapping>();
			maps.farMap = new Texture2D(8, 8);
			maps.nearMap = new Texture2D(8, 8);
			maps.lightmapMode = LightmapsMode.Dual;
			lit.SetActive(true);
			Assert.Equal(new[] { 0, 0, -1 }, lit.GetComponentsInChildren<Renderer>().Select(r => r.lightmapIndex));
			Run("track imageTarget0 found");
			// While the target is tracked the settings hold only the component's lightmap, with
			// nearMap as its near map and dual mode; losing the target empties them.
			Assert.Same(maps.lightmap, LightmapSettings.lightmaps.Single());
			Assert.Same(maps.nearMap, maps.lightmap.lightmapNear);
			Assert.Equal(LightmapsMode.Dual, LightmapSettings.lightmapsMode);
			Run("track imageTarget0 lost");
			Assert.Empty(LightmapSettings.lightmaps);
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void FireworksStartOnMessageAndSpawnOneEveryDelayAtAPositionUnderTheObject()
	{
		using (World w = Start())
		{
			GameObject show = Content("Show", 400, typeof(ALRAVIKFireworks));
			Transform[] spots = { Child(show, "Left").transform, Child(show, "Right").transform };
			spots[1].localPosition = new Vector3(1, 0, 0);
			ALRAVIKFireworks fireworks = show.GetComponent<ALRAVIKFireworks>();
			fireworks.fireWorksPrefab = Engine.CreatePrefab(() => new GameObject("Rocket")).transform;
			fireworks.fireWorkPositions = spots;
			fireworks.fireWorkDelay = 2;
			show.SetActive(true);
			// Only children named as clones of the prefab count as rockets.
			Func<Transform[]> rockets = () => show.transform.Cast<Transform>().Where(t => t.name == "Rocket(Clone)").ToArray();
			// Nothing spawns before the startFireWork message.
			Wait(w, 3);
			Assert.Empty(rockets());
			Run("send Show startFireWork");
			// The first rocket appears between 1.9 and 2.1 s after the message, one delay later,
			// and a second after two more seconds, each at one of the two spots.
			Wait(w, 1.9f);
			Assert.Empty(rockets());
			Wait(w, 0.2f);
			Assert.Single(rockets());
			Wait(w, 2);
			Assert.Equal(2, rockets().Length);
			Assert.All(rockets(), r => Assert.Contains(r.position, spots.Select(s => s.position)));
		}
	}

	[Fact]
	public void BuiltInTargetShowsItsChildrenAndSpawnsAMarkerTurningToTheCameraWhileTracked()
	{
		using (World w = Start())
		{
			GameObject content = World.Get("BuiltInContent");
			// After the loss the content's renderer and collider are off and the loss is logged.
			Run("track BuiltInTarget lost", "wait 0.1");
			Assert.False(content.GetComponent<Renderer>().enabled || content.GetComponent<Collider>().enabled);
			Assert.True(World.Logged("MXFlAppApi::OnTrackingLost FlAppAPI"));
			Run("track BuiltInTarget found");
			Assert.True(content.GetComponent<Renderer>().enabled && content.GetComponent<Collider>().enabled);
			// Finding the target spawns the marker as a clone under it at (0,50,0).
			GameObject marker = World.Get("BuiltInMarker(Clone)");
			Assert.Equal("BuiltInTarget", marker.transform.parent.name);
			Assert.Equal(new Vector3(0, 50, 0), marker.transform.localPosition);
			Transform cam = World.Get("ARCamera").transform;
			Quaternion toCamera = Quaternion.LookRotation(cam.position - marker.transform.position);
			w.Frames(1);
			// After one frame the marker has turned part of the way: more than a degree short of
			// facing the camera but closer than the unrotated pose. After 100 more frames it is
			// within a degree, so it turns gradually.
			float first = Quaternion.Angle(toCamera, marker.transform.rotation);
			Assert.True(first > 1 && first < Quaternion.Angle(toCamera, Quaternion.identity));
			w.Frames(100);
			Assert.True(Quaternion.Angle(toCamera, marker.transform.rotation) < 1);
			// The banner stays fully transparent while the built-in target is tracked.
			Assert.Equal(0, World.Get("ALRAVIKBanner").GetComponent<UIWidget>().color.a);
			Run("track BuiltInTarget lost", "wait 0.1");
			Assert.Null(World.Get("BuiltInMarker(Clone)"));
			Assert.False(content.GetComponent<Renderer>().enabled);
			// Found twice without a loss: still one marker, gone with the loss.
			Run("track BuiltInTarget found", "track BuiltInTarget found", "wait 0.1", "track BuiltInTarget lost", "wait 0.1");
			Assert.Null(World.Get("BuiltInMarker(Clone)"));
			Assert.Empty(Engine.exceptions);
		}
	}
}
