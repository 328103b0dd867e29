/*
 * Turns gesture requests from scene objects into recognizer objects and forwards the recognized
 * gestures through its own events. Each create method looks up a recognizer by the sender's name
 * plus a suffix. If the recognizer exists, it only refreshes the sender script's subscription.
 * Otherwise it creates the recognizer object, stores it in curActiveObjects under an unused random
 * id, hooks a private handler to it and subscribes the sender's script. The private handlers
 * convert phases and directions into small integers before raising FlAppSingleTap, FlAppPinch,
 * FlAppTwist or FlAppSwipe.
 */
using UnityEngine;
using System.Collections.Generic;

public class GestureInputManager : MonoBehaviour
{
    /// <summary>
    /// Looked up in Awake only to log an error when the scene lacks it.
    /// </summary>
    private GameObject fingerGesturePrefab;

    //id mapping
    private Dictionary<int, GameObject> curActiveObjects;

    //delegate events
    public delegate void FlAppDoubleTapEvent();
    public delegate void FlAppPinchEvent(int pinchState, float pinchDelta);
    public delegate void FlAppSingleTapEvent(Vector2 pos, GameObject select);
    public delegate void FlAppSwipeEvent(int swipeDirection);
    public delegate void FlAppTwistEvent(int twistState, float deltaRotation);

    /// <summary>
    /// Subscribers added by the create methods receive every gesture of that kind, whichever
    /// recognizer produced it.
    /// </summary>
    public event FlAppSingleTapEvent FlAppSingleTap;
    public event FlAppDoubleTapEvent FlAppDoubleTap;
    public event FlAppPinchEvent FlAppPinch;
    public event FlAppTwistEvent FlAppTwist;
    public event FlAppSwipeEvent FlAppSwipe;

    private void Awake()
    {
        this.fingerGesturePrefab = GameObject.Find("FingerGestures");
        if (this.fingerGesturePrefab == null)
        {
            Debug.LogError("Fatal error: No FingerGesture Prefab in current scene!");
        }
        this.curActiveObjects = new Dictionary<int, GameObject>();
    }

    void Update()
    {
    }

    private void OnSingleTap(TapGesture gesture, int senderID)
    {
        // Nothing is raised when no script has subscribed.
        if (this.FlAppSingleTap != null)
        {
            this.FlAppSingleTap(gesture.Position, gesture.Selection);
        }
    }

