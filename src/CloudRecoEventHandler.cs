using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;

public class CloudRecoEventHandler : MonoBehaviour,
                                     ICloudRecoEventHandler
{
	
	#region PUBLIC_MEMBER_VARIABLES
	
	/// Can be set in the Unity inspector
	public ImageTargetBehaviour ImageTargetTemplate;

	#endregion // PUBLIC_MEMBER_VARIABLES
	
	
	
	#region PRIVATE_MEMBER_VARIABLES
	
	// CloudRecoBehaviour reference to avoid lookups
	private CloudRecoBehaviour mCloudRecoBehaviour;
	
	// ObjectTracker reference to avoid lookups
	private ObjectTracker mImageTracker;
	
	private Texture mRequestingTexture;
	
	// Parent Object of the ImageTargetTemplate
	private GameObject mParentOfImageTargetTemplate;

	/// <summary>
	/// Counter giving each enabled cloud target a unique name: imageTarget0, imageTarget1, and so
	/// on.
	/// </summary>
	private int curID; 
	
	#endregion // PRIVATE_MEMBER_VARIABLES
	
	
	
	#region ICloudRecoEventHandler_IMPLEMENTATION
	public void OnInitialized() {
		mImageTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
    }

    public void OnInitError(TargetFinder.InitState initError) {
		
    }

    public void OnUpdateError(TargetFinder.UpdateState updateError) {
		
	}

	public void OnStateChanged(bool scanning) {
		if (scanning) {
		}
	}
	
	public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
	{
		// Results without metadata are rejected here, so the later check only has to exclude an
		// empty string.
		if (targetSearchResult.MetaData == null) {
			Debug.Log("Error: MetaData wasn't set, can't load cloud bundle!");
			return;
		}
		
	
		string targetName = "imageTarget" + curID;
		curID++;
		
		// StartCoroutine runs the body at once up to its first yield. Since that yield comes last,
		// all handling finishes inside this call.
		StartCoroutine(handleNewSearchResult(targetName, targetSearchResult));	
		
		
	}
	#endregion // ICloudRecoEventHandler_IMPLEMENTATION
	
	
	
	#region UNTIY_MONOBEHAVIOR_METHODS
	
	void Start () {
		// Keep track of the Image Target Template Object
		// Since it is a parent it won't be visible
		mParentOfImageTargetTemplate = ImageTargetTemplate.gameObject;
		
		// Register with CloudRecoBehaviour
		CloudRecoBehaviour cloudRecoBehaviour = GetComponent<CloudRecoBehaviour>();
		if (cloudRecoBehaviour) {
			cloudRecoBehaviour.RegisterEventHandler(this);
		}
		
		mCloudRecoBehaviour = cloudRecoBehaviour; 
		curID = 0;
	}
	
	void OnGUI() {
	}
	#endregion // UNTIY_MONOBEHAVIOR_METHODS
	
	
	
	#region PRIVATE_METHODS
	private IEnumerator handleNewSearchResult(string targetName, 
	                                          TargetFinder.TargetSearchResult targetSearchResult){
		
		//####################################################################################
		// send new search result to api script, where the cloud regocnized target gets handelt
		// api script assigns a start script with a given target link
		System.Type type = System.Type.GetType("MXFlAppAPI");
		// The API object is located by its type name, then looked up again by its GameObject name.
		Object obj = (type != null) ? FindObjectOfType(type) : null;
		GameObject flappApi = (obj != null) ? GameObject.Find(obj.name) : null;
		if (flappApi != null) {
			flappApi.SendMessage("OnNewSearchResult",gameObject);
		} else {
			Debug.LogError("Error: Can't find FlAppAPI object!");
		}
		
		
		// Enable TargetFinder and create ImageTargetbehaviour
		ImageTargetBehaviour imageTargetBehaviour =(ImageTargetBehaviour) mImageTracker.TargetFinder.EnableTracking(
			targetSearchResult, targetName);
		
		if (imageTargetBehaviour != null) {
			// Deactivate current target search
			mCloudRecoBehaviour.CloudRecoEnabled = false;
			
			// We need to also find and activate the imageTarget's parent object
			GameObject imageTargetObject = imageTargetBehaviour.gameObject;
			
			// Add new event handler
			if (!imageTargetObject.AddComponent("CloudRecoTrackableEventHandler")) {
				Debug.Log("Error: Cant add CloudRecoTrackableEventHandler script to game object " + imageTargetObject.name + "!");
			}
			        
	        // Attach the cloud reco behaviour. Used to re-enable scanning when markers are not longer being detected.
			if (mCloudRecoBehaviour) {
				imageTargetObject.GetComponent<CloudRecoTrackableEventHandler>().setCloudRecoBehaviour(mCloudRecoBehaviour);
			} else {
				Debug.Log ("Warning: Can't find CloudRecoBehaviour! Cant add it to current imageTarget!");	
			}
			
			//attack lumos marker handler script
			LumosMarkerHandler markerHandler = (LumosMarkerHandler) imageTargetObject.AddComponent("LumosMarkerHandler");
			if (!markerHandler) {
				Debug.Log("Error: Cant add LumosMarkerHandler script to game object " + imageTargetObject.name + "!");
			}
			// The cloud target name becomes the Lumos event name and, below, the PlayerPrefs key.
			markerHandler.eventName = targetSearchResult.TargetName;
			
			//check if loading bundle is needed
			if (targetSearchResult.MetaData != null && targetSearchResult.MetaData != string.Empty) {
				//check if already downloaded
				if(PlayerPrefs.GetInt(targetSearchResult.TargetName, -1) == -1){ // -1 is default value

					//call 3d button script with given url from api
					if(GameObject.Find("downloadContentButton") == null || GameObject.Find("waitForDownloading") == null || GameObject.Find("downloadFailed") == null){
						Debug.LogError("Error: Can't find needed 3d button in current scene!");
					}else{
						GameObject downloadContent = GameObject.Find("downloadContentButton");
						GameObject waitingForDownload = GameObject.Find("waitForDownloading");
						GameObject downloadFailed = GameObject.Find("downloadFailed");
						

						Vector3 ls = imageTargetObject.transform.localScale;
						// Button scale is the target scale times 0.04. For example, a localScale
						// of 10 gives 0.4.
						downloadContent.transform.localScale = new Vector3( (ls.x*0.1f) *0.4f, (ls.y*0.1f *0.4f), (ls.z*0.1f *0.4f));
						waitingForDownload.transform.localScale = downloadContent.transform.localScale;
						downloadFailed.transform.localScale = downloadContent.transform.localScale;
						
						downloadContent.transform.parent = null;
						waitingForDownload.transform.parent = null;
						
						FlApp3DButtonDownloadBundle button = (FlApp3DButtonDownloadBundle) downloadContent.GetComponent(typeof(FlApp3DButtonDownloadBundle));
						button.enabled = true;
						button.initDownload3DButton(targetSearchResult.MetaData,imageTargetObject.transform);
						
						
					}

				} else if (flappApi != null) { //call flapp api to load bundle
					// Set given content/url from server. In this case a recognized image target name
					ArrayList parameters = new ArrayList();
					parameters.Add( targetSearchResult.MetaData );
					parameters.Add( imageTargetObject.transform );
					flappApi.SendMessage( "loadCloudBundle", parameters );
				}
			}
		}	else {
			Debug.LogError("Error: Cant create imageTargetBehaviour!");
			yield break;
		}
		
		//############################################################################################
		yield return new WaitForSeconds(0); //dummy for IEnumerator
	}
	#endregion // PRIVATE_METHODS
}
