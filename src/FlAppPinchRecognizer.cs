using UnityEngine;

/// <summary>Fl App pinch recognizer to push App events to scripts</summary>

public class FlAppPinchRecognizer : PinchRecognizer
{
	//unique ID for identification
	private int id;
	
	/// <summary>Creates Pinch event </summary>
	/// <returns>
	/// A <see cref="PinchGesture"/>
	/// </returns>
	public event OnRecognizePinch PinchRecognized;
	/// <summary>
	/// senderID carries the value given to setID, so one handler subscribed to several recognizers
	/// can tell them apart.
	/// </summary>
	public delegate void OnRecognizePinch(PinchGesture gesture, int senderID);
	
	/// <summary>Set the new ID to identify this gesture later</summary>
	/// <param name="newID">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void setID(int newID)
	{
		id = newID;
	}
	
	/// <summary>Called if pinch gesture is recognized</summary>
	/// <param name="gesture">
	/// A <see cref="PinchGesture"/>
	/// </param>
	/// <param name="touches">
	/// A <see cref="FingerGestures.IFingerList"/>
	/// </param>
	/// <returns>
	/// A <see cref="GestureRecognitionState"/>
	/// </returns>
	protected override GestureRecognitionState OnRecognize (PinchGesture gesture, FingerGestures.IFingerList touches)
	{
		//each time we get ping event we send it to all
		//app scripts using event
		if(PinchRecognized != null)
		{
			// Subscribers run before the base recognizer decides its state. id is 0 until setID is
			// called.
			PinchRecognized(gesture, id);
		}
		return base.OnRecognize(gesture, touches);
	}
}
