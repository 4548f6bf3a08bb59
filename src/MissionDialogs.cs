/*
 * Shows one floating speech label above a speaker. ShowText starts a coroutine that waits, starts
 * the speaker's talk animation if it has an Animator, sets the text and follow target, then clears
 * both after the duration. Meanwhile Update keeps the label over the target each frame.
 */
using UnityEngine;
using System.Collections;

public class MissionDialogs : MonoBehaviour {

	private float minHeight;
	private UILabel label;
	private GameObject objToFollow;
	
	private void Start(){
		label = GetComponent<UILabel>();
		minHeight = GameObject.Find("UI Root").GetComponent<UIRoot>().minimumHeight;
	}
	
	private void Update(){
		if(label.text != string.Empty && objToFollow != null){
			UpdatePosition();
		}
	}

	private void UpdatePosition(){

        // The screen point 2.5 units above the object, shifted so the screen centre is 0, then
        // scaled by minHeight/Screen.height into UI units. With 720 and a 1080-high screen, 300 px
        // right of centre becomes 200.
        Vector3 pos = Camera.main.WorldToScreenPoint(objToFollow.transform.position + Vector3.up*2.5f) - new Vector3(Screen.width * 0.5f, Screen.height*0.5f,0.0f);
		pos.x *= minHeight / Screen.height;
		pos.y *= minHeight / Screen.height;
		label.transform.localPosition = pos;
	}

	public void ShowText(GameObject obj, string text, float delay, float duration){
		StartCoroutine(UpdateLabel(obj, text, delay, duration));
	}
	
	/// <summary>
	/// Every call shares one label. If windows overlap, the later text replaces the earlier, and
	/// whichever ends first clears it.
	/// </summary>
	private IEnumerator UpdateLabel(GameObject obj, string text, float delay, float duration){

		yield return new WaitForSeconds(delay);
		
		Animator anim = obj.GetComponent<Animator>();
		if(anim != null){
			DoneHashIDs hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
			StartCoroutine( Actions.AnimateOnce(anim, hash.talk));
		}

		objToFollow = obj;
		label.text = text;
		UpdatePosition();
		
		yield return new WaitForSeconds(duration);
		label.text = string.Empty;

		objToFollow = null;
	}
}
