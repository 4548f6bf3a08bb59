/*
 * Calls Account.Save every autosaveDelay seconds of scaled time until the object is deactivated or
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class AutoSave : MonoBehaviour {
	public float autosaveDelay = 30f;
	
	private void Start() {
		StartCoroutine(SaveCycle());
	}
	
	private IEnumerator SaveCycle() {
		while (true) {
			yield return new WaitForSeconds(autosaveDelay);
			Account.Save();
		}
    }
}
