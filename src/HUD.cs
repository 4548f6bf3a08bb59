/*
 * Drives the in-game heads-up display: Awake looks up its widgets by name or tag, hides the
 * optional bars, and subscribes to coin and hate events, while PlayerSpawned later hooks the
 * player's health, vomit, jet, damage and mission events. Each handler turns an event value into a
 * bar fraction or label text and shows or hides its widget. The revive and pause buttons spend
 * coins, pause through the static PauseGame and roll for an interstitial ad, and the ad chance
 * drops after each ad shown.
 */
using System;
using System.Text;
using UnityEngine;

public class HUD : MonoBehaviour 
{
	private const int WASTED_FROM = 800;
	private const int WASTED_TO = 300;
	
	public UIPanel pauseScreen;
	public GameObject buyCoinsScreen;
	
	/// <summary>
	/// Number of interstitial ads shown so far; ShowAds uses it to pick its entry in
	/// AD_PROBABILITIES.
	/// </summary>
	private int adsCount;
	
	private UIPanel revivePanel;
	private UIPanel missionPanel;
	
	private UITexture screenBlood;
	private UILabel wastedLabel;
	
	private UILabel coins;
	private UILabel reviveLabel;
	private UILabel missionLabel;
	
	private UIProgressBar hateMeter;
	private UIProgressBar jetProgress;
	private UIProgressBar vomitProgress;
	private UIProgressBar damageProgress;
	
	private TweenAlpha hateMeterTweenAlpha;
	
	private DonePlayerHealth playerHealth;
	private HateController hateController;
	private CharacterController characterController;
	private MissionsController missionsController;
	
	public GameObject actionButton;
	public GameObject joystick;
	public GameObject jumpButton;
	
	// Static events
	public static event Action<Boolean> OnPauseChanged;
	
	// Constants
	private readonly int[] AD_PROBABILITIES = new int[] { 100, 70, 50, 15};
	
	// MonoBehaviour

	private void Awake()
	{	
		// Get all the elements we need
		
		// Buttons
		this.actionButton = GameObject.Find("actionButton");
		this.joystick = GameObject.FindGameObjectWithTag("Joystick");
		this.jumpButton = GameObject.Find("jumpButton");
		
		// Other widgets
		this.screenBlood = GameObject.FindGameObjectWithTag("Blood").GetComponent<UITexture>();
		
		this.missionsController = GameObject.FindGameObjectWithTag("GameController").GetComponent<MissionsController>(); 
		
		this.hateMeter = GameObject.Find("Hate-meter").GetComponent<UIProgressBar>();
		this.hateMeterTweenAlpha = this.hateMeter.GetComponent<TweenAlpha>();
		// These bars stay hidden until their events report a positive value.
		this.hateMeter.gameObject.SetActive(false);
		this.hateMeterTweenAlpha.enabled = false;
		
		this.jetProgress = GameObject.Find("Jet-progress").GetComponent<UIProgressBar>();
		this.jetProgress.gameObject.SetActive(false);
		
		this.vomitProgress = GameObject.Find("Vomit-progress").GetComponent<UIProgressBar>();
		this.vomitProgress.gameObject.SetActive(false);
		
		this.damageProgress = GameObject.Find("Damage-progress").GetComponent<UIProgressBar>();
		this.damageProgress.gameObject.SetActive(false);
		
		this.coins = GameObject.Find("Coins").GetComponent<UILabel>();
		
		// Controllers
		this.hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>(); 
		this.hateController.OnHateValueChanged += this.OnHateValueChanged;
		
		// Other objects
		this.wastedLabel = GameObject.Find("WASTED").GetComponent<UILabel>();
		this.wastedLabel.text = I18n.GetString("ui.wasted");
		this.revivePanel = GameObject.Find("RevivePanel").GetComponent<UIPanel>();
		
		this.reviveLabel = GameObject.Find("reviveLabel").GetComponent<UILabel>();
		
		this.missionPanel = GameObject.Find("StartMissionPanel").GetComponent<UIPanel>();
		
		this.missionLabel = GameObject.Find("missionLabel").GetComponent<UILabel>();
		this.missionLabel.text = I18n.GetString("ui.StartMission");
		
		Account.OnCoinsChanged += this.OnCoinsChanged;
		// The handler is subscribed just above, so this self-assignment fills the coin label with
		// the current balance at start.
		Account.Coins = Account.Coins; // Invoke event
		
		this.actionButton.SetActive(false);
		this.revivePanel.gameObject.SetActive(false);
		this.missionPanel.gameObject.SetActive(false);
		
		AdsController.PrepareAllAds();
	}
	
