using UnityEngine;
// in order to get use a swipe gesture u will have to 
// create a new swipe gesture derived from this
// class and add your custom functionality in function on swipe
//modifier function for right left up down
// accepting and blocking: flAppSwipeScript.acceptGesture
public class FlAppSwipeScript : FlAppScript {
	//here u can write your optional step actions

	[HideInInspector]
	public enum acceptGesture
	{
		/// <summary>
		/// Values 1 to 4 must equal the direction ints passed to OnSwipe, because single-direction
		/// modes compare them by cast. Values 5 to 7 are combined filters.
		/// </summary>
		Right = 1,
		Left = 2,
		Up = 3,
		Down = 4,
		LeftAndRight = 5,
		UpAndDown = 6,
		All = 7
	}
	//all gestures u accept
	public acceptGesture acceptSwipeGesture;
	//last swipe direction of gesture
	private int lastSwipeDirection;
	//current swipe direction of gesture
	protected int swipeRecoDir;
	// Use this for initialization
	void Start () 
	{
		initFlAppSwipe();
	}
	
	
	protected void initFlAppSwipe()
	{
		initFlAppScript();
		sendGestureMessage( "createSwipeGesture", gameObject);
		contentObject = gameObject;
	}
	// Update is called once per frame
	void Update () {
	
	}
	
	// the function that handles your swiping
	// u have to override this in order to create 
	// an action. The swipe gesture is not like the
	// tap gesture, because u can create any gesture
		// as you like. so this is a general swipe functionality with 
		// general modifier. below you can select a function for your
		// modifier
		
		// accepts all gestures u can also override this function
		public override void OnSwipe(int swipeDir)
		{
			// Every branch moves the old swipeRecoDir into lastSwipeDirection, even on rejection.
			// A rejected swipe sets swipeRecoDir to 0. For example, mode LeftAndRight with swipe
			// Up (3) gives 0.
			if(acceptSwipeGesture == acceptGesture.All)
			{
				//set last then current swipe direction
				lastSwipeDirection = swipeRecoDir;
				swipeRecoDir = swipeDir;
			}
			else if(acceptSwipeGesture == acceptGesture.LeftAndRight)
			{
				if(swipeDir == (int) acceptGesture.Left
				   || swipeDir == (int) acceptGesture.Right)
				{
					//set last then current swipe direction
					lastSwipeDirection = swipeRecoDir;
					swipeRecoDir = swipeDir;
				
				}
				else
				{
					//set last then current swipe direction
					lastSwipeDirection = swipeRecoDir;
					swipeRecoDir = 0;
				}
			}
			else if(acceptSwipeGesture == acceptGesture.UpAndDown)
			{
				if(swipeDir == (int) acceptGesture.Up
				   || swipeDir == (int) acceptGesture.Down)
				{
					//set last then current swipe direction
					lastSwipeDirection = swipeRecoDir;
					swipeRecoDir = swipeDir;
				
				}
				else
				{
					//set last then current swipe direction
					lastSwipeDirection = swipeRecoDir;
					swipeRecoDir = 0;
				}
			}
			else if(swipeDir == (int) acceptSwipeGesture)
			{
				//set last then current swipe direction
				lastSwipeDirection = swipeRecoDir;
				swipeRecoDir = swipeDir;
			}
			else
			{
				//reset the last swipe dir to none
				//set last then current swipe direction
				lastSwipeDirection = swipeRecoDir;
				swipeRecoDir = 0;
			}
		}
}
