// Stand-in for the NGUI GUI toolkit's tweens (TweenPosition, TweenAlpha and their common base): they run in Update on game time.
using UnityEngine;

// Runs over duration seconds, after delay, from "from" (factor 0) to "to" (factor 1) or back.
// When it reaches the end of its direction it disables itself and sends callWhenFinished to eventReceiver.
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay = 0f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float factor = 0f;
	bool forward = true;
	bool running = false;
	float delayLeft = 0f;

	// Sets the value for a factor between 0 (from) and 1 (to).
	protected abstract void Apply(float f);

	protected void Update()
	{
		if (!running)
		{
			running = true;
			delayLeft = delay;
		}
		if (delayLeft > 0f)
		{
			delayLeft -= Time.deltaTime;
			return;
		}
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor += forward ? step : -step;
		bool done = forward ? factor >= 1f : factor <= 0f;
		if (done) factor = forward ? 1f : 0f;
		Apply(factor);
		if (done)
		{
			running = false;
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Back to the start of the current direction; the delay is waited again.
	public void Reset()
	{
		factor = forward ? 0f : 1f;
		running = false;
	}

	public void Play()
	{
		Play(true);
	}

	public void Play(bool forward)
	{
		this.forward = forward;
		enabled = true;
	}

	// Runs the other way; a tween resting at one end runs towards the other end.
	public void Toggle()
	{
		if (factor <= 0f) Play(true);
		else if (factor >= 1f) Play(false);
		else Play(!forward);
	}
}

// Moves transform.localPosition.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float f)
	{
		float g = 1f - f;
		transform.localPosition = new Vector3(from.x * g + to.x * f, from.y * g + to.y * f, from.z * g + to.z * f);
	}
}

// Sets alpha, and the colour alpha of a widget on the same object.
public class TweenAlpha : UITweener
{
	public float from = 0f;
	public float to = 1f;

	float current = 1f;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color.a : current;
		}
		set
		{
			current = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				Color c = w.color;
				c.a = value;
				w.color = c;
			}
		}
	}

	protected override void Apply(float f)
	{
		alpha = from * (1f - f) + to * f;
	}
}
