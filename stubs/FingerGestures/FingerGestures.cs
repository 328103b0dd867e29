// Stand-in for the gesture toolkit (FingerGestures): its main class, enums and the host's touch
// input. It is a plain stand-in written from the app's callers: the host reports whole gestures
// with the static Tap, Pinch, Twist and Swipe methods, which reach every enabled recognizer of
// that kind on an active object in the scene.
using UnityEngine;

public enum GestureRecognitionState { Ready, InProgress, Recognized, Failed }

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public enum GestureResetMode { Default, NextFrame }

public class FingerGestures : MonoBehaviour
{
	public interface IFingerList
	{
	}

	public enum SwipeDirection { Right, Left, Up, Down, None }

	// The selection is what the main camera's ray through the screen point hits first, if anything.
	public static void Tap(Vector2 screenPos)
	{
		TapGesture gesture = new TapGesture();
		gesture.Position = screenPos;
		Camera cam = Camera.main;
		if (cam != null) {
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0)), out hit))
				gesture.Selection = hit.collider.gameObject;
		}
		GestureRecognizer<TapGesture>.Deliver(typeof(TapRecognizer), gesture);
	}

	public static void Pinch(ContinuousGesturePhase phase, float delta)
	{
		PinchGesture gesture = new PinchGesture();
		gesture.Phase = phase;
		gesture.Delta = delta;
		GestureRecognizer<PinchGesture>.Deliver(typeof(PinchRecognizer), gesture);
	}

	public static void Twist(ContinuousGesturePhase phase, float delta)
	{
		TwistGesture gesture = new TwistGesture();
		gesture.Phase = phase;
		gesture.DeltaRotation = delta;
		GestureRecognizer<TwistGesture>.Deliver(typeof(TwistRecognizer), gesture);
	}

	public static void Swipe(SwipeDirection dir)
	{
		SwipeGesture gesture = new SwipeGesture();
		gesture.Direction = dir;
		GestureRecognizer<SwipeGesture>.Deliver(typeof(SwipeRecognizer), gesture);
	}
}
