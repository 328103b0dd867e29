/*
 * Runs a tap-to-download 3D button for a tracked image target. When enabled, it first asks
 * FlAppAPI for a local bundle. If an index comes back it loads that bundle, otherwise a tap
 * requests a cloud download. Start, complete and failed messages are accepted only from an object
 * named like FlAppAPI, and they switch the wait symbol, the download button and the failure marker
 * on or off through scene lookups. stillDownloading and downloadFailed decide whether a tap sends
 * anything. Tracking loss aborts a running download and resets both flags and the visuals.
 */
using UnityEngine;
using System.Collections;

public class FlApp3DButtonDownloadBundle : FlAppTap3DButton {
	
	/// <summary>
	/// Metadata from the last initDownload3DButton call; it is sent again with the cloud load
	/// request on tap.
	/// </summary>
	private string tempMetaData;
	/// <summary>
	/// Target passed to initDownload3DButton; it goes into both the local and the cloud load
	/// payloads.
	/// </summary>
	private Transform tempImageTarget;
	
	/// <summary>
	/// True from the tap that sends loadCloudBundle until complete, failed or tracking lost; blocks
	/// further taps and tells OnTrackingLost to send an abort.
	/// </summary>
	private bool stillDownloading = false;
	/// <summary>
	/// Set only by OnDownloadFailed and cleared by initDownload3DButton or OnTrackingLost; while
	/// true, taps send nothing.
	/// </summary>
	private bool downloadFailed = false;
	
	private ControlInfoPanel infoPanel;
	
	/// <summary>
	/// Starts disabled, so every handler that checks enabled returns at once until another script
	/// enables this component.
	/// </summary>
	void Awake() {
		enabled = false;	
	}
	
	/// <summary>
	/// The panel is used only by OnTrackingLost for its error dialog; if it is missing, that is
	/// only logged and the dialog is skipped.
	/// </summary>
	void Start() {
		GameObject an = GameObject.Find("Announcher");
		if(an != null) {
			infoPanel = (ControlInfoPanel)an.GetComponent (typeof(ControlInfoPanel));
		} 
		if(infoPanel == null) {
			Debug.LogError("Error: Can't find info panel control script!");		
		}
	}
	
	/// <summary>
	/// The fields are set before SendMessage because Unity's SendMessage runs synchronously, so a
	/// reply through getLocalBundleIndex can arrive before this call returns and needs
	/// tempImageTarget.
	/// </summary>
	public void initDownload3DButton(string newMetaData, Transform sender) {
		if(!enabled)
			return;
		
		initTap3DButton();
		
		tempMetaData = newMetaData;
		tempImageTarget = sender;
		
		FlAppAPI.SendMessage("getLocalBundle", newMetaData);
		downloadFailed = false;
		
	}
	
	/// <summary>
	/// Reply to getLocalBundle: -1 means no local copy, which leaves the button waiting for a tap.
	/// Index 3, for example, sends {3, tempImageTarget} to loadLocalBundle after this component is
	/// disabled, so later taps and download messages are ignored.
	/// </summary>
	public void getLocalBundleIndex(int index) {
		
		if(!enabled)
			return;
		
		if(index != -1) {
			ArrayList arr = new ArrayList();
			arr.Add (index);
			arr.Add (tempImageTarget);
			enabled = false;
			FlAppAPI.SendMessage("loadLocalBundle", arr);
		}
	}
	
	/// <summary>
	/// A cloud request goes out only when neither a download is running nor a failure is showing,
	/// with payload {tempMetaData, tempImageTarget}.
	/// </summary>
	override public void On3DButtonTap() {
		
		if(!enabled)
			return;
		
		Debug.Log ("---> FlApp3DButtonDownloadBundle:On3DButtonTap() 0");
		
		if(!stillDownloading) {
			
			Debug.Log ("---> FlApp3DButtonDownloadBundle:On3DButtonTap() 1");
		
			if(!downloadFailed) {
				Debug.Log ("---> FlApp3DButtonDownloadBundle:On3DButtonTap() 2");
				ArrayList arr = new ArrayList();
				arr.Add(tempMetaData);
				arr.Add(tempImageTarget);
				// Set before sending so a second tap during the download does nothing.
				stillDownloading = true;
				FlAppAPI.SendMessage("loadCloudBundle", arr);			
			}
		}
	}
	
