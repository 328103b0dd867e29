using UnityEngine;

// twist gesture
public class FlAppRotate : FlAppScript {
	private int lastTwistState;
	private float rotateSpeed = 1.0f;
	
	void Start () {
		 initFlAppScript();
		 sendGestureMessage("createRotateGesture", this.gameObject);
		 
         contentObject = this.gameObject;
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public override void OnTwist(int twistState, float deltaRotation)
	{ // virtual for rotation (FlAppRotate)
		Debug.Log("ScriptScale: OnTwist!");
		// Only state 1 rotates, and only while the content is active. It turns deltaRotation
		// degrees about the local Y axis.
		if(twistState==1 && contentObject.active==true)
		{// twist
			contentObject.transform.Rotate( 0, deltaRotation, 0 );
		}
		lastTwistState = twistState;
	}
}