    private void OnPinch(PinchGesture gesture, int senderID)
    {
        // Phases map to 0 for started, 1 for updated and 2 for ended. Any other phase is passed on
        // as -1 rather than dropped.
        int pinchState = -1;

        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            pinchState = 0;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Updated)
        {
            pinchState = 1;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Ended)
        {
            pinchState = 2;
        }
        if (this.FlAppPinch != null)
        {
            this.FlAppPinch(pinchState, gesture.Delta);
        }
    }

    private void OnTwist(TwistGesture gesture, int senderID)
    {
        // Same phase mapping as pinch. Unlike pinch, a missing subscriber is logged.
        int twistState = -1;

        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            twistState = 0;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Updated)
        {
            twistState = 1;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Ended)
        {
            twistState = 2;
        }

        if (this.FlAppTwist != null)
        {
            this.FlAppTwist(twistState, gesture.DeltaRotation);
        }
        else
        {
            Debug.Log("FlAppTwist function is not connected to any functions!");
        }

        
    }

    private void OnSwipe(SwipeGesture gesture, int senderID)
    {
        // Right, left, up and down map to 1 to 4. Any other direction leaves 0, and then nothing
        // is raised.
        int swipeDirection = 0;

        if (gesture.Direction == FingerGestures.SwipeDirection.Right)
        {
            swipeDirection = 1;
        }

        if (gesture.Direction == FingerGestures.SwipeDirection.Left)
        {
            swipeDirection = 2;
        }

        if (gesture.Direction == FingerGestures.SwipeDirection.Up)
        {
            swipeDirection = 3;
        }

        if (gesture.Direction == FingerGestures.SwipeDirection.Down)
        {
            swipeDirection = 4;
        }

        if (swipeDirection != 0)
        {
            if (this.FlAppSwipe != null)
            {
                this.FlAppSwipe(swipeDirection);
            }
            else
            {
                Debug.LogWarning("FlAppSwipe function is not connected to any functions!");
            }
        }
    }

    /// <summary>
    /// The recognizer's name is the sender's name plus a suffix. Two senders with the same name
    /// therefore share one recognizer and take the re-subscribe path.
    /// </summary>
    public void createSingleTap(GameObject sender)
    {
        GameObject temp;
        FlAppTapRecognizer tapScript = null;
        FlAppOnTap attachedScript = null;
        GameObject existenceTest = GameObject.Find(sender.name + "_singleTapReco");
        //if allready a single tap recognizer has been created
        if (existenceTest != null)
        {
            Debug.Log("Single Tap Recognizer allready exists for " + sender.name + "!");
            Component[] tempArray = sender.GetComponents(typeof(FlAppOnTap));
            if (tempArray == null)
            {
                Debug.Log("Error: Sender object " + sender.name + " is not a FlAppOnTap!");
                return;
            }
            FlAppOnTap tempScript = null;
            // Removing before adding keeps each tap script subscribed exactly once, however often
            // this is called. This covers every FlAppOnTap on the sender, not only the first.
            for (int i = 0; i < tempArray.Length; i++)
            {
                tempScript = (FlAppOnTap)tempArray[i];
                this.FlAppSingleTap -= tempScript.OnSingleTap;
                this.FlAppSingleTap += tempScript.OnSingleTap;
            }
            
            return;
        }

        // The recognizer lives on its own new object, not on the sender.
        temp = new GameObject(sender.name + "_singleTapReco");
        tapScript =(FlAppTapRecognizer) temp.AddComponent(typeof(FlAppTapRecognizer));
        tapScript.IsExclusive = true;
        tapScript.ResetMode = GestureResetMode.NextFrame;
        // The rest of this method hooks TapRecognized, so the recognizer's results are taken from
        // that event.
        tapScript.UseSendMessage = false;

        // A random id is drawn and retried while curActiveObjects already holds it. The break
        // leaves the unused id in curID.
        int countTestUp = 0;
        int curID = -1;
        GameObject obj = null;
        while (curID == -1)
        {
            // The integer overload excludes the maximum, so ids fall in 0 to int.MaxValue - 1.
            curID = Random.Range(0, int.MaxValue);
            if (!this.curActiveObjects.TryGetValue(curID, out obj))
            {
                break;
            }
            curID = -1;
            countTestUp++;
            if (countTestUp >= int.MaxValue)
            {
                Debug.LogError("Fatal Error: Maximum avaible space for storing new input elements exeedet. Maximum ist:  " + int.MaxValue + "!");
                Destroy(temp);
                return;
            }
        }
        if (curID == -1)
        {
            Debug.LogError("Error: New id does not exists!");
        }

        // The recognizer object is recorded under its id before the sender is checked. If the
        // sender has no tap script, the recognizer remains, and a later call takes the existence
        // path.
        this.curActiveObjects.Add(curID, temp);
        tapScript.setID(curID);
        tapScript.TapRecognized += this.OnSingleTap;
        // A new recognizer subscribes only the first FlAppOnTap found on the sender.
        attachedScript = (FlAppOnTap) sender.GetComponent(typeof(FlAppOnTap));
        if (attachedScript == null)
        {
            Debug.Log("Error: Sender object " + sender.name + " is not a FlAppOnTap!");
            return;
        }
        this.FlAppSingleTap += attachedScript.OnSingleTap;
        return;
    }

    public void createDoubleTap(GameObject sender)
    {
    }

    /// <summary>
    /// Follows the same find-or-create flow as createSingleTap, with a pinch recognizer. Only the
    /// first FlAppScale on the sender is subscribed, on both paths.
    /// </summary>
    public void createScaleGesture(GameObject sender)
    {
        GameObject temp;
        FlAppPinchRecognizer pinchRecognizer;
        FlAppScale script;
        GameObject existenceTest = GameObject.Find(sender.name + "_pinchReco");
        //if allready a pinch recognizer has been created
        if (existenceTest != null)
        {
            Debug.Log("Error: Pinch Recognizer allready exists for " + sender.name + "!");
            // As in the tap case, removing before adding keeps the handler subscribed once.
            script = (FlAppScale)sender.GetComponent(typeof(FlAppScale));
            if (script == null)
            {
                Debug.Log("Error: Sender object " + sender.name + " is not a FlAppScale!");
                return;
            }
            
            this.FlAppPinch -= script.OnPinch;
            this.FlAppPinch += script.OnPinch;
            
            return;
        }

        temp = new GameObject(sender.name + "_pinchReco");
        // Unlike the tap recognizer, IsExclusive and ResetMode are left at their defaults.
        pinchRecognizer = (FlAppPinchRecognizer)temp.AddComponent(typeof(FlAppPinchRecognizer));
        pinchRecognizer.UseSendMessage = false;

        int countTestUp = 0;
        int curID = -1;
        GameObject obj = null;
        // Same unused random id search as for taps.
        while (curID == -1)
        {
            curID = Random.Range(0, int.MaxValue);
            if (!this.curActiveObjects.TryGetValue(curID, out obj))
            {
                break;
            }
            curID = -1;
            countTestUp++;
            if (countTestUp >= int.MaxValue)
            {
                Debug.LogError("Fatal Error: Maximum avaible space for storing new input elements exeedet. Maximum ist:  " + int.MaxValue + "!");
                Destroy(temp);
                return;
            }
        }
        if (curID == -1)
        {
            Debug.LogError("Error: New id does not exists!");
        }

        // Registered before the sender check, so a sender without FlAppScale still leaves a
        // recognizer behind.
        this.curActiveObjects.Add(curID, temp);
        pinchRecognizer.setID(curID);
        pinchRecognizer.PinchRecognized += this.OnPinch;
        
        script = (FlAppScale)sender.GetComponent(typeof(FlAppScale));
        if (script == null)
        {
            Debug.Log("Error: Sender object " + sender.name + " is not a FlAppScale script!");
            return;
        }
        this.FlAppPinch += script.OnPinch;
         

        return;
    }

    /// <summary>
    /// Same find-or-create flow as pinch, with a twist recognizer and the sender's first
    /// FlAppRotate.
    /// </summary>
    public void createRotateGesture(GameObject sender)
    {
        GameObject temp;
        FlAppTwistRecognizer twistRecognizer;
        FlAppRotate script;

        GameObject existenceTest = GameObject.Find(sender.name + "_twistReco");
        //if allready a twist recognizer has been created
        if (existenceTest != null)
        {
            Debug.Log("Error: Twist Recognizer allready exists for " + sender.name + "!");
            script = (FlAppRotate)sender.GetComponent(typeof(FlAppRotate));
            if (script == null)
            {
                Debug.Log("Error: Sender object " + sender.name + " is not a FlAppRotate!");
                return;
            }

            // Removing before adding keeps OnTwist subscribed once, just as with pinch.
            this.FlAppTwist -= script.OnTwist;
            this.FlAppTwist += script.OnTwist;

            return;
        }

        temp = new GameObject(sender.name + "_twistReco");
        twistRecognizer = (FlAppTwistRecognizer)temp.AddComponent(typeof(FlAppTwistRecognizer));
        twistRecognizer.UseSendMessage = false;

        int countTestUp = 0;
        int curID = -1;
        GameObject obj = null;
        // Same unused random id search as for taps.
        while (curID == -1)
        {
            curID = Random.Range(0, int.MaxValue);
            if (!this.curActiveObjects.TryGetValue(curID, out obj))
            {
                break;
            }
            curID = -1;
            countTestUp++;
            if (countTestUp >= int.MaxValue)
            {
                Debug.LogError("Fatal Error: Maximum avaible space for storing new input elements exceeded. Maximum ist:  " + int.MaxValue + "!");
                Destroy(temp);
                return;
            }
        }
        if (curID == -1)
        {
            Debug.LogError("Error: New id does not exists!");
        }

        // Registered before the sender check, as in the other create methods.
        this.curActiveObjects.Add(curID, temp);
        twistRecognizer.setID(curID);
        twistRecognizer.TwistRecognized += this.OnTwist;

        script = (FlAppRotate)sender.GetComponent(typeof(FlAppRotate));
        if (script == null)
        {
            Debug.Log("Error: Sender object " + sender.name + " is not a FlAppRotate script!");
            return;
        }
        this.FlAppTwist += script.OnTwist;

        return;
    }

    /// <summary>
    /// Same creation flow as the others, with a swipe recognizer and FlAppSwipeScript.
    /// </summary>
    public void createSwipeGesture(GameObject sender)
    {
        GameObject temp;
        FlAppSwipeRecognizer swipeRecognizer;
        FlAppSwipeScript script = null;

        GameObject existenceTest = GameObject.Find(sender.name + "_swipeReco");
        //if allready a swipe recognizer has been created
        if (existenceTest != null)
        {
            // Unlike the tap, pinch and twist paths, an existing recognizer returns without
            // touching the FlAppSwipe subscriptions.
            Debug.Log("Error: Swipe Recognizer allready exists for " + sender.name + "!");
            return;
        }

        temp = new GameObject(sender.name + "_swipeReco");
        swipeRecognizer = (FlAppSwipeRecognizer)temp.AddComponent(typeof(FlAppSwipeRecognizer));
        swipeRecognizer.UseSendMessage = false;

        int countTestUp = 0;
        int curID = -1;
        GameObject obj = null;
        while (curID == -1)
        {
            curID = Random.Range(0, int.MaxValue);
            if (!this.curActiveObjects.TryGetValue(curID, out obj))
            {
                break;
            }
            curID = -1;
            countTestUp++;
            if (countTestUp >= int.MaxValue)
            {
                Debug.LogError("Fatal Error: Maximum avaible space for storing new input elements exceeded. Maximum ist:  " + int.MaxValue + "!");
                Destroy(temp);
                return;
            }
        }
        if (curID == -1)
        {
            Debug.LogError("Error: New id does not exists!");
            return;
        }

        // The id is recorded before the sender check, so a sender without the swipe script still
        // leaves its recognizer in place.
        this.curActiveObjects.Add(curID, temp);
        swipeRecognizer.setID(curID);
        swipeRecognizer.SwipeRecognized += this.OnSwipe;


        script = (FlAppSwipeScript)(sender.GetComponent(typeof(FlAppSwipeScript)));
        if (script == null)
        {
            Debug.LogWarning("Error: Sender object " + sender.name + " is not a FlAppSwipe script!");
            return;
        }
        // Each call that creates a recognizer adds one more subscription to the shared swipe
        // event.
        this.FlAppSwipe += script.OnSwipe;

        return;
    }
}
