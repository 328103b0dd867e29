/*
 * Shows title and text dialogs one at a time on a panel that slides down from above the screen
 * sprite, and queues requests that arrive while a dialog is open. Showing a dialog starts a tween
 * to y 0. The first OK, Yes or No click sets its hit flag and tweens the panel back up.
 * OnFinished_Tween clears the active state once that upward tween ends, and Update then shows the
 * next queued request. The cloud recognition object is switched off while a dialog is active. The
 * hidden position is recomputed whenever the screen size or orientation changes.
 */
using UnityEngine;
using System.Collections;

public class ControlInfoPanel : MonoBehaviour
{

    public GameObject panelTitleObj;
    public GameObject panelTextObj;

    public GameObject panelOKButton;
    public GameObject panelYesButton;
    public GameObject panelNoButton;

    [HideInInspector]
    public bool hitOK = false;
    [HideInInspector]
    public bool hitYes = false;
    [HideInInspector]
    public bool hitNo = false;

    
    public Vuforia.CloudRecoBehaviour cloudRecoObject;
    public bool reactivateCloudReco = true;

    /// <summary>
    /// One pending dialog. It is boxed into the non-generic Queue and cast back when Update
    /// dequeues it.
    /// </summary>
    struct announchRequest
    {
        public string panelText;
        public string panelTitle;
        public bool isYesNo;
    }

    private Queue announcherQueue;

    private bool _isActive;
    public bool isActive
    {
        get
        {
            return this._isActive;
        }
    }

    private bool tweenUp = false;
    private bool tweenDown = false;

    private TweenPosition tweenScript;
    private UISprite infoPanelSprite;
    private UISprite curScreen;
    private float curInitPos;

    //to test if window has changed
    private int _screenW = 0;
    private int _screenH = 0;
    private ScreenOrientation _orientation;

    void Awake()
    {
        this.announcherQueue = new Queue();

        if (this.cloudRecoObject == null)
        {
            Debug.LogError("Error: Can't find cloud recognition object!");
        }
        if (this.panelTitleObj == null)
        {
            Debug.LogError("Error: Can't find panel title object!");
        }
        if (this.panelTextObj == null)
        {
            Debug.LogError("Error: Can't find panel text object!");
        }
        if (this.panelOKButton == null)
        {
            Debug.LogError("Error: Can't find ok button object!");
        }
        if (this.panelYesButton == null)
        {
            Debug.LogError("Error: Can't find yes button object!");
        }
        if (this.panelNoButton == null)
        {
            Debug.LogError("Error: Can't find no button object!");
        }
        this.tweenScript = (TweenPosition)this.gameObject.GetComponent(typeof(TweenPosition));
        if (this.tweenScript == null)
        {
            Debug.LogError("Error: Can't find tween script!");
        }

        this.curScreen = (UISprite)(GameObject.Find("CurrentScreen").GetComponent(typeof(UISprite)));
        if (this.curScreen == null)
        {
            Debug.LogError("Error: Can't find current screen object reference!");
        }

        this.infoPanelSprite = (UISprite)(GameObject.Find("InfoPanel").GetComponent(typeof(UISprite)));
        if (this.infoPanelSprite == null)
        {
            Debug.LogError("Error: Can't find current screen object reference!");
        }

        
    }

    // Use this for initialization
    void Start()
    {
        // The hidden position puts the panel's centre half its scaled height past corner 1 of the
        // screen sprite. For example, a corner y of 400, a height of 200 and a scale of 1 give 400
        // + 200 * 1 / 2 = 500.
        this.curInitPos = this.curScreen.localCorners[1].y + this.infoPanelSprite.height * this.infoPanelSprite.gameObject.transform.localScale.y / 2;

        this.gameObject.transform.localPosition = new Vector3(0, this.curInitPos, 0);
        
        Debug.Log("curScreen local corner: " + this.curScreen.localCorners[1].y);
        Debug.Log("info panel sprite: " + this.infoPanelSprite.height);
        Debug.Log("sprite local scale: " + this.infoPanelSprite.gameObject.transform.localScale.y);
    }

    /// <summary>
    /// Returns 1 when the dialog is shown now. Returns 0 when it is queued behind an open dialog;
    /// Update shows it after that dialog closes. Queued requests keep their order.
    /// </summary>
    public int initInfoDialog(string title, string text, bool choice = false)
    {
        if (!this._isActive)
        {
            UILabel titleObj = (UILabel)this.panelTitleObj.GetComponent(typeof(UILabel));
            UILabel textObj = (UILabel)this.panelTextObj.GetComponent(typeof(UILabel));
            titleObj.text = title;
            textObj.text = text;

            //only if it is needed
            if (!choice)
            {
                this.panelYesButton.active = false;
                this.panelNoButton.active = false;
                this.panelOKButton.active = true;
            }
            else
            {
                this.panelYesButton.active = true;
                this.panelNoButton.active = true;
                this.panelOKButton.active = false;

            }

            // Clearing the flags gives callers only this dialog's answer and lets the click
            // handlers accept a click again.
            this.hitOK = false;
            this.hitYes = false;
            this.hitNo = false;

            this._isActive = true;
            // Slides from wherever the panel is now down to y 0, keeping x and z.
            this.tweenScript.from = this.gameObject.transform.localPosition;
            this.tweenScript.to = new Vector3(this.gameObject.transform.localPosition.x, 0, this.gameObject.transform.localPosition.z);
            this.tweenScript.Reset();
            this.tweenScript.enabled = true;
            this.tweenDown = true;
            return 1;
        }

        announchRequest newAnnounce;
        newAnnounce.panelTitle = title;
        newAnnounce.panelText = text;
        newAnnounce.isYesNo = choice;
        this.announcherQueue.Enqueue(newAnnounce);
        return 0;
    }

