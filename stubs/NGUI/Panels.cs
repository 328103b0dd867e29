// Stand-in for the NGUI GUI toolkit's panels (UIPanel, UIDrawCall, UIDraggablePanel, UIGrid, UIDragPanelContents): plain settings, no drawing, dragging or layout.
using UnityEngine;

public class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector2 clipSoftness;
	public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { None, MomentumAndSpring }
	public enum ShowCondition { Always, OnlyIfNeeded }

	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public bool smoothDragStart = true;
	public bool iOSDragEmulation = true;
	public float scrollWheelFactor;
	public float momentumAmount;
	public MonoBehaviour horizontalScrollBar;
	public MonoBehaviour verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public Vector2 relativePositionOnReset;

	// There is no drag input here, so the contents never leave their start: nothing to reset.
	public void ResetPosition()
	{
	}

	// Nothing was dragged, so nothing is out of bounds; returns whether it moved anything.
	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;
}

// Hands drags on its object to a draggable panel.
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
