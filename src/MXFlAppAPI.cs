using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MXFlAppAPI : MonoBehaviour {

    [HideInInspector]
    public bool activeTracking = false;
    public bool clearCacheOnStartup = false;

    private string bundleVersionURL = "http://bundles.cdn.example/bundleVersions.json";

    private string currentURL = string.Empty;
    private bool stopDownloading = false;
    private bool m_DownloadInProgress = false;

    private int storageCount = 0;

    public bool markerFound = false;

    // TRACKING INFO VARIABLES
    public bool markerShow = false;
    private int maxLocalBundles = 10;
    private int curActiveBundle = -1;

    private ControlInfoPanel infoPanel;
    private ControlTutorialPanel tutorialPanel;
    private ScreenOrientation orientation;
    private ScreenOrientation lastOrientation;
    private int _screenW;
    private int _screenH;
    private int _lastScreenW;
    private int _lastScreenH;
    public int screenW
    {
        get
        {
            return _screenW;
        }
    }
    public int screenH
    {
        get
        {
            return _screenH;
        }
    }
    public int lastScreenW
    {
        get
        {
            return _lastScreenW;
        }
    }
    public int lastScreenH
    {
        get
        {
            return _lastScreenH;
        }
    }
    private bool updateScreenResolution = false;

    private bool continousAutoFocusSupported;
    // INTERNET STATUS UPDATE
    private int pollActiveConnection = 0;
    private int pollFailedConnection = 0;
    private System.DateTime lastTime;
    private float globalPastSeconds = 0f;
    private bool activeConnection = false;
    private bool isTestConnection = false;
    public GameObject m_NetworkInfoPanel;

    // UI OBJECT REFERENCES
    private GameObject downloadMarker;
    private GameObject alravikBanner;
    private GameObject tutorialSymbol;

    private GameObject m_WaitButton;
    private AnimateWaitCircle m_WaitCircle;
    private bool m_FirstTest = true;

    // HOLDS THE CLOUD BUNDLES FOR THE FUTURE
    List<GameObject> CloudBundleList = new List<GameObject>();

    void Awake()
    {
        alravikBanner = GameObject.Find("ALRAVIKBanner");

        if (alravikBanner == null)
        {
            Debug.LogWarning("Warning: Can't find alravik banner object reference!");
        }

        downloadMarker = GameObject.Find("DownloadMarker");
        if (downloadMarker == null)
        {
            Debug.LogWarning("Warning: Can't find download marker symbol object reference!");
        }

        tutorialSymbol = GameObject.Find("TutorialSymbol");
        if (tutorialSymbol == null)
        {
            Debug.LogWarning("Warning: Can't find tutorial symbol object reference!");
        }

        GameObject announcer = GameObject.Find("Announcher");

        if (announcer != null)
        {
            infoPanel = (ControlInfoPanel)announcer.GetComponent(typeof(ControlInfoPanel));
        }
        else
        {
            Debug.LogWarning("Warning: Can't find announcer panel object reference!");
        }

        announcer = GameObject.Find("Tutorial");

        if (announcer != null)
        {
            tutorialPanel = (ControlTutorialPanel)announcer.GetComponent(typeof(ControlTutorialPanel));
        }
        else
        {
            Debug.LogWarning("Warning: Can't find tutorial panel object reference!");
        }

        this.globalPastSeconds = 0f;
        this.lastTime = System.DateTime.Now;
        this.pollActiveConnection = 15;
        this.pollFailedConnection = 5;
        this.activeConnection = false;
    }

	void Start () {
        currentURL = string.Empty;
        stopDownloading = false;

        FindWaitButton();

        if (infoPanel == null)
        {
            Debug.LogError("Error: Can't find info panel object reference!");
        }

        orientation = Screen.orientation;

        StartCoroutine(testConnection());
        updateScreenResolution = false;
   
        _screenW = Screen.width;
        _screenH = Screen.height;
        _lastScreenW = -1;
        _lastScreenH = -1;
	}

    void Update() {

        if (Screen.orientation != orientation) {
            OnOrientationChanged();
        }

        if (updateScreenResolution)
        {
            if ((_screenW != Screen.width) || (_screenH != Screen.height))
            {
                _screenW = Screen.width;
                _screenH = Screen.height;
                updateScreenResolution = false;
            }
        }

        if ((System.DateTime.Now - this.lastTime).TotalSeconds > 0)
        {
            this.globalPastSeconds += (float)(System.DateTime.Now - this.lastTime).TotalSeconds;
            this.lastTime = System.DateTime.Now;
        }

        if (!markerShow)
        {
            if (activeConnection && (globalPastSeconds >= pollActiveConnection))
            {
                if (!isTestConnection)
                {
                    StartCoroutine(testConnection());
                }
                globalPastSeconds = 0f;
            }
            else if (!activeConnection && (globalPastSeconds >= pollFailedConnection))
            {
                if (!isTestConnection)
                {
                    StartCoroutine(testConnection());
                }
                globalPastSeconds = 0f;
            }
        }
    }

    IEnumerator testConnection()
    {
        string url = "http://www.google.de/";

        // TEST CONNECTION
        WWW testInternet = new WWW(url);

        if (testInternet == null)
        {
            Debug.LogError("Fatal Error: Can't create web request for url: " + url);
            yield return false;
            yield break;
        }

        isTestConnection = true;
        yield return testInternet;

        if (testInternet.error != null)
        {
            Debug.LogError("Error: Can't get web request from url: " + url + "! Error Message: " + testInternet.error);
            
            // TEST WITH ANOTHER GOOGLE
            url = "http://www.google.com/";
            testInternet.Dispose();
            testInternet = new WWW(url);

            yield return testInternet;

            if (testInternet.error != null)
            {
                Debug.LogError("Error: Can't get web request from url: " + url + "! Error Message: " + testInternet.error);

                if(m_FirstTest){
                    m_FirstTest = false;
                    //NO INTERNET CONNECTION
                    if(m_NetworkInfoPanel){
                        m_NetworkInfoPanel.SetActive(true);
                    }
                }

                if(activeConnection && m_NetworkInfoPanel){
                    m_NetworkInfoPanel.SetActive(true);
                }

                // disable cloud recognition if it's enabled
                GameObject go = GameObject.Find("CloudRecognition");
                Vuforia.CloudRecoBehaviour qr = null;
                if (go != null)
                {
                    qr = go.GetComponent<Vuforia.CloudRecoBehaviour>();
                }
                if (qr != null)
                {
                    qr.enabled = false;
                }

                testInternet.Dispose();
                activeConnection = false;
                globalPastSeconds = 0f;
                isTestConnection = false;
                yield return false;
                yield break;
            }

        }
        if (testInternet.error == null)
        {
            testInternet.Dispose();
            m_FirstTest = false;
            globalPastSeconds = 0f;
            isTestConnection = false;

            if (!activeConnection)
            {
                GameObject go = GameObject.Find("CloudRecognition");
                Vuforia.CloudRecoBehaviour qr = null;
                if (go != null)
                {
                    qr = go.GetComponent<Vuforia.CloudRecoBehaviour>();
                }
                if (qr != null)
                {
                    qr.enabled = true;
                }
                activeConnection = true;
            }

            yield return true;
        }
    }

    public void loadCloudBundle(ArrayList parameters)
    {
        Debug.Log("---> MXFlAppAPI::loadCloudBundle()");

        string metaData = (string)parameters[0];
        Transform parent = (Transform)parameters[1];

        StartCoroutine(loadCloudBundle_intern(metaData, parent));
	}

    public IEnumerator loadCloudBundle_intern(string metaData, Transform parent)
    {
        Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 0");

        int found = -1;
        int newVersion = 0;
        bool bundleCached = false;

        m_DownloadInProgress = true;

        // HANDLE DOWNLOAD BUTTON
        GameObject downloadContent = GameObject.Find("downloadContentButton");
        FlApp3DButtonDownloadBundle buttonScript = null;
        if (downloadContent != null)
        {
            buttonScript = (FlApp3DButtonDownloadBundle)downloadContent.GetComponent(typeof(FlApp3DButtonDownloadBundle));
        }

        // -------------------------------------------

        WWW bundleVersionRequest = new WWW(bundleVersionURL);

        while (!bundleVersionRequest.isDone)
        {
            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 0.1");

            if (stopDownloading)
            {
                Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 0.2");

                bundleVersionRequest.Dispose();
                stopDownloading = false;

                yield return true;
                yield break;
            }

            yield return null;
        }

        Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 1");

        if (bundleVersionRequest.error != null)
        {
            Debug.Log("Error: Can't get bundle versions from url: " + bundleVersionURL + "! Error Message: " + bundleVersionRequest.error);
            m_DownloadInProgress = false;
            downloadContent.SendMessage("OnDownloadFailed", this.gameObject);
            yield return false;
            yield break;
        }

        JSONObject bundleVersions = new JSONObject(bundleVersionRequest.text);

        // GET TARGET NAME FROM PARENT OBJECT
        LumosMarkerHandler target = parent.GetComponent<LumosMarkerHandler>();
        string targetName = target.eventName;

        for (int i = 0; i < bundleVersions.list.Count; i++)
        {
            string key = (string)bundleVersions.keys[i];

            if (key == targetName)
            {
                JSONObject versionObject = (JSONObject)bundleVersions.list[i];
                newVersion = (int)versionObject.n;
            }
        }

        Debug.Log("Found version " + newVersion + " for target: " + targetName);

        found = getLocalBundle(metaData);

        Debug.Log("Found LocalBundle: " + found);


        if (found == -1)
        {
            GameObject waitCircle = GameObject.Find("waitCircle");

            AnimateWaitCircle waitCircleScript = (AnimateWaitCircle)waitCircle.GetComponent(typeof(AnimateWaitCircle));
            waitCircleScript.Reset();

            // TRY TO FIND AN ALREADY CACHED BUNDLE
            WWW downloadCloudBundle = null;
            if (Caching.IsVersionCached(currentURL, newVersion))
            {
                Debug.Log("Found bundle in local cache and load it from there!");
                downloadCloudBundle = WWW.LoadFromCacheOrDownload(currentURL, newVersion);

                bundleCached = true;
            }
            else
            {
                // CHECK IF AUTO DOWNLOAD IS ENABLED
                if (!buttonScript.enabled)
                {
                    // YES; SHOW BUTTON

                    // SHOW WAITING CIRCLE
                    GameObject waitingForDownload = GameObject.Find("waitForDownloading");
                    GameObject downloadFailed = GameObject.Find("downloadFailed");

					Vector3 downloadButtonScale = parent.localScale;
					downloadContent.transform.localScale = new Vector3(downloadButtonScale.x*0.1f*0.4f, downloadButtonScale.y*0.1f*0.4f, downloadButtonScale.z*0.1f*0.4f);
                    waitingForDownload.transform.localScale = downloadContent.transform.localScale;
                    downloadFailed.transform.localScale = downloadContent.transform.localScale;
                    downloadContent.transform.parent = null;
					waitingForDownload.transform.parent = null;


                    FlApp3DButtonDownloadBundle button = (FlApp3DButtonDownloadBundle)downloadContent.GetComponent(typeof(FlApp3DButtonDownloadBundle));
                    button.enabled = true;
                    button.initDownload3DButton(metaData, parent);

                    button.OnTrackingFound();

                    // STOP HERE
                    yield return false;
                    yield break;
                }
                else
                {
                    Debug.Log("Found new version! Load it into local memory!");
                    downloadCloudBundle = WWW.LoadFromCacheOrDownload(currentURL, newVersion);

                }
            }


            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.1");

            if (downloadCloudBundle == null)
            {
                Debug.LogError("Fatal Error: Can't create web request for url: " + currentURL);
                yield return false;
                yield break;
            }

            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.2");

            // WAIT FOR DOWNLOADING

            // ENABLE BUTTON FOR CANCELING DOWNLOADING
            if(downloadContent != null && buttonScript != null && buttonScript.enabled){
                downloadContent.SendMessage("OnStartDownload",this.gameObject);
            }

            while (!downloadCloudBundle.isDone)
            {
                if (stopDownloading)
                {
                    downloadCloudBundle.Dispose();
                    stopDownloading = false;
                    yield return true;
                    yield break;
                }


                yield return null;
            }

            stopDownloading = false;
            m_DownloadInProgress = false;

            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.3");

            while ((waitCircleScript.enabled) && (!waitCircleScript.oneCycleDone) && (buttonScript.enabled))
            {
                yield return null;
            }

            if (!bundleCached)
            {
                if (downloadCloudBundle.error != null ||
                    downloadCloudBundle.assetBundle == null)
                {

                    Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.3.0");
                    if (downloadCloudBundle.error != null)
                    {
                        Debug.Log("Error: Can't download cloud bundle from url: " + currentURL + "! Error Message: " + downloadCloudBundle.error);
                    }

                    if (downloadCloudBundle.assetBundle == null)
                    {
                        Debug.Log("Error: Can't download cloud bundle from url: " + currentURL + "! CloudBundle is empty!");
                    }

                    // SHOW INFO BOX
                    infoPanel.initInfoDialog("Download Fehler", "Beim Download des Inhalts ist ein Fehler aufgetreten.", false);

                    // SHOW INFO ICON AND A RETRY BUTTON
                    downloadContent.SendMessage("OnDownloadFailed",this.gameObject);
                    waitCircleScript.Reset();

                    yield return false;
                    yield break;
                }
            }

            AssetBundle bundle = downloadCloudBundle.assetBundle;

            GameObject mainObject = (GameObject)bundle.mainAsset;


            GameObject cloudObject = (GameObject)Instantiate(mainObject);

            if (cloudObject == null)
            {
                Debug.LogError("Fatal Error: Can't instantiate cloud prefab " + bundle.mainAsset.name + "!");
                yield return false;
                yield break;
            }

            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.3.1");

            downloadContent.SendMessage("OnDownloadComplete", this.gameObject);

            cloudObject.BroadcastMessage("OnBundleDownloaded", SendMessageOptions.DontRequireReceiver);

            LoadMMTFromWWW[] mmtScripts = cloudObject.GetComponentsInChildren<LoadMMTFromWWW>();
            LoadVideoFromWWW[] videoScripts = cloudObject.GetComponentsInChildren<LoadVideoFromWWW>();

            if( mmtScripts == null && videoScripts == null )
            {
				cloudObject.transform.parent = parent;
            }

            if (mmtScripts != null)
            {
                if (mmtScripts.Length == 0)
                {
					cloudObject.transform.parent = parent;
                }
                else
                {
                    for (int indexHandler = 0; indexHandler < mmtScripts.Length; indexHandler++)
                    {
                        Transform bundleTrans = ((GameObject)bundle.mainAsset).transform;
                        mmtScripts[indexHandler].targetParent = parent;
                        mmtScripts[indexHandler].targetScale = new Vector3(bundleTrans.localScale.x, bundleTrans.localScale.y, bundleTrans.localScale.z);
                        mmtScripts[indexHandler].targetRot = new Quaternion(bundleTrans.localRotation.x, bundleTrans.localRotation.y, bundleTrans.localRotation.z, bundleTrans.localRotation.w);
                        mmtScripts[indexHandler].targetPos = new Vector3(bundleTrans.localPosition.x, bundleTrans.localPosition.y, bundleTrans.localPosition.z);
                    }
                }
            }

            if (videoScripts != null)
            {
                if (videoScripts.Length == 0)
                {
					cloudObject.transform.parent = parent;
                }
                else
                {
                    for (int indexHandler = 0; indexHandler < videoScripts.Length; indexHandler++)
                    {
                        Transform bundleTrans = ((GameObject)bundle.mainAsset).transform;
                        videoScripts[indexHandler].targetParent = parent;
                        videoScripts[indexHandler].targetScale = new Vector3(bundleTrans.localScale.x, bundleTrans.localScale.y, bundleTrans.localScale.z);
                        videoScripts[indexHandler].targetRot = new Quaternion(bundleTrans.localRotation.x, bundleTrans.localRotation.y, bundleTrans.localRotation.z, bundleTrans.localRotation.w);
                        videoScripts[indexHandler].targetPos = new Vector3(bundleTrans.localPosition.x, bundleTrans.localPosition.y, bundleTrans.localPosition.z);
                    }
                }
            }

            // SET BUNDLE NAME
            string bundleName = cloudObject.name;
            bundleName = bundleName.Replace("(Clone)", string.Empty);

            cloudObject.name = bundleName;


            cloudObject.transform.localScale = ((GameObject)bundle.mainAsset).transform.localScale;
            cloudObject.transform.localRotation = ((GameObject)bundle.mainAsset).transform.localRotation;
            cloudObject.transform.localPosition = ((GameObject)bundle.mainAsset).transform.localPosition;


            // SEARCH FOR CLOUD BUNDLE SCRIPT
            CloudBundle cloudBundleComp = (CloudBundle)cloudObject.GetComponent("CloudBundle");

            if (cloudBundleComp == null)
            {
                Debug.Log("Fatal Error: Could not find CloudBundle-Script! This bundle is not a valid cloud bundle!");
                yield return false;
                yield break;
            }

            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.3.2");

            // SET URL
            cloudBundleComp.bundleName = bundleName;
            cloudBundleComp.url = currentURL;
            cloudBundleComp.multiPlatform = true;

            currentURL = string.Empty;

            if (cloudObject.GetComponents(typeof(FlAppScript)).Length == 0)
            {
                Debug.LogWarning("Warning: No FlAppScript attached to cloud bundle object : " + bundleName + "!");
            }

            // DEACTIVATE BUNDLE
            if(curActiveBundle != -1){

                if(CloudBundleList[curActiveBundle]!=null){
                    CloudBundleList[curActiveBundle].SetActive(false);
                }

            }

            CloudBundleList.Add(cloudObject);
            curActiveBundle = CloudBundleList.IndexOf(cloudObject);

            downloadContent.SendMessage("getLocalBundleIndex", curActiveBundle);

            bundle.Unload(false);
            CloudBundleList[curActiveBundle].SendMessage("OnMarkerFound",SendMessageOptions.DontRequireReceiver);
            PlayerPrefs.SetInt (targetName, newVersion);
            PlayerPrefs.Save();

            Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 2.4");
        }
        else
        {
            loadLocalBundle_intern(found, parent);

            CloudBundleList[curActiveBundle].SendMessage ("OnMarkerFound", SendMessageOptions.DontRequireReceiver);

            yield return true;
            yield break;
        }

        Debug.Log("---> MXFlAppAPI::loadCloudBundle_intern(String metaData, Transform parent) - 3");
    }

	// ---------------------------------------
	// SAVE CLOUD OBJECT
	// ---------------------------------------
	public void saveCloudObject(GameObject sender){

		if (curActiveBundle >= 0 && curActiveBundle < CloudBundleList.Count)
		{
			if (CloudBundleList [curActiveBundle] != null) {
				CloudBundleList [curActiveBundle].transform.parent = this.transform;
			} else {
				Debug.LogError ("Fatal Error: Current active cloud bundle references an empty value!");
			}
			
		}

		
	}

	public int getLocalBundle(string metaData)
	{
		
		
		string platformName = "Android";
		
		
		
		
		// OPTIMIZED STRING PROCESSING
		int androidIndex = metaData.IndexOf(platformName);
		int startIndexOfURL = androidIndex + platformName.Length + 1 + 26;
		int endIndexOfURL = metaData.IndexOf(";" , startIndexOfURL);
		int diffIndexOfURL = endIndexOfURL - startIndexOfURL;

		string url = "http://bundles.cdn.example/v_2_6/" + metaData.Substring(startIndexOfURL, diffIndexOfURL);
		
		url = url.Trim ();
		
		currentURL = url;
		
		Debug.Log ("get cloud bundle from: " + url + " for platform: " + platformName);
		
		int found = -1;
		for (int i = 0; i < CloudBundleList.Count; i++)
		{
			CloudBundle bundleComp = (CloudBundle)CloudBundleList[i].GetComponent(typeof(CloudBundle));   
			
			if (bundleComp != null)
			{
				if (bundleComp.getURL() == url)
				{
					Debug.Log("Found already downloaded bundle object!");
					found = i;
					break;
				}
			}
		}
		
		GameObject go = GameObject.Find("downloadContentButton");
		go.SendMessage("getLocalBundleIndex", found);
		
		
		return found;
		
	}
	
	public void loadLocalBundle(ArrayList parameters)
	{
		int bundleIndex = (int) parameters[0];
		Transform parent = (Transform) parameters[1];
		
		Debug.Log("local bundle index: " + bundleIndex);
		
		loadLocalBundle_intern(bundleIndex, parent);
	}
	
	private void loadLocalBundle_intern(int bundleIndex, Transform parent)
	{
				
		if (CloudBundleList == null)
		{
			Debug.LogError ("CLOUD BUNDLE LIST IS EMPTY!");
		}
		
		if (bundleIndex >= 0 && bundleIndex < CloudBundleList.Count)
		{
			
			CloudBundleList[bundleIndex].SetActive(true);
			CloudBundleList [bundleIndex].transform.parent = parent;
			
			// IF BUNDLE HAS ASYNC CHILD CONTENT LIKE A MMTSTREAM, SET PARENT
			LoadMMTFromWWW[] mmtScripts = CloudBundleList[bundleIndex].GetComponentsInChildren<LoadMMTFromWWW>();
            LoadVideoFromWWW[] videoScripts = CloudBundleList[bundleIndex].GetComponentsInChildren<LoadVideoFromWWW>();
			
            if (mmtScripts != null && mmtScripts.Length > 0)
            {
            for (int indexHandler2 = 0; indexHandler2 < mmtScripts.Length; indexHandler2++)
            {
                mmtScripts[indexHandler2].targetParent = parent;
            }
            }

            if (videoScripts != null && videoScripts.Length > 0)
            {
                for (int indexHandler2 = 0; indexHandler2 < videoScripts.Length; indexHandler2++)
                {
                    videoScripts[indexHandler2].targetParent = parent;
                }
            }
			
			curActiveBundle = bundleIndex;
			
			
			CloudRecoTrackableEventHandler crEvent= null;
			if(parent!=null){
				crEvent = parent.GetComponent<CloudRecoTrackableEventHandler>();
			}
			if(crEvent!=null){
				crEvent.OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status.TRACKED, Vuforia.TrackableBehaviour.Status.TRACKED);
			}

			
		}
		else
		{
			Debug.LogError("Error: Trying to load bundle, but index is out of range!");
		}
		
	}


    public void abortDownloadBundle(GameObject sender)
    {
        Debug.Log("---> MXFlAppAPI::abortDownloadBundle(GameObject sender) " + sender.name);

        if (!m_DownloadInProgress)
        {
            return;
        }

        
        stopDownloading = true;
        m_DownloadInProgress = false;
    }

	public void OnNewSearchResult(GameObject sender){
		
		markerFound = true;
		
		
		// SAVE CLOUD OBJECT AND SEND BACKGROUND TASK
		saveCloudObject(sender);

	}
	
	public void OnTrackingFound()
	{
		markerShow = true;
        markerFound = true;
		activeTracking = true;
		
		// BANNER FADE OUT
		TweenAlpha tweenAlpha = (TweenAlpha)alravikBanner.GetComponent(typeof(TweenAlpha));
        tweenAlpha.delay = 0f;
        tweenAlpha.Toggle();
		tweenAlpha.enabled = true;

		// TUTORIAL STATE
		tutorialPanel.fadeOutBanner = true;

		// INFO ICON FADE OUT
        tweenAlpha = (TweenAlpha)downloadMarker.GetComponent(typeof(TweenAlpha));
        tweenAlpha.delay = 0f;
        tweenAlpha.Toggle();
		tweenAlpha.enabled = true;

		// TUTORIAL STATE
		tutorialPanel.fadeOutDownload = true;

		foreach (Transform child in downloadMarker.gameObject.transform)
		{
			tweenAlpha = (TweenAlpha)child.gameObject.GetComponent(typeof(TweenAlpha));
			
			if( tweenAlpha != null ){
				tweenAlpha.enabled = true;
				tweenAlpha.Toggle();
				tweenAlpha.delay = 0f;
			}
		}

		// TUTORIAL INFO ICON FADE OUT
        tweenAlpha = (TweenAlpha)tutorialSymbol.GetComponent(typeof(TweenAlpha));
        tweenAlpha.delay = 0f;
        tweenAlpha.Toggle();
		tweenAlpha.enabled = true;

		// TUTORIAL STATE
		tutorialPanel.fadeOutTutorialSymbol = true;

	}

	public void OnTrackingLost()
	{
        Debug.Log("MXFlAppApi::OnTrackingLost " + this.name);

		markerShow = false;
        markerFound = false;

		if (activeTracking)
		{
			if (alravikBanner != null)
			{
				alravikBanner.active = true;
				// BANNER FADE IN
				TweenAlpha tweenAlpha = (TweenAlpha)alravikBanner.GetComponent(typeof(TweenAlpha));
        		tweenAlpha.delay = 0f;
				tweenAlpha.Toggle();
				tweenAlpha.enabled = true;
				
				// TUTORIAL STATE
				tutorialPanel.fadeOutBanner = false;
			}
			
			if (downloadMarker != null)
			{
				downloadMarker.active = true;
                // INFO ICON FADE IN
                TweenAlpha tweenAlpha = (TweenAlpha)downloadMarker.GetComponent(typeof(TweenAlpha));
                tweenAlpha.delay = 0f;
                tweenAlpha.Toggle();
				tweenAlpha.enabled = true;
				
				// TUTORIAL STATE
				tutorialPanel.fadeOutDownload = false;

				foreach (Transform child in downloadMarker.gameObject.transform)
				{
					tweenAlpha = (TweenAlpha)child.gameObject.GetComponent(typeof(TweenAlpha));
					
					if( tweenAlpha != null ){
					
						tweenAlpha.enabled = true;
						tweenAlpha.Toggle();
						tweenAlpha.delay = 0f;
					}

					
					
				}
			}
			
			if (tutorialSymbol != null)
			{
				tutorialSymbol.active = true;
                // INFO ICON FADE IN
                TweenAlpha tweenAlpha = (TweenAlpha)tutorialSymbol.GetComponent(typeof(TweenAlpha));
                tweenAlpha.delay = 0f;
                tweenAlpha.Toggle();
				tweenAlpha.enabled = true;
				
				// TUTORIAL STATE
				tutorialPanel.fadeOutTutorialSymbol = false;
			}
		}
		
		EnableWaitCircle(false);

		activeTracking = false;

	}


	// -------------------------------------------------------------------------------------------
	// ORIENTATION HANDLING
	// -------------------------------------------------------------------------------------------
	
	void OnOrientationChanged()
	{
        lastOrientation = orientation;
		orientation = Screen.orientation;

        _lastScreenW = _screenW;
        _lastScreenH = _screenH;
		
		#if UNITY_IOS || UNITY_ANDROID
        _screenW = Screen.width;
        _screenH = Screen.height;
		#else
		// ERROR IN UNITY RETURNS SWITCHED SIZE
		_screenW = Screen.height;
        _screenH = Screen.width;
		#endif

        if ((_screenW == _lastScreenW) || (_screenH == _lastScreenH))
        {
            updateScreenResolution = true;
        }
        else
        {
            updateScreenResolution = false;
        }
        
	}
	
	void FindWaitButton(){
		m_WaitButton = GameObject.Find("waitForDownloading");
		m_WaitCircle = (AnimateWaitCircle)(GameObject.Find("waitCircle").GetComponent(typeof(AnimateWaitCircle)));
	}
	
	void EnableWaitCircle(bool enable){
		if(m_WaitButton == null || m_WaitCircle == null){
			return;
		}
		
		MeshRenderer mr;
		
		mr = (MeshRenderer) m_WaitButton.GetComponent(typeof(MeshRenderer));
		
		if(mr != null){
			mr.enabled = enable;
		}
		
		// CHECK CHILDS
		foreach(Transform child in m_WaitButton.transform){
			mr = (MeshRenderer) child.gameObject.GetComponent(typeof(MeshRenderer));
			
			if(mr!=null){
				mr.enabled = enable;
			}
			
			if(child.name == "waitCircle"){
				m_WaitCircle.enabled = enable;
			}
		}
		
	}
}
