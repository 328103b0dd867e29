using UnityEngine;
using System.Collections;

/// <summary>
/// This class controls the tutorial panels - if there are more tutorial pages
/// you can turn the pages with the arrows. If all pages are shown the
/// tutorial panel will move down below the screen. If there is no tutorial 
/// panel left in the scene the argumented reference to this script will be 
/// destroyed and with that also any possible user interaction is destroyed.
/// Basiclly here is all controlled to quit or minimize the app
/// </summary>
public class ControlTutorialPanel : MonoBehaviour 
{
	
	#region Variable-Definitions

	//	References to in editor
	public FlAppOpenURLOnPressed markerURL;
	public ControlInfoPanel infoPanel;
	public Vuforia.CloudRecoBehaviour cloudRecoObject;
	public GameObject[] tutorialPages;
	public bool fadeOutBanner = false;
	public bool fadeOutDownload = false;
	public bool fadeOutTutorialSymbol = false;
	public float waitForStart = 1f;

	//	ScriptReferences
	private TweenPosition tweenScript;
	private UILabel pageLabel;

	//	Control bools
	private int _curPage = 0;
	private int _maxPage = 0;
	private int prevPage = -1;
	private float curWaitForStart = 0;
	private bool movePanelRight = false;
	private bool movePanelLeft = false;
	private bool movePanelUp = false;
	private bool startTutorial = false;
	private bool _quitTutorial = false;
	private bool askToQuit = false;
	private bool isTweenActive = false;
	private bool loadLevel = false;

	//	Control vars
	private float panelDistance = 0;
	private Vector3 initPrevPos = new Vector3(0, 0, 0);
	private Vector3 initNextPos = new Vector3(0, 0, 0);
	private Vector3 initQuitPos = new Vector3(0, 0, 0);
	private MXFlAppAPI flappAPI;
	private GUIScaleFixSize guiScaleScript;
	private UISprite curScreen;
	private ScreenOrientation lastScreenOrientation;
	private int lastScreenW = Screen.width;
	private int lastScreenH = Screen.height;
	private float curInitPos = 0;
	private MXFlAppOnScreenHints onScreenHints;
	private GameObject buildInTargets;
	private GameObject downloadMarker;
	private GameObject alravikBanner;
	private GameObject tutorialSymbol;

	#endregion //Variable-Definitions
	


	#region MonoBehaviour-Functions
	/// <summary>
	/// Initializes variables, checks and sets first start bool on in player prefs 
	/// and disable or enables objects.
	/// </summary>
	void Awake()
	{
		//	Init last screen orientation.
		lastScreenOrientation = Screen.orientation;

		//	Get FlappAPI object
		GameObject flAppObject = GameObject.Find("FlAppAPI");
		flappAPI = (MXFlAppAPI) flAppObject.GetComponent(typeof(MXFlAppAPI));
		if(flappAPI == null)
		{
			Debug.LogError("Fatal Error: Can't find flapp api object reference!");
			Destroy(this);
			return;
		}

		//	Get max pages number via tutorial pages array.
		_maxPage = tutorialPages.Length;
		// Only logged: with zero pages, later indexing of tutorialPages[0] in beginTutorial and
		// initTutorial throws.
		if(_maxPage <= 0)
		{
			Debug.LogError("Error: No pages in tutorial object!");
		}

		//	Check refs
		if(infoPanel == null)
		{
			Debug.LogError("Error: Can't find info panel object reference!");
		}

		//	Check first start and disable or enable objects
		if(PlayerPrefs.GetInt("firstStart") == 0)
		{
			// A missing key reads as 0, so a fresh install runs the tutorial. The key is set to 1
			// only once beginTutorial has found a tween on page 0.
			initTutorial();
		}
		else
		{
			//	Activate cloud recognition object
			if(cloudRecoObject != null)
			{
				cloudRecoObject.gameObject.active = true;
				// Returning users skip the tutorial, so recognition is switched on at once and the
				// info panel is told it may bring it back later.
				infoPanel.reactivateCloudReco = true;
			}
			else
				Debug.LogError("Error: Can't find cloud recognition object!");
		}

		//	OnScreenHint object
		GameObject sw = GameObject.Find("OnScreenHintLabel");
		onScreenHints = (MXFlAppOnScreenHints) sw.GetComponent(typeof(MXFlAppOnScreenHints));

		//	BuildInTargets object
		buildInTargets = GameObject.Find("Build-InTargets");
		if(buildInTargets == null)
		{
			Debug.LogError("Error: Can't find build in targets object reference!");
		}

		//	URL object
		if(markerURL == null)
		{
			Debug.LogError("Error: Can't find HERE button object reference!");
		}

		//	Current Screen
		GameObject curScr = GameObject.Find("CurrentScreen");
		curScreen = (UISprite) curScr.GetComponent(typeof(UISprite));
		if(curScreen == null)
		{
			Debug.LogError("Error: Can't find current screen object reference!");
		}
	}

