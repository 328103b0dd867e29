using UnityEngine;

public class GUIScaleToFillScreen : MonoBehaviour {
	public int maxW; // maximum width. if screen width is larger than this number use this number as sprite width!
	public int maxH; // maximum height
	public bool autoRotation = true; //automaticly rescale sprite when screen rotation changes
	private ScreenOrientation orientation;
	private int screenW;
	private int screenH;
	private UISprite sprite;
	
	void Awake() {
		sprite = GetComponent<UISprite>();		
		if(sprite == null) {
			Debug.LogError("Error: Can't apply resolution scaling, because " + gameObject.name + "has no ngui sprite attached!");
			Destroy(this);
			return;
		}
		
		if(sprite.type != UISprite.Type.Sliced) {
			Debug.LogWarning("Warning: Sprite " + sprite.gameObject.name + " is not sliced! Scaling maybe look wrong!");
		}
		
		changeScreen();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void changeScreen() {
		orientation = Screen.orientation;
		screenW = Screen.width;
		screenH = Screen.height;
		
		// Zero for both maxima means no limit; otherwise the screen size is used only when it fits
		// within both maxima.
		if((maxW == 0 && maxH == 0) || (maxW >= screenW && maxH >= screenH)) {
			sprite.width = screenW;
			sprite.height = screenH;
		}
		else {
			// Each side is clamped to its own maximum, so a zero maximum can produce a zero-sized
			// sprite.
			sprite.width = Mathf.Min(screenW, maxW);
			sprite.height = Mathf.Min(screenH, maxH);
		}	
	}
	
	// Update is called once per frame
	void Update () {
		if(autoRotation) {
			if(Screen.orientation != orientation || Screen.width != screenW || Screen.height != screenH) {
				changeScreen();
		    }
		}
	}
}
