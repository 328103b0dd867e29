/*
 * Turns left and right swipes into tutorial page changes, but only after the Tutorial object's
 * ControlTutorialPanel reports quitTutorial. isEnabled starts false while the tutorial runs, and
 * Update sets it true once quitTutorial does.
 */
using UnityEngine;

public class FlAppSwipeTutorialPanel : FlAppSwipeScript {
	
	private ControlTutorialPanel tutorialPanel;
	
	public bool isEnabled = true;
	
	void Start () {
		initFlAppSwipeTutorialPanel();
	}
	
	void initFlAppSwipeTutorialPanel() {
		initFlAppSwipe();
		acceptSwipeGesture = FlAppSwipeScript.acceptGesture.LeftAndRight;
		
		GameObject tp = GameObject.Find("Tutorial");
		tutorialPanel = (ControlTutorialPanel)tp.GetComponent(typeof(ControlTutorialPanel));
		
		if(!tutorialPanel.quitTutorial) {
			isEnabled = false;
		}
	}
	
	void Update() {
		if(tutorialPanel.quitTutorial) {
			isEnabled = true;
		}
	}
	
	/// <summary>
	/// The accepted gesture is forced back to LeftAndRight each time, before base.OnSwipe sets
	/// swipeRecoDir.
	/// </summary>
	public override void OnSwipe(int swipeDir) {
		
		if(acceptSwipeGesture != FlAppSwipeScript.acceptGesture.LeftAndRight) {
			acceptSwipeGesture = FlAppSwipeScript.acceptGesture.LeftAndRight;
		}
		
		
		
		if(isEnabled && tutorialPanel.quitTutorial) {
			base.OnSwipe(swipeDir);
			
			
			// A left swipe pages forward and a right swipe back; other values do nothing. Clamped so
			// paging stops at the first page and at maxPage - 1.
			if(swipeRecoDir != 0) {	
				if(swipeRecoDir == (int) FlAppSwipeScript.acceptGesture.Left) {
					// With curPage 2 and maxPage 3, 2 + 1 < 3 fails, so the last page cannot be
					// passed.
					if((tutorialPanel.curPage + 1) < tutorialPanel.maxPage) {
						tutorialPanel.OnClick_NextButton();
					}
				}
				if(swipeRecoDir == (int) FlAppSwipeScript.acceptGesture.Right) {
					if(tutorialPanel.curPage != 0) {
						tutorialPanel.OnClick_PrevButton();
					}
				}
			}
			
		}
	}
}
