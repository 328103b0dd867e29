using UnityEngine;
using Vuforia;

/// <summary>
/// Implements a private event handler that overrides the event handler provided by Vuforia's CloudRecoBehaviour
/// </summary>
public class MX_FlApp_CloudRecoBehaviour : CloudRecoBehaviour, ITrackerEventHandler {
	
	#region PUBLIC_METHODS
	
	public void OnInitialized() {}
	/// <summary>
	/// Both tracker callbacks are deliberately empty and do nothing.
	/// </summary>
	public void OnTrackablesUpdated() {}
	
	#endregion // PUBLIC_METHODS
}
