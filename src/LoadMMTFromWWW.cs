/*
 * Gets a video for a MobileMovieTexture, and optionally an audio clip, ready to play on a
 * marker-tracked object. It uses a copy packaged in the Android app's assets, a cached copy under
 * persistentDataPath, or a WWW download from url. Outside calls to OnBundleDownloaded,
 * OnMarkerFound and OnMarkerLost drive it. Update then runs checkVideos, which either activates
 * playback from local files or sets allowDownload, so that the Download and DownloadAudio
 * coroutines start. The coroutines share progress, ready and error flags, cache the downloaded
 * bytes, and call activateVideo, which plays only once both videoReady and audioReady are set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Sits on the object that carries the MobileMovieTexture and an optional AudioSource. Renderers on
/// that object and its direct children stay hidden until activateVideo shows them.
/// </summary>
public class LoadMMTFromWWW: MonoBehaviour
{
	/// <summary>
	/// The remote address is url + "/" + file. The same file name is looked up in the Android
	/// assets and under persistentDataPath.
	/// </summary>
	public string url;
	public string file;
	/// <summary>
	/// Read once in Awake to arm deleteOnStartup and deleteAOnStartup. The first check after
	/// startup then discards the cached copy and fetches a new one.
	/// </summary>
	public bool delete=false;
	[HideInInspector]
	public Transform targetParent = null;
	[HideInInspector]
	public Vector3 targetScale;
	[HideInInspector]
	public Quaternion targetRot;
	[HideInInspector]
	public Vector3 targetPos = Vector3.zero;
	
	public Texture keyframeTex=null;
	public bool useAudio=false;
	public string aFile;
	/// <summary>
	/// Seconds a paused movie may stay paused before Update stops both video and audio.
	/// </summary>
	public float maxPauseTime = 1.0f;
	public bool useTex = true;
	
	private bool 	load=false;
	/// <summary>
	/// Set by checkLocalVideo: raw means the file is packaged, doc means a cached copy exists, del
	/// means this startup replaces the copy with a download.
	/// </summary>
	private bool 	del=false;
	private bool 	raw=false;
	private bool 	doc=false;
	private float prog=0f;
	private float progA_old=0f;
	private float progV_old=0f;

	private float 	progA=0f;
	private float 	progV=0f;
	private string 	prozA;
	private string 	prozV;
	private float 	wertA=0f;
	private float 	wertV=0f;
	
	private string remoteFile;
	private string localFile;
	private string rawFile;
	private string docFile;
	private string videoFile;
	
	/// <summary>
	/// Audio counterparts of del, raw and doc, set by checkLocalAudio.
	/// </summary>
	private bool 	delA=false;
	private bool 	rawA=false;
	private bool 	docA=false;
	private string remoteAFile;
	private string localAFile;
	private string rawAFile;
	private string docAFile;
	private string audioFile;
	
	private MMT.MobileMovieTexture movieMT;
	private AudioSource audioS;
	private AudioClip audioC;
	private bool audioReady=false;
	private bool videoReady=false;
	private string clipname;
	
	/// <summary>
	/// Mark a running Download or DownloadAudio coroutine, so Update does not start a second one
	/// while it runs.
	/// </summary>
	private bool load_video = false;
	private bool load_audio = false;
	/// <summary>
	/// Once set, it stops Update and OnMarkerFound from re-checking and playing; only OnMarkerLost
	/// clears it again.
	/// </summary>
	private bool load_error = false;
	
	/// <summary>
	/// Cover the whole coroutine, so OnMarkerFound can show the wait circle while a download is
	/// still running.
	/// </summary>
	private bool m_DownloadVideoInProgress = false;
	private bool m_DownloadAudioInProgress = false;
	
	/// <summary>
	/// Set by checkVideos when a file is missing; Update's second branch starts the downloads only
	/// while it is true.
	/// </summary>
	private bool allowDownload=false;
	/// <summary>
	/// Public, so it can be set either by OnBundleDownloaded or directly. Update does nothing until
	/// it is true.
	/// </summary>
	public bool bundleDownloaded = false;
	
	public GameObject parentObject;
	
	private GameObject waitButton;
	private AnimateWaitCircle waitCircle;
	private	bool markerFound;
	private bool deleteOnStartup = false;
	private bool deleteAOnStartup = false;
	
	/// <summary>
	/// Seconds the movie has spent paused in a row, counted in Update.
	/// </summary>
	private float curPauseTime;
	
	/// <summary>
	/// Scratch reference that is reused by every loop that toggles renderers.
	/// </summary>
	private MeshRenderer mr;
	
	
	void Awake()
	{
		// The movie texture stays disabled until activateVideo gives it a path.
		movieMT = this.GetComponent<MMT.MobileMovieTexture>();
		
		if (movieMT != null) {
			movieMT.enabled=false;
		}
		
		audioS = this.GetComponent<AudioSource> ();
		if(audioS != null)
		{
			// An AudioSource that already has a clip is dropped here, so this component neither
			// loads nor plays audio for it, and checkVideos treats the audio as ready.
			if(audioS.clip!=null)
			{
				clipname=audioS.clip.name;
				audioS = null;
			}
			else
			{
				clipname=string.Empty;
			}
		}
		
		// Starts true, so a download can begin before the first marker event arrives.
		markerFound = true;
		
		if (delete) {
			deleteOnStartup = true;
			deleteAOnStartup = true;
		}
		
		curPauseTime = 0.0f;
	}

	void Start ()
	{
		// Hides the object's own renderer and those of its direct children; activateVideo shows
		// them again once both media are ready.
		mr=(MeshRenderer)this.gameObject.GetComponent(typeof(MeshRenderer));
		if(mr!=null){
			mr.enabled=false;
		}
		
		// in all children with renderer
		foreach(Transform g in this.gameObject.transform){
			mr=(MeshRenderer)g.gameObject.GetComponent(typeof(MeshRenderer));
			if(mr!=null){
				mr.enabled=false;
			}
		}
	}

	void Update ()
	{
		
		// After the bundle is in and before any download is requested, checkVideos is retried each
		// frame while something is not ready. When it sets allowDownload, the branch below fires
		// in the same frame.
		if (bundleDownloaded == true && allowDownload == false && load_video == false) {
			
			if (markerFound == true) {
				if (videoReady == false || audioReady == false) {
					if (load_error == false) {
						checkVideos ();
					}
				}
			}
		} 
		
		// load_video and load_audio are set before each StartCoroutine, so a download already
		// running is not started again on later frames.
		if (bundleDownloaded == true && allowDownload == true && load_video == false && load_audio == false) { // allow new Instance
			
			if (markerFound == true) {
				if (videoReady == false || audioReady == false) {
					load = true;
				}
				
				progV = 0f;
				progA = 0f;
				
				if (videoReady == false) {		// Video
					load_video = true;
					StartCoroutine (Download ());
				}
				
				if (useAudio == true) {			// Audio
					if(audioS != null)
					{
						if (audioReady == false) {
							load_audio = true;
							StartCoroutine (DownloadAudio ());
						}
					}
				}
			}
		} 
		
		// The movie is stopped, not resumed, once the pause has lasted maxPauseTime. For example,
		// with 1.0 s at 60 fps this happens after about 60 paused frames.
		if (movieMT != null && movieMT.Pause == true) { // wait if movie pause
			
			curPauseTime += Time.deltaTime;
			
			// The timer is reset in OnMarkerFound and after each stop, so every pause gets the full
			// maxPauseTime.
			if (curPauseTime >= maxPauseTime) { // if to much time
				curPauseTime = 0.0f;
				movieMT.Pause = false;
				movieMT.Stop ();
				
				if (audioS != null) {
					audioS.Stop ();
				}
				Debug.Log("STOP VIDEO PLAY");
				Debug.Log("STOP AUDIO PLAY");
			}
		}
		
	}
	
	public void OnMarkerFound ()
	{
		// Re-checks the files on each sighting so playback can start from files that are already
		// local.
		if (bundleDownloaded == true && load_error == false) {
			checkVideos ();	
		}
		
		if (videoReady == false || audioReady == false || load_error == true) { // if video not playable
			movieMT.enabled = false;                                            // disable
		}
		
		markerFound = true;
		
		// Playback is skipped after a failed load until OnMarkerLost clears load_error.
		if (load_error == false) {
			if (movieMT != null) {
				movieMT.Play ();
			}
			
			if (audioS != null) {
				audioS.Play ();
			}
		}
		
		curPauseTime = 0.0f;
		
		// The wait circle only appears if findWaitButton has already found the button;
		// enableWaitCircle returns early otherwise.
		if (m_DownloadAudioInProgress == true || m_DownloadVideoInProgress == true)
		{
			enableWaitCircle(true);
		}
	}
	
	public void OnMarkerLost ()
	{
		if (load_error == false) {
			if (movieMT != null) {
				movieMT.Stop ();
				
			}
			
			if (audioS != null) {
				audioS.Stop ();
			}
		}
		
		// A lost marker also makes the running Download loop cancel. Clearing load_error lets the
		// next sighting try again.
		markerFound = false;
		load_error = false;
		
		if (waitButton == null) {
			findWaitButton();
		}
		enableWaitCircle(false);
	}
	
	public void OnBundleDownloaded ()
	{
		bundleDownloaded = true;
	}	
	
	void checkLocalVideo ()
	{
		Debug.Log("CHECK LOCAL VIDEO");
		// Builds the remote URL and both local candidates before picking one. localFile ends up as
		// the path that activateVideo hands to the movie texture.
		remoteFile = url+"/"+file;
		
		docFile = Path.Combine (Application.persistentDataPath, file);
		rawFile = Path.Combine (Application.streamingAssetsPath, file);
		
		long offset, length;
		
		// Only the true or false result is used here; the offset and length are ignored.
		bool fileExists = checkFileInAPK(file, out offset, out length);
		
		// With delete, the copy that the startup download put in the cache is used in place of a
		// packaged file.
		if (fileExists && (delete == false || deleteOnStartup == true)) { // use rawfile
			Debug.Log("VIDEO RAWFILE EXISTS");
			if (delete == true && deleteOnStartup == true) {
				del = true;
				localFile = docFile;
			}
			else {
				del = false;
				localFile = rawFile;
			}
			raw=true;
			doc=false;
		}
		else if (System.IO.File.Exists(docFile)) { // use docfile
			Debug.Log("VIDEO DOCFILE EXISTS");
			if (delete == true && deleteOnStartup == true) {
				del = true;
			}
			else {
				del = false;
			}
			localFile = docFile;
			doc = true;
			raw=false;
		}
		else { // no file (download needed)
			Debug.Log("VIDEO DOWNLOAD NEEDED");
			del=false;
			localFile=docFile;
			raw=false;
			doc=false;
		}
		
		// Only a cached copy is deleted; a packaged file cannot be, so clearing raw and doc is
		// what forces the download.
		if (delete == true && del == true && deleteOnStartup == true) { // delete File 
			if (doc == true) {
				System.IO.File.Delete(localFile);
			}
			
			raw = false;
			doc = false;	
			// deleteOnStartup is cleared once the new copy is downloaded, so the check that
			// Download runs again still asks for it.
			
			Debug.Log("vDEL: "+localFile);	
			Debug.Log("VIDEO DOWNLOAD NEEDED");
		}
		
		Debug.Log("vREMOTE: "+remoteFile);
		Debug.Log("vDATA: "+Application.dataPath);
		Debug.Log("vDOC: "+docFile);
		Debug.Log("vRAW: "+rawFile);
		Debug.Log("vLOCAL: "+localFile);

	}
	
	void checkLocalAudio ()
	{
		Debug.Log("CHECK LOCAL AUDIO");
	
		if(useAudio==true)
		{
			remoteAFile = url+"/"+aFile;
			
			// Unlike the video check, the packaged branch below does not depend on delete. Once
			// deleteAOnStartup is cleared, a packaged clip is loaded from rawAFile again.
			docAFile = Application.persistentDataPath+"/"+aFile;
			rawAFile = Application.streamingAssetsPath+"/"+aFile;
			
			long offset, length;
			
			bool fileExists = checkFileInAPK(aFile, out offset, out length);
			
			if (fileExists) { // use rawfile
				Debug.Log("AUDIO RAWFILE EXISTS");
				if (delete == true && deleteAOnStartup == true) {
					delA = true;
					localAFile = docAFile;
				}
				else {
					delA = false;
					localAFile = rawAFile;
				}
				rawA=true;
				docA=false;
			}
			else if (System.IO.File.Exists(docAFile)) { // use docfile
				Debug.Log("AUDIO DOCFILE EXISTS");
				if (delete == true && deleteAOnStartup == true) {
					delA = true;
				}
				else {
					delA = false;
				}
				localAFile = docAFile;
				docA = true;
				rawA=false;
			}
			else { // no file (download needed)
				Debug.Log("AUDIO DOWNLOAD NEEDED");
				delA=false;
				localAFile=docAFile;
				rawA=false;
				docA=false;
			}
			
			Debug.Log("aREMOTE: "+remoteAFile);
			Debug.Log("aDOC: "+docAFile);
			Debug.Log("aRAW: "+rawAFile);
			Debug.Log("aLOCAL: "+localAFile);
			
			if (delete == true && delA == true && deleteAOnStartup == true) { // delete only if not loaded before
				// Also a cached copy of a packaged file, so that DownloadAudio fetches a new one.
				if (System.IO.File.Exists(localAFile)) {
					System.IO.File.Delete(localAFile);
				}
				
				// Clearing audioC makes checkVideos and DownloadAudio load the clip afresh rather
				// than reuse the old one.
				audioC = null;
				rawA = false;
				docA = false;	
				
				Debug.Log("aDEL: "+localAFile);
				Debug.Log("AUDIO DOWNLOAD NEEDED");
			}
		}
	}
	
	
	/// <summary>
	/// Asks the Android AssetManager through JNI to open the file with openFd. It returns true with
	/// the asset's offset and length inside the package. It returns false with both set to zero
	/// when the Java call fails, whether the failure shows up as a pending JNI exception or as a
	/// managed exception.
	/// </summary>
	public bool checkFileInAPK (string fileName, out long offset, out long length)
	{
		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = 
			       unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject assets = 
				       currentActivity.Call<AndroidJavaObject>("getAssets")) 
				{
					try 
					{
						using (AndroidJavaObject fileStream = 
						       assets.Call<AndroidJavaObject>("openFd", fileName))
						{
							if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
							{
								AndroidJNI.ExceptionDescribe();
								AndroidJNI.ExceptionClear();
								offset=0;
								length=0;
								return false;
							}
							else
							{
								// if we get this far, the file was opened ok
								offset = fileStream.Call<long>("getStartOffset");
								length = fileStream.Call<long>("getLength");
								return true;
							}
						}
					}
					catch
					{
						AndroidJNI.ExceptionDescribe();
						AndroidJNI.ExceptionClear();
						offset=0;
						length=0;
						return false;
					}
				}
			}
		}
	}	
	void checkVideos ()
	{
		Debug.Log("CHECK AUDIO / VIDEO");
	
		// All flags are reset first, so each call decides readiness only from the current files
		// and the loaded clip.
		audioReady = false;
		videoReady = false;
		allowDownload = false;
		
		if (useAudio == true) {
			checkLocalVideo();	// retrieves Video File Names and handles Cache and Delete
			if (raw == true || doc == true) {
				videoReady = true;
				Debug.Log("VIDEO EXISTS ALREADY: "+localFile);
			}
			
			if (audioS != null) {
				checkLocalAudio();	// retrieves Audio File Names and handles Cache and Delete
				if (rawA == true || docA == true) {
					// A local audio file counts as ready only after it has been decoded into
					// audioC. If the file exists but is not loaded yet, DownloadAudio is started
					// to read it from disk.
					if (audioC != null) {
						audioReady = true;
						Debug.Log("AUDIO EXISTS ALREADY: "+localAFile);
					}
				}
				if ((rawA == true || docA == true) && audioC == null) {
					load=true;
					load_audio = true;
					progV=0f;
					progA=0f;
					StartCoroutine(DownloadAudio ());
				}
			}
			else {
				audioReady = true;
				Debug.Log("AUDIO EXISTS ALREADY: "+localAFile);
			}
			
			if (audioReady==true && videoReady ==true) {
				load = false;
				activateVideo ();
			}
			else { // request download
				// When something is still missing, allowDownload hands the work to Update's second
				// branch.
				load = true;
				allowDownload = true;
			}
		}
		else {
			audioReady = true;
			
			checkLocalVideo();	// retrieves Video File Names and handles Cache and Delete
			if (raw == true || doc == true) {
				videoReady = true;
				Debug.Log("VIDEO EXISTS ALREADY: "+localFile);
				load = false;
				activateVideo ();
			}
			else { // request download
				allowDownload = true;
			}
		}
	}
	
	IEnumerator DownloadAudio ()
	{
		m_DownloadAudioInProgress = true;
		
		bool cancel = false;
		
		Debug.Log("CHECK STREAM "+load_audio+" | "+raw+" | "+doc);
		
		// Runs the check again, because startup deletion may have removed the file since
		// checkVideos ran.
		checkLocalAudio(); // sets rawA docA localAFile
		
		load_error = false;
		
		if(audioC==null) {
			string url_file = null;
			if(File.Exists(localAFile)) {
				url_file = "file://" + localAFile;
			}
			else if(rawA == true) {
				// Inside the Android package: streamingAssetsPath is already a URL.
				url_file = localAFile;
			}
			else {
				url_file = remoteAFile;
			}
			Debug.Log("START AUDIO DOWNLOAD "+url_file+" | "+progV+" | "+progA);
	
			WWW www = new WWW(url_file);
			float starttime=0;
			float waittime=0;
			// The load is cancelled after 2 * limit = 20 s with no progress at all, or after 10 s
			// with progress unchanged. For example, a download stuck at 0.3 for more than 10 s is
			// abandoned. Unlike Download, this loop does not watch markerFound.
			float limit=10f;
			progA_old=0f;
			while(www.isDone==false && cancel==false)
			{	
				progA = www.progress;
				
				// While the video also loads, the two are shown as one mean percentage. For
				// example, progA 0.4 and progV 0.8 give Round(1.2 * 100 / 2) = 60.
				if(progV>0f || load_video==true)
				{
					wertA=Mathf.Round((progA+progV)*100f/2f);
				}
				else
				{
					wertA=Mathf.Round(progA*100f);
				}
				
				if(progA==0f) // no response
				{
					prozA="Initialize Download";
					
					if(starttime==0)
					{
						starttime=Time.time;
					}
					
					waittime=Time.time-starttime;
					
					if(waittime > (2*limit))
					{
						cancel=true;
					}
				}
				else
				{
					if(progV>0f || load_video==true)
					{
						prozA="Download Video:\n"+wertA.ToString()+" %";
					}
					else
					{
						prozA="Stream Audio:\n"+wertA.ToString()+" %";
					}
					
					if(progA==progA_old) // no progress
					{
						if(starttime==0)
						{
							starttime=Time.time;
						}
						
						waittime=Time.time-starttime;
						
						if(waittime > limit)
						{
							cancel=true;
						}
						
					}
					else
					{
						starttime=0;
						waittime=0;
					}
					
					progA_old=progA;

				}
				
				yield return null;
			}

			progA = www.progress;
			
			if(progV>0f || load_video==true)
			{
				wertA=Mathf.Round((progA+progV)*100f/2f);
			}
			else
			{
				wertA=Mathf.Round(progA*100f);
			}

			if(progV>0f || load_video==true)
			{
				prozA="Download Video:\n"+wertA.ToString()+" %";
			}
			else
			{
				prozA="Stream Audio:\n"+wertA.ToString()+" %";
			}
			
			// A load that was cancelled leaves isDone false, so it takes this path just like a
			// load that returned an error.
			if ((!string.IsNullOrEmpty(www.error) == true || www.isDone == false))
			{
				
				if(cancel==false)
				{
					Debug.Log ("STREAM ERROR: "+www.error+" | "+www.progress);
				}
				
				if(cancel==true)
				{
					Debug.Log("STREAM DOWNLOAD ABORTED!");
				}
				
				load_error = true;
				allowDownload = false;
				
				videoReady=false;
				audioReady=false;
				
				if (waitButton == null) {
					findWaitButton();
				}
				enableWaitCircle(false);
			}
			else
			{
				Debug.Log("STREAM READY "+progV+" | "+progA);
				// The raw bytes are cached before decoding, so the next run finds the file even if
				// decoding fails. A packaged file is not written.
				if(rawA == false) {
					System.IO.File.WriteAllBytes(localAFile, www.bytes);
				}
				
				// Decodes the clip as a 2D clip rather than a streamed one.
				audioC = www.GetAudioClip (false, false);
				if(audioC!=null) 
				{
					audioC.name = aFile;
					
					audioReady = true;
					// Once the copy has loaded, later checks keep the cached file instead of
					// deleting it again.
					deleteAOnStartup = false;
					Debug.Log("STREAM SAVED: "+audioC.name);
				}
				else{					
					load_error = true;
					allowDownload = false;
					
					videoReady=false;
					audioReady=false;
					
					if (waitButton == null) {
						findWaitButton();
					}
					enableWaitCircle(false);
				}
			}
			www.Dispose();
		}
		else {
			Debug.Log("AUDIO EXISTS ALREADY: "+localAFile);
			audioReady = true;
		}
		
		load_audio=false;
		
		// Also runs when the clip was already loaded. activateVideo itself still waits for both
		// ready flags.
		if (cancel == false) {
			activateVideo ();
		}
		
		m_DownloadAudioInProgress = false;
	}
	
	
	IEnumerator Download ()
	{
		m_DownloadVideoInProgress = true;
		
		bool cancel = false;
		
		Debug.Log("CHECK DOWNLOAD: "+load_video+" | "+raw+" | "+doc);
		
		checkLocalVideo(); // sets raw doc localFile
	
		load_error = false;
		
		// Nothing is fetched when a packaged or cached copy is available; the video is marked
		// ready directly.
		if(raw==false && doc==false) {// no file available
			
			WWW www = new WWW(remoteFile);
			enableWaitCircle(true);
			
			Debug.Log("START VIDEO DOWNLOAD "+remoteFile+" | "+progV+" | "+progA);
			
			float starttime=0;
			float waittime=0;
			float limit=10f;
			// Uses the same stall limits as DownloadAudio, 20 s with no response and 10 s without
			// progress.
			progV_old=0f;
			while(www.isDone==false && cancel==false)
			{	
				progV = www.progress;
				
				if(progA>0f || load_audio==true)
				{
					wertV=Mathf.Round((progA+progV)*100f/2f);
				}
				else
				{
					wertV=Mathf.Round(progV*100f);
				}
				
				if(progV==0f) // no response
				{
					prozV="Initialize Download";
					
					if(starttime==0)
					{
						starttime=Time.time;
					}
					
					waittime=Time.time-starttime;
					
					if(waittime > (2*limit))
					{
						cancel=true;
					}
				}
				else
				{
					prozV="Download Video:\n"+wertV.ToString()+" %";
					
					if(progV==progV_old) // no progress
					{
						if(starttime==0)
						{
							starttime=Time.time;
						}
						
						waittime=Time.time-starttime;
						
						if(waittime > limit)
						{
							cancel=true;
						}
						
					}
					else
					{
						starttime=0;
						waittime=0;
					}
					
					progV_old=progV;
				}
				
				// Losing the marker abandons the transfer. The next sighting starts a new one,
				// because OnMarkerLost clears load_error.
				if(markerFound==false)
				{
					cancel=true;
				}
				
				yield return null;
			}
			
			progV = www.progress;

			if(progA>0f || load_audio==true)
			{
				wertV=Mathf.Round((progA+progV)*100f/2f);
			}
			else
			{
				wertV=Mathf.Round(progV*100f);
			}

			prozV="Download Video:\n"+wertV.ToString()+" %";	
			
			if ((!string.IsNullOrEmpty(www.error) == true || www.isDone == false))
			{
				
				if(cancel==false)
				{
					Debug.Log ("VIDEO DOWNLOAD ERROR: "+www.error+" | "+www.progress);
				}
				
				if(cancel==true)
				{
					Debug.Log("VIDEO DOWNLOAD ABORTED!");
				}
				
				// A lost marker has cleared the error already, so the next sighting tries again.
				load_error = markerFound;
				allowDownload = false;
				
				videoReady=false;
				audioReady=false;
			}
			else
			{
				Debug.Log("VIDEO DOWNLOAD READY "+progV+" | "+progA);
				
				// The download is written to localFile, which checkLocalVideo points at docFile
				// whenever a download is needed.
				System.IO.File.WriteAllBytes(localFile, www.bytes);
				
				Debug.Log("VIDEO CACHE SAVED: "+localFile);
				
				// The ready flag depends on the file really being on disk, since the movie texture
				// is given this path.
				if(System.IO.File.Exists(localFile)) {
					
					Debug.Log("VIDEO FILE EXIST "+localFile);
					videoReady=true;
					// Prevents the next check from deleting the copy that was just downloaded.
					deleteOnStartup = false;
					
				}
				else{					
					
					Debug.Log("VIDEO FILE NOT EXIST "+localFile);
					
					load_error = true;
					allowDownload = false;
					
					videoReady=false;
					audioReady=false;
				}
				
			}
			www.Dispose();
		}
		else {
			Debug.Log("VIDEO EXISTS ALREADY: "+localFile);
			videoReady = true;
		}
		
		
		load=false;
		
		load_video=false;
		
		if (cancel == false) {
			activateVideo ();
		}
		
		m_DownloadVideoInProgress = false;
		
	}
	
	void activateVideo ()
	{
		Debug.Log("ACTIVATE: "+videoReady+" | "+audioReady);
		
		// Nothing happens until both sides are ready, so the first coroutine to finish usually
		// returns without effect and the second one activates playback.
		if (videoReady == true && audioReady == true) {
			
			// A clip is set only on the first activation, and only a loaded one. Later calls just
			// resume the audio if it has stopped.
			if (audioS != null && audioS.clip == null && audioC != null) { // activate Audio
				Debug.Log("SET AUDIO MMT");
				audioS.clip = audioC;
				Debug.Log("AUDIO: "+audioS.clip.name);
				audioS.Play();
			}
			else if (audioS != null && audioS.isPlaying == false) {
				audioS.Play();
				Debug.Log("RESUME AUDIO PLAY");
			}
			
			
			// A paused movie keeps its current path. Otherwise localFile, whether in streaming
			// assets or persistentDataPath, is set as an absolute path and the texture is enabled.
			if (movieMT != null && movieMT.Pause == false) { // activate Video
				Debug.Log("SET VIDEO MMT");
				if (raw == true) {
					videoFile = Application.dataPath;
				} 
				else {
					videoFile = Application.persistentDataPath;
				}
				
				
				movieMT.AbsolutePath = true;
				movieMT.Path = localFile;
				movieMT.enabled=true;

				Debug.Log("VIDEO MMT: "+movieMT.Path);
			}
			
			
			// Prevents Update from starting a download for media that is already playing.
			allowDownload = false;
			
			// Shows the renderers that Start hid: the object's own and those of its direct
			// children.
			mr=(MeshRenderer)this.gameObject.GetComponent(typeof(MeshRenderer));
			if(mr!=null){
				mr.enabled=true;
			}
			
			// in all children with renderer
			foreach(Transform g in this.gameObject.transform){
				mr=(MeshRenderer)g.gameObject.GetComponent(typeof(MeshRenderer));
				if(mr!=null){
					mr.enabled=true;
				}
			}
			
			if (waitButton == null) {
				findWaitButton();
			}
			enableWaitCircle(false);
		}
	}
	
	void findWaitButton()
	{
		// GameObject.Find only returns active objects, so the button must be active when this
		// runs.
		waitButton = GameObject.Find ("waitForDownloading");
		
		if(waitButton == null)
		{
			Debug.LogError("Error: Can't find wait for downloading button!");
		}
		
		waitCircle = (AnimateWaitCircle)GameObject.Find ("waitCircle").GetComponent(typeof(AnimateWaitCircle));
		
		if(waitCircle == null)
		{
			Debug.LogError("Error: Can't find wait circle!");
		}
	}
	
	void enableWaitCircle(bool enable)
	{
		Debug.Log ("LoadMMTFromWWW::enableWaitCircle " + enable);
		if(waitButton == null)
		{
			Debug.Log ("Error: null reference exception. waitButton == null");	
			return;
		}
		
		// Toggles the renderers of the button and its direct children. The AnimateWaitCircle found
		// by findWaitButton is toggled when a child named waitCircle is met.
		mr = (MeshRenderer)waitButton.GetComponent(typeof(MeshRenderer));
		if(mr!=null){
			mr.enabled=enable;			
		}
		
		foreach(Transform g in waitButton.transform){
			mr=(MeshRenderer)g.gameObject.GetComponent(typeof(MeshRenderer));
			if(mr!=null){
				mr.enabled=enable;
			}
			if(g.name == "waitCircle")
			{
				waitCircle.enabled = enable;
			}
		}
	}
}
