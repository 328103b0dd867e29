using UnityEngine;

/// <summary>
/// Turns this object smoothly towards the target each frame.
/// </summary>
public class MXSmoothLookAt : MonoBehaviour {

	public Transform target;
	public float damping = 6.0f;

	void Update () {
		if(target == null)
			return;

		Quaternion wanted = Quaternion.LookRotation(target.position - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, wanted, Time.deltaTime * damping);
	}
}
