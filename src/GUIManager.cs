using System;
using System.Collections;
using UnityEngine;

/*
 *  FLApp GUIManager
 *  Creates the following gui elements: Label, Sprite, ImageButton, Texture, SelectionPanel
 *	The following functions will use the specified font, sprite atlas and the parent object reference to create 
 *  the above elements.
 *	
 *  Example: My given argument for creating a label is a string of text, a Vector2 for the position I want to use,
 *	and an optional string specifing the name for an anchor (possible parent object). My font is specified once in
 *	the inspector inside unity and all my new labels are using this font as default. The text itself is created as game object.
 *	
 *  - You can add new images to the atlas if you want. Sprites are looked up by their name in the atlas.
 *	- For default parent I recommend the ImageTarget object or the plane which will be created if the sample was loaded.
 */
public class GUIManager : MonoBehaviour {

	//Declaration of major classes for easier code readability
	public GameObject guiParent;
	public UIAtlas guiAtlas;
	public UIFont guiFont;

	//
	//INTERNAL USE!
	//
	public string guiSelecBack;
	public string guiScrollBack;
	public string guiScrollFront;
	public int  maxItemsPerSelection;


	// Use this for initialization
	void Start () {
		//Check if a default parent object was specified if not throw a warning!
		if(guiParent == null) {
			Debug.LogWarning("Parent for adding new gui elements was not set!");
		}

		//Check if a default atlas was set if not throw a warning!
		if(guiAtlas == null) {
			Debug.LogWarning("Gui Atlas was not set!");
		}

		//Check if a default font was set if not throw a warning!
		if(guiFont == null) {
			Debug.LogWarning("Gui Font was not set!");
		}

		//Scroll view
		if(maxItemsPerSelection == 0) {
			maxItemsPerSelection = 100;
		}
	}

	// Update is called once per frame
	void Update() {
	}

	void OnTap() {
		Debug.Log("Tap vom TapRecognizer erkannt!");
	}

	//Clean everything up
	void unregisterFlAppScript(FlAppScript script) {
	}
	
	//
	//
	//GET? set functions for manageing the gui from outside
	//
	//
	
	//
	//Label functions
	//

	// Creates a new game object with the specified parameters.
	// parameters in order of appearance: caption, position and optionaly parent or anchor object specified with the name 
	// returns the created label
	GameObject createLabel(GameObject sender, string caption, Vector2 pos, string anchor="")
	{
		UILabel lb = null;
		// Only an empty anchor means "use guiParent"; a name that matches no child falls back to
		// guiParent with a warning instead of failing.
		if(anchor == string.Empty) {
			lb = NGUITools.AddWidget<UILabel>(guiParent);
		}
		else {
			
			//get child transformations to find the required anchor 
			Component[] children = guiParent.GetComponentsInChildren(typeof(Transform));
			// The loop does not stop at the first match, so when several children share the anchor
			// name the last one in GetComponentsInChildren order wins; guiParent itself is
			// included and can match.
			int index = -1;
			for(int ii = 0; ii < children.Length; ii++) {
				if(children[ii].name == anchor) {
					index = ii;
				}
			}
			
			if(index == -1) {
				Debug.LogWarning("Cant find anchor: " + anchor + "!");
				lb = NGUITools.AddWidget<UILabel>(guiParent);
			}
			else {
				lb = NGUITools.AddWidget<UILabel>(children[index].gameObject);
			}

		}
		
		// NGUITools.AddWidget has already parented the widget, so the position set here is local
		// to the chosen anchor, not to the screen.
		lb.font = guiFont;
		lb.text = caption;
		lb.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);
		
