using UnityEngine;

// a script to push swipe events to tapscripts
public class FlAppSwipeRecognizer : SwipeRecognizer
{
	private int id;
	public event OnRecognizeSwipe SwipeRecognized;
	public delegate void OnRecognizeSwipe(SwipeGesture gesture, int senderID);
	
	
	public void setID(int newID)
	{
		id = newID;
	}
	
	protected override GestureRecognitionState OnRecognize (SwipeGesture gesture, FingerGestures.IFingerList touches)
	{
		// Unlike the tap, pinch and twist recognizers, the base runs first and subscribers are
		// notified after it.
		GestureRecognitionState g = base.OnRecognize(gesture, touches);
		//each time we get ping event we send it to all
		//app scripts using event
		if(SwipeRecognized != null)
		{
			SwipeRecognized(gesture, id);
		}
		return g;
	}
}
