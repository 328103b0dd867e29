/*
 * Starts the tutorial on a press, at most once per activation. A press clears buttonIsActive, and
 * so does disabling; only OnFinished_Tween on an active object sets it again. Presses after the
 * tutorial is quit are ignored.
 */
using UnityEngine;

public class FlAppTutorialButton : FlAppImageButtonPressed {
	
	private ControlTutorialPanel tutorial;
	private bool buttonIsActive = true;
	
	void Start () {
		initScript ();
		GameObject gotut = GameObject.Find("Tutorial");
		tutorial = (ControlTutorialPanel)gotut.GetComponent (typeof(ControlTutorialPanel));
	}
	
	public void OnFinished_Tween() {
		
		if(gameObject.active) {
			buttonIsActive = true;
		}
	}
	
	void OnDisable() {
		buttonIsActive = false;
	}

	public override void OnImageButtonPressed(GameObject go, string name) {
		
		if(!tutorial.quitTutorial && buttonIsActive) {
			
			buttonIsActive = false;
			tutorial.initTutorial();
		}
	}
}
