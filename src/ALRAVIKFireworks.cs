/*
 * Spawns a copy of the fireworks prefab at a randomly chosen position every fireWorkDelay seconds.
 * Nothing spawns until startFireWork switches launching on. Start logs a missing prefab and
 * removes this component, and it warns when no positions are set. After launching is on, Update
 * adds each frame's time to a timer and spawns once the timer reaches the delay.
 */
using UnityEngine;

public class ALRAVIKFireworks : MonoBehaviour {

	#region PUBLIC_member
	
	public float fireWorkDelay = 3.0f;



	public Transform fireWorksPrefab; //set fireworks prefab!

	public Transform[] fireWorkPositions; //set fireworks possible firework positions!
	#endregion

	#region PRIBATE_member
	private bool launchFirework = false;
	private float curFireWorkDelay = 0.0f;
	#endregion

	#region SYSTEM Function
	void Start () {
		if(fireWorksPrefab == null){
			Debug.LogError("Fatal Error: No fireworks prefab was set!");
			Destroy(this);
		}
		if(fireWorkPositions.Length <= 0){
			Debug.LogWarning("Warning: FireWorks script at " + gameObject.name + " has no firework positions set! No fireworks will be displayed!");
			
		}
	
	}

	void Update () {
		if(launchFirework){
			curFireWorkDelay += Time.deltaTime;

			// With the default 3.0 delay this is true after about three seconds of frames. The
			// Length check stops the random index from running on an empty array.
			if(curFireWorkDelay >= fireWorkDelay && fireWorkPositions.Length > 0){
				//generate random position an place fireworking
				int randomPosition = Random.Range(0,fireWorkPositions.Length);
				Transform newFireWork = (Transform) Instantiate(fireWorksPrefab, fireWorkPositions[randomPosition].position, Quaternion.identity);

				newFireWork.parent = gameObject.transform; //set child

				curFireWorkDelay = 0.0f;
			}
			
		}
	}
	#endregion

	#region PRIBATE Function
	
	private void startFireWork(){
		launchFirework = true;
	}
	#endregion
}
