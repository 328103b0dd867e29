/*
 * Shows one object at a time from an inspector-set array and steps through it. Initialization
 * hides every element but the first, and OnForward and OnBackward hide the current element and
 * show the next or previous one, wrapping at both ends. objIndex is the only state and marks the
 * element that is shown.
 */
using UnityEngine;

public class FlAppSelection : FlAppScript 
{
	//-------------- Public Fields -----------
	
	public GameObject[] objects;				// the selected object
	
	//-------------- Private Fields -----------
	
	private int objIndex;
	
	//------------------- METHODS -------------
	
	void Start()
	{
		initSelection();
	}
	
	//-------------- Init methods presented here ---------
	protected void initSelection()
	{
		initFlAppScript();
		
		if(objects == null || objects.Length == 0)
		{
			Debug.Log("FlAppSelection: Object array is empty!");
			return;
		}
		
		// Starts at 1 because objIndex is still 0 here, so element 0 is the one activated below.
		for(int outerObjIndex = 1; outerObjIndex < objects.Length; outerObjIndex++)
		{
			objects[outerObjIndex].SetActive(false);
		}
		
		objects[objIndex].SetActive(true);
	}
	
	//------------ End Methods ---------------------------
	
	/*
	 * 
	 * Change object to the next one
	 * 
	 */
	 
	public void OnForward()
	{
		Debug.Log("Forward!" + objIndex);
		
		if(objects == null)
		{
			return;
		}
		
		// With one element there is nothing to switch to, so it stays shown.
		if(objects.Length <= 1)
		{
			return;
		}
		objects[objIndex].SetActive(false);
		
		// Example with three objects: forward from index 2 wraps to 0.
		if (objIndex + 1 < objects.Length)
        {
            objIndex++;
        }
        else
        {
            objIndex = 0;
        }
		objects[objIndex].SetActive(true);
	}

	/*
	 * 
	 * Change object to the previous one
	 * 
	 */

	public void OnBackward()
	{
		Debug.Log("Backward!" + objIndex);
		
		if(objects == null)
		{
			return;
		}
		
		if(objects.Length <= 1)
		{
			return;
		}
		objects[objIndex].SetActive(false);
		
		// Example with three objects: backward from index 0 wraps to 2.
		if (objIndex - 1 >= 0)
        {
            objIndex--;
        }
        else
        {
            objIndex = objects.Length - 1;
        }
		objects[objIndex].SetActive(true);
	}
	
}
