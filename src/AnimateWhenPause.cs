/*
 * Keeps an Animator moving during a pause by stepping it by hand with real elapsed time whenever a
 * frame's deltaTime is zero.
 */
using UnityEngine;
using System.Collections;

public class AnimateWhenPause : MonoBehaviour
{
	Animator animator;

	private void OnEnable()
	{
		animator = GetComponent<Animator>();
		if (animator != null)
		{
			StartCoroutine(Animate());
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator Animate()
	{
		while (true)
		{
			float time = Time.realtimeSinceStartup;
			yield return new WaitForEndOfFrame();
	
			if (Time.deltaTime <= float.Epsilon)
			{
				animator.Update(Time.realtimeSinceStartup - time);
			}
		}
	}
}
