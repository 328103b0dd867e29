// The host's scenes: what the engine would load from the app's scene files. Scene 0 holds the
// splash screen; scene 1 is the main scene with the objects, components and inspector values
// that the scripts expect. No art: textures are blank placeholders.
using UnityEngine;
using Vuforia;

public static class Scenes
{
	/// <summary>
	/// Level 1 builds the main scene; any other number, such as 0 or 2, builds the splash scene.
	/// </summary>
	public static void Build(int level)
	{
		if (level == 1) BuildMain();
		else BuildSplash();
	}

	public static void BuildSplash()
	{
		new GameObject("SplashScreen").AddComponent<MXFlAppSplashScreen>().waitUntilLoad = 1.0f;
	}

	/// <summary>
	/// The position is local, so it is relative to the parent when one is given and a world
	/// position otherwise.
	/// </summary>
	static GameObject make(string name, GameObject parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		return go;
	}

	static T add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// The tween starts disabled, so it waits until a script plays it; after 0.5 s it sends message
	/// to receiver, and a null receiver or message sends nothing.
	/// </summary>
	static TweenAlpha fade(GameObject go, GameObject receiver, string message, float from, float to)
	{
		TweenAlpha t = add<TweenAlpha>(go);
		t.from = from;
		t.to = to;
		t.duration = 0.5f;
		t.eventReceiver = receiver;
		t.callWhenFinished = message;
		t.enabled = false;
		return t;
	}

	/// <summary>
	/// Like fade, but from and to are left at zero and the end reports OnFinished_Tween.
	/// </summary>
	static TweenPosition slide(GameObject go, GameObject receiver)
	{
		TweenPosition t = add<TweenPosition>(go);
		t.duration = 0.5f;
		t.eventReceiver = receiver;
		t.callWhenFinished = "OnFinished_Tween";
		t.enabled = false;
		return t;
	}

	static UISprite sprite(GameObject go, int width, int height)
	{
		UISprite s = add<UISprite>(go);
		s.width = width;
		s.height = height;
		return s;
	}

	/// <summary>
	/// A 100 by 40 sprite with a UIButton, at the parent's origin.
	/// </summary>
	static GameObject button(string name, GameObject parent)
	{
		GameObject go = make(name, parent, Vector3.zero);
		sprite(go, 100, 40);
		add<UIButton>(go);
		return go;
	}

	/// <summary>
	/// Disabled, so the object is not drawn until a script turns its renderer on.
	/// </summary>
	static MeshRenderer hiddenRenderer(GameObject go)
	{
		MeshRenderer r = add<MeshRenderer>(go);
		r.enabled = false;
		return r;
	}

