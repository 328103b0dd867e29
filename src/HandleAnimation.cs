using UnityEngine;
 
/// <summary>
/// Tap control for the Animation component. Aktion selects pause and resume, stop and restart or
/// next clip, or a crossfade to the next clip.
/// </summary>
[RequireComponent(typeof(Animation))]
public class HandleAnimation : FlAppOnTap {
	public enum Select { Pause, Stop, Next };
	public Select Aktion = Select.Pause;
	
	public bool controlOnTapObject = true;
	public float animSpeed = 1.0f;
	public float animStartTime = 0.0f;
	public float timeBetweenTap = 1.0f;
	
	private Animation curAnim;
	private Collider curCollider;
	private Camera mainCam;
	private float curTime = 0;
	private float lastTime = 0;
	private int stateCount = 0;
	private int curStateIndex = 0;
	private bool isStop = false;
	private bool isPaused = false;
	private string[] nameState;
	
	// Use this for initialization
	void Start () {
		initControlAnim();
	}
	
	private void initControlAnim()
	{		
		initOnTap();
	    curAnim = GetComponent<Animation>();
		if (curAnim == null)
		{ // error, no animation
			Debug.LogError("Fatal Error: GameObject "+name+" has no animation component, but a FlAppControlAnimation script attached!");
			Destroy(this);
			return;
		}
		
		if(controlOnTapObject)
		{ // find collider only when control on object is wanted by user
			curCollider = GetComponent<Collider>();
			if(curCollider == null)
			{ // error, no collider
				Debug.LogWarning("Warning: No Collider attached to "+name+"!Deactivate collider features!");
				controlOnTapObject = false;
			}
		}
		
		// find main camera in scene
		GameObject[] mainCams = GameObject.FindGameObjectsWithTag("MainCamera");
		mainCam = (mainCams.Length > 0) ? mainCams[0].GetComponent<Camera>() : null; 
		if (mainCam == null)
		{ // error, no main camera
			Debug.LogError("Fatal Error: No valid main camera in current scene!");
			Destroy(this);
			return;
		}
		
		// init curAnim, speed, start time, selection
		curTime = Time.time;
		// Clip names are cached in enumeration order. curStateIndex indexes this array and wraps
		// to 0 at stateCount.
		nameState = new string[curAnim.GetClipCount()];
		int index=0;
		foreach (AnimationState state in curAnim) 
		{
			// Every clip gets the same speed and start time.
			state.speed = animSpeed;
			state.time = animStartTime;
			nameState[index] = state.name;
			index++;
		}
		stateCount = index;
		
		// if animations start automatically, isStop is false
		if(!curAnim.playAutomatically)
		{ isStop = true; }
		else
		{ isStop = false; }
		
	}
	
	private void handleTap()
	{		
		// Pause sets the state speed to 0 instead of stopping. Resume restores animSpeed.
		if(Aktion == Select.Pause)
		{
			// stateCount==1
			if(curAnim.isPlaying)
			{
				if(isPaused)
				{ // animation is running, continue
					foreach (AnimationState state in curAnim) 
					{ state.speed = animSpeed; }
					isPaused = false;
				}
				else
				{ // pause animation
					foreach (AnimationState state in curAnim) 
					{ state.speed = 0.0f; }
					isPaused = true;
				}
				
			}
			else
			{ // start animation from current time
				curAnim.Play(nameState[curStateIndex]);
			}
		}
		else if(Aktion == Select.Stop)
		{ // stateCount==1
			if(curAnim.isPlaying)
			{ // initial state
				// Rewind to animStartTime and sample before stopping, so the object shows the
				// start pose and not the pose where it stopped.
				curAnim[nameState[curStateIndex]].time = animStartTime;
				curAnim.Sample();
				curAnim.Stop(nameState[curStateIndex]);
				isStop=true;
			}
			else if(!isStop)
			{ // next state
				curStateIndex++;
				if(curStateIndex==stateCount)
				{ curStateIndex=0; }
				curAnim.Play(nameState[curStateIndex]);
			}
			else
			{ // restart state
				curAnim.Play(nameState[curStateIndex]);
				isStop = false;
			}
		}
		else if(Aktion == Select.Next)
		{ // stateCount >= 1
			if(curAnim.isPlaying)
			{
				curStateIndex++;
				if(curStateIndex==stateCount)
				{ curStateIndex=0; }
				// Blends into the next clip over 1.0 second instead of switching at once.
				animation.CrossFade(nameState[curStateIndex],1.0f);
			}
			else if(isStop)
			{ // restart state
				curAnim.Play(nameState[curStateIndex]);
				isStop = false;
			}
			else
			{ // next state
				curStateIndex++;
				if(curStateIndex==stateCount)
				{ curStateIndex=0; }
				curAnim.Play(nameState[curStateIndex]);
			}
		}
		
	}
	
	public override void OnSingleTap (Vector2 pos, GameObject select)
	{
		curTime=Time.time;
		// Same debounce as the particle control: taps within timeBetweenTap of the last accepted
		// one are dropped.
		if (curTime > (lastTime+timeBetweenTap))
		{
			lastTime = Time.time;
			// Deactivate features if controlOnTapObject is true and curObject is not selected
			if(controlOnTapObject)
			{
				RaycastHit hit = new RaycastHit();		
				Ray ray = mainCam.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
				// The hit collider is matched by reference, so a copy of this object with the same
				// name does not count.
				if(Physics.Raycast(ray,out hit)&& hit.collider!=null && hit.collider == curCollider)
				{
					// apply features		
					handleTap();
				}
			}
			else
			{ // apply features
				handleTap();
			}
		}
	}
	
}
