using UnityEngine;

/// <summary>
/// Disables all argumented Game Objects. To be used as an on click function.
/// </summary>
public class DisableGameObjectOnClick : MonoBehaviour 
{

	#region Variables

	public GameObject[] toDisable;

	#endregion //Variables

	#region Events
	/// <summary>
	/// Function to be called if UI Event is triggered.
	/// </summary>
	void OnClick()
	{
		// Null entries are skipped, so a slot left empty in the editor doesn't stop the rest from
		// being disabled.
		foreach(GameObject go in toDisable)
		{
			if(go != null)
			{
				go.SetActive(false);
			}
		}
	}
	#endregion //Events
}