	// Update is called once per frame
	void Update () 
	{		

		//	Wait before starting the tutorial
		if(startTutorial && curWaitForStart > waitForStart)
		{
			// Resetting the timer here, and clearing startTutorial at the end of beginTutorial,
			// keeps the coroutine from starting more than once.
			curWaitForStart = 0;
			StartCoroutine(beginTutorial());
		}
		else
		{
			// This runs every frame the start condition fails, even when no tutorial is pending.
			// initTutorial resets it to 0, so the delay is counted from that call.
			curWaitForStart += Time.deltaTime;
		}

		//	Check info panel status
		if(askToQuit)
		{
			//	Check if we should quit and destroy all unneeded stuff or 
			//	reactivate cloud reco object and wait for a found marker again
			if(infoPanel.hitYes)
			{
				//	Set start and end point
				tweenScript = (TweenPosition) tutorialPages[curPage].GetComponent(typeof(TweenPosition));
				// Quitting after the info panel's yes slides the current page back up to
				// curInitPos, the off-screen spot above the screen, and OnFinished_Tween then
				// finishes the teardown.
				tweenScript.from = tutorialPages[curPage].transform.localPosition;
				tweenScript.to = new Vector3(tutorialPages[curPage].transform.localPosition.x, curInitPos, tutorialPages[curPage].transform.localPosition.z);
				tweenScript.Reset();
				movePanelUp = true;
				tweenScript.Play();
				isTweenActive = true;
				askToQuit = false;

				//	Enable banner and other objects
				alravikBanner.active = true;
				TweenAlpha tempTween = (TweenAlpha) alravikBanner.GetComponent(typeof(TweenAlpha));
				tempTween.delay = 0;
				tempTween.Toggle();
				FlAppImageButtonPressed flappPressed = (FlAppImageButtonPressed) alravikBanner.GetComponent(typeof(FlAppImageButtonPressed));
				flappPressed.enabled = true;
				fadeOutBanner = false;

				downloadMarker.active = true;
				tempTween = (TweenAlpha) downloadMarker.GetComponent(typeof(TweenAlpha));
				tempTween.delay = 0;
				tempTween.Toggle();
				flappPressed = (FlAppImageButtonPressed) downloadMarker.GetComponent(typeof(FlAppImageButtonPressed));
				flappPressed.enabled = true;
				fadeOutDownload = false;

				//	Make arrow children visible again
				foreach(Transform child in downloadMarker.transform)
				{
					tempTween = (TweenAlpha) child.gameObject.GetComponent(typeof(TweenAlpha));
					if(tempTween != null)
					{
						tempTween.delay = 0;
						tempTween.Toggle();
					}
				}

				tutorialSymbol.active = true;
				tempTween = (TweenAlpha) tutorialSymbol.GetComponent(typeof(TweenAlpha));
				tempTween.delay = 0;
				tempTween.Toggle();
				flappPressed = (FlAppImageButtonPressed) tutorialSymbol.GetComponent(typeof(FlAppImageButtonPressed));
				flappPressed.enabled = true;
				fadeOutTutorialSymbol = false;

				//	Onscreenhint
				onScreenHints.isTutorialActive = false;

				//	Reactivate and revive cloud reco object and camera
				infoPanel.reactivateCloudReco = true;
				buildInTargets.active = true;
			}

			//	Check if we somehow only should pone infoPanel
			if(infoPanel.hitNo)
			{
				//	Make buttons clickable again
				foreach(Transform child in tutorialPages[curPage].transform)
				{
					UISprite curSprite = (UISprite) child.gameObject.GetComponent(typeof(UISprite));
					UIButton curButton = (UIButton) child.gameObject.GetComponent(typeof(UIButton));
					if(curSprite != null)
					{
						// Color channels are floats from 0 to 1, so 255 clamps to fully opaque
						// when rendered.
						curSprite.color = new Color(curSprite.color.r, curSprite.color.g, curSprite.color.b, 255);
					}

					if(curButton != null)
					{
						curButton.enabled = true;
					}
				}
				// A "no" only lifts the block on page buttons. The tutorial keeps running on the
				// same page.
				askToQuit = false;
			}
		}

		//	Check if clickable
		if(!movePanelRight && !movePanelLeft && !movePanelUp && !isTweenActive)
		{
			// The marker link is usable only while no page tween is running, so a tap during a
			// slide can't open it.
			markerURL.enabled = true;			
		}
		else
		{
			markerURL.enabled = false;
		}

		//	Check for screen changes
		if(Screen.orientation != lastScreenOrientation)
		{
			// Both an orientation change and a changed size are needed: orientation can be
			// reported before the screen size catches up, and laying pages out against stale
			// corners would misplace them.
			if(Screen.width != lastScreenW || Screen.height != lastScreenH)
			{
				//	Set last screen orientation
				lastScreenOrientation = Screen.orientation;
				lastScreenW = Screen.width;
				lastScreenH = Screen.height;

				//	Update
				updateTutorialPages();
			}
		}	
	}
	#endregion //MonoBehaviour-Functions


