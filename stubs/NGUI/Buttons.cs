// Stand-in for the NGUI GUI toolkit's buttons (UIButton, UIImageButton, UIButtonScale): plain settings; clicks arrive as the message OnClick.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}

// Shows the sprite of its state on target; there is no hover or press here, so that is normalSprite.
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	protected void OnEnable()
	{
		if (target != null && !string.IsNullOrEmpty(normalSprite))
			target.spriteName = normalSprite;
	}
}

// Scales tweenTarget on hover and press; there is no hover or press here, so it only holds its settings.
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}
