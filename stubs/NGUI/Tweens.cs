// Stand-in for the NGUI interface library: the tweens of alpha, scale, position, rotation, color and of a whole transform.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	protected override void Apply(float f)
	{
		float a = from + (to - from) * f;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.alpha = a;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.alpha = a;
		UIProgressBar b = GetComponent<UIProgressBar>();
		if (b != null) b.alpha = a;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void Apply(float f) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f)); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	/// <summary>
	/// In this stub only a UIWidget takes the color, whereas NGUI's TweenColor also colors a Light
	/// or a renderer's material.
	/// </summary>
	protected override void Apply(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}

public class TweenTransform : UITweener
{
	public Transform from, to;

	Vector3 mPos;
	Quaternion mRot;

	protected override void OnStarted()
	{
		mPos = transform.position;
		mRot = transform.rotation;
	}

	protected override void Apply(float f)
	{
		if (to == null) return;
		Vector3 p = from != null ? from.position : mPos;
		Quaternion r = from != null ? from.rotation : mRot;
		transform.position = Vector3.Lerp(p, to.position, f);
		transform.rotation = Quaternion.Lerp(r, to.rotation, f);
	}
}
