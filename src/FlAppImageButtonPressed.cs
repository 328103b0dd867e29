/*
 * Connects an image-button component to a handler that logs each press, and offers a throttle
 * helper to subclasses. initScript takes the button from the inspector or else from the same game
 * object, and destroys the script when neither is set.
 */
using UnityEngine;

 public class FlAppImageButtonPressed : FlAppScript {

    //	Public Vars	------------------------

	public UIFlAppImageButton imageButton;

	protected float m_MinTime;
	private float m_LastTapTimestamp = 0.0f;

	// Use this for initialization
	void Start ()
	{
		initScript();
	}
	
	protected void initScript()
	{
		initFlAppScript();
		
		if(imageButton == null)
		{
			imageButton = (UIFlAppImageButton)gameObject.GetComponent(typeof(UIFlAppImageButton));
		}
		
		if(imageButton == null)
		{
			Debug.LogError("Error: Detected image button pressed script, without a image button script attachted in game object" + gameObject.name + "! Remove script from object!");
			// Destroy is deferred, so return before the next line runs on a null imageButton.
			Destroy(this);
			return;
		}
		
		// Removing the handler before adding it keeps a repeated initScript call from subscribing
		// it twice.
		imageButton.ButtonPressed -= OnImageButtonPressed;
		imageButton.ButtonPressed += OnImageButtonPressed;
	}

	public override void OnImageButtonPressed(GameObject go, string name)
	{
		Debug.Log("Image Button " + imageButton.gameObject + " was pressed!");
	}

	/// <summary>
	/// Returns true and records the time only when at least m_MinTime seconds have passed since the
	/// last accepted call; with m_MinTime left at 0, calls pass whenever time has not gone
	/// backwards.
	/// </summary>
	protected bool PassedMinTime()
	{
		if (Time.time - m_LastTapTimestamp < m_MinTime)
		{
			return false;
		}

		m_LastTapTimestamp = Time.time;
		return true;
	}
	
 }
