/*
 * Shared base for scene components. initFlAppScript finds the GUI, gesture and API managers by
 * type name and stores the game objects that carry them; the send methods forward string messages
 * to those objects through SendMessage. Lookup returns false at the first manager type that
 * resolves but has no instance in the scene, while a type name that does not resolve is skipped
 * and leaves its field null. Subclasses override only the virtual input callbacks they need, since
 * the base versions do nothing.
 */
using UnityEngine;

public abstract class FlAppScript : MonoBehaviour 
{
//-----------------------------------------	
//---------------- FIELDS -----------------
//-----------------------------------------

	// Make this class component only
	// Access to 3DFL App API from the
	// component
	
	protected GameObject contentObject;		// The game object which is marked as content	

	protected GameObject GUIHandler;
	protected GameObject GestureHandler;
	protected GameObject LumosHandler;
	protected GameObject FlAppAPI;
	
	protected int cloudBundleIndex;					// index of containing bundle
	
//---------------- METHODS ----------------
	
//---------------------------- INIT METHODS ---------------------------------

	public bool initFlAppScript()
	{
		// Type.GetType with a bare name searches only the calling assembly and mscorlib, so a
		// manager type defined elsewhere yields null and is skipped.
		System.Type componentGUI = System.Type.GetType("GUIManager");
		if(componentGUI != null)
		{
			Object searchedObject = FindObjectOfType(componentGUI);
			if(searchedObject != null)
			{
				// The object is looked up again by name, so the stored handler is whichever object
				// GameObject.Find returns for that name.
				GUIHandler = GameObject.Find(searchedObject.name);
			}
			if(GUIHandler == null)
			{
				Debug.LogError("Trying to add a empty gui handler reciver!");
				return false;
			}
		}
		
		System.Type componentGesture = System.Type.GetType("GestureInputManager");
		if(componentGesture != null)
		{
			Object searchedObject = FindObjectOfType(componentGesture);
			if(searchedObject != null)
			{
				GestureHandler = GameObject.Find(searchedObject.name);
			}
			if(GestureHandler == null)
			{
				Debug.LogError("Trying to add a empty gesture handler reciver!");
				return false;
			}
		}	
		
		System.Type componentFlAppAPI = System.Type.GetType("MXFlAppAPI");
		if(componentFlAppAPI != null)
		{
			Object searchedObject = FindObjectOfType(componentFlAppAPI);
			if(searchedObject != null)
			{
				FlAppAPI = GameObject.Find(searchedObject.name);
			}
			if(FlAppAPI == null)
			{
				Debug.LogError("Error: Can't find FlApp API Object!");
				return false;
			}
		}
		
		return true;
	}
	
	//-------------------- ENDE INIT METHODS -----------------------------
	
	
	public void sendGUIMessage(string message, System.Object value = null)
	{
		// Logs instead of sending when initFlAppScript found no GUI manager or has not yet run.
		if(GUIHandler != null)
		{
			GUIHandler.SendMessage(message, value);
		}
		else
		{
			Debug.LogError("Error: No gui manager registered! Can't send message!");
		}
	}
	
	public void sendGestureMessage(string message, System.Object value = null)
	{
		if(GestureHandler != null)
		{
			GestureHandler.SendMessage(message, value);
		}
		else
		{
			Debug.LogError("Error: No gesture manager registered! Can't send message!");
		}
	}
	
//-------------------------------- UI Script Methods --------------------------------
	
	public virtual void OnSingleTap(Vector2 pos, GameObject select) {}
    public virtual void OnDoubleTap() {}
	public virtual void OnPinch(int pinchState, float pinchDelta) {}
	public virtual void OnTwist(int twistState, float deltaRotation) {}
	public virtual void OnSwipe(int swipeDirection) {}
	
	/// <summary>
	/// Overridden by components that subscribe to an image button's press event, such as
	/// FlAppImageButtonPressed.
	/// </summary>
	public virtual void OnImageButtonPressed(GameObject go, string name){}
	
//-------------------------------- UI Script Methods --------------------------------
	
}
