// Stand-in for NGUI's tweens (not NGUI's code): a factor runs 0..1 over duration in real time and each subclass applies it.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	/// <summary>Method sent to this object (GameObject.SendMessage) when a Once tween ends.</summary>
	public string callWhenFinished = "";

	float mFactor;
	float mDirection = 1f;

	/// <summary>Plays towards 1 (forward) or back towards 0 from where the tween stands.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to factor 0, playing forward once.</summary>
	protected void Restart()
	{
		mFactor = 0f;
		mDirection = 1f;
		style = Style.Once;
		enabled = true;
	}

	void Update()
	{
		mFactor += (duration > 0f) ? mDirection * RealTime.deltaTime / duration : mDirection;
		bool finished = false;
		if (style == Style.Once)
		{
			if (mFactor >= 1f || mFactor <= 0f)
			{
				mFactor = Mathf.Clamp01(mFactor);
				finished = true;
			}
		}
		else
		{
			if (mFactor > 1f)
			{
				mFactor = Mathf.Clamp01(2f - mFactor);
				mDirection = -1f;
			}
			else if (mFactor < 0f)
			{
				mFactor = Mathf.Clamp01(-mFactor);
				mDirection = 1f;
			}
		}
		OnUpdate(mFactor);
		if (finished)
		{
			enabled = false;
			if (!string.IsNullOrEmpty(callWhenFinished))
			{
				gameObject.SendMessage(callWhenFinished);
			}
		}
	}

	protected virtual void OnUpdate(float factor)
	{
	}
}

/// <summary>Fades the UIWidget, or else the UIPanel, on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				return w.alpha;
			}
			UIPanel p = GetComponent<UIPanel>();
			return (p != null) ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.alpha = value;
				return;
			}
			UIPanel p = GetComponent<UIPanel>();
			if (p != null)
			{
				p.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = go.GetComponent<TweenAlpha>();
		if (t == null)
		{
			t = go.AddComponent<TweenAlpha>();
		}
		t.from = t.value;
		t.to = alpha;
		t.duration = duration;
		t.Restart();
		return t;
	}
}

/// <summary>Scales its object's transform.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = go.GetComponent<TweenScale>();
		if (t == null)
		{
			t = go.AddComponent<TweenScale>();
		}
		t.from = go.transform.localScale;
		t.to = scale;
		t.duration = duration;
		t.Restart();
		return t;
	}
}
