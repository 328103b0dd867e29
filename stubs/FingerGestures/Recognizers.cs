// Stand-in for the gesture toolkit's (FingerGestures) recognizers and gesture records. It is a
// plain stand-in written from the app's callers: a recognizer only receives the gestures that
// FingerGestures.Tap/Pinch/Twist/Swipe hand it; its settings are kept as set.
using UnityEngine;

public class TapGesture
{
	public Vector2 Position;
	public GameObject Selection;
}

public class PinchGesture
{
	public ContinuousGesturePhase Phase;
	public float Delta;
}

public class TwistGesture
{
	public ContinuousGesturePhase Phase;
	public float DeltaRotation;
}

public class SwipeGesture
{
	public FingerGestures.SwipeDirection Direction;
}

public class GestureRecognizer<T> : MonoBehaviour where T : class
{
	public bool UseSendMessage = true;
	public bool IsExclusive;
	public GestureResetMode ResetMode = GestureResetMode.Default;

	protected virtual GestureRecognitionState OnRecognize(T gesture, FingerGestures.IFingerList touches)
	{
		return GestureRecognitionState.Recognized;
	}

	// Hands the gesture to every enabled recognizer of the given kind on an active object.
	internal static void Deliver(System.Type kind, T gesture)
	{
		Object[] found = Object.FindObjectsOfType(kind);
		foreach (Object o in found) {
			GestureRecognizer<T> recognizer = o as GestureRecognizer<T>;
			if (recognizer != null && recognizer.enabled && recognizer.gameObject.activeInHierarchy)
				recognizer.OnRecognize(gesture, null);
		}
	}
}

public class TapRecognizer : GestureRecognizer<TapGesture>
{
}

public class PinchRecognizer : GestureRecognizer<PinchGesture>
{
}

public class TwistRecognizer : GestureRecognizer<TwistGesture>
{
}

public class SwipeRecognizer : GestureRecognizer<SwipeGesture>
{
}
