/*
 * Keeps one entry of objects selected. Start switches every entry off and then switches on the
 * entry at objIndex. OnSelect, OnForward and OnBackward switch the current entry off before they
 * switch the new one on. Aktion decides what switching means: activating the GameObject, enabling
 * its VideoPlaybackBehaviour components, or enabling its colliders, renderers and LoadVideoFromWWW
 * components.
 */
using UnityEngine;
using System;

public class HandleSelection : MonoBehaviour{
	public GameObject[] objects;
	public enum Select{GameObject, VideoPlayback, LoadVideoFromWWW};
	public Select Aktion = Select.GameObject;
	
	private int objIndex = 0;
	
	// Use this for initialization
	void Start () {
		initSelection();
	}
	
	protected void initSelection(){
		// With a null or empty array nothing is touched. The three public handlers also return
		// early when there are fewer than two entries, so a single entry stays as Start left it.
		if(objects==null || objects.Length==0)
		{
			Debug.Log("FlAppSelection: Object array is empty!");
			return;
		}
		// An index of -1 tells the setters to act on every entry, so all entries are off before
		// the first is switched on.
		SearchSelectFunction(false, -1);
		SearchSelectFunction(true, objIndex);
	}
	
	public void OnSelect(int index)
	{
        Debug.Log("Select!"+index);
		if(objects == null){ return; }
		// handle object(s)/exit if at most one object
		if(objects.Length <= 1){ return; }
		// handle index bounds
		if(index < 0){ index=0; }
		else if(index >= objects.Length){ index=objects.Length-1; }
		// Out-of-range indexes were clamped above, so 7 on a three-entry array selects 2. The old
		// entry is switched off before objIndex changes, even when both indexes are equal.
		SearchSelectFunction(false, objIndex);
		objIndex=index;
		SearchSelectFunction(true, objIndex);
	}
	
	public void OnForward()
	{
        Debug.Log("Forward!"+objIndex);
		if(objects == null){ return; }
		// handle object(s)/exit if at most one object
		if(objects.Length <= 1){ return; }
		SearchSelectFunction(false, objIndex);
		// Forward wraps from the last entry back to 0.
		if(objIndex+1 < objects.Length){ objIndex++; }
		else{ objIndex=0; }
		SearchSelectFunction(true, objIndex);
	}
	
	public void OnBackward()
	{
        Debug.Log("Backward!"+objIndex);
		if(objects == null){ return; }
		// handle object(s)/exit if at most one object
		if(objects.Length <= 1){ return; }
		SearchSelectFunction(false, objIndex);
		// Backward wraps from entry 0 to the last entry.
		if(objIndex-1 >= 0){ objIndex--; }
		else{ objIndex=objects.Length-1; }
		SearchSelectFunction(true, objIndex);
	}
	
	private void SearchSelectFunction(bool status, int ix)
	{
		if(Aktion==Select.GameObject)
		{ SetGameObject(status, ix); }
		else if(Aktion==Select.VideoPlayback)
		{ SetVideoPlayback(status, ix); }
		else if(Aktion==Select.LoadVideoFromWWW)
		{ SetLoadVideoFromWWW(status, ix); }		
	}
	
	private void SetGameObject(bool status, int index)
	{
		// Any negative index means all entries, and null entries are skipped in both branches.
		if(index<0)
		{ // handle all objects not only current
			for(int i=0; i<objects.Length; i++)
			{ if(objects[i] != null) { objects[i].SetActive(status); } }
		}
		else
		{ if(objects[index] != null) { objects[index].SetActive(status); } }
	}	
	
	private void SetVideoPlayback(bool status, int index)
	{
		if(index<0)
		{ // handle all objects not only current
			for(int i=0; i<objects.Length; i++)
			{
				if(objects[i] != null) 
				{
					// Only the enabled flags change, so the entries stay active while their video
					// components, including those on children, are switched on or off.
					VideoPlaybackBehaviour[] comps = objects[i].GetComponentsInChildren<VideoPlaybackBehaviour>();
					foreach (VideoPlaybackBehaviour comp in comps) { comp.enabled=status; }
				}
			}
		}
		else
		{ if(objects[index] != null) 
			{
				VideoPlaybackBehaviour[] comps = objects[index].GetComponentsInChildren<VideoPlaybackBehaviour>();
				foreach (VideoPlaybackBehaviour comp in comps) { comp.enabled=status; }
			} 
		}
	}
	
	private void SetLoadVideoFromWWW(bool status, int index)
	{
		if(index<0)
		{ // handle all objects not only current
			for(int i=0; i<objects.Length; i++)
			{
				if(objects[i] != null)
				{
					// Disabling colliders and renderers hides the entry and keeps raycasts from
					// hitting it, while the GameObject itself stays active.
					Collider[] col_comps = objects[i].GetComponentsInChildren<Collider>();
					foreach (Collider comp in col_comps) { comp.enabled=status; }
					Renderer[] ren_comps = objects[i].GetComponentsInChildren<Renderer>();
					foreach (Renderer comp in ren_comps) { comp.enabled=status; }
					LoadVideoFromWWW[] vid_comps = objects[i].GetComponentsInChildren<LoadVideoFromWWW>();
					foreach (LoadVideoFromWWW comp in vid_comps) { comp.enabled=status; }
				}
			}
		}
		else
		{
			if(objects[index] != null) 
			{ 
				Collider[] col_comps = objects[index].GetComponentsInChildren<Collider>();
				foreach (Collider comp in col_comps) { comp.enabled=status; }
				Renderer[] ren_comps = objects[index].GetComponentsInChildren<Renderer>();
				foreach (Renderer comp in ren_comps) { comp.enabled=status; }
				LoadVideoFromWWW[] vid_comps = objects[index].GetComponentsInChildren<LoadVideoFromWWW>();
				foreach (LoadVideoFromWWW comp in vid_comps) { comp.enabled=status; }
			}
		}		
	}
}
