using UnityEngine;

public class FlAppLookAtCam : FlAppScript {
	private Camera cam;
	
	// Use this for initialization
	void Start () {
		initLookAtCam();
	}
	
	private void initLookAtCam()
	{
		initFlAppScript();
		// Without a camera tagged MainCamera, cam stays null and Update does nothing.
		if(GameObject.FindGameObjectsWithTag("MainCamera").Length>0)
		{ cam = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent(typeof(Camera)) as Camera; }
	}
	
	// Update is called once per frame
	void Update () {
        if(cam!=null)
        {
		    // Copies the camera's rotation instead of pointing at it, so the object stays parallel
		    // to the view plane.
		    transform.rotation = cam.transform.rotation;
        }
	}
}
