/*
 * Turns a tap into a 3D button press by casting a ray from the main camera through the tap
 * position against this object's own collider. A hit calls the overridable On3DButtonTap, and
 * subclasses can use PassedMinTime to enforce m_MinTime as a cooldown.
 */
using UnityEngine;

public class FlAppTap3DButton : FlAppOnTap {
	private Collider buttonCollider;
	private float m_LastTapTimestamp = 0.0f;
	protected float m_MinTime;
	
	void Start () {
		initTap3DButton();
	}
	
	protected void initTap3DButton() {
		initOnTap();
		buttonCollider = (Collider) this.gameObject.GetComponent(typeof(Collider));
		if(buttonCollider==null)
		{ // error, no collider
			Debug.LogError("Error: Trying to attach a 3d button script to game object "+this.gameObject.name+" without a collider!");
			Destroy(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void OnSingleTap(Vector2 pos, GameObject select)
	{
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
		RaycastHit hit = new RaycastHit();		
		// Testing only this collider ignores anything in front of it, and the ray reaches 10000
		// units.
		if(buttonCollider.Raycast(ray,out hit,10000.0f))
		{
			On3DButtonTap();
		}
	}
	
	public virtual void On3DButtonTap()
	{
		Debug.Log("Recognize Tap on 3D button "+this.gameObject.name+"!");
	}
	
	
	protected bool PassedMinTime()
	{
		// The timestamp only moves on success, so rejected taps don't extend the cooldown. If
		// m_MinTime is left at 0, every tap passes.
		if(Time.time - m_LastTapTimestamp < m_MinTime)
			return false;

		m_LastTapTimestamp = Time.time;
		return true;
	}
		
}
