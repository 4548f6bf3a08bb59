/*
 * Static coroutine helpers for animator flags and delayed calls. They do nothing until passed to
 * StartCoroutine on some active MonoBehaviour, as ShowBannerAd does with the GameController
 * object.
 */
using UnityEngine;
using System;
using System.Collections;

public class Actions : MonoBehaviour
{
	/// <summary>
	/// Sets the bool for one frame and clears it at the end of the frame, so it acts like a trigger
	/// pulse.
	/// </summary>
	public static IEnumerator AnimateOnce(Animator anim, int animId)
	{
		anim.SetBool(animId, true);
		yield return new WaitForEndOfFrame();
		anim.SetBool(animId, false);
	}

	public static IEnumerator AnimateOnce(Animator anim, int animId, float delay)
	{
		yield return new WaitForSeconds(delay);
		anim.SetBool(animId, true);
		yield return new WaitForEndOfFrame();
		anim.SetBool(animId, false);
	}

	public static IEnumerator SetBool(Animator anim, int animId, bool value, float delay)
	{
		yield return new WaitForSeconds(delay);
		anim.SetBool(animId, value);
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so with timeScale at 0 the call waits until the game
	/// resumes.
	/// </summary>
	public static IEnumerator DelayCall(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	public static IEnumerator DelayCall<T>(Action<T> action, T value, float delay)
	{
		yield return new WaitForSeconds(delay);
		action(value);
	}
}