	#region Public-Functions
	/// <summary>
	/// Initializes the tutorial objects depending on if it's a first start 
	/// or not.
	/// </summary>
	public void initTutorial()
	{
		//	Init variables
		startTutorial = true;
		// Zero means Update waits the full waitForStart seconds before the slide-in starts.
		curWaitForStart = 0;
		
		//	Disable buttons of banner and other objects
		alravikBanner = GameObject.Find("ALRAVIKBanner");
		FlAppImageButtonPressed flappPressed;
		flappPressed = (FlAppImageButtonPressed) alravikBanner.GetComponent(typeof(FlAppImageButtonPressed));
		// These lookups assume the three named objects exist. Find returns null for a missing one
		// and the GetComponent call then throws.
		flappPressed.enabled = false;

		downloadMarker = GameObject.Find("DownloadMarker");
		flappPressed = (FlAppImageButtonPressed) downloadMarker.GetComponent(typeof(FlAppImageButtonPressed));
		flappPressed.enabled = false;

		tutorialSymbol = GameObject.Find("TutorialSymbol");
		flappPressed = (FlAppImageButtonPressed) tutorialSymbol.GetComponent(typeof(FlAppImageButtonPressed));
		flappPressed.enabled = false;

		//	Deactivate cloud reco object
		if(cloudRecoObject != null)
		{
			// Recognition is paused here at once, not only when the tween starts, so no marker is
			// found during the start delay.
			cloudRecoObject.gameObject.active = false;
			infoPanel.reactivateCloudReco = false;
		}
		else
			Debug.LogError("Error: Can't find cloud recognition object!");

		//	Make first tutorial panel object active.
		tutorialPages[0].active = true;
	}
	#endregion //Public-Functions



