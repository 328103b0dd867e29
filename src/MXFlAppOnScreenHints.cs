using UnityEngine;

//Shows hints on screen
public class MXFlAppOnScreenHints : MonoBehaviour {

	//string array which holds all the on screen hints which should be displayed
	public string[] ScreenHints;
	public float ScreenHintDelay = 3.0f;
	public float showHintDelay = 1.0f;
	[HideInInspector]
	public bool isTutorialActive;
	private MXFlAppAPI flappApi;
	private float curScreenHintDelay;
	private float curShowHintDelay;
	private bool showHint;
	private bool hideHint;
	private float hideAlpha;

	private UILabel hintLabel;
	private TweenAlpha tweenScript;
	private bool tweenForward;
	private int lastHint = -1; //stores the last shown hint
	
	//Startup
	void Start () {
		//Find the flappApi reference
		flappApi = (MXFlAppAPI)FindObjectOfType(typeof(MXFlAppAPI));
		if(flappApi == null) {
			Debug.LogError("Fatal Error: Can't find FlAppApi object reference!");
			Destroy(this);
			return;
		}

		if(ScreenHints.Length < 1) {
			Debug.LogError("Error: No screen hints were set in the inspector!");
			Destroy(this);
			return;
		}

		hintLabel = (UILabel)gameObject.GetComponent(typeof(UILabel));
		if(hintLabel == null) {
			Debug.LogError("Fatal Error: Can't find UILabel component for game object " + gameObject.name + "!");
			Destroy(this);
			return;
		}

		tweenScript = (TweenAlpha)gameObject.GetComponent(typeof(TweenAlpha));
		if(tweenScript == null) {
			Debug.LogError("Fatal Error: Can't find TweenAlpha component for game object " + gameObject.name + "!");
			Destroy(this);
			return;
		}

		// The lower end of the tween is the hidden level, whichever way the tween runs.
		if(tweenScript.from >= tweenScript.to) {
			hideAlpha = tweenScript.to;
		}
		else {
			hideAlpha = tweenScript.from;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		//Check if a ar target is currently tracked and check if the current screen hint should be hidden or showed again!
		if(flappApi.activeTracking == false && isTutorialActive == false && hideHint == false) {
			//Check if a hint should be displayed
			if(!showHint) {
				curScreenHintDelay += Time.deltaTime;
	
				//Dispay a new screen hint after the curScreenHintDelay is reached
				if(curScreenHintDelay >= ScreenHintDelay) {
				
					//Select a new hint
					int index = Random.Range(0, ScreenHints.Length);

					// Drawing the same index as last time skips this frame, and the delay stays
					// past its limit, so a fresh hint is tried next frame. A single hint is always
					// shown again.
					if(lastHint != index || ScreenHints.Length == 1) {
	
						showHint = true;					
						hintLabel.text = ScreenHints[index];
						curShowHintDelay = 0;
						lastHint = index;

						// Toggle is called only when the tween was disabled; when it is already
						// enabled the new text shows at the current alpha.
						if(!tweenScript.enabled) {
							tweenScript.enabled = true;
							tweenScript.Toggle();
						}
					}
					else {
						showHint = false;
					}
				}
				
			}
			else {
				
				curShowHintDelay += Time.deltaTime;	
				if(curShowHintDelay > showHintDelay) {
					hideHint = true;
					tweenScript.Toggle();
					curShowHintDelay = 0;
				}
			}
		}
		//hide the current hint because a new tracking event starts
		else {
			// Fading out happens only when the label is visible above the hidden level and no fade
			// is in progress.
			if(tweenScript.alpha > hideAlpha && hideHint == false) {
				hideHint = true;
				showHint = false;
				tweenScript.Play(false);
			}
		}
	}

	/// <summary>
	/// Meant as the tween's finish callback; it only resets state after a fade reaches the hidden
	/// level, restarting the wait for the next hint.
	/// </summary>
	public void OnFinished_Tween() {
		if(tweenScript.alpha == hideAlpha && hideHint) {
			showHint = false;
			curScreenHintDelay = 0.0f;
			tweenScript.alpha = 0f;
			
			hideHint = false;
		}
	}
}
