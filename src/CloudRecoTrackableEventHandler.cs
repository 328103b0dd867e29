/*
 * Shows and hides a tracked target's child content as Vuforia reports its state. Start registers
 * this handler with the TrackableBehaviour on the same object. It then runs the lost path at once,
 * so content starts hidden and cloud scanning starts on. OnTrackableStateChanged sends each status
 * change to OnTrackingFound or OnTrackingLost. Those two toggle renderers, colliders, movie
 * textures and animations, switch cloud recognition through mCloudRecoObject, and notify the
 * download button and the object named FlAppAPI. Update uses the flags they set to pause a playing
 * child video once after a loss.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class CloudRecoTrackableEventHandler : MonoBehaviour,
												  ITrackableEventHandler
{
	#region PRIVATE_MEMBER_VARIABLES
	
	private TrackableBehaviour mTrackableBehaviour;
	/// <summary>
	/// OnTrackingFound and OnTrackingLost set these flags. Update acts only when both are true, so
	/// the lost call made from Start pauses nothing.
	/// </summary>
	private bool mHasBeenFound;
	private bool mLostTracking;
	private float mSecondsSinceLost;
	 
	 
	/// <summary>
	/// This must be assigned through setCloudRecoBehaviour before Start runs, because
	/// OnTrackingLost reads CloudRecoEnabled from it with no null check.
	/// </summary>
	public CloudRecoBehaviour mCloudRecoObject;
	
	#endregion // PRIVATE_MEMBER_VARIABLES
	
	
	
	#region UNTIY_MONOBEHAVIOUR_METHODS
	
	void Start()
	{
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour) {
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
		
		// Running the lost path here hides all child content until the first detection and turns
		// cloud scanning on.
		OnTrackingLost();
	}
	
	void Update()
	{
		if (mHasBeenFound && mLostTracking) {
		
			// OnTrackingLost resets the counter to 0, so this test passes on the first Update
			// after a loss. A playing child video is paused once, and clearing mLostTracking stops
			// further checks until the next loss.
			if (mSecondsSinceLost >= 0) {
				VideoPlaybackBehaviour videoPlaybackBehaviour = GetComponentInChildren<VideoPlaybackBehaviour>();
	  			if (videoPlaybackBehaviour != null  &&  videoPlaybackBehaviour.CurrentState == VideoPlayerHelper.MediaState.PLAYING) {
		          			videoPlaybackBehaviour.VideoPlayer.Pause();
		      	}
		      	mLostTracking = false;
			};
			
			mSecondsSinceLost += Time.deltaTime;
		}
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
	
	public void setCloudRecoBehaviour(CloudRecoBehaviour cloudReco) {
		mCloudRecoObject = cloudReco;	
	}
	

	#endregion // PUBLIC_METHODS
	
	
	
	#region PRIVATE_METHODS
	
	private void OnTrackingFound()
	{
		Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
		Collider[] colliderComponents = GetComponentsInChildren<Collider>();
		MMT.MobileMovieTexture[] movieComponents = GetComponentsInChildren<MMT.MobileMovieTexture>();
		VideoPlaybackBehaviour[] videoPlaybackBehaviours = GetComponentsInChildren<VideoPlaybackBehaviour>();
		// Only animations are gathered with includeInactive. Inactive children are reached for
		// animations but not for renderers, colliders or movie textures.
		Animation[] animationComponents = GetComponentsInChildren<Animation>(true);

		// Autoplay videos resume from their current position when paused, ready or stopped, and
		// start from 0 when not ready. Other states are left alone. Any other playing video in the
		// scene is paused first, so only this one plays.
		foreach (VideoPlaybackBehaviour videoPlaybackBehaviour in videoPlaybackBehaviours) {
			if (videoPlaybackBehaviour != null
				&& videoPlaybackBehaviour.AutoPlay
				&& videoPlaybackBehaviour.VideoPlayer != null
	      	    && videoPlaybackBehaviour.VideoPlayer.IsPlayableOnTexture()) {
				
				VideoPlayerHelper.MediaState state = videoPlaybackBehaviour.VideoPlayer.GetStatus();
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
		}
      
		foreach (Renderer component in rendererComponents)
			component.enabled = true;
		
		foreach (Animation animation in animationComponents) {
			if( animation == null )
				continue;
			
			// Only clips marked playAutomatically are restarted. The lost path rewinds and stops
			// all of them.
			if(animation.playAutomatically) {
				animation.Play();
			}
		}

		//enable all colliders
		foreach (Collider component in colliderComponents)
			component.enabled = true;
	
		// make sure cloud recognition is disabled
		if (mCloudRecoObject != null && mCloudRecoObject.CloudRecoEnabled)
			mCloudRecoObject.CloudRecoEnabled = false;

		foreach (MMT.MobileMovieTexture component in movieComponents) {
			// Movie textures whose AspectRatio is exactly 1.0 are never toggled, here or in
			// OnTrackingLost.
			if (component.AspectRatio != 1.0f) {
				component.enabled = true;			
			}
		}
		
		Debug.Log("OnMarkerFound BroadCast Message" + name);
		// DontRequireReceiver lets the broadcast pass silently when no child defines
		// OnMarkerFound.
		BroadcastMessage("OnMarkerFound",SendMessageOptions.DontRequireReceiver);


		// communicate with download script
		GameObject downloadObject = GameObject.Find("downloadContentButton");
		FlApp3DButtonDownloadBundle downloadScript = null;
		if( downloadObject != null)
			downloadScript = (FlApp3DButtonDownloadBundle)downloadObject.GetComponent( typeof(FlApp3DButtonDownloadBundle) );
		// The download button is told only while its script is enabled.
		if ( downloadScript != null && downloadScript.enabled ) {
			 downloadScript.OnTrackingFound();
		}


		// send message to FlAppAPI Main Object
		var flappApi = GameObject.Find("FlAppAPI");
		if ( flappApi != null) { 
			 flappApi.SendMessage("OnTrackingFound"); //tell interaction script, that a marker has been found
		}
		
		Debug.Log("Trackable " + GetComponent<TrackableBehaviour>().TrackableName + " found");	
		mHasBeenFound = true;
		mLostTracking = false;
	}



	#region BROADCAST_METHODS
	
	private void OnTrackingLost()
	{
		Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
		Collider[] colliderComponents = GetComponentsInChildren<Collider>();
		MMT.MobileMovieTexture[] movieComponents = GetComponentsInChildren<MMT.MobileMovieTexture>();

		Animation[] animationComponents = GetComponentsInChildren<Animation>(true);
		foreach (Animation animation in animationComponents) {
			if( animation == null )
				continue;
			//rewind and stop animation
			animation.Rewind(); 
			animation.Sample();
			animation.Stop();
		}
  
		// Disable rendering:
		foreach (Renderer component in rendererComponents)
			component.enabled = false;

		// Disable colliders: 
		foreach (Collider component in colliderComponents)
			component.enabled = false;

		// enable cloud reco so that tracker keeps scanning
		if (!mCloudRecoObject.CloudRecoEnabled)
			mCloudRecoObject.CloudRecoEnabled = true;

		foreach (MMT.MobileMovieTexture component in movieComponents) {
			if (component.AspectRatio != 1.0f) {
				component.enabled = false;			
			}
		}

		// communicate with download script
		GameObject downloadObject = GameObject.Find("downloadContentButton");
		FlApp3DButtonDownloadBundle downloadScript = null;
		if( downloadObject != null)
			downloadScript = (FlApp3DButtonDownloadBundle)downloadObject.GetComponent( typeof(FlApp3DButtonDownloadBundle) );
		if ( downloadScript != null && downloadScript.enabled ) {
			 downloadScript.OnTrackingLost();
		}

		BroadcastMessage("OnMarkerLost",SendMessageOptions.DontRequireReceiver);

		// send message to FlAppAPI Main Object
		var flappApi = GameObject.Find("FlAppAPI");
		if ( flappApi != null) { 
			 flappApi.SendMessage("OnTrackingLost"); //tell interaction script, that a marker has been lost
		}
		
		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		mLostTracking = true;
		mSecondsSinceLost = 0;
	}
	
	#endregion // BROADCAST_METHODS
	
	
	
	/// <summary>
	/// Searches the whole scene, not just this target's children. It pauses every playing video
	/// except currentVideo and leaves that one's state unchanged.
	/// </summary>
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