	#region Private-Functions
	/// <summary>
	/// Coroutine to activate page tween
	/// </summary>
	private IEnumerator beginTutorial()
	{
		tweenScript = (TweenPosition) tutorialPages[0].GetComponent(typeof(TweenPosition));		
		if(tweenScript != null)
		{
			//	Init used variables
			_curPage = 0;
			prevPage = -1;
			// While this is true, layout puts pages at y 0, on screen. While false, it puts them
			// at curInitPos, above the screen.
			_quitTutorial = true;

			//	Check if there is more than one tutorial page and init other
			//	tween points
			if(tutorialPages.Length >= 2)
			{
				// The layout needs a second page to measure panelDistance against.
				updateTutorialPages();
			}
			else
			{
				Debug.LogWarning("Warning: Tutorial has only one page! No swipe or page changing enabled!");
			}

			//	Update and start tween
			tutorialPages[curPage].transform.localPosition = new Vector3(0, curInitPos, tutorialPages[curPage].transform.localPosition.z);
			tweenScript.from = tutorialPages[0].transform.localPosition;
			tweenScript.to = new Vector3(0, 0, tutorialPages[0].transform.localPosition.z);
			tweenScript.Reset();
			tweenScript.enabled = true;
	
			//	Deactivate cloud reco object for tutorial
			if(cloudRecoObject == null)
			{
				Debug.LogError("Error: Can't find cloud recognition object reference!");
			}
			else
			{
				cloudRecoObject.gameObject.active = false;
				infoPanel.reactivateCloudReco = false;
			}

			//	Disable banner and other objects
			TweenAlpha tempTween = (TweenAlpha) alravikBanner.GetComponent(typeof(TweenAlpha));
			tempTween.delay = 0;
			// Toggle reverses the alpha tween's direction. Here it fades the object out, and the
			// quit path toggles it back in. The two calls must stay paired or the fade gets out of
			// step.
			tempTween.Toggle();
			tempTween.enabled = true;
			fadeOutBanner = true;

			tempTween = (TweenAlpha) downloadMarker.GetComponent(typeof(TweenAlpha));
			tempTween.delay = 0;
			tempTween.Toggle();
			tempTween.enabled = true;
			fadeOutDownload = true;

			//	Also disable objects in download marker
			foreach(Transform child in downloadMarker.transform)
			{
				tempTween = (TweenAlpha) child.gameObject.GetComponent(typeof(TweenAlpha));
				if(tempTween != null)
				{
					tempTween.enabled = true;
					tempTween.Toggle();
					tempTween.delay = 0;
				}
			}

			tempTween = (TweenAlpha) tutorialSymbol.GetComponent(typeof(TweenAlpha));
			tempTween.delay = 0;
			tempTween.Toggle();
			tempTween.enabled = true;
			fadeOutTutorialSymbol = true;

			//	OnScreenHint
			onScreenHints.isTutorialActive = true;
			
			//	Deactivate build in targets
			buildInTargets.active = false;

			//	Activate first start bool
			PlayerPrefs.SetInt("firstStart", 1);
		}
		else
		{
			Debug.LogError("Error: Can't find Tween Script!");
			Destroy(this);
		}

		startTutorial = false;
		// A zero wait just yields once. All the work above is already done synchronously.
		yield return new WaitForSeconds(0.0f);
	}

