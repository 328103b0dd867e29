using UnityEngine;

/// <summary>
/// Tap control for every particle system on this object and its children. Taps closer together than
/// timeBetweenTap seconds are ignored.
/// </summary>
public class FlAppControlParticleSystem : FlAppOnTap {
	public bool controlOnTapObject = true;
	public float timeBetweenTap = 1.0f;
	public bool pauseOnTap = false;
	public bool stopOnTap = false;
	
	private ParticleSystem[] particleObjects;
	private Collider curCollider;
	private Camera mainCam;
	private float curTime = 0;
	private float lastTime = 0;
	private bool isPaused = false;
	private bool isStop = false;
	
	void Start () {
	    initControlParticleSystem();
	}
	
	private void initControlParticleSystem()
	{
		// Must be a component of an object with an particle system component
	    initOnTap();
		// Children are included, so one tap drives the whole effect hierarchy.
		particleObjects = gameObject.GetComponentsInChildren<ParticleSystem>();
		if (particleObjects == null || particleObjects.Length == 0)
		{ // error, no particle system as component
			Debug.LogError("Fatal Error: GameObject "+gameObject.name+" and/or children has no particle system components, but a FlAppControlParticleSystem script attached!");
			Destroy(this);
			return;
		}
		
		// find collider on object
		if(controlOnTapObject)
		{
			curCollider = (Collider) this.gameObject.GetComponent(typeof(Collider));
			if(curCollider == null)
			{ // error, no collider as component
				Debug.LogWarning("Warning: No Collider attached to "+gameObject.name+"!Deactivate collider features!");
				controlOnTapObject = false;
			}
		}		
		
		// find main camera in scene
		GameObject[] mainCams = GameObject.FindGameObjectsWithTag("MainCamera");
		mainCam = (mainCams.Length > 0) ? mainCams[0].GetComponent(typeof(Camera)) as Camera : null; 
		if (mainCam == null)
		{ // error, no valid main camera in scene
			Debug.LogError("Fatal Error: No valid main camera in current scene!");
			Destroy(this);
			return;
		}
		
		// init
		curTime=Time.time;
		// The starting stop and pause state are both read from the first particle system only.
		if(!particleObjects[0].isPlaying) { isStop=true; }
		else { isStop=false; }
		if(!particleObjects[0].isPlaying) { isPaused=true; }
		else { isPaused=false; }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void OnSingleTap(Vector2 pos, GameObject select)
	{
		curTime=Time.time;
		// Debounce: with timeBetweenTap 1.0 and the last accepted tap at 5.0, taps are ignored
		// until after 6.0. lastTime starts at 0, so taps in the first timeBetweenTap seconds are
		// dropped too.
		if (curTime > (lastTime+timeBetweenTap))
		{
			lastTime = Time.time;
			// Deactivate features if controlOnTapObject is true and curObject is not selected
			if(controlOnTapObject)
			{
				RaycastHit hit = new RaycastHit();		
				Ray ray = mainCam.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
				// The match is by the collider itself, so another collider with the same name does
				// not count.
				if(Physics.Raycast(ray,out hit)&& hit.collider!=null && hit.collider == curCollider)
				{
					// apply features		
					bool changePause = false; bool changeStop = false;
					// Pause and stop toggle independently, and each acts only when its option is
					// enabled.
					for(int i=0; i<particleObjects.Length; i++)
					{
						if(pauseOnTap && !isPaused)
						{ particleObjects[i].Pause(); changePause=true; }
						else if(pauseOnTap && isPaused)
						{ particleObjects[i].Play(); }
						if(stopOnTap && isStop)
						{ particleObjects[i].Play(); }
						else if(stopOnTap && !isStop)
						{ particleObjects[i].Stop(); changeStop=true;}
					}
					// A flag stays true only if its action ran on this tap. Resuming or a disabled
					// option clears it.
					if(changePause) { isPaused=true; } else { isPaused=false; }
					if(changeStop) { isStop=true; } else { isStop=false; }
				}			
			}
			else
			{ // No object select, apply features to all game objects
				bool changePause = false; bool changeStop = false;
				for(int i=0; i<particleObjects.Length; i++)
				{
					if(pauseOnTap && !isPaused)
					{ particleObjects[i].Pause(); changePause=true; }
					else if(pauseOnTap && isPaused)
					{ particleObjects[i].Play(); }
					if(stopOnTap && isStop)
					{ particleObjects[i].Play(); }
					else if(stopOnTap && !isStop)
					{ particleObjects[i].Stop(); changeStop=true;}
				}
				
				if(changePause) { isPaused=true; } else { isPaused=false; }
				if(changeStop) { isStop=true; } else { isStop=false; }
			}
		}
	}
}
