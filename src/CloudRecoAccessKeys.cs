/*
 * Copies one pair of cloud recognition keys into the CloudRecoBehaviour on the same GameObject
 * during Awake. It first logs a warning for each key field that is left empty. The initDone flag
 * is set after the first pass, so the setup runs only once.
 */
using UnityEngine;
using Vuforia;

public class CloudRecoAccessKeys : MonoBehaviour {
	

	public bool activateTestDatabase;
	public string accessKeyTest;
	public string secretKeyTest;

	public bool activateReleaseDatabase;
	public string accessKeyRelease;
	public string secretKeyRelease;
	
	bool initDone = false;
	
	void Awake() {
		if( !initDone ) {
			if( accessKeyTest == string.Empty ) {
				Debug.Log("Warning: Access key for test database is not set!" );
			}
			if( secretKeyTest == string.Empty ) {
				Debug.Log("Warning: Secret key for test database is not set!" );
			}
			if( accessKeyRelease == string.Empty ) {
				Debug.Log("Warning: Access key for release database is not set!" );
			}
			if( secretKeyRelease == string.Empty ) {
				Debug.Log("Warning: Secret key for release database is not set!" );
			}
			
			CloudRecoBehaviour cloudRecoBehaviour = gameObject.GetComponent<CloudRecoBehaviour>();

			// Test keys are chosen only when the test flag is on and the release flag is off. Both
			// on, both off, or release alone all pick the release keys.
			if (activateTestDatabase && !activateReleaseDatabase) {
				cloudRecoBehaviour.AccessKey = accessKeyTest;
				cloudRecoBehaviour.SecretKey = secretKeyTest;
			} else {
				cloudRecoBehaviour.AccessKey = accessKeyRelease;
				cloudRecoBehaviour.SecretKey = secretKeyRelease;				
			}
	    }
		
		initDone = true;
	}
	
	void Update () {
	}
}
