/*
 * Makes the loading texture fully transparent as soon as it wakes.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour 
{
	void Awake()
	{
		UITexture t = this.GetComponent<UITexture>();
		t.alpha = 0;
		
	}
}
