/*
 * Relays Unity trigger enter and exit on this object to C# events carrying the other GameObject.
 * SetRadius needs a SphereCollider on the same object.
 */
using UnityEngine;

public class MissionTrigger : MonoBehaviour {
	public event System.Action<GameObject> OnTriggerEntered;
	public event System.Action<GameObject> OnTriggerExited;

	public void SetRadius(float radius){
		GetComponent<SphereCollider>().radius = radius;
	}
	
	private void OnTriggerEnter(Collider other){
		if(OnTriggerEntered != null){
			OnTriggerEntered(other.gameObject);
		}
	}
	
	private void OnTriggerExit(Collider other){
		if(OnTriggerExited != null){
			OnTriggerExited(other.gameObject);
		}
	}
}
