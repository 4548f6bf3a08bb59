/*
 * Runs the pause menu: it pauses the game when first awakened, resumes it on close, and hands off
 * to the settings or shop screens while leaving time stopped. The share buttons open a share page
 * in the browser and grant a one-time coin reward. Start grants a periodic login reward and
 * schedules a reminder notification.
 */
using System;
using UnityEngine;

public class PauseScreen : MonoBehaviour {

	public GameObject settingsScreen;
	public GameObject shopScreen;
	
	public UILabel shareLabel;
	
	private UILabel loginRewardLabel;
	
	private SoundController soundController;

    private void Awake()
    {
        // Awake runs only once per object, so when the menu is reopened later, the caller (such as
        // HUD.OnPauseButton) does the pausing.
        HUD.PauseGame(true);

        this.soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
    }
	
	private void Start()
	{		
		// The share prompt is shown only until the sharing reward has been claimed.
		this.shareLabel.gameObject.SetActive(!Account.IsShared);
		
		this.loginRewardLabel = GameObject.Find("loginRewardLabel").GetComponent<UILabel>();
		this.CheckLoginAward();
	}
	
	/// <summary>
	/// When a player spawns, the settings screen may open once for a first game.
	/// </summary>
	private void PlayerSpawned()
	{
		this.CheckInitialSettings();
	}

	private void OnCloseButton()
	{
		this.gameObject.SetActive(false);

        // Only closing resumes play; the settings and shop buttons hide this menu without
        // unpausing.
        HUD.PauseGame(false);

        this.soundController.PlayButtonClick();
	}
	
	private void OnSettingsButton()
	{
		this.gameObject.SetActive(false);
		this.settingsScreen.SetActive(true);

        this.soundController.PlayButtonClick();
	}
	
	private void OnShopButton()
	{	
		AdsController.PrepareAllAds();
		
		this.gameObject.SetActive(false);
		this.shopScreen.SetActive(true);
	
        this.soundController.PlayButtonClick();

		FlurryController.Instance().LogShopOpened(ShopScreen.TABNAME_ANIMALS);
	}
	
	public void OnTwitterButton()
	{
        this.soundController.PlayButtonClick();
		
		string resultString = StatScreen.GetResultString(); 

        string tweetText = "Mad goat attacks town! " + resultString + "#GoatInsanity http://game.example/share";
        string url = "http://twitter.com/intent/tweet";
        string lang = "en";

        // The text and the language are URL-escaped separately before being joined into the query.
        Application.OpenURL(url + "?text=" + WWW.EscapeURL(tweetText) + "&lang=" + WWW.EscapeURL(lang));        
        // The reward is granted as soon as the page is opened, with no check that the share was
        // completed.
        this.RewardForSharing();

		FlurryController.Instance().LogSocialButtonPressed("Twitter");
    }

    public void OnFacebookButton()
	{    
        this.soundController.PlayButtonClick();

		string resultString = StatScreen.GetResultString();
		
        string url = "http://game.example/share";
        string shareTitle = "Mad goat attacks town!";
        string shareMessage = resultString + "Goat Insanity is a coolest goat simulator for Android!";
        string description = string.Empty;
        string imageUrl = string.Empty;		
		string appId = "YOUR_FACEBOOK_APP_ID";

        // Link to share this image
        string sourceImageUrl = imageUrl;

        // The URL which will be redirected after the user finishes sharing.
        string redirectURL = "http://www.facebook.com/";

        string shareDialogURL = "http://www.facebook.com/dialog/feed";

        // Each dialog parameter is escaped on its own; the empty description and picture are still
        // sent as empty parameters.
        string link = shareDialogURL + 
                        "?app_id=" + appId + 
                        "&link=" + WWW.EscapeURL(url) +
                        "&name=" + WWW.EscapeURL(shareTitle) +
                        "&caption=" + WWW.EscapeURL(shareMessage) +
                        "&description=" + WWW.EscapeURL(description) +
                        "&picture=" + WWW.EscapeURL(sourceImageUrl) +
                        "&redirect_uri=" + WWW.EscapeURL(redirectURL);
        Application.OpenURL(link);
		this.RewardForSharing();

		FlurryController.Instance().LogSocialButtonPressed("Facebook");
    }
	
	public void OnVkButton()
	{
        this.soundController.PlayButtonClick();
		Application.OpenURL("http://vk.com/share.php?url=http://game.example/share");
		this.RewardForSharing();

		FlurryController.Instance().LogSocialButtonPressed("VK");
    }
	
	public void RewardForSharing()
	{
		// IsShared guards the 1000-coin bonus, so repeated shares pay only once; the flag is saved
		// immediately and the prompt is hidden.
		if (!Account.IsShared) {
            Account.Coins += 1000;
			Account.IsShared = true;
			Account.Save();
			this.shareLabel.gameObject.SetActive(false);
    	}
    }

    /// <summary>
    /// The reminder notification at the end is scheduled on every call, whether or not a reward was
    /// given.
    /// </summary>
    private void CheckLoginAward()
    {
        // The reward is due when the last login is earlier than now minus LoginRewardDelayHours:
        // with a 24-hour delay, a login 30 hours ago qualifies and one 10 hours ago does not.
        // Claiming resets LastLoginDate to now.
        bool rewardAvailable = DateTime.Compare(Account.LastLoginDate, DateTime.Now.AddHours(-Account.LoginRewardDelayHours)) < 0;
        if (rewardAvailable) {
            Account.Coins += Account.LoginAward;
			Account.LastLoginDate = DateTime.Now;
			Account.Save();
			this.loginRewardLabel.GetComponent<TweenColor>().PlayForward();
			
			if (Debug.isDebugBuild) {
				Debug.Log("Giving login reward");					
			}
        }
		
		// Notification for 23h50m from now
		NotificationController.Notificate("Goat Insanity", I18n.GetString("ui.notification.dailylogin"), Account.notificationDelay);
     }
	
	/**
	 * Show settings on the first game
	 */
	private void CheckInitialSettings()
	{
		if (!Account.IsSettingsSet)
		{
			// The flag is saved before settings open, so settings open automatically only on the
			// first game.
			Account.IsSettingsSet = true;
			Account.Save();
			this.OnSettingsButton();
		}
	}

}
