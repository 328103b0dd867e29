/*
 * Scales this object uniformly when it gets pinch gestures, which Start registers through
 * sendGestureMessage, and keeps every axis between minScale and maxScale.
 */
using UnityEngine;

// pinch gesture
public class FlAppScale : FlAppScript {
    public float scaleFactor = 0.1f;
    public float minScale = 0.1f;
    public float maxScale = 1.0f;
    private int lastPinchState = -1;

	void Start () {
		 initFlAppScript();
		 sendGestureMessage("createScaleGesture", this.gameObject);
         
         contentObject = this.gameObject;
	}

	// Update is called once per frame
	void Update () {
	}

	public override void OnPinch (int pinchState, float pinchDelta)
	{
		if(pinchState==1)
		{// pinch
			// Example: a pinchDelta of 2 with scaleFactor 0.1 adds 0.2 to each axis.
			contentObject.transform.localScale += pinchDelta*scaleFactor * Vector3.one;
			
			//check for min/max
			if(contentObject.transform.localScale.x < minScale || contentObject.transform.localScale.y < minScale || contentObject.transform.localScale.z < minScale) 
			{
				// A step that leaves any axis out of range is undone rather than clamped. For
				// example, 0.15 plus a step of -0.1 gives 0.05, which is below 0.1, so the scale
				// goes back to 0.15.
				contentObject.transform.localScale -= pinchDelta*scaleFactor * Vector3.one;
			}
			if(contentObject.transform.localScale.x > maxScale || contentObject.transform.localScale.y > maxScale || contentObject.transform.localScale.z > maxScale) 
			{
				contentObject.transform.localScale -= pinchDelta*scaleFactor * Vector3.one;
			}
		}
		lastPinchState = pinchState;
	}
}
