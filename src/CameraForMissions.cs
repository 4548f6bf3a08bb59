/*
 * After a delay, snaps the main camera to one transform's pose, then restarts the TweenTransform
 * on this object between the two given transforms. Start must run before MoveCamera, otherwise
 * tween is null.
 */
using UnityEngine;
using System.Collections;

public class CameraForMissions : MonoBehaviour
{
	TweenTransform tween;

	void Start()
	{
		tween = GetComponent<TweenTransform>();
	}

	public void MoveCamera(Transform from, Transform to, float delay, float duration)
	{
		StartCoroutine(AnimateCamera(from, to, delay, duration));
	}

	IEnumerator AnimateCamera(Transform from, Transform to, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		Camera.main.transform.position = from.position;
		Camera.main.transform.rotation = from.rotation;
		// Set after the snap so that the tween begins from the pose the camera already has.
		tween.from = from;
		tween.to = to;
		tween.duration = duration;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

}
