/*
 * Gets a video file for a tracked marker and passes its path to a VideoPlaybackBehaviour. Once the
 * bundle is reported downloaded and the marker is tracked, Update calls checkVideos to look for
 * the file among the packaged Android assets or in persistent storage. If neither holds it,
 * checkVideos allows a download, and Update starts the Download coroutine, which fetches url/file
 * with WWW and saves it. activateVideo then sets the playback path, reparents parentObject and
 * shows the meshes. Flags such as load_video, videoReady, allowDownload and load_error carry this
 * state between frames.
 */
using UnityEngine;
using System.Collections;

public class LoadVideoFromWWW : MonoBehaviour
{
	public string url;
	public string file;
	public bool delete;
	public GameObject video;
	
	[HideInInspector]
	public Transform targetParent;
	[HideInInspector]
	public Vector3 targetScale;
	[HideInInspector]
	public Quaternion targetRot;
	[HideInInspector]
	public Vector3 targetPos;
	
	public bool useTex = true;
	public Texture keyframeTex;
	
	public bool useAudio;
	public string aFile;
	
	private bool 	load;
	/// <summary>
	/// raw and doc record where checkLocalVideo found the video, packaged or in persistent storage;
	/// del marks that the found copy is to be replaced by a new download.
	/// </summary>
	private bool  	del;
	private bool 	raw;
	private bool 	doc;
	private float 	prog;

	private float 	progA_old;
	private float 	progV_old;
	private float 	progA;
	private float 	progV;
	private string 	prozA;
	private string 	prozV;
	private float 	wertA;
	private float 	wertV;

	/// <summary>
	/// Paths built by checkLocalVideo: the download URL, the persistent-storage path, the
	/// streaming-assets path, and localFile, the path a download is written to.
	/// </summary>
	private string remoteFile;
	private string localFile;
	private string rawFile;
	private string docFile;
	private string videoFile;
	
	private bool 	delA;
	private bool 	rawA;
	private bool 	docA;
	
	private string remoteAFile;
	private string localAFile;
	private string rawAFile;
	private string docAFile;
	private string audioFile;
	private bool 	m_DownloadInProgress = false;
	
	private VideoPlaybackBehaviour videoPB;
	private bool 	videoReady = false;
	
	private string clipname;
	private bool 	load_video;
	private bool 	load_error = false;
	
	private bool 	allowDownload;
	public bool 	bundleDownloaded = false;
	public float 	maxPauseTime = 1f;
	
	public GameObject parentObject;					// the game object containing the marker object and all 3DFLapp contents
	private GameObject waitButton;
	private AnimateWaitCircle waitCircle;
	public bool markerFound;
	
	private bool deleteOnStartup;
	private float curPauseTime;
	
	private MeshRenderer mr;

	#region UNITY_MONOBEHAVIOUR_METHODS
	
	void Awake()
	{
		// This is the playback behaviour that activateVideo configures and enables and
		// OnMarkerLost disables.
		videoPB = video.GetComponent<VideoPlaybackBehaviour>();
		// Starting true lets Update check and download before the first marker event arrives.
		markerFound = true;
		
		// deleteOnStartup makes the delete option apply once: Download clears it once the new copy
		// is saved.
		if (delete == true)
		{
			deleteOnStartup = true;
		}
		
		curPauseTime = 0f;
	}
	
