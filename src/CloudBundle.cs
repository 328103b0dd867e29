/*
 * Wraps a loaded cloud object so callers can read its URL and show, hide, fetch or destroy its
 * GameObject. At Start it looks for the scene object that carries an MXFlAppAPI component.
 */
using UnityEngine;

public class CloudBundle : MonoBehaviour {
	public string bundleName;
	public string url;
	public bool multiPlatform = false;
	private GameObject FlAppAPI;
	
	public void destroyCloudBundle(){
		// Detaching first takes the object out of its parent's hierarchy at once, because Destroy
		// only takes effect at the end of the frame.
		gameObject.transform.parent = null;
		Destroy(gameObject);
	}
	
	public string getURL(){ return url; }
	
	public void Show(){
		if(gameObject != null)
		{ gameObject.active = true; }
		else{ Debug.LogError("Error: Tried to hide cloud object, but it does not exists!"); }
	}
	
	public void Hide(){
		if(gameObject != null)
		{ gameObject.active = false; }
		else{ Debug.LogError("Error: Tried to hide cloud object, but it does not exists!"); }
	}
	
	public GameObject getCloudBundleObject(){
		if(gameObject != null)
		{ return gameObject; }
		else{ Debug.LogError("Error: Tried to get cloud object, but it does not exists!"); return null; }
	}
	
	void Start () {
		// get father, add as child to it
		System.Type t = System.Type.GetType("MXFlAppAPI");
		if (t != null) {
			UnityEngine.Object comp = FindObjectOfType(t);
			// GameObject.Find returns the first active object with the component's name.
			FlAppAPI = (comp != null) ? GameObject.Find(comp.name) : null;
			
			if (FlAppAPI==null) {
				Debug.LogError("Fatal Error: Can't find FlAppAPI object!");
				return;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
