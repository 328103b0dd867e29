using UnityEngine;

/// <summary>Fl App tap recognizer generating TapRecognized event with id of recognizer</summary>
public class FlAppTapRecognizer : TapRecognizer {
	
	//unique ID for identification
	private int id;
	
	/// <summary>Creates Tap generating event TapRecognized</summary>
	/// <returns>
	/// A <see cref="TapGesture"/>
	/// </returns>
	public event OnRecognizeTap TapRecognized;
	/// <summary>
	/// senderID carries the value given to setID, so one handler subscribed to several recognizers
	/// can tell them apart.
	/// </summary>
	public delegate void OnRecognizeTap(TapGesture gesture, int senderID);
	
	/// <summary>Set the new ID to identify this gesture later</summary>
	/// <param name="newID">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void setID(int newID)
	{
		id = newID;
	}
	
	/// <summary>Called if tap gesture is recognized</summary>
	/// <param name="gesture">
	/// A <see cref="TapGesture"/>
	/// </param>
	/// <param name="touches">
	/// A <see cref="FingerGestures.IFingerList"/>
	/// </param>
	/// <returns>
	/// A <see cref="GestureRecognitionState"/>
	/// </returns>
	protected override GestureRecognitionState OnRecognize (TapGesture gesture, FingerGestures.IFingerList touches)
	{
		//each time we get tap event we send it to all
		//app scripts using event
		if(TapRecognized != null)
		{
			// Subscribers run before the base recognizer decides its state. id is 0 until setID is
			// called.
			TapRecognized(gesture, id);
		}
		return base.OnRecognize(gesture, touches);
	}
}
