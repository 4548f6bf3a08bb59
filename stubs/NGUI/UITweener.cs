// Stand-in for the NGUI interface library: tweens that play a value on their object over real time, as NGUI's default ignoreTimeScale does, and report when done.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public float duration = 1f, delay;
	public Style style;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor, mWaited;
	int mDirection = 1;
	bool mStarted;

	public void ResetToBeginning()
	{
		mFactor = mDirection > 0 ? 0f : 1f;
		mWaited = 0f;
		mStarted = false;
	}

	public void PlayForward() { mDirection = 1; enabled = true; }

	public void PlayReverse() { mDirection = -1; enabled = true; }

	protected void Update()
	{
		float dt = Engine.FrameTime;
		if (!mStarted)
		{
			mWaited += dt;
			if (mWaited < delay) return;
			mStarted = true;
			OnStarted();
		}
		float end = mDirection > 0 ? 1f : 0f;
		mFactor = duration > 0f ? Mathf.Clamp(mFactor + mDirection * dt / duration, 0f, 1f) : end;
		Apply(mFactor);
		if (mFactor != end) return;
		if (style == Style.PingPong)
		{
			mDirection = -mDirection;
			return;
		}
		enabled = false;
		mStarted = false;
		mWaited = 0f;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnStarted() { }

	protected abstract void Apply(float factor);
}
