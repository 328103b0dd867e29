using UnityEngine;

/// <summary>
/// Tapping controls the Animation on this object: it can pause, stop, or step through the object's
/// animation states in order.
/// </summary>
public class FlAppControlAnimation : FlAppOnTap
{
	
	public bool controlOnTapObject = true;				// trigger animation on object tapping
	
	public bool pauseOnTap;								// pause animation by single tap
	public bool stopOnTap;								// stop animation by single tap	
	public float animSpeed = 0.1f;						// set speed of animation
	
	public float timeBetweenTap = 1.0f;					// define the minimum time between two taps
	public float animStartTime;							// define animation start time i.e. 0.5 = 50%
	
	//--------- Private values ---------------------------------------------
	
	private Animation curAnim;							// current animation
	private Collider curCollider;						// current collider (if controlOnTapObject is set to true
	private Camera mainCam;								// the main camera of the scene (if controlOnTapObject is set to true)
	
	private float curTime;								// the actual time
	private float lastTime;								// the time of the last tapping
	
	private bool isPaused;								// flag signalizing wether animation is paused
	private bool isStop;								// flag signalizing wether animation is stopped
	
	private int curStateIndex;
	private int stateCount;
	
	private AnimationState curState;
	
	//----------------- METHODS ---------------------------------------------
	
	void Start ()
	{
		initControlAnim();
	}
	
	//-------------------- Init / Set Methods presented here -----------------
	
	private void initControlAnim()
	{
		initOnTap();
		
		// Destroy only takes effect at the end of the frame, so initialization returns at once.
		curAnim = (Animation) gameObject.GetComponent(typeof(Animation));
		if(curAnim == null)
		{
			Debug.LogError("Fatal Error: GameObject "  + gameObject.name + " has no animation component, but a FlAppControlAnimation script attached!");
			Destroy(this);
			return;
		}
		
		if(controlOnTapObject)
		{
			curCollider = (Collider) gameObject.GetComponent(typeof(Collider));
			if(curCollider == null)
			{
				Debug.LogWarning("Warning: No Collider attached to " + gameObject.name + "!Deactivate collider features!");
				controlOnTapObject = false;
			}
		}
		
		// Uses the first object tagged MainCamera; with no such object there is no camera.
		GameObject[] mainCams = GameObject.FindGameObjectsWithTag("MainCamera");
		mainCam = (mainCams.Length > 0) ? (Camera) mainCams[0].GetComponent(typeof(Camera)) : null;
		if(mainCam == null)
		{
			Debug.LogError("Fatal Error: No valid main camera in current scene!");
			Destroy(this);
			return;
		}
		
		curTime = Time.time;
		
		int stateCounter = 0;
		foreach (AnimationState animState in curAnim)
		{
			if(stateCounter == 0)
			{
				curState = animState;
			}
			
			animState.speed = animSpeed;
			// Every state starts at animStartTime, a fraction of the clip (0.5 is half way).
			animState.normalizedTime = animStartTime;
			
			stateCounter++;
		}
		
		stateCount = stateCounter;
		
		// isStop follows playAutomatically, so the first stop-mode tap on an idle animation plays
		// the current state and does not skip to the next one.
		if(curAnim.playAutomatically == true)
		{
			isStop = false;
		}
		else
		{
			isStop = true;
		}
	}
	
	//--------------------- End Init / Set Methods -------------------------
	
	void Update () 
	{
	
	}
	
	/*
	 * 
	 * Trigger animation on the tap of selected object
	 * 
	 */
	 
