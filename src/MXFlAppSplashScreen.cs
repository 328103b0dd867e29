using UnityEngine;

//Splash screen!
public class MXFlAppSplashScreen : MonoBehaviour {

	//minimum time the splash screen is shown
	public float waitUntilLoad = 1.0f;
	private float curTime;

	// Use this for initialization
	void Start () {
		curTime = 0;
	}
	
	
	// Update is called once per frame
	void Update () {
		curTime = curTime + Time.deltaTime;

		// Load is requested every frame past the delay until the scene changes; build index 1 must
		// be the main scene.
		if(curTime >= waitUntilLoad) {
			Application.LoadLevel(1);
		}	
	}
}
