/*
 * Loads the host example's main scene through World, issues host commands such as swipe, send,
 * screen and quit, and advances frames. The tests then check positions, active flags, labels, log
 * lines and PlayerPrefs. Static helpers find objects by name through World.Get, wait for a
 * condition in 0.05 s frames, or build a lone widget in a fresh scene. Each test ends by requiring
 * Engine.exceptions to be empty. Both tests that change the screen restore 800x480 LandscapeLeft
 * with dpi 0 in a finally block, so later tests start from the same screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The GUI: tutorial, info dialogs, on-screen hints, GUI scaling, image buttons, the selection
// panel and the wait circle, through the host example's main scene.
public class GuiTests
{
	// Answers the GUI manager like FlAppSelectionPanel, so a test can see the message arrive.
	public class PanelRecorder : MonoBehaviour
	{
		/// <summary>
		/// Stays null until OnCreateSelectionPanel arrives, so a null after a frame shows that no
		/// panel was handed to this requester.
		/// </summary>
		public GameObject panel;
		void OnCreateSelectionPanel(GameObject p) { panel = p; }
	}

	/// <summary>
	/// If World.Get finds nothing and returns null, these helpers throw, so use them only for
	/// objects that exist at that moment.
	/// </summary>
	static Vector3 at(string name) { return World.Get(name).transform.localPosition; }
	static bool shown(string name) { return World.Get(name).activeSelf; }

	[Fact]
	public void TutorialRunsOnFirstStartPagesWithinBoundsQuitsAndRestartsBySymbol()
	{
		// With tutorialDone false the world starts as a first start, and the test expects the
		// tutorial to run while cloud recognition stays hidden.
		using (World world = new World(tutorialDone: false))
		{
			world.Main();
			Assert.False(shown("CloudRecognition"));
			// This swipe comes before the first page has slid in; page 2 stays hidden afterwards,
			// so the early swipe has no effect.
			Host.Execute("swipe left");
			TweenPosition slide = World.Get("TutorialPage1").GetComponent<TweenPosition>();
			while (!slide.enabled) world.Frames(1);
			// The slide-in has to begin between 1 and 1.2 game seconds after the scene starts.
			Assert.InRange(Time.time, 1f, 1.2f);
			world.Frames(3);
			// Three frames into the slide the page is between its resting height of 440 and its
			// end at 0.
			Assert.InRange(at("TutorialPage1").y, 1f, 440f);
			world.Frames(30);
			Assert.Equal(Vector3.zero, at("TutorialPage1"));
			Assert.False(shown("TutorialPage2"));
			Assert.False(shown("ALRAVIKBanner") || shown("DownloadMarker") || shown("TutorialSymbol") || shown("CloudRecognition"));
			// firstStart is stored as 1 once the tutorial shows, and the restart below relies on
			// it to skip the tutorial.
			Assert.Equal(1, PlayerPrefs.GetInt("firstStart"));

			// Neither a swipe right nor Prev on the first page may move it off the centre.
			Host.Execute("swipe right");
			Host.Execute("send Tutorial OnClick_PrevButton");
			world.Frames(30);
			Assert.Equal(Vector3.zero, at("TutorialPage1"));
			Host.Execute("send Tutorial OnClick_NextButton");
			world.Frames(30);
			Host.Execute("send Tutorial OnClick_NextButton");
			Host.Execute("swipe left");
			world.Frames(30);
			// Pages sit 700 units apart: the page left behind rests at x -700 and the current one
			// at 0, and after the swipe right page 2 rests at +700.
			Assert.Equal(new Vector3(-700, 0, 0), at("TutorialPage1"));
			Assert.Equal(Vector3.zero, at("TutorialPage2"));
			Host.Execute("swipe right");
			world.Frames(30);
			Assert.Equal(Vector3.zero, at("TutorialPage1"));
			Assert.Equal(new Vector3(700, 0, 0), at("TutorialPage2"));
			Host.Execute("swipe left");
			world.Frames(30);
			Assert.Equal(Vector3.zero, at("TutorialPage2"));

			// Quit slides the current page up to y 440, hides both pages and shows the banner, the
			// download marker, the symbol and cloud recognition again.
			Host.Execute("send Tutorial OnClick_QuitButton");
			world.Frames(30);
			Assert.Equal(new Vector3(0, 440, 0), at("TutorialPage2"));
			Assert.False(shown("TutorialPage1") || shown("TutorialPage2"));
			Assert.True(shown("ALRAVIKBanner") && shown("DownloadMarker") && shown("TutorialSymbol") && shown("CloudRecognition"));
			Assert.Empty(Engine.exceptions);

			// The next start skips the tutorial; the symbol runs it again.
			Host.Execute("quit");
			// The host restarts on the same persistent and streaming folders, and the test expects
			// the stored firstStart to keep the tutorial from showing.
			Host.Start(world.Persistent, world.Streaming);
			world.Main();
			world.Frames(60);
			Assert.False(shown("TutorialPage1"));
			Assert.True(shown("CloudRecognition"));
			// The tap hides cloud recognition before any frame runs; within 90 frames page 1 is
			// back at the centre and the symbol is hidden.
			Host.Execute("send TutorialSymbol OnClick");
			Assert.False(shown("CloudRecognition"));
			world.Frames(90);
			Assert.Equal(Vector3.zero, at("TutorialPage1"));
			Assert.True(shown("TutorialPage1"));
			Assert.False(shown("TutorialSymbol"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void InfoDialogsQueueInOrderCloseByTheirButtonsAndHideCloudRecognitionMeanwhile()
	{
		using (World world = new World())
		{
			world.Main();
			ControlInfoPanel info = World.Get("Announcher").GetComponent<ControlInfoPanel>();
			Func<string> title = () => World.Get("Title").GetComponent<UILabel>().text;
			// The idle panel rests at y 340 and slides to the origin while a dialog shows.
			Assert.Equal(340, at("Announcher").y);
			// initInfoDialog returns 1 when the dialog shows at once and 0 when it queues behind
			// an active one; a third argument of true gives Yes and No buttons instead of OK.
			Assert.Equal(1, info.initInfoDialog("First", "one"));
			Assert.Equal(0, info.initInfoDialog("Second", "two", true));
			Assert.Equal(0, info.initInfoDialog("Third", "three"));
			world.Frames(30);
			Assert.Equal(Vector3.zero, at("Announcher"));
			Assert.Equal("First", title());
			Assert.Equal("one", World.Get("Text").GetComponent<UILabel>().text);
			Assert.True(shown("OKButton") && !shown("YesButton") && !shown("NoButton"));
			Assert.False(shown("CloudRecognition"));

			// hitOK is set before any frame runs; within 60 frames the first dialog has left and
			// the queued second one has slid in.
			Host.Execute("send Announcher OnClick_OKButton");
			Assert.True(info.hitOK);
			world.Frames(60);
			Assert.Equal("Second", title());
			Assert.Equal(Vector3.zero, at("Announcher"));
			Assert.True(!shown("OKButton") && shown("YesButton") && shown("NoButton"));
			Assert.False(shown("CloudRecognition"));
			// No is taken and the Yes after it is ignored, so only hitNo is set; hitOK is false
			// again because it was cleared for the new dialog.
			Host.Execute("send Announcher OnClick_NoButton");
			Host.Execute("send Announcher OnClick_YesButton");
			Assert.True(info.hitNo);
			Assert.False(info.hitYes || info.hitOK);

			world.Frames(60);
			Assert.Equal("Third", title());
			Host.Execute("send Announcher OnClick_OKButton");
			world.Frames(30);
			// After the last queued dialog closes, the panel returns to 340, isActive clears and
			// cloud recognition shows again.
			Assert.Equal(340, at("Announcher").y);
			Assert.False(info.isActive);
			Assert.True(shown("CloudRecognition"));

			// OK while the panel still slides in sends it back up and lets the next dialog in.
			info.initInfoDialog("Fourth", "four");
			// Ten frames is less than the 30 the slide-in took above, so the OK below arrives
			// while the panel is still moving.
			world.Frames(10);
			Host.Execute("send Announcher OnClick_OKButton");
			world.Frames(30);
			Assert.Equal(340, at("Announcher").y);
			Assert.False(info.isActive);
			Assert.True(shown("CloudRecognition"));
			// With the panel idle again, a new dialog shows at once and returns 1.
			Assert.Equal(1, info.initInfoDialog("Fifth", "five"));
			Assert.Empty(Engine.exceptions);
		}
	}

	// Runs frames of 0.05 s until the condition holds; returns the game seconds it took.
	static float until(World world, Func<bool> condition)
	{
		float start = Time.time;
		while (!condition())
		{
			// The bound is 60 game seconds, 1200 frames of 0.05 s, so a condition that never holds
			// fails the test instead of looping forever.
			Assert.True(Time.time - start < 60, "condition not reached");
			world.Frames(1, 0.05f);
		}
		return Time.time - start;
	}

	[Fact]
	public void HintsFadeInWhileNothingIsTrackedNeverTwiceTheSameAndOutWhenAMarkerIsTracked()
	{
		using (World world = new World())
		{
			world.Main();
			MXFlAppOnScreenHints hints = World.Get("OnScreenHintLabel").GetComponent<MXFlAppOnScreenHints>();
			UILabel label = hints.GetComponent<UILabel>();
			// With nothing tracked, the first hint starts to fade in about 3 s after the scene
			// loads.
			Assert.InRange(until(world, () => label.color.a > 0), 2.9f, 3.2f);
			List<string> shownHints = new List<string>();
			// Each round waits for full alpha and records the text. Fading out must then begin
			// within 0.4 to 0.7 s, and the next fade-in within 2.9 to 3.6 s after the label is
			// fully transparent.
			for (int i = 0; i < 8; i++)
			{
				until(world, () => label.color.a == 1);
				shownHints.Add(label.text);
				Assert.InRange(until(world, () => label.color.a < 1), 0.4f, 0.7f);
				until(world, () => label.color.a == 0);
				Assert.InRange(until(world, () => label.color.a > 0), 2.9f, 3.6f);
			}
			// Every recorded hint comes from ScreenHints, and no two hints in a row are the same.
			Assert.Subset(new HashSet<string>(hints.ScreenHints), new HashSet<string>(shownHints));
			for (int i = 1; i < shownHints.Count; i++) Assert.NotEqual(shownHints[i - 1], shownHints[i]);
			// A single hint shows again and again.
			hints.ScreenHints = new[] { "Only" };
			for (int i = 0; i < 2; i++)
			{
				until(world, () => label.color.a == 0);
				until(world, () => label.color.a == 1);
				Assert.Equal("Only", label.text);
			}

			// Tracking found fades the label out, and it stays transparent through 200 frames of
			// 0.05 s, 10 s in all.
			Host.Execute("send FlAppAPI OnTrackingFound");
			until(world, () => label.color.a == 0);
			world.Frames(200, 0.05f);
			Assert.Equal(0, label.color.a);
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void GuiScalesToInchesAndFillsTheScreenAgainAfterTheScreenChanges()
	{
		using (World world = new World())
		{
			try
			{
				world.Main();
				Transform symbol = World.Get("TutorialSymbol").transform;
				UISprite screen = World.Get("CurrentScreen").GetComponent<UISprite>();
				// No dpi reported: 218, so half an inch is 109 pixels of the 64-pixel sprite.
				Assert.True(World.Logged("Cant determine dpi"));
				// The scale is the wanted pixel size over the sprite's 64 pixels, set on x and y
				// only, so z stays 1.
				Assert.Equal(new Vector3(109 / 64f, 109 / 64f, 1), symbol.localScale);
				Assert.Equal(new[] { 800, 480 }, new[] { screen.width, screen.height });

				// The arguments are width, height, orientation and dpi: a 100-pixel-wide portrait
				// screen at 326 dpi.
				Host.Execute("screen 100 480 Portrait 326");
				world.Frames(1);
				// Within the borders of 10 pixels; the dpi is read when the widget wakes.
				Assert.Equal(new Vector3(80 / 64f, 109 / 64f, 1), symbol.localScale);
				Assert.Equal(new[] { 100, 480 }, new[] { screen.width, screen.height });
				// Leaving out the dpi and going back to 800 wide restores 109 pixels on both axes.
				Host.Execute("screen 800 480 LandscapeLeft");
				world.Frames(1);
				Assert.Equal(new Vector3(109 / 64f, 109 / 64f, 1), symbol.localScale);
				Assert.Empty(Engine.exceptions);
			}
			finally { Host.Execute("screen 800 480 LandscapeLeft 0"); }
		}
	}

	/// <summary>
	/// Loads a fresh scene holding one object with a 64x64 UISprite and the script T, lets set
	/// configure T inside the scene load, then runs one 0.02 s frame so T's start-up code can size
	/// the sprite or transform.
	/// </summary>
	static T widget<T>(Action<T> set) where T : MonoBehaviour
	{
		T script = null;
		Engine.LoadScene(() =>
		{
			GameObject go = new GameObject("Widget");
			// The sprite is added before T, so it already exists when T is added.
			UISprite sprite = go.AddComponent<UISprite>();
			sprite.width = sprite.height = 64;
			script = go.AddComponent<T>();
			set(script);
		});
		Engine.Frame(0.02f);
		return script;
	}

	[Fact]
	public void FixSizeNeverGoesBelow218DpiAndFillingStopsAtTheMaxima()
	{
		try
		{
			// Reset drops any scene left by earlier tests; this test builds its own widgets
			// instead of the main scene.
			Engine.Reset();
			Host.Execute("screen 800 480 LandscapeLeft");
			foreach (float dpi in new[] { 326f, 160f })
			{
				// The dpi is set before each widget is built because the widget reads it when it
				// wakes.
				Screen.dpi = dpi;
				Transform t = widget<GUIScaleFixSize>(f => { f.widthInInch = 0.5f; f.heightInInch = 1; }).transform;
				// The dpi used never drops below 218. For 326 the scale is RoundToInt(163)/64 by
				// 326/64; 160 is raised to 218, giving 109/64 by 218/64.
				float d = Math.Max(dpi, 218f);
				Assert.Equal(new Vector3(Mathf.RoundToInt(d / 2) / 64f, d / 64f, 1), t.localScale);
			}
			UISprite fill = widget<GUIScaleToFillScreen>(f => { f.maxW = 1024; f.maxH = 768; }).GetComponent<UISprite>();
			Assert.Equal(new[] { 800, 480 }, new[] { fill.width, fill.height });
			// 800x480 fits under the 1024x768 maxima; 1280x800 is cut to 1024x768, and 800x1000
			// keeps its width with the height cut to 768.
			Host.Execute("screen 1280 800 LandscapeLeft");
			Engine.Frame(0.02f);
			Assert.Equal(new[] { 1024, 768 }, new[] { fill.width, fill.height });
			Host.Execute("screen 800 1000 Portrait");
			Engine.Frame(0.02f);
			Assert.Equal(new[] { 800, 768 }, new[] { fill.width, fill.height });
			Assert.Empty(Engine.exceptions);
		}
		finally { Host.Execute("screen 800 480 LandscapeLeft 0"); }
	}

	/// <summary>
	/// EndsWith keeps the shorter url from also matching the longer one that extends it, so each
	/// url is counted on its own.
	/// </summary>
	static int opened(string url) { lock (Debug.lines) return Debug.lines.Count(l => l.EndsWith("Application.OpenURL: " + url)); }

	[Fact]
	public void ImageButtonsOpenTheirOwnUrlAtMostOnceASecondAndOkDisablesTheNetworkPanel()
	{
		using (World world = new World())
		{
			world.Main();
			world.Frames(50);
			List<string> pressed = new List<string>();
			// Only the banner's ButtonPressed event is watched, so the download marker's tap must
			// not appear in pressed.
			World.Get("ALRAVIKBanner").GetComponent<UIFlAppImageButton>().ButtonPressed += (go, name) => pressed.Add(name);
			Host.Execute("send ALRAVIKBanner OnClick");
			Host.Execute("send DownloadMarker OnClick");
			Assert.Equal(new[] { "ALRAVIKBanner" }, pressed);
			Assert.Equal(1, opened("http://www.alravik.example/"));
			Assert.Equal(1, opened("http://www.alravik.example/marker"));
			// A tap 45 frames after the first open opens nothing; after 10 more frames a tap opens
			// the url a second time.
			world.Frames(45);
			Host.Execute("send ALRAVIKBanner OnClick");
			Assert.Equal(1, opened("http://www.alravik.example/"));
			world.Frames(10);
			Host.Execute("send ALRAVIKBanner OnClick");
			Assert.Equal(2, opened("http://www.alravik.example/"));

			GameObject network = World.Get("NetworkInfoPanel");
			network.SetActive(true);
			// A null entry comes first in toDisable; the button has to get past it without an
			// exception and still disable the network panel.
			World.Get("NetworkOKButton").GetComponent<DisableGameObjectOnClick>().toDisable = new GameObject[] { null, network };
			Host.Execute("send NetworkOKButton OnClick");
			Assert.False(network.activeSelf);
			Assert.Empty(Engine.exceptions);
		}
	}

	/// <summary>
	/// Makes a new object with FlAppSelectionPanel listing the given item sprites and a
	/// PanelRecorder beside it; the panel request is handled during the next frame, and the
	/// recorder catches the reply.
	/// </summary>
	static PanelRecorder requester(string name, params string[] items)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<FlAppSelectionPanel>().itemSprites = items;
		return go.AddComponent<PanelRecorder>();
	}

	[Fact]
	public void GuiManagerBuildsOneSelectionPanelOnRequestAndTellsTheRequester()
	{
		using (World world = new World())
		{
			world.Main();
			PanelRecorder rooms = requester("Rooms", "Room");
			// One frame is enough for the request to be handled and the panel to be built under
			// UIRoot.
			world.Frames(1);
			GameObject panel = World.Get("SelectionPanel");
			Assert.Same(panel, rooms.panel);
			Assert.Equal("UIRoot", panel.transform.parent.name);
			Transform grid = panel.transform.GetChild(0);
			Assert.Equal("SelectGrid", grid.name);
			// The grid holds ten items, Item0 to Item9, although only one item sprite was
			// requested.
			Assert.Equal(10, grid.childCount);
			for (int i = 0; i < grid.childCount; i++)
			{
				GameObject item = grid.GetChild(i).gameObject;
				Assert.Equal("Item" + i, item.name);
				UISprite back = item.GetComponentInChildren<UISprite>();
				Assert.Equal(new object[] { "SelectBack", UISprite.Type.Sliced, 128, 128 }, new object[] { back.spriteName, back.type, back.width, back.height });
				Assert.Equal(new Vector3(128, 128, 1), item.GetComponent<BoxCollider>().size);
				Assert.NotNull(item.GetComponent<UIFlAppButtonScale>());
				Assert.Same(panel.GetComponent<UIDraggablePanel>(), item.GetComponent<UIDragPanelContents>().draggablePanel);
			}

			// A second request while a panel exists is refused and logged, its recorder gets no
			// panel, and the scene keeps a single UIPanel.
			PanelRecorder second = requester("Other", "Room");
			world.Frames(1);
			Assert.Null(second.panel);
			Assert.True(World.Logged("An selection panel object allready exists"));
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UIPanel)));

			// An anchor name places the panel under that child of the GUI parent.
			UnityEngine.Object.Destroy(panel);
			// One frame lets the destroy take effect, so the manager no longer finds the old
			// panel.
			world.Frames(1);
			// The message carries an ArrayList of the requester, an anchor name and an int array;
			// the anchor name CurrentScreen places the new panel under that object.
			World.Get("GUIManager").SendMessage("createSelectionPanel", new System.Collections.ArrayList { rooms.gameObject, "CurrentScreen", new[] { 1, 2 } });
			Assert.Equal("CurrentScreen", World.Get("SelectionPanel").transform.parent.name);
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void SelectionPanelRequestsWithoutItemsOrWithoutTheBackgroundSpriteAreLogged()
	{
		using (World world = new World())
		{
			world.Main();
			// A requester with no item sprites is logged as under the minimum of 2, and no panel
			// is made.
			PanelRecorder none = requester("NoItems");
			world.Frames(1);
			Assert.True(World.Logged("Minimum amount of items has to be 2"));
			Assert.Null(World.Get("SelectionPanel"));

			GUIManager gui = World.Get("GUIManager").GetComponent<GUIManager>();
			// A background sprite name the atlas lacks makes the build fail with its own log line.
			gui.guiSelecBack = "Missing";
			requester("Rooms", "Room");
			world.Frames(1);
			Assert.True(World.Logged("Can not creating sprite! Missing does not exists in current atlas!"));
			// The half-built panel is removed again.
			Assert.Null(World.Get("SelectionPanel"));

			// An empty atlas sprite list logs a different message from a missing sprite name.
			gui.guiAtlas.spriteList.Clear();
			requester("Rooms2", "Room");
			world.Frames(1);
			Assert.True(World.Logged("Cant create sprite! No sprite within current atlas!"));
			Assert.Null(World.Get("SelectionPanel"));
			Assert.Empty(Engine.exceptions);
			Assert.Null(none.panel);
		}
	}

	[Fact]
	public void WaitCircleAdvancesOnceASecondWrapsAndResets()
	{
		using (World world = new World())
		{
			world.Main();
			AnimateWaitCircle circle = World.Get("waitCircle").GetComponent<AnimateWaitCircle>();
			Func<string> frame = () => circle.GetComponent<Renderer>().material.mainTexture.name;
			// The circle is enabled by hand; three 0.3 s frames, 0.9 s in all, still show wait0.
			circle.enabled = true;
			world.Frames(3, 0.3f);
			Assert.Equal("wait0", frame());
			List<string> seen = new List<string>();
			// With 0.3 s frames each step to the next texture comes every fourth frame, 1.2 s
			// apart, and after wait3 it wraps back to wait0.
			for (int i = 0; i < 5; i++)
			{
				world.Frames(i == 0 ? 1 : 4, 0.3f);
				seen.Add(frame());
			}
			Assert.Equal(new[] { "wait1", "wait2", "wait3", "wait0", "wait1" }, seen);
			// Reset returns to wait0 and clears oneCycleDone, and the next 0.9 s again bring no
			// step, so the timing starts over as well.
			circle.Reset();
			Assert.Equal("wait0", frame());
			Assert.False(circle.oneCycleDone);
			world.Frames(3, 0.3f);
			Assert.Equal("wait0", frame());
			Assert.Empty(Engine.exceptions);
		}
	}
}