	public override void OnSingleTap (Vector2 pos, GameObject select)
	{
		curTime = Time.time;
		// Taps closer together than timeBetweenTap are ignored. With the default 1.0, a second tap
		// 0.8 s after the first is dropped.
		if(curTime > lastTime + timeBetweenTap)
		{
			lastTime = Time.time;
			
			if(controlOnTapObject)
			{
				RaycastHit hit = new RaycastHit();
	
				Ray ray = mainCam.ScreenPointToRay( new Vector3(pos.x, pos.y, 0.0f) );
		
				// Matching goes by the collider itself, so another collider with the same name does
				// not trigger this animation.
				if (Physics.Raycast (ray, out hit) && hit.collider != null && hit.collider == curCollider)
				{
					if(pauseOnTap && !isPaused && curAnim.isPlaying)
					{
						foreach (AnimationState animState in curAnim)
						{
							// A pause is made by setting every state's speed to 0, and resuming
							// restores animSpeed. It only works while isPlaying is true.
							animState.speed = 0.0f;
						}
						isPaused = true;
					}
					else if(pauseOnTap && isPaused && curAnim.isPlaying)
					{
						foreach (AnimationState animState in curAnim)
						{
							animState.speed = animSpeed;
						}
						isPaused = false;
					}
					
					if(stopOnTap && curAnim.isPlaying)
					{
						curAnim[curState.name].normalizedTime = animStartTime;
						
						curAnim.Sample();
						curAnim[curState.name].enabled = false;
						
						isStop = true;
					}
					else if(stopOnTap && !curAnim.isPlaying)
					{
						if(!isStop)
						{
							// The index advances only after a play that ran to its end. A tap
							// after an explicit stop replays the same state.
							curStateIndex++;
						}
						// The index wraps to 0 after the last state. With 3 states, the sequence
						// is 0, 1, 2, 0.
						if(curStateIndex == stateCount)
						{
							curStateIndex = 0;
						}
						
						if(curStateIndex < stateCount)
						{
							int sCounter = 0;
							foreach (AnimationState animState in curAnim)
							{
								if(curStateIndex == sCounter)
								{
									curState = animState;
								}
								sCounter++;
							}
							
							curAnim.Play(curState.name);
							isStop = false;
						}
						else
						{
							curAnim.Rewind();
							curAnim[curAnim.clip.name].normalizedTime = animStartTime;
							
							curAnim.Play();
							isStop = false;
						}
					}
				
					// When neither pause nor stop mode is set, a tap on a finished animation plays
					// the next state in order.
					if(!curAnim.isPlaying && !isPaused && !stopOnTap)
					{
						// if animation stops on end reset to start
						curStateIndex++;
						
						if(curStateIndex == stateCount)
						{
							curStateIndex = 0;
						}
						
						if(curStateIndex < stateCount)
						{
							int sCounter = 0;
							foreach (AnimationState animState in curAnim)
							{
								if(curStateIndex == sCounter)
								{
									curState = animState;
								}
								sCounter++;
							}
							
							curAnim.Play(curState.name);
						}
						else
						{
							curStateIndex = 0;
							
							int sCounter = 0;
							foreach (AnimationState animState in curAnim)
							{
								if(sCounter == 0)
								{
									curState = animState;
								}
							}
							curAnim.Play(curState.name);
						}
					}
				}
			}
			else
			{
				if(pauseOnTap && !isPaused && curAnim.isPlaying)
				{
					foreach (AnimationState animState in curAnim)
					{
						animState.speed = 0.0f;
					}
					isPaused = true;
				}
				else if(pauseOnTap && isPaused && curAnim.isPlaying)
				{
					foreach (AnimationState animState in curAnim)
					{
						animState.speed = animSpeed;
					}
					isPaused = false;
				}
				
				if(stopOnTap && curAnim.isPlaying)
				{
					curAnim[curState.name].normalizedTime = animStartTime;
					
					curAnim.Sample();
					curAnim[curState.name].enabled = false;
					
					isStop = true;
				}
				else if(stopOnTap && !curAnim.isPlaying)
				{
					if(!isStop)
					{
						curStateIndex++;
					}
					if(curStateIndex == stateCount)
					{
						curStateIndex = 0;
					}
					
					if(curStateIndex < stateCount)
					{
						int sCounter = 0;
						foreach (AnimationState animState in curAnim)
						{
							if(curStateIndex == sCounter)
							{
								curState = animState;
							}
							sCounter++;
						}
						
						curAnim.Play(curState.name);
						isStop = false;
					}
					else
					{
						curAnim.Rewind();
						curAnim[curAnim.clip.name].normalizedTime = animStartTime;
							
						curAnim.Play();
						isStop = false;
					}
				}
				
				if(!curAnim.isPlaying && !isPaused && !stopOnTap)
				{
					// if animation stops on end reset to start
					curStateIndex++;
					
					if(curStateIndex == stateCount)
					{
						curStateIndex = 0;
					}
					
					if(curStateIndex < stateCount)
					{
						int sCounter = 0;
						foreach (AnimationState animState in curAnim)
						{
							if(curStateIndex == sCounter)
							{
								curState = animState;
							}
							sCounter++;
						}
						
						curAnim.Play(curState.name);
					}
					else
					{
						curStateIndex = 0;
						int sCounter = 0;
						foreach (AnimationState animState in curAnim)
						{
							if(sCounter == 0)
							{
								curState = animState;
							}
						}
						curAnim.Play(curState.name);
					}
				}
			}
		}
	}
}
