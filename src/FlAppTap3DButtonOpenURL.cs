using UnityEngine;

public class FlAppTap3DButtonOpenURL : FlAppTap3DButton {
	public string URL = string.Empty;
	
	// Use this for initialization
	void Start () {
		// At most one URL open per second, however fast taps arrive.
		m_MinTime = 1.0f;
		initFlAppTap3DButtonOpenURL();
	}
	
	protected void initFlAppTap3DButtonOpenURL () {
		initTap3DButton();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void On3DButtonTap(){
		if (PassedMinTime())
		{
			Application.OpenURL(URL);	
		}
	}
	
}
