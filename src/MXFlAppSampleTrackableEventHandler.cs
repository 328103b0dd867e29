using UnityEngine;
using Vuforia;

/// <summary>
/// Tracking handler for a locally recognised image target. It shows the children while the target
/// is seen, spawns one marker object per detection, and pauses the child video after tracking is
/// lost.
/// </summary>
public class MXFlAppSampleTrackableEventHandler : MonoBehaviour,
												  ITrackableEventHandler
{
	#region PUBLIC_MEMBER_VARIABLES //attach the marker, which you want to display when image target is detected

	public GameObject markerObjectPrefab;
	
	#endregion // PUBLIC_MEMBER_VARIABLES
	
	
	
	#region PRIVATE_MEMBER_VARIABLES
	
	private bool mHasBeenFound;
	private bool mLostTracking;
	private float mSecondsSinceLost;
	private TrackableBehaviour mTrackableBehaviour;
	private GameObject markerObject;
	

	
	#endregion // PRIVATE_MEMBER_VARIABLES
	
	
	
	#region UNTIY_MONOBEHAVIOUR_METHODS //autoattach the trackable for the assigned image target and check if a marker is attached
	
	void Start()
	{
		// Registration only happens if a TrackableBehaviour sits on this same GameObject; without
		// one, no tracking callbacks arrive.
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour) {
			mTrackableBehaviour.RegisterTrackableEventHandler(this);	
		}
		
		if(markerObjectPrefab == null)
      		Debug.LogError("Error: Can't find marker object reference!"); 
	}

	#endregion // UNITY_MONOBEHAVIOUR_METHODS
	
	
	
	#region PUBLIC_METHODS
	
	/// <summary>
	/// Implementation of the ITrackableEventHandler function called when the
	/// tracking state changes.
	/// </summary>
	public void OnTrackableStateChanged(
		TrackableBehaviour.Status previousStatus,
		TrackableBehaviour.Status newStatus)
	{
		// Every other status, including limited or unknown ones, counts as lost.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED)
		{
			OnTrackingFound();
		}
		else
		{
			OnTrackingLost();
		}
	}	
	
	#endregion // PUBLIC_METHODS
	
	
	
	#region PRIVATE_METHODS
	
	void Update()
	{
		if (mHasBeenFound && mLostTracking) {
		
			// The first Update after a loss sees zero, so the pause lands one frame later.
			// Clearing mLostTracking makes it happen once per loss.
			if (mSecondsSinceLost > 0) {
				VideoPlaybackBehaviour videoPlaybackBehaviour = GetComponentInChildren<VideoPlaybackBehaviour>();
	  			if (videoPlaybackBehaviour != null  &&  videoPlaybackBehaviour.CurrentState == VideoPlayerHelper.MediaState.PLAYING) {
		          			videoPlaybackBehaviour.VideoPlayer.Pause();
		      	}
		      	mLostTracking = false;
			};
			
			mSecondsSinceLost += Time.deltaTime;
		}
	}


	/// <summary>
	/// Each call creates a fresh marker instance in place of the last one. OnTrackingLost destroys
	/// it, so at most one exists per detection period.
	/// </summary>
	private void OnTrackingFound()
	{
		// Passing true includes inactive children, so their renderers and colliders are switched
		// too.
		Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
		Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
		MMT.MobileMovieTexture[] movieComponents = GetComponentsInChildren<MMT.MobileMovieTexture>();
		VideoPlaybackBehaviour videoPlaybackBehaviour = GetComponentInChildren<VideoPlaybackBehaviour>();

      	
      	if (videoPlaybackBehaviour != null
      	    && videoPlaybackBehaviour.AutoPlay
      	    && videoPlaybackBehaviour.VideoPlayer.IsPlayableOnTexture()) {
          	VideoPlayerHelper.MediaState state = videoPlaybackBehaviour.VideoPlayer.GetStatus();
          	// A paused, ready or stopped video resumes from its current position. A video that is
          	// not ready yet starts from zero.
          	if (state == VideoPlayerHelper.MediaState.PAUSED
					|| state == VideoPlayerHelper.MediaState.READY
					|| state == VideoPlayerHelper.MediaState.STOPPED)
				{
					// Pause all other videos
					PauseOtherVideos(videoPlaybackBehaviour);
					
					// and play the video
					videoPlaybackBehaviour.VideoPlayer.Play(false, videoPlaybackBehaviour.VideoPlayer.GetCurrentPosition());  
          	}
          	else if (state == VideoPlayerHelper.MediaState.NOT_READY)
				{
					PauseOtherVideos(videoPlaybackBehaviour);

					videoPlaybackBehaviour.VideoPlayer.Play(false, 0);
				}
      	}
		
		// Enable rendering:
		foreach (Renderer component in rendererComponents)
			component.enabled = true;

		// Enable colliders: 
		foreach (Collider component in colliderComponents)
			component.enabled = true;
		
		foreach (MMT.MobileMovieTexture component in movieComponents)
			component.enabled = true;
		
		//create and attach marker object
		Destroy(markerObject);
		markerObject = (GameObject) Instantiate (markerObjectPrefab, new Vector3(0,0,0), Quaternion.identity);
		markerObject.transform.parent = gameObject.transform; //set the created marker object as a child of this node, that it's transformed with the image target

		// Instantiate ignores the parent, so the prefab's own transform is reapplied as an offset
		// relative to the image target.
		markerObject.transform.localScale = markerObjectPrefab.transform.localScale;
		markerObject.transform.localRotation = markerObjectPrefab.transform.localRotation;
		markerObject.transform.localPosition = markerObjectPrefab.transform.localPosition;
		
		
		//Search for smooth look at script in this object and Rotate the marker to the main camera
		MXSmoothLookAt[] markerSmoothLookAtScripts = markerObject.GetComponentsInChildren<MXSmoothLookAt>(true);
		if(markerSmoothLookAtScripts.Length > 0){
			// Only the first object tagged MainCamera becomes the look-at target.
			GameObject[] mainCameras = GameObject.FindGameObjectsWithTag("MainCamera");
			
			markerSmoothLookAtScripts[0].target = mainCameras[0].transform;
		}else{
			Debug.LogError("Error: Cant find smooth look at script in marker object " + markerObject.name + "!");	
		} 

		
		// DontRequireReceiver lets children without an OnMarkerFound method pass silently.
		BroadcastMessage("OnMarkerFound",SendMessageOptions.DontRequireReceiver);
		
		// send message to FlAppAPI Main Object
		var flappApi = GameObject.Find("FlAppAPI");
		if ( flappApi != null) { 
			 flappApi.SendMessage("OnTrackingFound"); //tell interaction script, that a marker has been found
		}
		
		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
		mHasBeenFound = true;
		mLostTracking = false;
	}
	
	
	private void OnTrackingLost()
	{
		Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
		Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
		MMT.MobileMovieTexture[] movieComponents = GetComponentsInChildren<MMT.MobileMovieTexture>();
		VideoPlaybackBehaviour videoPlaybackBehaviour = GetComponentInChildren<VideoPlaybackBehaviour>();

		// Disable rendering:
		foreach (Renderer component in rendererComponents)
			component.enabled = false;
		
		// Disable colliders: 
		foreach (Collider component in colliderComponents)
			component.enabled = false;

		foreach (MMT.MobileMovieTexture component in movieComponents)
			component.enabled = false;

		
		// send message to FlAppAPI Main Object
		var flappApi = GameObject.Find("FlAppAPI");
		if ( flappApi != null) { 
			 flappApi.SendMessage("OnTrackingLost"); //tell interaction script, that a marker has been lost
		}
			
		Destroy(markerObject); //destroy marker object
		
		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		mLostTracking = true;
		mSecondsSinceLost = 0;
	}
	
	private void PauseOtherVideos(VideoPlaybackBehaviour currentVideo)
	{
	  	VideoPlaybackBehaviour[] videoBehaviours = (VideoPlaybackBehaviour[]) FindObjectsOfType (typeof(VideoPlaybackBehaviour));
	  
	  	foreach (VideoPlaybackBehaviour component in videoBehaviours) {
			if (component != currentVideo  &&  component.CurrentState == VideoPlayerHelper.MediaState.PLAYING) { 
		          	component.VideoPlayer.Pause();
		      	}
	      	}
	}
	
	#endregion //PRIVATE_METHODS
}
