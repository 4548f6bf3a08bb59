/*
 * Closes this popup with a click sound and, on yes, shows the shop's coins tab, first asking the
 * pause screen to open the shop if the shop is not active.
 */
using UnityEngine;

public class BuyCoinsScreen : MonoBehaviour 
{
	private SoundController soundController;
	public GameObject shopScreen;
	public GameObject pauseScreen;
	
	private void Start()
	{
		soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
	}
	
	private void OnCloseButton()
	{
		soundController.PlayButtonClick();
		gameObject.SetActive(false);
	}
	
	private void OnYesButton()
	{
		OnCloseButton();
		if (shopScreen.activeInHierarchy)
		{
			ShowCoinsTab();
		}
		else
		{
			pauseScreen.SendMessage("OnShopButton", SendMessageOptions.DontRequireReceiver);
			ShowCoinsTab();
		}
	}
	
	private void ShowCoinsTab()
	{
		// A temporary object carries the tab button name to OnTabButton, then is destroyed.
		GameObject go = new GameObject("tab-3-Button");
		shopScreen.SendMessage("OnTabButton", go, SendMessageOptions.DontRequireReceiver);
		Destroy(go);
	}
}
