/*
 * Opens URL when the pressed image button's name matches and PassedMinTime allows it, with
 * m_MinTime set to 1.
 */
using UnityEngine;

public class FlAppOpenURLOnPressed : FlAppImageButtonPressed {

	public string URL;
	
	void Start () {
		m_MinTime = 1;
		initScript ();
	}
	
	public override void OnImageButtonPressed(GameObject go, string name) {
		
		if (PassedMinTime() && name == imageButton.gameObject.name) {
			Application.OpenURL(URL);
		}
		
	}
}