	/// <summary>
	/// Updates the page objects by using the screen references.
	/// </summary>
	private void updateTutorialPages()
	{
		//	Init screen scale class
		GUIScaleToFillScreen screenFitter = (GUIScaleToFillScreen) curScreen.GetComponent(typeof(GUIScaleToFillScreen));
		if(screenFitter != null)
		{
			// This refits the screen sprite before its corners are read, so the layout uses the
			// new size.
			screenFitter.changeScreen();
		}

		//	Check screen size and calculate positons
		float rightEdge = Mathf.Abs(curScreen.localCorners[3].x - tutorialPages[curPage].transform.localPosition.x);
		UISprite curPageSprite = (UISprite) tutorialPages[curPage].GetComponent(typeof(UISprite));
		// The top edge plus half the scaled page height puts the page bottom exactly at the top of
		// the screen. Example: top y 300 and a height of 200 at scale 1 give 400.
		curInitPos = ((curScreen.localCorners[1].y + curPageSprite.height*tutorialPages[curPage].gameObject.transform.localScale.y/2));

		//	Set position of next page
		if(!_quitTutorial)
		{
			tutorialPages[curPage].transform.localPosition = new Vector3(0, curInitPos, tutorialPages[curPage].transform.localPosition.z);
		}
		else
		{
			tutorialPages[curPage].transform.localPosition = new Vector3(0, 0, tutorialPages[curPage].transform.localPosition.z);
		}

		//	Set distance to the initial position of the tutorial-page
		float curDistance = 0;

		//	Set pages left by checking counter and setting their stuff
		if(curPage > 0)
		{
			for(int left = curPage-1; left >= 0; left--)
			{
				tutorialPages[left].active = true;
				//	Calculate width
				float width = ((UISprite) tutorialPages[left].GetComponent(typeof(UISprite))).width * tutorialPages[left].transform.localScale.x;
				// Each left page is placed by its own width alone, so every earlier page lands in
				// the same spot just off the left edge. The tweens move only the two pages
				// involved in a change.
				curDistance = rightEdge*-1;
				curDistance -= (width)/2;
				
				//	Position next page
				if(!_quitTutorial)
				{
					tutorialPages[left].transform.localPosition = new Vector3(curDistance, curInitPos, tutorialPages[left].transform.localPosition.z);
				}
				else
				{
					tutorialPages[left].transform.localPosition = new Vector3(curDistance, 0, tutorialPages[left].transform.localPosition.z);
				}
			}
		}

		//	Set pages right by checking counter and setting their stuff
		if(curPage < maxPage)
		{
			for(int right = curPage+1; right < maxPage; right++)
			{
				float width = ((UISprite) tutorialPages[right].GetComponent(typeof(UISprite))).width * tutorialPages[right].transform.localScale.x;
				curDistance = rightEdge;
				curDistance += (width)/2;
				
				//	Position next page
				if(!_quitTutorial)
				{
					tutorialPages[right].transform.localPosition = new Vector3(curDistance, curInitPos, tutorialPages[right].transform.localPosition.z);
				}
				else
				{
					tutorialPages[right].transform.localPosition = new Vector3(curDistance, 0, tutorialPages[right].transform.localPosition.z);
				}
			}
		}

		//	Calculate next panel distance depending on current page
		if(curPage != 0)
		{
			// This becomes the slide step for Next and Prev. It assumes pages laid out one
			// screen-edge apart, and it needs at least two pages.
			panelDistance = Mathf.Abs(tutorialPages[curPage].transform.localPosition.x - tutorialPages[0].transform.localPosition.x);
		}
		else if(tutorialPages.Length > 1)
		{
			panelDistance = Mathf.Abs(tutorialPages[curPage].transform.localPosition.x - tutorialPages[1].transform.localPosition.x);
		}
	}
	#endregion //Private-Functions

	private void OnLevelWasLoaded(int level)
	{
		// Only scene index 1 is noted. Nothing here reads loadLevel.
		if(level == 1)
		{
			Debug.Log("Level was loaded: " + level);
			loadLevel = true;
		}
	}

	#region Events

	/// <summary>
	/// Click on next button. Activates tween for current panel to slide left 
	/// and for the next panel to slide in the screen.
	/// </summary>
	public void OnClick_NextButton()
	{
		// All movement flags must be clear and the dialog closed, so one slide at a time runs and
		// a double tap can't skip or corrupt page state.
		if(!movePanelRight && !movePanelLeft && !movePanelUp && !isTweenActive && !askToQuit && curPage+1 < maxPage)
		{
			prevPage = curPage;
			// The next page must be active before its tween is set up, since inactive objects
			// aren't updated.
			_curPage++;

			//	Enable next page to be able to prepare it for the tween animation
			tutorialPages[curPage].active = true;

			//	Tweening current page
			tweenScript = (TweenPosition) tutorialPages[prevPage].GetComponent(typeof(TweenPosition));		
			tweenScript.from = tutorialPages[prevPage].transform.localPosition;
			// The outgoing page slides left by panelDistance while the incoming one slides to x 0.
			// Both tweens call OnFinished_Tween when done.
			tweenScript.to = new Vector3(tutorialPages[prevPage].transform.localPosition.x - panelDistance, tutorialPages[prevPage].transform.localPosition.y, tutorialPages[prevPage].transform.localPosition.z);
			tweenScript.Reset();
			movePanelRight = true;
			tweenScript.Play();

			//	Tweening next page
			tweenScript = (TweenPosition) tutorialPages[curPage].GetComponent(typeof(TweenPosition));		
			tweenScript.from = tutorialPages[curPage].transform.localPosition;

			if(!_quitTutorial)
			{
				tweenScript.to = new Vector3(0, curInitPos, tutorialPages[curPage].transform.localPosition.z);
			}
			else
			{
				tweenScript.to = new Vector3(0, 0, tutorialPages[curPage].transform.localPosition.z);
			}

			tweenScript.Reset();
			tweenScript.Play();

			isTweenActive = true;
		}
	}

