using UnityEngine;

/// <summary>
/// Image button of the FlApp GUI. Tells the scripts that listen to it (FlAppImageButtonPressed and
/// its subclasses) when it was clicked, with its game object and its name.
/// </summary>
public class UIFlAppImageButton : UIImageButton {

	public delegate void ButtonPressedHandler(GameObject go, string name);

	//raised on every click; listeners compare the name to know which button it was
	public event ButtonPressedHandler ButtonPressed;

	//the gui toolkit sends OnClick when the button was clicked
	void OnClick () {
		if(ButtonPressed != null) {
			ButtonPressed(gameObject, gameObject.name);
		}
	}
}