	/// <summary>
	/// Private, but still reachable by name through Unity's SendMessage. It hides the download
	/// button and disables its collider, then shows the wait symbol and its children.
	/// </summary>
	private void OnStartDownload(GameObject sender) {
		
		if(!enabled)
			return;
		
		// controll sender
		if(FlAppAPI != null) {
			// Only the names are compared, so any object carrying FlAppAPI's name passes.
			if(sender.name != FlAppAPI.name) {
				Debug.LogWarning("Game object " + sender.name + " is trying to send a OnStartDownload message! Only FlAppAPI object should send this message!");
				return;
			}
		}
		
		// deactivate download button
		
		GameObject downContentB = GameObject.Find("downloadContentButton");
		if(downContentB != null) {
			MeshRenderer rendererContent = (MeshRenderer)downContentB.GetComponent (typeof(MeshRenderer));
			Collider contentCol = (Collider)downContentB.GetComponent (typeof(Collider));
			if(rendererContent != null) {
				rendererContent.enabled = false;
			}
			
			if(contentCol != null) {
				contentCol.enabled = false;
			}
		}	
		
		GameObject marker3Dbuttons = GameObject.Find ("Marker3DButtons");
		// Moves the button under Marker3DButtons, when the lookup above found it.
		if(downContentB != null) {
			downContentB.transform.parent = marker3Dbuttons.transform;
		}
		
		
		// activate wait symbol
		GameObject waitSymbol = GameObject.Find("waitForDownloading");
		MeshRenderer mRend = (MeshRenderer)waitSymbol.GetComponent(typeof(MeshRenderer));
		mRend.enabled = true;
		
		// Every child's renderer is turned on; only the child named waitCircle also has its
		// animation script started.
		foreach(Transform child in waitSymbol.transform) {
			MeshRenderer mRender = (MeshRenderer)child.gameObject.GetComponent(typeof(MeshRenderer));
			mRender.enabled = true;
			if(child.name == "waitCircle") {
				AnimateWaitCircle awc = (AnimateWaitCircle)child.gameObject.GetComponent(typeof(AnimateWaitCircle));
				awc.enabled = true;
			}
			
		}
		
		
		
	}
	
	/// <summary>
	/// After hiding the wait symbol, this disables the component, so later taps, messages and
	/// OnTrackingFound have no effect until it is enabled again.
	/// </summary>
	private void OnDownloadComplete(GameObject sender) {
		
		if(!enabled)
			return;
		
		// controll sender
		if(FlAppAPI != null) {
			if(sender.name != FlAppAPI.name) {
				Debug.LogWarning("Game object " + sender.name + " is trying to send a OnDownloadComplete message! Only FlAppAPI object should send this message!");
				return;
			}
		}
		
		
		GameObject waitSymbol = GameObject.Find("waitForDownloading");
		MeshRenderer waitmRend = (MeshRenderer)waitSymbol.GetComponent(typeof(MeshRenderer));
		waitmRend.enabled = false;
		
		foreach(Transform child in waitSymbol.transform) {
			MeshRenderer mRender = (MeshRenderer)child.gameObject.GetComponent(typeof(MeshRenderer));
			mRender.enabled = false;
			if(child.name == "waitCircle") {
				AnimateWaitCircle awc = (AnimateWaitCircle)child.gameObject.GetComponent(typeof(AnimateWaitCircle));
				awc.enabled = false;
			}			
		}	
		
		// add wait symbol to marker transform
		GameObject marker3Dbuttons = GameObject.Find ("Marker3DButtons");
		waitSymbol.transform.parent = marker3Dbuttons.transform;
		
		// Set downloadign related stuff to false
		stillDownloading = false;
		enabled = false;
		
		
			
	}
	
	
	/// <summary>
	/// Unlike completion, the component stays enabled here. downloadFailed now blocks taps until
	/// OnTrackingLost or a new initDownload3DButton clears it.
	/// </summary>
	private void OnDownloadFailed(GameObject sender) {
		if(!enabled)
		return;
		
		// contoll sender
		if(FlAppAPI != null) {
			if(sender.name != FlAppAPI.name) {
				Debug.LogWarning("Game object " + sender.name + " is trying to send a OnDownloadFailed message! Only FlAppAPI object should send this message!");
				return;
			}
		}
		
		GameObject waitSymbol = GameObject.Find("waitForDownloading");
		MeshRenderer waitmRend = (MeshRenderer)waitSymbol.GetComponent(typeof(MeshRenderer));
		waitmRend.enabled = false;
		
		foreach(Transform child in waitSymbol.transform) {
			MeshRenderer mRender = (MeshRenderer)child.gameObject.GetComponent(typeof(MeshRenderer));
			mRender.enabled = false;
			if(child.name == "waitCircle") {
				AnimateWaitCircle awc = (AnimateWaitCircle)child.gameObject.GetComponent(typeof(AnimateWaitCircle));
				awc.enabled = false;
			}			
		}					
		
		// add wait symbol to marker transform
		GameObject marker3Dbuttons = GameObject.Find ("Marker3DButtons");
		waitSymbol.transform.parent = marker3Dbuttons.transform;		
		
		// The failure marker stays visible until OnTrackingLost hides it.
		GameObject dlf = GameObject.Find("downloadFailed");
		MeshRenderer dlRenderer = (MeshRenderer)dlf.GetComponent(typeof(MeshRenderer));
		dlRenderer.enabled = true;
		
		stillDownloading = false;
		downloadFailed = true;
	}
	
