// Stand-in for NGUI 2.x tweens (UITweener, TweenAlpha, TweenPosition, TweenScale): they run with the frames and report when they end.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	/// <summary>Seconds to wait after the tween (re)starts before it moves.</summary>
	public float delay;
	public float duration = 1f;
	/// <summary>When the tween ends, callWhenFinished is sent to eventReceiver (with this tween as its argument).</summary>
	public GameObject eventReceiver;
	public string callWhenFinished = "";
	[NonSerialized] public OnFinished onFinished;

	[NonSerialized] float factor;
	[NonSerialized] bool forward = true;
	[NonSerialized] bool started;
	[NonSerialized] float startTime;

	void Update()
	{
		if (!started)
		{
			started = true;
			startTime = Time.time + delay;
		}
		if (Time.time < startTime) return;
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor += forward ? step : -step;
		bool done = forward ? factor >= 1f - 1e-5f : factor <= 1e-5f;
		factor = done ? (forward ? 1f : 0f) : Mathf.Clamp01(factor);
		Sample();
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Runs the tween towards its end (forward) or back towards its start.</summary>
	public void Play(bool forward)
	{
		this.forward = forward;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction; the delay counts again.</summary>
	public void Reset()
	{
		started = false;
		factor = forward ? 0f : 1f;
		Sample();
	}

	void Sample()
	{
		float v = factor;
		if (v <= 0f || v >= 1f) { OnUpdate(v); return; }
		if (method == Method.EaseIn) v = 1f - Mathf.Cos(v * Mathf.PI * 0.5f);
		else if (method == Method.EaseOut) v = Mathf.Sin(v * Mathf.PI * 0.5f);
		else if (method == Method.EaseInOut) v = 0.5f - 0.5f * Mathf.Cos(v * Mathf.PI);
		OnUpdate(v);
	}

	/// <summary>Applies the eased factor; at 1 exactly the end value, so callers can compare it.</summary>
	protected abstract void OnUpdate(float v);

	/// <summary>The object's tween of type T (added if missing), restarted forward over duration.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.forward = true;
		tween.started = false;
		tween.factor = 0f;
		tween.enabled = true;
		return tween;
	}
}

/// <summary>Fades the UIWidget on its object, or else the UIPanel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.alpha = value; return; }
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate(float v) { alpha = v >= 1f ? to : from + (to - from) * v; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.alpha;
		tween.to = alpha;
		return tween;
	}
}

/// <summary>Moves its object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float v) { transform.localPosition = v >= 1f ? to : from + (to - from) * v; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

/// <summary>Scales its object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float v) { transform.localScale = v >= 1f ? to : from + (to - from) * v; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}