	/// <summary>
	/// Click on prev button. Activates tween for current panel to slide right 
	/// and for the previous panel to slide in the screen.
	/// </summary>
	public void OnClick_PrevButton()
	{
		if(!movePanelRight && !movePanelLeft && !movePanelUp && !isTweenActive && !askToQuit && curPage > 0)
		{				
			prevPage = curPage;
			_curPage--;

			//	Enable next page to be able to prepare it for the tween animation
			tutorialPages[curPage].active = true;

			//	Tweening current page
			tweenScript.from = tutorialPages[prevPage].transform.localPosition;
			tweenScript.to = new Vector3(tutorialPages[prevPage].transform.localPosition.x + panelDistance, tutorialPages[prevPage].transform.localPosition.y, tutorialPages[prevPage].transform.localPosition.z);
			tweenScript.Reset();
			movePanelLeft = true;
			tweenScript.Play();

			//	Tweening next page
			tweenScript = (TweenPosition) tutorialPages[curPage].GetComponent(typeof(TweenPosition));		
			tweenScript.from = tutorialPages[curPage].transform.localPosition;

			if(!_quitTutorial)
			{
				tweenScript.to = new Vector3(0, curInitPos, tutorialPages[curPage].transform.localPosition.z);
			}
			else
			{
				tweenScript.to = new Vector3(0, 0, tutorialPages[curPage].transform.localPosition.z);
			}

			tweenScript.Reset();
			tweenScript.Play();

			isTweenActive = true;
		}
	}

	/// <summary>
	/// Quits the tutorial through a button click.
	/// </summary>
	public void OnClick_QuitButton()
	{
		if(!movePanelRight && !movePanelLeft && !movePanelUp && !isTweenActive && !askToQuit)
		{
			tweenScript.from = tutorialPages[curPage].transform.localPosition;
			tweenScript.to = new Vector3(tutorialPages[curPage].transform.localPosition.x, curInitPos, tutorialPages[_curPage].transform.localPosition.z);
			tweenScript.Reset();
			movePanelUp = true;
			// quitTutorial turns true here, so OnFinished_Tween takes the teardown branch once the
			// upward tween ends.
			_quitTutorial = true;
			tweenScript.Play();
			isTweenActive = true;
			askToQuit = false;

			//	Enable banner and other objects
			alravikBanner.active = true;
			TweenAlpha tempTween = (TweenAlpha) alravikBanner.GetComponent(typeof(TweenAlpha));
			tempTween.delay = 0;
			tempTween.Toggle();
			FlAppImageButtonPressed flappPressed = (FlAppImageButtonPressed) alravikBanner.GetComponent(typeof(FlAppImageButtonPressed));
			flappPressed.enabled = true;
			fadeOutBanner = false;

			downloadMarker.active = true;
			tempTween = (TweenAlpha) downloadMarker.GetComponent(typeof(TweenAlpha));
			tempTween.delay = 0;
			tempTween.Toggle();
			flappPressed = (FlAppImageButtonPressed) downloadMarker.GetComponent(typeof(FlAppImageButtonPressed));
			flappPressed.enabled = true;
			fadeOutDownload = false;
			
			//	Make arrow children visible again
			foreach(Transform child in downloadMarker.transform)
			{
				tempTween = (TweenAlpha) child.gameObject.GetComponent(typeof(TweenAlpha));
				if(tempTween != null)
				{
					tempTween.delay = 0;
					tempTween.Toggle();
				}
			}
			
			tutorialSymbol.active = true;
			tempTween = (TweenAlpha) tutorialSymbol.GetComponent(typeof(TweenAlpha));
			tempTween.delay = 0;
			tempTween.Toggle();
			flappPressed = (FlAppImageButtonPressed) tutorialSymbol.GetComponent(typeof(FlAppImageButtonPressed));
			flappPressed.enabled = true;
			fadeOutTutorialSymbol = false;

			//	OnScreenHint
			onScreenHints.isTutorialActive = false;

			//	Reactivate and revive cloud reco object and camera
			infoPanel.reactivateCloudReco = true;
			buildInTargets.active = true;
		}
	}

