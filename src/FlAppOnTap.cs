/*
 * Base for tap-driven components: initialization connects to the manager objects and asks the
 * gesture handler to create a single-tap gesture for this object, and the tap handler itself does
 * nothing.
 */
using UnityEngine;

public class FlAppOnTap : FlAppScript 
{
	void Start ()
	{
		initOnTap();
	}
	
	//----------------------------- Init Methods presented here -----------------------
	
	protected void initOnTap()
	{
		initFlAppScript();
		
		sendGestureMessage("createSingleTap", gameObject);
	}
	
	//---------------------------- End Init methods -----------------------------------
	
	public override void OnSingleTap(Vector2 pos, GameObject select)
	{
	}
	
}
