using UnityEngine;

/// <summary>
/// Button scale of the items in the selection panel that the GUIManager creates.
/// </summary>
public class UIFlAppButtonScale : UIButtonScale {
}
