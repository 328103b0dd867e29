// Stand-in for the NGUI GUI toolkit's NGUITools helpers: new children, widgets and widget colliders.
using UnityEngine;

public static class NGUITools
{
	// A new object under parent, at its origin with unit scale, on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// A new child of parent holding a widget of type T.
	public static T AddWidget<T>(GameObject parent) where T : UIWidget
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	// Adds (or updates) a BoxCollider on go that boxes the widgets of go and its children, in go's local space.
	// Returns null, adding nothing, when there is no widget.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		if (widgets.Length == 0) return null;
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 corner in w.localCorners)
			{
				Vector3 p = corner;
				for (Transform t = w.transform; t != null && t != go.transform; t = t.parent)
				{
					Vector3 s = t.localScale;
					p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
				}
				min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
				max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
			}
		}
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		box.center = new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f);
		// Widgets are flat; the box gets a depth of at least 1 so that rays into the screen meet it.
		box.size = new Vector3(max.x - min.x, max.y - min.y, System.Math.Max(max.z - min.z, 1f));
		return box;
	}
}