	// Use this for initialization
	void Start()
	{
		//	Do not show load symbol in the beginning.
		//	This is because we can not detect what the current booting state the device is in.
		
		mr = (MeshRenderer)this.gameObject.GetComponent( typeof( MeshRenderer ) );
		if(mr != null)
		{
			mr.enabled = false;
		}
		
		// Only direct children are hidden; deeper descendants keep their renderers.
		foreach(Transform child in this.gameObject.transform)
		{
			mr = (MeshRenderer)child.gameObject.GetComponent( typeof( MeshRenderer ) );
			if(mr != null)
			{
				mr.enabled = false;
			}
		}
		
		//	Get access to the wait for downloading button and the wait circle
		waitButton = GameObject.Find("waitForDownloading");
		waitCircle = (AnimateWaitCircle) GameObject.Find("waitCircle").GetComponent(typeof(AnimateWaitCircle));
		if(waitCircle == null)
		{
			Debug.LogError("Error: Can't find wait circle!");
		}		
		if(waitButton == null)
		{
			Debug.LogError("Error: Can't find wait for downloading button!");
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// if no local version was found allow to start download
		if(bundleDownloaded && !allowDownload && !load_video && markerFound && !videoReady && !load_error)
		{
			// Runs once per attempt: afterwards either videoReady or allowDownload is set, and
			// each of them ends this condition; load_error keeps a failed download from being
			// retried every frame.
			checkVideos();
		}
		
		if(bundleDownloaded && allowDownload)
		{	
			// only start download if marker has been tracked
			if(!load_video && markerFound)
			{
				if(!videoReady)
				{
					load = true;
				}
				
				progV = 0.0f; progA = 0.0f;
				if(!videoReady)
				{
					// Set before starting the coroutine so later frames do not start a second
					// download; Download clears it when it ends.
					load_video = true;
					StartCoroutine(Download());
				}
			}
		}
	}
	
	#endregion // UNITY_MONOBEHAVIOUR_METHODS

	public void OnMarkerFound()
	{
		Debug.Log("--> LoadVideoFromWWW:OnMarkerFound 0");
		
		// Set first, so a video that became ready while the marker was lost is shown now.
		markerFound = true;
		
		// After a failed download the check is skipped until OnMarkerLost clears load_error.
		if(bundleDownloaded && !load_error)
		{
			checkVideos();
		}
		
		curPauseTime = 0;
		
		Debug.Log("--> LoadVideoFromWWW:OnMarkerFound 1");
		Debug.Log("--> LoadVideoFromWWW:OnMarkerFound:DownloadProgress " + m_DownloadInProgress.ToString());
		
		// OnMarkerLost hid the wait circle, so a download still running shows it again when
		// tracking resumes.
		if(m_DownloadInProgress)
		{
			enableWaitCircle(true);
		}
	}
	
	public void OnMarkerLost()
	{
		Debug.Log("--> LoadVideoFromWWW:OnMarkerLost");
		
		markerFound = false;
		// Clearing load_error lets the next tracked frame check and download again after a
		// failure.
		load_error = false;
		
		if(videoPB != null)
		{
			videoPB.enabled = false;
		}
		
		if(waitButton == null)
		{
			findWaitButton();
		}
		enableWaitCircle(false);
	}

	public void OnBundleDownloaded()
	{
		// Nothing is checked or downloaded until this has been called.
		bundleDownloaded = true;
	}
	
	/////////////////////////////////////////////////////////

	void checkLocalVideo()
	{
		remoteFile = url + "/" + file;
		// docFile lies in writable persistent storage and rawFile among the streaming assets; the
		// APK check below uses the bare file name.
		docFile = System.IO.Path.Combine(Application.persistentDataPath, file);
		rawFile = System.IO.Path.Combine(Application.streamingAssetsPath, file);
		
		long offset;
		long length;

		bool exist = checkFileInAPK(file, out offset, out length);
				
		// With delete, the copy that the startup download put in the cache is used in place of a
		// packaged video.
		if(exist && (!delete || deleteOnStartup))
		{
			if(delete && deleteOnStartup)
			{
				del = true;
				localFile = docFile;
			}
			else
			{
				del = false;
				localFile = rawFile;
			}
			
			raw = true;
			doc = false;
		}
		else if(System.IO.File.Exists(docFile))
		{
			if(delete && deleteOnStartup)
			{
				del = true;
			}
			else
			{
				del = false;
			}
			
			localFile = docFile;
			doc = true;
			raw = false;
		}
		else
		{
			// Nothing found, so a download will be written to docFile.
			del = false;
			localFile = docFile;
			raw = false;
			doc = false;
		}
		
		// Example: with delete set and deleteOnStartup still true, a saved copy in persistent
		// storage is deleted and both flags are cleared, so checkVideos allows a fresh download.
		// After that download succeeds, deleteOnStartup is false and the new copy is used. A
		// packaged file is never deleted, only passed over.
		if(delete && del && deleteOnStartup)
		{
			if(doc == true)
			{
				System.IO.File.Delete(localFile);
			}
			raw = false;
			doc = false;
		}
	}

	/// <summary>
	/// Returns false, with offset and length set to 0, when the asset cannot be opened.
	/// </summary>
	public bool checkFileInAPK(string fileName, out long offset, out long length)
	{
		// Asks the current activity's Android AssetManager to open the asset with openFd, which
		// succeeds only for assets stored uncompressed, and reports their start offset and length.
		using(AndroidJavaClass unity = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ))
		{
			using(AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
			{	
				using(AndroidJavaObject assets = currentActivity.Call<AndroidJavaObject>("getAssets"))
				{
					try
					{
						using(AndroidJavaObject fd = assets.Call<AndroidJavaObject>("openFd", fileName))
						{
							// A Java exception still pending after the call counts as not found;
							// it is printed and cleared so later JNI calls are not affected.
							if(AndroidJNI.ExceptionOccurred() != System.IntPtr.Zero)
							{
								AndroidJNI.ExceptionDescribe();
								AndroidJNI.ExceptionClear();
								
								offset = 0; length = 0;
								return false;
							}
							
							offset = fd.Call<long>("getStartOffset");
							length = fd.Call<long>("getLength");
							return true;
						}
					}
					catch 
					{
						// A failure raised as a managed exception is handled the same way.
						AndroidJNI.ExceptionDescribe();
						AndroidJNI.ExceptionClear();
								
						offset = 0; length = 0;
						return false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Resets both flags, then either activates a local copy at once or sets allowDownload so that
	/// Update starts Download on a later frame.
	/// </summary>
	void checkVideos()
	{
		videoReady = false;
		allowDownload = false;
		
		checkLocalVideo();
		if(raw == true || doc == true)
		{
			videoReady = true;
			load = false;
			activateVideo();
		}
		else
		{
			allowDownload = true;
		}
	}


	#region COROUTINES
	
	IEnumerator Download()
	{
		Debug.Log("-->LoadVideoFromWWW:Download 0");
		
		bool cancel = false;
		m_DownloadInProgress = true;
		
		// Repeats the local check; when a copy is found, no request is made and the video is
		// simply marked ready.
		checkLocalVideo();
		load_error = false;
		
		if(raw == false && doc == false)
		{
			WWW www = new WWW(remoteFile);
			enableWaitCircle(true);
			
			float starttime = 0;
			float waittime  = 0;
			// Stall limits: the request is cancelled after 20 seconds with zero progress, or after
			// 10 seconds with progress unchanged once it has started, such as staying at 0.4 for
			// 10 seconds.
			float limit = 10f;
			
			progV_old = 0.0f;
			while(!www.isDone && !cancel)
			{
				progV = www.progress;
				if(progV == 0.0f)	// no connection
				{
					prozV = "Initialize Download";
					
					// A starttime of 0 means no stall is being timed, so the first stalled frame
					// records the time.
					if(starttime == 0)
					{
						starttime = Time.time;
					}
					waittime = Time.time - starttime;
					
					if(waittime > (2*limit))
					{
						cancel = true;
					}
				}
				else
				{
					if(progV == progV_old)
					{
						if(starttime == 0)
						{
							starttime = Time.time;
						}
						waittime = Time.time - starttime;
						
						if(waittime > limit)
						{
							cancel = true;
						}
					}
					else
					{
						// reload
						starttime = 0;
						waittime = 0;
					}
					
					progV_old = progV;
				}
				
				// Waits one frame between polls.
				yield return null;
			}
			
			progV = www.progress;
			// A cancelled request is not done, so it is handled as an error too.
			if(!string.IsNullOrEmpty(www.error) || !www.isDone)
			{
				load_error = true;
				allowDownload = false;
				videoReady = false;
			}
			else
			{
				// save data
				System.IO.File.WriteAllBytes(localFile, www.bytes);
				
				// check new stored data
				if(System.IO.File.Exists(localFile))
				{
					videoReady = true;
					// Clearing deleteOnStartup makes later checks keep this new copy instead of
					// deleting it again.
					deleteOnStartup = false;
				}
				else
				{
					load_error = true;
					allowDownload = false;
					videoReady = false;
				}
			}
			www.Dispose();
		}
		else
		{
			videoReady = true;
		}
		
		load = false;
		load_video = false;
		m_DownloadInProgress = false;
		
		// A cancelled download skips activation, while an error without cancelling still calls
		// activateVideo, which does nothing while videoReady is false.
		if(!cancel)
		{
			activateVideo();
		}
		
		Debug.Log("-->LoadVideoFromWWW:Download 1");
	}

	#endregion // COROUTINES

	/// <summary>
	/// Acts only when videoReady is set: it points the playback behaviour at the file, reparents
	/// parentObject, hides the wait circle, shows the meshes if the marker is tracked and enables
	/// playback.
	/// </summary>
	private void activateVideo()
	{
		if(videoReady == true)
		{
			if(videoPB != null)
			{
				if(keyframeTex != null)
				{
					videoPB.KeyframeTexture = keyframeTex;
				}
				
				// A packaged video is passed by its bare file name, a saved one by its full
				// persistent-storage path.
				if(raw == true)
				{
					videoFile = file;
				}
				else
				{
					videoFile = docFile;
				}
				videoPB.m_path = videoFile;
				
				// The target transform is applied only while parentObject is not yet under
				// targetParent, so it is set once.
				if(parentObject.transform.parent != targetParent)
				{
					parentObject.transform.parent = targetParent;
					parentObject.transform.localScale = targetScale;
					parentObject.transform.localRotation = targetRot;
					parentObject.transform.localPosition = targetPos;
				}
			}
			
			allowDownload = false;
			
			mr = null;
			
			// switch of wait button
			if(waitButton == null)
			{
				findWaitButton();
			}
			enableWaitCircle(false);
			
			// With the marker lost the meshes stay hidden until a later activateVideo call finds
			// markerFound set.
			if(markerFound)
			{
				mr = (MeshRenderer)this.gameObject.GetComponent( typeof( MeshRenderer ) );
				if(mr != null)
				{
					mr.enabled = true;
				}
			
				foreach(Transform child in this.gameObject.transform)
				{
					mr = (MeshRenderer)child.gameObject.GetComponent( typeof( MeshRenderer ) );
					if(mr != null)
					{
						mr.enabled = true;
					}
				}
			}
			
			if(videoPB != null)
			{
				videoPB.enabled = true;
			}
		}
	}

	/// <summary>
	/// Looks both objects up again by name, for when waitButton was not found earlier.
	/// </summary>
	private void findWaitButton()
	{
		//	Get access to the wait for downloading button and the wait circle
		waitButton = GameObject.Find("waitForDownloading");
		if(waitButton == null)
		{
			Debug.LogError("Error: Can't find wait for downloading button!");
		}
		waitCircle = (AnimateWaitCircle) GameObject.Find("waitCircle").GetComponent(typeof(AnimateWaitCircle));
		if(waitCircle == null)
		{
			Debug.LogError("Error: Can't find wait circle!");
		}	
	}

	/// <summary>
	/// Switches the renderers of waitButton and its direct children; without waitButton it only
	/// logs.
	/// </summary>
	private void enableWaitCircle(bool enable)
	{
		Debug.Log("LoadVideoFromWWW::enableWaitCircle " + enable);
		
		if(waitButton == null)
		{
			Debug.Log("Error: null reference exception. waitButton == null");
			return;
		}
		
		mr = (MeshRenderer)waitButton.GetComponent( typeof( MeshRenderer ) );
		if(mr != null)
		{
			mr.enabled = enable;
		}
		
		foreach(Transform child in waitButton.transform)
		{
			mr = (MeshRenderer)child.gameObject.GetComponent( typeof( MeshRenderer ) );
			if(mr != null)
			{
				mr.enabled = enable;
			}
			
			// The AnimateWaitCircle found at lookup is switched only when a direct child carries
			// that name.
			if(child.name == "waitCircle")
			{
				waitCircle.enabled = enable;
			}
		}
	}
}