	/// <summary>
	/// Called by the finish tween event in the editor.
	/// </summary>
	public void OnFinished_Tween()
	{
		// Both page tweens of a slide call this. The first call clears the flag, and the second
		// hits no branch.
		isTweenActive = false;

		if(movePanelRight)
		{
			movePanelRight = false;
		}
		else if(movePanelLeft)
		{
			movePanelLeft = false;
		}
		else if(movePanelUp && _quitTutorial)
		{
			//	Reactivate and revive cloud reco object and camera
			cloudRecoObject.gameObject.active = true;

			//	Reset current page position and tween
			tweenScript.from = tutorialPages[curPage].transform.localPosition;
			tweenScript.to = new Vector3(tutorialPages[curPage].transform.localPosition.x, 0, tutorialPages[curPage].transform.localPosition.z);
			tweenScript.Reset();
			// The page is put back to y 0 and its tween is stopped, so a later run starts from a
			// known position.
			tweenScript.enabled = false;
			
			//	Make buttons clickable again
			foreach(Transform child in tutorialPages[curPage].transform)
			{
				UISprite curSprite = (UISprite) child.gameObject.GetComponent(typeof(UISprite));
				UIButton curButton = (UIButton) child.gameObject.GetComponent(typeof(UIButton));
				if(curSprite != null)
				{
					curSprite.color = new Color(curSprite.color.r, curSprite.color.g, curSprite.color.b, 255);
				}
				
				if(curButton != null)
				{
					curButton.enabled = true;
				}
			}

			//	Disable all tutorial pages
			for(int i = 0; i < tutorialPages.Length; i++)
			{
				// Pages are disabled only after their buttons are restored, so a later run finds
				// them clickable.
				tutorialPages[i].active = false;
			}
			
			//	Disable tutorial and bools
			_quitTutorial = false;
			movePanelUp = false;

			//	OnScreenHint
			onScreenHints.isTutorialActive = false;
		}
	}
	#endregion //Events

	#region Properties

	/// <summary>
	/// Getter property which returns the current state of the tutorial page 
	/// as hide phase or not.
	/// </summary>
	[HideInInspector]
	public bool quitTutorial { get { return _quitTutorial; }}

	/// <summary>
	/// Getter property wich returns the current page number.
	/// </summary>
	public int curPage { get { return _curPage; }}

	/// <summary>
	/// Getter property wich returns the maximum number of pages.
	/// </summary>
	public int maxPage { get { return _maxPage; }}

	/// <summary>
	/// This is expected to be called when a fade tween ends. It deactivates faded-out objects and
	/// reactivates faded-in ones, based on the fadeOut flags.
	/// </summary>
	public void OnFadeOut()
	{
		if(fadeOutBanner)
		{
			if(alravikBanner != null && alravikBanner.active == true)
			{
				alravikBanner.active = false;
			}
		}
		else
		{
			if(alravikBanner != null && alravikBanner.active == false)
			{
				alravikBanner.active = true;
			}
		}

		if(fadeOutDownload)
		{
			if(downloadMarker != null && downloadMarker.active == true)
			{
				downloadMarker.active = false;
			}
		}
		else
		{
			if(downloadMarker != null && downloadMarker.active == false)
			{
				downloadMarker.active = true;
			}

			fadeOutDownload = false;
		}

		if(fadeOutTutorialSymbol)
		{
			if(tutorialSymbol != null && tutorialSymbol.active == true)
			{
				tutorialSymbol.active = false;
			}
		}
		else
		{
			if(tutorialSymbol != null && tutorialSymbol.active == false)
			{
				tutorialSymbol.active = true;
			}
		}
	}

	#endregion //Properties
}