	/// <summary>
	/// Not gated by enabled, so it also resets the visuals after completion. Every lookup here is
	/// null-checked and only logged when something is missing.
	/// </summary>
	public void OnTrackingLost() {
		
		Debug.Log ("---> FlApp3DButtonDownloadBundle:OnTrackingLost() 0 ");
		
		GameObject waitSymbol = GameObject.Find("waitForDownloading");
		if(waitSymbol != null) {
			
			Debug.Log ("---> FlApp3DButtonDownloadBundle:OnTrackingLost() 1 ");
			MeshRenderer waitmRend = (MeshRenderer)waitSymbol.GetComponent(typeof(MeshRenderer));
			if(waitmRend != null) {
				waitmRend.enabled = false;
			} else {
				Debug.LogError("Error: Can't find mesh renderer for waitSymbol!");
			}
			foreach(Transform child in waitSymbol.transform) {
				Debug.Log ("---> FlApp3DButtonDownloadBundle:OnTrackingLost() 2 ");
				waitmRend = (MeshRenderer)child.gameObject.GetComponent(typeof(MeshRenderer));
				if(waitmRend != null) {
					waitmRend.enabled = false;
				} else {
					Debug.LogError("Error: Can't find mesh renderer in waitSymbol for child: " + child.name + "!");
				}
				if(child.name == "waitCircle") {
					AnimateWaitCircle awc = (AnimateWaitCircle)child.gameObject.GetComponent(typeof(AnimateWaitCircle));
					if(awc != null) {
						awc.enabled = false;
					} else {
						Debug.LogError("Error: Can't find AnimateWaitCircle script in waitSymbol child!");
					}
				}			
			}	
		}
		
		// The abort is sent only while a cloud download is running, passing this GameObject; the
		// dialog's German text tells the user the marker was lost.
		if(stillDownloading && gameObject != null && FlAppAPI != null) {
			FlAppAPI.SendMessage("abortDownloadBundle", gameObject);
			if(infoPanel != null) {
				infoPanel.initInfoDialog("Download Fehler", "Inhalt konnte nicht heruntergeladen werden, der Marker ging verloren. Bitte erneut versuchen!", false);
			} else {
				Debug.Log("Error: Can't find InfoPanel!");
			}
		} else {
			if(FlAppAPI == null) {
				Debug.Log("Can't find FlAppAPI!");
			}
			if(gameObject == null) {
				Debug.Log("Can't find current game object!");
			}
		}
		
		// Both flags are cleared whatever happened above, so the next found marker starts from a
		// fresh tap.
		stillDownloading = false;
		
		GameObject downFB = GameObject.Find("downloadFailed");
		if(downFB != null) {
			MeshRenderer downFBRenderer = (MeshRenderer)downFB.GetComponent(typeof(MeshRenderer));
			if(downFBRenderer != null) {
				downFBRenderer.enabled = false;
			} else {
				Debug.Log("Cant' find mesh renderer for downloadFailedButton!");
			}
		} else {
			Debug.Log("Can't find downloadFailedButton!");
		}
		
		GameObject downContentB = GameObject.Find("downloadContentButton");
		if(downContentB != null) {
			MeshRenderer rendererContent = (MeshRenderer)downContentB.GetComponent (typeof(MeshRenderer));
			if(rendererContent != null) {
				rendererContent.enabled = false;
			}	
			
			Collider contentCol = (Collider)downContentB.GetComponent (typeof(Collider));
			if(contentCol != null) {
				contentCol.enabled = false;
			}
			Debug.Log("DEACTIVATE download content button!");
		} else {
			Debug.Log("Cant find downloadContentButton!");
		}
		
		downloadFailed = false;
	}
	
	/// <summary>
	/// Reshows and re-enables the download button only while this component is enabled, so after a
	/// completed or locally loaded bundle it stays hidden.
	/// </summary>
	public void OnTrackingFound() {
		
		if(enabled) {
		
			GameObject downContentB = GameObject.Find("downloadContentButton");
			MeshRenderer rendererContent = (MeshRenderer)downContentB.GetComponent (typeof(MeshRenderer));
			rendererContent.enabled = true;
			
			Collider contentCol = (Collider)downContentB.GetComponent (typeof(Collider));
			contentCol.enabled = true;
			
			Debug.Log("ACTIVATE download content button!");
		}
		
	}
}