	private void OnDestroy()
	{
		Account.OnCoinsChanged -= this.OnCoinsChanged;
	}
	
	private void Start()
	{
		// The first ad roll runs after a delay of 5 via Actions.DelayCall; adsCount is still 0, so
		// it uses the 100 entry and always shows.
		StartCoroutine(Actions.DelayCall(() => this.ShowAds(), 5));
	}
	
	/// <summary>
	/// Looks up the player's components each time it runs and resets the death overlay and blood
	/// tint for the new player.
	/// </summary>
	private void PlayerSpawned()
	{
		// Get components
		this.playerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<DonePlayerHealth>();
		this.playerHealth.OnHPChanged += this.OnHPChanged;
		this.playerHealth.OnDeathTimeChanged += this.OnDeathTimeChanged;
		
		this.characterController = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterController>(); 
		this.characterController.OnVomitShotsChanged += this.OnVomitShotsChanged;
		this.characterController.OnJetTimeChanged += this.OnJetTimeChanged;
		
		this.characterController.GetHitTrigger().OnDamageTimeChanged += this.OnDamageTimeChanged;
		this.characterController.GetHitTrigger().OnCanStartMission += this.OnCanStartMission;
		
		this.wastedLabel.enabled = false;
		this.revivePanel.gameObject.SetActive(false);
		this.screenBlood.alpha = 0;
	}
	
	private void OnCoinsChanged(int value)
	{
		this.coins.text = value.ToString();
	}
	
	private void OnHateValueChanged(float value)
	{
		// Hate arrives on a 0–100 scale and the bar needs 0–1, so 50 gives 0.5; any value up to 1
		// gives at most 0.01, fails the test and hides the meter.
		float progress = value / 100;
		if (progress > 0.01f) {
			this.hateMeter.value = progress;
			this.hateMeter.gameObject.SetActive(true);
		} else {
			this.hateMeter.gameObject.SetActive(false);
		}
	}
	
	private void Update()
	{	
		// Pulse hate meter when we are not in sight
		this.hateMeterTweenAlpha.enabled = this.hateController.SightCount == 0;
		// When the pulse tween is switched off, alpha is pinned back to 1 so the meter isn't left
		// half faded.
		if (!this.hateMeterTweenAlpha.enabled) {
			this.hateMeter.alpha = 1;
		}

		// PauseGame sets the HUD panel's alpha to 0, so Escape pauses only while not already
		// paused.
		if (Input.GetKeyDown(KeyCode.Escape) && this.GetComponent<UIPanel>().alpha == 1) {
			this.OnPauseButton(null);
		}
	}
	
	private void OnHPChanged(float hp)
	{
		// Blood opacity grows as health falls: 25 of a fullHealth of 100 gives 0.75, and full
		// health gives 0.
		this.screenBlood.alpha = 1 - (hp / this.playerHealth.fullHealth);
		
		// The death check reads playerHealth.Health, not the hp argument; at zero or below the
		// scale tween restarts from its beginning on each call.
		if (this.playerHealth.Health <= 0) {
			this.wastedLabel.enabled = true;
			this.revivePanel.gameObject.SetActive(true);
			
			this.wastedLabel.GetComponent<TweenScale>().ResetToBeginning();
			this.wastedLabel.GetComponent<TweenScale>().PlayForward();
		} else {
			this.wastedLabel.enabled = false;
			this.revivePanel.gameObject.SetActive(false);
		}
	}
	
	private void OnVomitShotsChanged(int value)
	{	
		if (value > 0) {
			this.actionButton.SetActive(true);
			this.vomitProgress.gameObject.SetActive(true);
			// The float cast keeps the division fractional: 3 shots left of 5 gives 0.6. The
			// action button is shown only while shots remain.
			this.vomitProgress.value = (float)value / Account.VomitShots;
		} else {
			this.actionButton.SetActive(false);
			this.vomitProgress.gameObject.SetActive(false);
		}
	}
	
