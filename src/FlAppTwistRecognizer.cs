using UnityEngine;
/**<summary>Fl App twist recognizer to push App events to scripts</summary>*/
public class FlAppTwistRecognizer : TwistRecognizer
{
	//unique ID for identification
	private int id;
	
	/**<summary>Creates Twist event </summary>
	*	<returns>
	*	A <see cref="TwistGesture"/>
	*	</returns>
	*/
	public event OnRecognizeTwist TwistRecognized;
	/// <summary>
	/// senderID is the value given to setID, so several recognizers can share one handler.
	/// </summary>
	public delegate void OnRecognizeTwist(TwistGesture gesture, int senderID);
	
	/**<summary>Set the new ID to identify this gesture later</summary>
	*@param newID
	*A <see cref="System.Int32"/>
	*/
	public void setID(int newID)
	{
		id = newID;
	}
	
	/**<summary>Called if twist gesture is recognized</summary>
	*	<param name="gesture">
	*	A <see cref="TwistGesture"/>
	*	</param>
	*/
	protected override GestureRecognitionState OnRecognize (TwistGesture gesture, FingerGestures.IFingerList touches)
	{
		//each time we get ping event we send it to all
		//app scripts using event
		if(TwistRecognized != null)
		{
			// Subscribers run before the base recognizer. id stays 0 until setID is called.
			TwistRecognized(gesture, id);
		}
		return base.OnRecognize(gesture, touches);
	}
}
