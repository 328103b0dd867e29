// Stand-in for the NGUI GUI toolkit's widgets (UIWidget, UILabel, UISprite, UITexture) and their assets (UIAtlas, UIFont): plain state, no rendering.
using System.Collections.Generic;
using UnityEngine;

// Base of everything drawn: a size in pixels and a colour, centred on the object's local origin.
public abstract class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public Color color = new Color(1f, 1f, 1f, 1f);

	// The widget's rectangle in its own local space: [0] bottom-left, [1] top-left, [2] top-right, [3] bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			return new Vector3[] { new Vector3(-x, -y, 0f), new Vector3(-x, y, 0f), new Vector3(x, y, 0f), new Vector3(x, -y, 0f) };
		}
	}

	// Nothing is rendered, so pixel-perfect only puts the widget on whole pixels.
	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public UIFont font;
	public Effect effectStyle = Effect.None;
	public Color effectColor = new Color(0f, 0f, 0f, 1f);
	public Vector2 effectDistance = new Vector2(1f, 1f);
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public UIAtlas atlas;
	public string spriteName;
	public Type type = Type.Simple;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

// A sprite sheet: only the names of its sprites are kept.
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
	}

	public List<Sprite> spriteList = new List<Sprite>();
}

// A font asset: labels only keep a reference to it.
public class UIFont : MonoBehaviour
{
}
