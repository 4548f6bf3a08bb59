/*
 * Reset confirmation dialog: closing returns to the settings screen, and confirming logs the
 * reset, sets the mission step back to its default, saves the account and reloads scene index 0.
 */
using UnityEngine;

public class ConfirmResetScreen : MonoBehaviour {
	private SoundController soundController;
	
	public GameObject settingsScreen;
	
	private void Start()
	{
		soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
	}
	
	private void OnCloseButton()
	{
		soundController.PlayButtonClick();
		gameObject.SetActive(false);
		settingsScreen.SetActive(true);
	}
	
	private void OnResetMissions()
	{
		soundController.PlayButtonClick();
		var mission = GameObject.FindWithTag("GameController").GetComponent<Mission>();
		
		// When no Mission component is found, the current mission step is logged instead of a
		// mission type name.
		FlurryController.Instance().LogResetMission(mission != null ? mission.GetType().Name : 
			"Mission id" + Account.MissionStep, Account.Coins);
		
		Account.MissionStep = Account.DEFAULT_MISSION_STEP;
		Account.Save();
		Application.LoadLevel(0);
	}
}
