/*
 * Asks the GUI manager to build a selection panel for this object, then keeps the panel it reports
 * back through OnCreateSelectionPanel. The request is an ArrayList of this game object, an empty
 * string and a sprite index array, which stays null when no item sprites are set.
 */
using UnityEngine;
using System.Collections;

public class FlAppSelectionPanel : FlAppScript 
{
	public string[] itemSprites;

	private GameObject panel;
	private bool panelCreated = false;

	//----------------------------- METHODS ----------------------------

	void Start()
	{
		initSelectionPanel();
	}

	//----------------------------- Init/ Set Methods presented here ------------------

	protected void initSelectionPanel()
	{
		initFlAppScript();

		System.Collections.ArrayList styleArgs = new System.Collections.ArrayList();
		int[] spriteIndizes = null;
		
		if(itemSprites != null)
		{
			if(itemSprites.Length > 0)
			{
				// The array always holds the indices 1 to 10, whatever the number of item sprites.
				spriteIndizes = new int[10];
				
				spriteIndizes[0] = 1;
				spriteIndizes[1] = 2;
				spriteIndizes[2] = 3;
				spriteIndizes[3] = 4;
				spriteIndizes[4] = 5;
				spriteIndizes[5] = 6;
				spriteIndizes[6] = 7;
				spriteIndizes[7] = 8;
				spriteIndizes[8] = 9;
				spriteIndizes[9] = 10;
			}
		}
		
		styleArgs.Add(gameObject);
		styleArgs.Add(string.Empty);
		styleArgs.Add(spriteIndizes);
		
		// Sends through GUIHandler directly rather than sendGUIMessage, so initFlAppScript must
		// have found a GUI manager.
		GUIHandler.SendMessage("createSelectionPanel", styleArgs);
	}
	
	private void OnMarkerFound()
	{
		
	}
	
	private void OnMarkerLost()
	{
		
	}

	private void OnButtonPressed()
	{
	}
	
	//------------------------- End Methods -------------------------------
	
	public void OnCreateSelectionPanel(GameObject selectPanel)
	{
		panel = selectPanel;
		
		panelCreated = true;
	}
}
