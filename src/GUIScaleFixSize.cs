using UnityEngine;

/// <summary>
/// Scales a sprite or label so it appears a fixed physical size in inches, rescaling when the
/// screen size or orientation changes.
/// </summary>
public class GUIScaleFixSize : MonoBehaviour {
	public bool autoRotation = true; //automaticly scale when screen was rotated
	public bool ignoreH = false; // for buttons, highlights etc, you only need to ignore vertical scaling if you know, the button width will be large enough to fit any text in it 
    public float widthInInch; //wanted width of ui element in inch!
    public float heightInInch; //wanted height of ui element in inch!
    public int borderHorizontal; // clamp horizontal extension
    public int borderVertical; // clamp vertical extension
    public bool addScalFactor; // Mainly for gui elements that are close to the phone boarder.
	public int oriW = 800; // original width
    public int oriH = 480; // original height
	public int maxW = 64; // Maximum width of the gui element
	public int maxH = 64; // Maximum height of the gui element
	
	//private variables
	private int widthInPixel;  // real widthInPixel of widget;
    private int heightInPixel; // real heightInPixel of widget;
    private float curDPI; //device current dpi (dots per inch)
    private float screenWInInch;
    private float screenHInInch;
    private UISprite sprite; // to store my own sliced sprite object
	private UILabel label;
	private int _screenW;
	private int _screenH;
	private ScreenOrientation _orientation;
	private float guiHeight;
	private float guiWidth;
	private float newScaleX;
	private float newScaleY;

    private const float DEFAULT_DPI = 218f; // used when the device reports no dpi and as minimum dpi

	public ScreenOrientation orientation {
		get {
			return _orientation;
		}
	}
	
	public int screenW {
		get {
			return _screenW;
		}
	}
	
	public int screenH {
		get {
			return _screenH;
		}
	}

    void Awake() {
        sprite = GetComponent<UISprite>();

		if(sprite == null) {
			label = GetComponent<UILabel>();
			if(label == null) {
				Debug.LogError("Error: Can't apply resolution scaling, because " + gameObject.name + "has no ngui sprite or label attached!");
				// Destroy only takes effect at frame end, so the rest of Awake still runs with
				// both references null.
				Destroy(this);
			}
		}
		
        if (Screen.dpi == 0.0f) {
            curDPI = DEFAULT_DPI;
            Debug.LogWarning("Warning: Cant determine dpi of current device or screen! Set to default but sprite scaling is maybe not correct!");
        }
        else {
            curDPI = Screen.dpi;
        }

        if (widthInInch <= 0.0f) {
            Debug.LogError("Error: No width in inches was set for " + gameObject.name + "!");
            Destroy(this);
        }

        if (heightInInch <= 0.0f && !ignoreH) {
            Debug.LogError("Error: No height in inches was set for " + gameObject.name + "!");
            Destroy(this);
        }

        // Example: 0.5 inch at 326 dpi gives 163 px; on a 160 dpi screen it would be 80, so the
        // clamp below raises it to 109 (0.5 times 218).
        widthInPixel = Mathf.RoundToInt(widthInInch * curDPI);
        heightInPixel = Mathf.RoundToInt(heightInInch * curDPI);

		//clamp extension to a minimum at default dpi
		if(widthInPixel < Mathf.RoundToInt(widthInInch * DEFAULT_DPI)) {
			widthInPixel = Mathf.RoundToInt(widthInInch * DEFAULT_DPI);
		}
		if(heightInPixel < Mathf.RoundToInt(heightInInch * DEFAULT_DPI)) {
			heightInPixel = Mathf.RoundToInt(heightInInch * DEFAULT_DPI);
		}
		
		if(sprite != null) {
			guiHeight = sprite.height;
			guiWidth  = sprite.width;
		}
		else if(label != null) {
			guiHeight = label.height;
			guiWidth  = label.width;
		}
        changeScreen();
    }

	// Use this for initialization
	void Start () {
	}

	public void changeScreen() {
		_orientation = Screen.orientation;
		_screenW = Screen.width;
		_screenH = Screen.height;

		screenWInInch = 1f * _screenW / curDPI;
		screenHInInch = 1f * _screenH / curDPI;
		// Start again from the size in inches, so a clamp to a smaller screen does not stay.
		widthInPixel = Mathf.RoundToInt(widthInInch * Mathf.Max(curDPI, DEFAULT_DPI));
		heightInPixel = Mathf.RoundToInt(heightInInch * Mathf.Max(curDPI, DEFAULT_DPI));
		

		//clamp max size to minus boarder	
		if(widthInPixel+(borderHorizontal*2) > _screenW) {
			widthInPixel = _screenW-(borderHorizontal*2);
		}
		if(heightInPixel+(borderVertical*2) > _screenH) {
			heightInPixel = _screenH - (borderVertical*2);
		}
		// Scale is target pixels divided by the widget's size read in Awake; for example 163 over
		// 64 gives about 2.55.
		newScaleX = (1f * widthInPixel) / (1f * guiWidth);
		
		if(ignoreH) {
			// With ignoreH the height scale copies the width scale, so the widget keeps its aspect
			// ratio.
			newScaleY = newScaleX;
		}
		else {
			newScaleY = (1f * heightInPixel) / (1f * guiHeight);
		}

		if(addScalFactor) {
			// Example: at 326 dpi the ratio is 0.669, so tmp is 0.331 and the scale grows by about
			// a third; at exactly 218 dpi it is unchanged.
			float tmp = DEFAULT_DPI / curDPI;
			tmp = Mathf.Abs(1f - tmp);
			newScaleX = newScaleX + (newScaleX * tmp);
			newScaleY = newScaleY + (newScaleY * tmp); // for making the button look more correct ;-)
		}
		
		//Scale check
		if(float.IsNaN(newScaleX) || newScaleX == float.PositiveInfinity || newScaleX == float.NegativeInfinity) {
			newScaleX = 1f;
		}
		
		if(float.IsNaN(newScaleY) || newScaleY == float.PositiveInfinity || newScaleY == float.NegativeInfinity) {
			newScaleY = 1f;
		}
		
		if(sprite != null) {
			sprite.gameObject.transform.localScale = new Vector3(newScaleX, newScaleY, 1f);
		}
		
		if(label != null) {
			label.gameObject.transform.localScale = new Vector3(newScaleX, newScaleY, 1f);
		}
	}

	void setTexture() {

	}
	
	// Rescale if the screen changed while the object was disabled
	void OnEnable () {
		// Update does not run while disabled, so a screen change in that time is caught here.
		if(Screen.orientation != _orientation || Screen.width != _screenW || Screen.height != _screenH) {
			changeScreen();
		}
	}

	// Update is called once per frame
	void Update () {
		if(autoRotation) {
			if(Screen.orientation != _orientation || Screen.width != _screenW || Screen.height != _screenH) {
				changeScreen();
		    }
		}
	}
    
}