	public static void BuildMain()
	{
		GameObject camera = make("ARCamera", null, new Vector3(400, 240, -1000));
		// The MainCamera tag makes this camera Camera.main, which FingerGestures.Tap uses for its
		// raycast.
		camera.tag = "MainCamera";
		add<Camera>(camera);

		GameObject api = make("FlAppAPI", null, Vector3.zero);
		MXFlAppAPI flAppApi = add<MXFlAppAPI>(api);
		add<GestureInputManager>(make("GestureManager", null, Vector3.zero));
		make("FingerGestures", null, Vector3.zero);

		// GUI
		GameObject ui = make("UIRoot", null, Vector3.zero);
		GameObject atlasObject = make("GUIAtlas", null, Vector3.zero);
		UIAtlas atlas = add<UIAtlas>(atlasObject);
		// SelectBack is also set as the selection background at guiSelecBack below, so the name
		// set there is found in the atlas.
		foreach (string name in new[] { "SelectBack", "ButtonBack" }) atlas.spriteList.Add(new UIAtlas.Sprite { name = name });
		GUIManager gui = add<GUIManager>(make("GUIManager", null, Vector3.zero));
		gui.guiParent = ui;
		gui.guiAtlas = atlas;
		gui.guiFont = add<UIFont>(atlasObject);
		gui.guiSelecBack = "SelectBack";

		GameObject screen = make("CurrentScreen", ui, Vector3.zero);
		sprite(screen, 800, 480).type = UISprite.Type.Sliced;
		add<GUIScaleToFillScreen>(screen);

		GameObject network = make("NetworkInfoPanel", ui, Vector3.zero);
		sprite(network, 400, 200);
		// The OK button disables the network panel, which starts inactive and is handed to the API
		// object.
		add<DisableGameObjectOnClick>(button("NetworkOKButton", network)).toDisable = new[] { network };
		network.SetActive(false);
		flAppApi.m_NetworkInfoPanel = network;

		// Cloud recognition
		GameObject cloud = make("CloudRecognition", null, Vector3.zero);
		MX_FlApp_CloudRecoBehaviour cloudReco = add<MX_FlApp_CloudRecoBehaviour>(cloud);
		CloudRecoAccessKeys keys = add<CloudRecoAccessKeys>(cloud);
		// Only the release database is switched on; the test keys are set but not active.
		keys.activateTestDatabase = false;
		keys.accessKeyTest = "test-access-key";
		keys.secretKeyTest = "test-secret-key";
		keys.activateReleaseDatabase = true;
		keys.accessKeyRelease = "release-access-key";
		keys.secretKeyRelease = "release-secret-key";
		GameObject template = make("CloudImageTarget", null, Vector3.zero);
		// The event handler gets the image target on a separate CloudImageTarget object as its
		// template.
		add<CloudRecoEventHandler>(cloud).ImageTargetTemplate = add<ImageTargetBehaviour>(template);

		// Built-in target with the marker that it spawns
		GameObject builtIn = make("Build-InTargets", null, Vector3.zero);
		GameObject target = make("BuiltInTarget", builtIn, Vector3.zero);
		// The trackable name equals the object name, so the host command "track BuiltInTarget
		// found" reaches it.
		add<ImageTargetBehaviour>(target).TrackableName = "BuiltInTarget";
		GameObject content = make("BuiltInContent", target, Vector3.zero);
		add<MeshRenderer>(content);
		add<BoxCollider>(content);
		// The marker is built by the callback handed to Engine.CreatePrefab; it sits 50 units up,
		// and its MXSmoothLookAt has no target, so it does not turn until one is set.
		GameObject marker = Engine.CreatePrefab(() =>
		{
			GameObject m = new GameObject("BuiltInMarker");
			m.transform.localPosition = new Vector3(0, 50, 0);
			add<MeshRenderer>(m);
			add<MXSmoothLookAt>(m);
			return m;
		});
		add<MXFlAppSampleTrackableEventHandler>(target).markerObjectPrefab = marker;

		// Download button, wait circle and failure notice
		GameObject buttons = make("Marker3DButtons", null, new Vector3(400, 240, 0));
		GameObject download = make("downloadContentButton", buttons, Vector3.zero);
		hiddenRenderer(download);
		BoxCollider box = add<BoxCollider>(download);
		box.size = new Vector3(2500, 2500, 10);
		// The box starts disabled, so raycasts from taps miss it until a script enables it.
		box.enabled = false;
		add<FlApp3DButtonDownloadBundle>(download);
		GameObject wait = make("waitForDownloading", buttons, Vector3.zero);
		hiddenRenderer(wait);
		GameObject circle = make("waitCircle", wait, Vector3.zero);
		hiddenRenderer(circle);
		AnimateWaitCircle animate = add<AnimateWaitCircle>(circle);
		// Four blank 64 by 64 frames named wait0 to wait3; the animator starts disabled.
		animate.waitCircleAnim = new[] { new Texture2D(64, 64) { name = "wait0" }, new Texture2D(64, 64) { name = "wait1" }, new Texture2D(64, 64) { name = "wait2" }, new Texture2D(64, 64) { name = "wait3" } };
		animate.enabled = false;
		hiddenRenderer(make("downloadFailed", buttons, Vector3.zero));

		// Tutorial, info dialog, hints and the image buttons (made before their Awake runs)
		GameObject tutorial = make("Tutorial", ui, Vector3.zero);
		// Both tutorial image buttons report the end of their fade to the tutorial as OnFadeOut.
		GameObject banner = imageButton("ALRAVIKBanner", ui, tutorial);
		add<FlAppOpenURLOnPressed>(banner).URL = "http://www.alravik.example/";
		GameObject downloadMarker = imageButton("DownloadMarker", ui, tutorial);
		FlAppOpenURLOnPressed markerUrl = add<FlAppOpenURLOnPressed>(downloadMarker);
		markerUrl.URL = "http://www.alravik.example/marker";
		GameObject arrow = make("Arrow", downloadMarker, Vector3.zero);
		sprite(arrow, 32, 32);
		// No receiver, so the arrow's fade ends silently.
		fade(arrow, null, null, 1, 0);
		// The symbol's own fade re-arms its button when it ends.
		GameObject symbol = imageButton("TutorialSymbol", ui, null);
		add<FlAppTutorialButton>(symbol);
		// Half an inch wide and high on every screen.
		GUIScaleFixSize symbolSize = add<GUIScaleFixSize>(symbol);
		symbolSize.widthInInch = 0.5f;
		symbolSize.heightInInch = 0.5f;
		symbolSize.borderHorizontal = 10;
		symbolSize.borderVertical = 10;

		GameObject announcer = make("Announcher", ui, Vector3.zero);
		GameObject infoPanel = make("InfoPanel", announcer, Vector3.zero);
		sprite(infoPanel, 600, 200);
		// The info panel script sits on Announcher itself, and its slide tween reports
		// OnFinished_Tween back to the same object.
		ControlInfoPanel info = add<ControlInfoPanel>(announcer);
		slide(announcer, announcer);
		GameObject title = make("Title", announcer, new Vector3(0, 60, 0));
		add<UILabel>(title);
		GameObject text = make("Text", announcer, Vector3.zero);
		add<UILabel>(text);
		info.panelTitleObj = title;
		info.panelTextObj = text;
		info.panelOKButton = button("OKButton", announcer);
		info.panelYesButton = button("YesButton", announcer);
		info.panelNoButton = button("NoButton", announcer);
		info.cloudRecoObject = cloudReco;

		GameObject hint = make("OnScreenHintLabel", ui, new Vector3(0, -200, 0));
		UILabel hintLabel = add<UILabel>(hint);
		// The hint starts fully transparent; its fade runs from 0 to 1 and reports
		// OnFinished_Tween to itself.
		hintLabel.color = new Color(1, 1, 1, 0);
		fade(hint, hint, "OnFinished_Tween", 0, 1);
		add<MXFlAppOnScreenHints>(hint).ScreenHints = new[] { "Halte die Kamera auf einen Marker.", "Tippe auf den Download-Knopf.", "Wische, um zu blaettern." };

		GameObject[] pages = new GameObject[2];
		// Both pages start inactive and slide with tweens that report to the tutorial; each holds
		// a NextButton and a QuitButton, so those names repeat.
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i] = make("TutorialPage" + (i + 1), tutorial, Vector3.zero);
			sprite(pages[i], 600, 400);
			slide(pages[i], tutorial);
			button("NextButton", pages[i]);
			button("QuitButton", pages[i]);
			pages[i].SetActive(false);
		}
		ControlTutorialPanel tutorialPanel = add<ControlTutorialPanel>(tutorial);
		tutorialPanel.markerURL = markerUrl;
		tutorialPanel.infoPanel = info;
		tutorialPanel.cloudRecoObject = cloudReco;
		tutorialPanel.tutorialPages = pages;
		tutorialPanel.waitForStart = 1f;
		add<FlAppSwipeTutorialPanel>(make("TutorialSwipe", ui, Vector3.zero));
	}

	// An image button whose fade tween tells the tutorial (or else the button itself) when it ends.
	static GameObject imageButton(string name, GameObject parent, GameObject tutorial)
	{
		GameObject go = make(name, parent, Vector3.zero);
		UIFlAppImageButton b = add<UIFlAppImageButton>(go);
		// The button shows a 64 by 64 sprite on its own object.
		b.target = sprite(go, 64, 64);
		if (tutorial != null) fade(go, tutorial, "OnFadeOut", 1, 0);
		else fade(go, go, "OnFinished_Tween", 1, 0);
		// The collider lets the tap raycast hit the button.
		add<BoxCollider>(go);
		return go;
	}
}