	private void OnJetTimeChanged(float value)
	{
		if (value > 0) {
			this.jetProgress.gameObject.SetActive(true);
			// Remaining time as a fraction of the full duration, e.g. 2.5 of 10 gives 0.25; at
			// zero the bar hides.
			this.jetProgress.value = value / Account.JetTime;
		} else {
			this.jetProgress.gameObject.SetActive(false);
		}
	}
	
	private void OnDamageTimeChanged(float value)
	{
		if (value > 0) {
			this.damageProgress.gameObject.SetActive(true);
			// Same fraction as the jet bar, measured against Account.QuadDamageTime.
			this.damageProgress.value = value / Account.QuadDamageTime;
		} else {
			this.damageProgress.gameObject.SetActive(false);
		}
	}
	
	private void OnDeathTimeChanged(float value)
	{
		// The cost index is ReviveCountInRow clamped to the table, so with three costs a fifth
		// revive in a row still uses the last one; the time is appended with a leading space and
		// two decimals, 3.5 becoming " 3.50".
		this.reviveLabel.text = String.Format(I18n.GetString("ui.Revive"), 
		                                Account.reviveCost[Mathf.Clamp(this.playerHealth.ReviveCountInRow, 0, Account.reviveCost.Length - 1)]) + value.ToString(" 0.00");
	}
	
	private void OnReviveButton(GameObject sender)
	{
		// Same clamped lookup as the revive label, so the price shown matches the price charged.
		int cost = Account.reviveCost[Mathf.Clamp(this.playerHealth.ReviveCountInRow, 0, Account.reviveCost.Length - 1)];
		if (Account.Coins >= cost) {
			Account.Coins -= cost;
		
			Mission missionComponent = GameObject.FindWithTag("GameController").GetComponent<Mission>();
			// Analytics get the mission's type name only when the GameController has a Mission
			// component and a mission has started; otherwise they get "No mission".
			FlurryController.Instance().LogReviveButtonPressed(missionComponent != null && this.missionsController.IsMissionStarted
				                                              	? missionComponent.GetType().Name : "No mission",
				                                              this.playerHealth.ReviveCountInRow);
			this.playerHealth.Revive();
		} else {
			// Without enough coins the game pauses, which also rolls for an ad, and the coin
			// purchase screen opens.
			this.OnPauseButton(null);
			this.buyCoinsScreen.SetActive(true);
		}
		
	}
	
	private void OnPauseButton(GameObject sender)
	{
		this.pauseScreen.gameObject.SetActive(true);
		
        HUD.PauseGame(true);
		
		this.ShowAds();
	}
	
	private void ShowAds()
	{ 
		// A roll of 0–98 is compared with AD_PROBABILITIES at adsCount, clamped to the last entry:
		// 100, 70, 50, then 15 for every later ad. adsCount rises only when an ad is shown, so a
		// failed roll keeps the same chance.
		if (UnityEngine.Random.Range(0, 99) < this.AD_PROBABILITIES[Mathf.Clamp(this.adsCount, 0, this.AD_PROBABILITIES.Length - 1)]) {
            this.adsCount++;
			AdsController.ShowInterstitialAd();
		}
	}
	
	private void OnTestButton(GameObject sender)
	{
		// Jump to next character in group
		SpawnPlayer spawn = GameObject.FindGameObjectWithTag("GameController").GetComponent<SpawnPlayer>();

		// Wraps to the first character after the last: with 4 characters, index 3 becomes 0.
		Account.PlayerIndex = (Account.PlayerIndex + 1) % spawn.characters.Length;
		spawn.Spawn();
	}
	
	private void OnCanStartMission(bool value)
	{
		this.missionPanel.gameObject.SetActive(value);
	}
	
	private void OnMissionButton(GameObject sender)
	{
		this.missionsController.MissionStart ();
	}
	
	public static void PauseGame(bool pause) 
    {
        // A time scale of 0 stops time-scaled movement. The HUD is hidden by alpha rather than
        // deactivated, which Update relies on to gate Escape. Listeners are notified after both
        // changes.
        Time.timeScale = pause ? 0 : 1;
        UIPanel panel = GameObject.Find("HUD").GetComponent<UIPanel>();
        panel.alpha = pause ? 0 : 1;

        if (OnPauseChanged != null) {
            OnPauseChanged(pause);
        }
    }
	
}