		// MakePixelPerfect runs after font and text are set, because the label's pixel size
		// depends on both.
		lb.MakePixelPerfect();
		return lb.gameObject;
	}

	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	// Sets a new color for the specified label
	void setLabelColor( GameObject sender, GameObject label, Color c) {

		UILabel o = (UILabel)label.GetComponent(typeof(UILabel));

		if(o == null ) {
			Debug.LogError("Error: GameObject: " + label.name + " is not a UILabel!");
			return;
		}
	
		o.color = c;
	}

	// Sets a new caption for the specified label
	void setLabelText( GameObject sender, GameObject label, string caption) {

		UILabel o = (UILabel)label.GetComponent(typeof(UILabel));
		
		if(o == null ) {
			Debug.LogError("Error: GameObject: " + label.name + " is not a UILabel!");
			return;
		}
		o.text = caption;
	}

	//sets the label effect to none, shadow or outline. 
	//specify the effectColor in 32 bit presition (0-1) and the effDistance as Vector2 (use 1,1 for bottom-right shadow)
	void setLabelEffect( GameObject sender, GameObject label, int eff, Color effColor, Vector2 effDis) {
		UILabel o = (UILabel)label.GetComponent(typeof(UILabel));
		
		if(o == null ) {
			Debug.LogError("Error: GameObject: " + label.name + " is not a UILabel!");
			return;
		}

		// Values other than 0, 1 or 2 leave the current effect style unchanged, but the colour and
		// distance below are still applied.
		if(eff == 0) {
			o.effectStyle = UILabel.Effect.None;
		}
		if(eff == 1) {
			o.effectStyle = UILabel.Effect.Shadow;
		}
		if(eff == 2) {
			o.effectStyle = UILabel.Effect.Outline;
		}
			
		o.effectColor = effColor;
		o.effectDistance = effDis;
	}

	//
	//Sprite functions
	//

	// Creates a new sprite from the current atlas and uses the specified name as the sprite to depict
	// Arguments: sender(for logging purpose at the moment), the sprite name which should be used from atlas, Vector2 as position and (optional) an anchor name
	// returns the UISprite object
	GameObject createSprite(GameObject sender, string spriteName, Vector2 pos, string anchor="") {

		UISprite sp = null;

		// An empty atlas returns null before any widget is created, so callers must check the
		// result.
		if(guiAtlas.spriteList.Count <= 0) {
			Debug.LogError("Cant create sprite! No sprite within current atlas!");
			return null;
		}

		int ind = -1;
		for(int ii=0; ii < guiAtlas.spriteList.Count; ii++) {
			// The first sprite with a matching name is used, so duplicate names in the atlas
			// resolve to the earliest entry.
			if(guiAtlas.spriteList[ii].name == spriteName) {
				ind = ii;
				break;
			}
		}
		
		if(ind == -1) {
			Debug.LogError("Can not creating sprite! " + spriteName + " does not exists in current atlas!");
			return null;
		}
		//create new object within parent object context when anchor is specified
		if(anchor == string.Empty) {
			sp = NGUITools.AddWidget<UISprite>(guiParent);
		}
		else {
			Component[] children = guiParent.GetComponentsInChildren(typeof(Transform));
			int index = -1;
			for(int ii = 0; ii < children.Length; ii++) {
				if(children[ii].name == anchor) {
					index = ii;
				}
			}
			
			if(index == -1) {
				Debug.LogWarning("Cant find anchor: " + anchor + "!");
				sp = NGUITools.AddWidget<UISprite>(guiParent);
			}
			else {
				sp = NGUITools.AddWidget<UISprite>(children[index].gameObject);
			}
		}
		sp.atlas = guiAtlas;
		// The name is copied from the atlas entry rather than the argument, though both are equal
		// once the lookup has matched.
		sp.spriteName = guiAtlas.spriteList[ind].name;
		sp.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);
		
		sp.MakePixelPerfect();
		return sp.gameObject;
	}

	//
	//
	// Returns the UISprite object of a game object which was returned from sprite creation method
	UISprite getUISprite(GameObject sprite) {
		UISprite o = (UISprite)sprite.GetComponent(typeof(UISprite));
		
		if(o == null ) {
			Debug.LogError("Error: GameObject: " + sprite.name + " is not a UISprite!");
			return null;
		}
		return o;
	}

	// Set a new sprite for the current sprite.
	// returns true of false
	bool setSprite( GameObject sender, GameObject sprite, string spriteName) {

		UISprite o = getUISprite(sprite);
		if(o == null) {
			return false;
		}

		int ind = -1;
		for(int ii=0; ii < guiAtlas.spriteList.Count; ii++) {
			if(guiAtlas.spriteList[ii].name == spriteName) {
				ind = ii;
				break;
			}
		}
		
		if(ind == -1) {
			Debug.LogError("Can not set sprite! " + spriteName + " does not exists in current atlas!");
			return false;
		}
		o.spriteName = guiAtlas.spriteList[ind].name;
		
		return true;
	}

	// change the sprites sprite type. (0 -simple, 1 -sliced, 2 -tiled, 3 -filled)
	void setSpriteType( GameObject sender, GameObject sprite, int spriteType) {

		UISprite o = getUISprite(sprite);
		if(o == null) {
			return;
		}

		// Values outside 0 to 3 leave the sprite type unchanged without any log.
		if(spriteType == 0) {
			o.type = UISprite.Type.Simple;
		}
		if(spriteType == 1) {
			o.type = UISprite.Type.Sliced;
		}
		if(spriteType == 2) {
			o.type = UISprite.Type.Tiled;
		}
		if(spriteType == 3) {
			o.type = UISprite.Type.Filled;
		}
	}

	//This sets the new colour of the current sprite. Use as much precision as needed.
	void setSpriteColor(GameObject sender, GameObject sprite, Color c) {
		UISprite o = getUISprite(sprite);

		if(o == null) {
			return;
		}

		o.color = c;
	}

	// Returns the anchor for a new element: guiParent for an empty name, else the last child of
	// guiParent with that name, as createLabel and createSprite look it up (guiParent when none).
	GameObject getAnchor(string anchor) {
		if(anchor == string.Empty) {
			return guiParent;
		}
		Component[] children = guiParent.GetComponentsInChildren(typeof(Transform));
		int index = -1;
		for(int ii = 0; ii < children.Length; ii++) {
			if(children[ii].name == anchor) {
				index = ii;
			}
		}
		if(index == -1) {
			Debug.LogWarning("Cant find anchor: " + anchor + "!");
			return guiParent;
		}
		return children[index].gameObject;
	}

	//
	//
	//ImageButton functions
	//
	//
	
	//Creates a image Button which can be used as different function buttons. A image button is a complex ui element
	//which is constisting of at least a child object for containing a sprite or another ui element, a sprite itself which
	//is the visual appearance and a label element which is used for displaying describing text that is connected to the button.
	//image buttons also need a widgetcollider to receive click events. With this function its attached automatically!
	//arguements: the sprite file name to use, the caption the buttons label should hold, 
	//position as Vector2 and the optinal anchor name
	//returns the created image button or null
	GameObject createImageButton(GameObject sender, string spriteName, string caption, Vector2 pos, string anchor="") {
	
		//now check if the sprite is available an create a new object for the sprite
		//create new sprite
		if(guiAtlas.spriteList.Count <= 0) {
			Debug.LogError("Cant create image button! No sprites within current atlas!");
			return null;
		}
		
		int ind = -1;
		for(int ii=0; ii < guiAtlas.spriteList.Count; ii++) {
			if(guiAtlas.spriteList[ii].name == spriteName) {
				ind = ii;
				break;
			}
		}
		
		if(ind == -1) {
			Debug.LogError("Can not create image button ! " + spriteName + " does not exists in current atlas!");
			return null;
		}
		
		//create a new child game object of the anchor to use as ui element container
		GameObject imageButton = NGUITools.AddChild(getAnchor(anchor));
		imageButton.name = spriteName + "_imageButton";
		
		//When all is okay create a new gui sprite, label and image button script for the button
		UISprite sp = NGUITools.AddWidget<UISprite>(imageButton);
		sp.gameObject.name = spriteName + "_sprite";
		sp.atlas = guiAtlas;
		sp.spriteName = guiAtlas.spriteList[ind].name;
		// Sprite and label get the same local position, so the caption is drawn centred on top of
		// the image rather than beside it.
		sp.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);		
		sp.MakePixelPerfect();
		
		UILabel lb = NGUITools.AddWidget<UILabel>(imageButton);
		lb.gameObject.name = spriteName + "_label";
		lb.font = guiFont;
		lb.text = caption;
		lb.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);	
		lb.MakePixelPerfect();
		
		// The collider is sized from the children's bounds, so it must be added after both sprite
		// and label exist.
		NGUITools.AddWidgetCollider(imageButton);
		
		UIFlAppImageButton ib = imageButton.AddComponent<UIFlAppImageButton>();
		// All four state sprites use the same image, so the button shows no visual change on
		// hover, press or disable.
		ib.target = sp;
		ib.normalSprite = guiAtlas.spriteList[ind].name;
		ib.hoverSprite = guiAtlas.spriteList[ind].name;
		ib.pressedSprite = guiAtlas.spriteList[ind].name;
		ib.disabledSprite = guiAtlas.spriteList[ind].name;
		// Toggling the object off and on makes the newly added button script pick up its sprite
		// state; the same toggle is repeated in setImageButtonSprite.
		imageButton.SetActive(false);
		imageButton.SetActive(true);
		return ib.gameObject;
	}

	//returns the UIFlAppImageButton script element attached to the game object that was created with the image button creation function
	UIFlAppImageButton getUIFlAppImageButton(GameObject imageButton) {
		UIFlAppImageButton o = (UIFlAppImageButton)imageButton.GetComponent(typeof(UIFlAppImageButton));
		
		if(o == null ) {
			Debug.LogError("Error: GameObject: " + imageButton.name + " is not a UISprite!");
			return null;
		}
		return o;
	}

	//sets a new sprite for the image button
	void setImageButtonSprite( GameObject sender, GameObject imageButton, string spriteName) {

		UIFlAppImageButton ib = getUIFlAppImageButton(imageButton);
		if(ib == null) {
			return;
		}

		int ind = -1;
		for(int ii=0; ii < guiAtlas.spriteList.Count; ii++) {
			if(guiAtlas.spriteList[ii].name == spriteName) {
				ind = ii;
				break;
			}
		}

		if(ind == -1) {
			Debug.LogError("Can not set image button sprite! " + spriteName + " does not exists in current atlas!");
			return;
		}
		
		ib.target.spriteName = guiAtlas.spriteList[ind].name;
		ib.normalSprite = ib.target.spriteName;
		ib.hoverSprite = ib.target.spriteName;
		ib.pressedSprite = ib.target.spriteName;
		ib.disabledSprite = ib.target.spriteName;

		//This is needed because there is an internal rebugging problem with NGUI. To rebug own ui states a active state change of 
		//the sprite is needed.
		imageButton.SetActive(false);
		imageButton.SetActive(true);
	}

	//sets the image buttons captin to a new value
	void setImageButtonCaption( GameObject sender, GameObject imageButton, string caption) {

		UIFlAppImageButton ib = getUIFlAppImageButton(imageButton);
		if(ib == null) {
			return;
		}

		//now get the label with GetComponentInChildren
		UILabel lb = (UILabel)imageButton.GetComponentsInChildren(typeof(UILabel), true)[0];

		if(lb == null) {
			Debug.LogError("Error: Cant find label in image button!");
			return;
		}

		setLabelText(sender, lb.gameObject, caption);
	}
	
	//set color for image button label
	void setButtonLabelColor( GameObject sender, GameObject imageButton, Color c) {

		UIFlAppImageButton ib = getUIFlAppImageButton(imageButton);
		if(ib == null) {
			return;
		}
		
		//now get the label with GetComponentInChildren
		UILabel lb = (UILabel)imageButton.GetComponentsInChildren(typeof(UILabel), true)[0];
		
		if(lb == null) {
			Debug.LogError("Error: Cant find label in image button!");
			return;
		}

		setLabelColor(sender, lb.gameObject, c);
	}

	//TEXTURE GUI functions. Use unity textures instead of NGUI sprites from an atlas!
	//create a new ngui UITexture for including a unity texture
	GameObject createTexture( GameObject sender, Texture tex, string anchor="") {
	
		UITexture ut = null;
		if(anchor == string.Empty) {
			ut = NGUITools.AddWidget<UITexture>(guiParent);
		}
		else {
			
			//get child transformations to find the required anchor 
			Component[] children = guiParent.GetComponentsInChildren(typeof(Transform));
			int index = -1;
			for(int ii = 0; ii < children.Length; ii++) {
				if(children[ii].name == anchor) {
					index = ii;
				}
			}
			
			if(index == -1) {
				Debug.LogWarning("Cant find anchor: " + anchor + "!");
				ut = NGUITools.AddWidget<UITexture>(guiParent);
			}
			else {
				ut = NGUITools.AddWidget<UITexture>(children[index].gameObject);
			}
			
		}
		ut.mainTexture = tex;
		return ut.gameObject;
	}

	//sets a new texture for the UITexture
	void setTexture(GameObject sender, GameObject texture, Texture newTexture) {
		UITexture o = (UITexture)texture.GetComponent(typeof(UITexture));
		
		if(o == null ) {
			Debug.LogError("Error: GameObject: " + texture.name + " is not a UITexture!");
			return;
		}
		o.mainTexture = newTexture;
	}

	//sets a color for the texture object
	void setTextureColor(GameObject sender, GameObject texture, Color c) {

		UITexture o = (UITexture)texture.GetComponent(typeof(UITexture));
		
		if(o == null ) {
			Debug.LogError("Error: GameObject: " + texture.name + " is not a UITexture!");
			return;
		}
		o.color = c;
	}

	// SELECTION Panel Functions. A selection panel is a complex ui node that contains several selectable items.
	// Example usage: FLAPP Rooms selection
	// Create a new selection panel with the selection panel creation method in guimanager. 
	// The sender game object can have a FlAppSelectionPanel script attached that implements
	// OnCreateSelectionPanel(GameObject selPanel). 
	// When you pass your current game object as a parameter to the GUI Manager, OnCreateSelectionPanel is sent to it 
	// when the selection panel is created.
	void createSelectionPanel(ArrayList parameters) {
	
		//param0 is the sender object
		//param1 is the parent or anchor object name
		//param2 is the int array of item indexes
		
		//Check the arguments validity
		GameObject senderObj = null;
		String curParent = "None";
		int maxItems = -1;
		int[] indexes = null;
		
		if(parameters.Count < 3) {
			Debug.LogError("Fatal Error: Not enough parameters!");
			return;
		}
		
		// The third entry must be an int[]; anything else makes this cast throw, as it sits
		// outside the try blocks below.
		indexes = (int[])parameters[2];
		
		if(indexes == null) {
			Debug.LogError("Fatal Error: Can't create a selection panel! Minimum amount of items has to be 2! Amount of current items is: " + (parameters.Count - 2));
			return;
		}
		if(indexes.Length == 0) {
			Debug.LogError("Fatal Error: Can't create a selection panel! Minimum amount of items has to be 2! Amount of current items is: " + indexes.Length);
			return;
		}
		
		//Try to cast the arguments to each type. If its not possible use default setting (Exception:senderobject is required..)
		try{
			senderObj = (GameObject)parameters[0];
		}
		catch {
			Debug.LogError("Fatal Error: Cant cast first parameter " + parameters[0] + " to game object!");
			return;
		}
		
		if(senderObj == null) {
			Debug.LogError("Fatal Error: Unknown sender object, tries to create a selection panel with an empty sender object or given object is not a valid game object!");
			return;
		}
		
		try{
			curParent = (string)parameters[1];
		}
		catch {
			Debug.LogError("Error: Cant cast second parameter " + parameters[1] + " to String!Set anchor to default!");
			curParent = "None";
		}
		
		// Only the array length is used; the index values themselves never choose what each item
		// shows.
		maxItems = indexes.Length;
		
		//Check for already existant selection panels
		if(GameObject.Find("SelectionPanel") != null) {
			Debug.Log("Fatal Error: An selection panel object allready exists! Only one selection panel at once!");
			return;
		}
		
		//Check if the sender has the expected script
		FlAppSelectionPanel expectFunc = senderObj.GetComponent<FlAppSelectionPanel>();
		// A missing FlAppSelectionPanel only logs; the panel is still built, but no
		// OnCreateSelectionPanel message is sent.
		if(expectFunc == null) {
			Debug.LogError("Error: Can't find FlAppSelectionPanel in game object " + senderObj.name + "!");
		}
		
		//Create the scroll/selection ui node
		GameObject panel = new GameObject("SelectionPanel");
		// Panel, grid and items copy guiParent's layer so the UI camera that renders guiParent
		// also renders and raycasts them.
		panel.layer = guiParent.layer;
		Transform t = panel.transform;
		t.parent = getAnchor(curParent).transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		
		UIPanel p = panel.AddComponent<UIPanel>();
		p.clipping = UIDrawCall.Clipping.SoftClip;
		p.clipSoftness = new Vector2(10,10);
		// The clip centre keeps its current y, while width and height are fixed to 700 by 240
		// regardless of screen size.
		p.clipRange = new Vector4(-5.141846f, p.clipRange.y, 700, 240);
		
		
		UIDraggablePanel contents = panel.AddComponent(typeof(UIDraggablePanel)) as UIDraggablePanel;
		contents.dragEffect = UIDraggablePanel.DragEffect.MomentumAndSpring;
		contents.restrictWithinPanel = true;
		contents.disableDragIfFits = true;
		contents.smoothDragStart = false;
		contents.iOSDragEmulation = true;
		contents.scrollWheelFactor = -2.0f;
		contents.momentumAmount = 30;
		contents.horizontalScrollBar = null;
		contents.verticalScrollBar = null;
		contents.showScrollBars = UIDraggablePanel.ShowCondition.OnlyIfNeeded;
		contents.relativePositionOnReset = new Vector2(0,0);
		
		
		GameObject grid = new GameObject("SelectGrid");
		grid.layer = guiParent.layer;
		t = grid.transform;
		t.parent = panel.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		
		UIGrid gr = grid.AddComponent<UIGrid>();
		gr.arrangement = UIGrid.Arrangement.Horizontal;
		// A maxPerLine of 0 puts every item on one row, so the list scrolls horizontally in
		// 150-unit cells.
		gr.maxPerLine = 0;
		gr.cellWidth = 150;
		gr.cellHeight = 200;
		// Repositioning stays off here, so items keep the zero local position set below until
		// something sets repositionNow.
		gr.repositionNow = false;
		gr.sorted = false;
		gr.hideInactive = true;
		
		//Now create the elements within the selection panel
		//load the given values	
		GameObject itemObj = null;
		UISprite spback = null;	
		UIDragPanelContents dp = null;
		UIFlAppButtonScale bs = null;
		
		for(int ii=0; ii < maxItems; ii++) {
		
			itemObj = new GameObject("Item" + ii);
			itemObj.layer = guiParent.layer;
		
			t = itemObj.transform;
			t.parent = grid.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		
			dp = itemObj.AddComponent<UIDragPanelContents>();
			// Each item forwards its drag input to this draggable panel, so dragging an item
			// scrolls the whole list.
			dp.draggablePanel = contents;
			
			// The background is first created under guiParent and then reparented to the item, so
			// its local position is reinterpreted under the item.
			GameObject back = createSprite(gameObject, guiSelecBack, new Vector2(0,0), string.Empty);
			if(back == null) {
				// createSprite has logged why; the half-built panel is removed.
				Destroy(panel);
				return;
			}
			spback = back.GetComponent<UISprite>();
			setSpriteType(gameObject, spback.gameObject, 1);
			spback.gameObject.transform.parent = itemObj.transform;
			
			spback.width = 128;
			spback.height = 128;	
			// The collider is added after the background is sized to 128 by 128, so its bounds
			// cover that area.
			NGUITools.AddWidgetCollider(itemObj);
			
			bs = itemObj.AddComponent<UIFlAppButtonScale>();
			bs.tweenTarget = null;
			bs.hover = new Vector3(1.1f, 1.1f, 1.1f);
			bs.pressed = new Vector3(1.1f, 1.1f, 1.1f);
			bs.duration = 0.15f;	
		}

		// Resetting and restricting happens only after all items exist, because the scroll bounds
		// come from the content.
		contents.ResetPosition();
		contents.RestrictWithinBounds(false);
		//Inform the target script about the create process
		if(expectFunc != null && panel != null) {	
			// SendMessage reaches every script on the sender's object, not only
			// FlAppSelectionPanel.
			expectFunc.gameObject.SendMessage("OnCreateSelectionPanel", panel);
		}
	}
}