    public void OnClick_OKButton()
    {
        // Only the first click after a dialog opens counts. The flags stay set until the next
        // initInfoDialog, so later clicks on any button are ignored.
        if (this.hitOK == false && this.hitYes == false && this.hitNo == false)
        {
            this.hitOK = true;
            // Tweens back up to the hidden y computed in Start or after the last screen change.
            this.tweenScript.from = this.gameObject.transform.localPosition;
            this.tweenScript.to = new Vector3(this.gameObject.transform.localPosition.x, this.curInitPos, this.gameObject.transform.localPosition.z);
            this.tweenScript.Reset();
            this.tweenScript.enabled = true;
            this.tweenUp = true;
        }
    }

    public void OnClick_YesButton()
    {
        // Same guard and upward slide as OK; only the recorded flag differs.
        if (this.hitOK == false && this.hitYes == false && this.hitNo == false)
        {
            this.hitYes = true;
            this.tweenScript.from = this.gameObject.transform.localPosition;
            this.tweenScript.to = new Vector3(this.gameObject.transform.localPosition.x, this.curInitPos, this.gameObject.transform.localPosition.z);
            this.tweenScript.Reset();
            this.tweenScript.enabled = true;
            this.tweenUp = true;
        }
    }

    public void OnClick_NoButton()
    {
        if (this.hitOK == false && this.hitYes == false && this.hitNo == false)
        {
            // Same guard and upward slide as OK, recording a No answer.
            this.hitNo = true;
            this.tweenScript.from = this.gameObject.transform.localPosition;
            this.tweenScript.to = new Vector3(this.gameObject.transform.localPosition.x, this.curInitPos, this.gameObject.transform.localPosition.z);
            this.tweenScript.Reset();
            this.tweenScript.enabled = true;
            this.tweenUp = true;
        }
    }

    public void OnFinished_Tween()
    {
        // The end of a downward slide only stops the tween; the dialog stays active.
        if (this.tweenDown && !this.tweenUp)
        {
            this.tweenScript.enabled = false;
            this.tweenDown = false;
        }
        else if (this.tweenUp)
        {
            // An upward slide takes precedence, so a click during the slide down still ends with
            // the panel hidden. Clearing the active state here is what lets Update show the next
            // request. tweenDown may stay true, but the next initInfoDialog sets it again.
            this._isActive = false;
            this.tweenScript.enabled = false;
            this.tweenUp = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // At most one request is dequeued per frame. initInfoDialog shows it at once, because the
        // panel is inactive here.
        if (this._isActive == false)
        {
            if (this.announcherQueue.Count > 0)
            {
                announchRequest curRequest = (announchRequest)this.announcherQueue.Dequeue();
                initInfoDialog(curRequest.panelTitle, curRequest.panelText, curRequest.isYesNo);
            }
            else
            {
                // The cloud recognition object is switched back on only when no dialog is open and
                // none is waiting.
                if (this.reactivateCloudReco)
                {
                    this.cloudRecoObject.gameObject.active = true;
                }
            }
        }
        else
        {
            // While a dialog is open, the cloud recognition object is kept inactive.
            if (this.cloudRecoObject.gameObject.active)
            {
                this.cloudRecoObject.gameObject.active = false;
            }
        }

        // The stored width starts at 0, so this branch normally runs on the first Update as well
        // as on later resizes or rotations.
        if (Screen.orientation != this._orientation || Screen.width != this._screenW || Screen.height != this._screenH)
        {
            if (this._isActive)
            {
                // A visible panel is not moved. Only its hidden target is updated, so the next
                // upward slide uses the new screen size.
                this.curInitPos = this.curScreen.localCorners[1].y + this.infoPanelSprite.height * this.infoPanelSprite.gameObject.transform.localScale.y / 2;
            }
            else
            {
                // A hidden panel has the screen sprite rescaled first, if that script is present,
                // so the new corner is read after the rescale. The panel is then moved straight to
                // the new hidden position.
                GUIScaleToFillScreen tempScript = (GUIScaleToFillScreen)this.curScreen.GetComponent(typeof(GUIScaleToFillScreen));
                if (tempScript != null)
                {
                    tempScript.changeScreen();
                }
                this.curInitPos = this.curScreen.localCorners[1].y + this.infoPanelSprite.height * this.infoPanelSprite.gameObject.transform.localScale.y / 2;
                this.gameObject.transform.localPosition = new Vector3(0, this.curInitPos, 0);
            }


            this._orientation = Screen.orientation;
            this._screenW = Screen.width;
            this._screenH = Screen.height;
        }
    }


}
