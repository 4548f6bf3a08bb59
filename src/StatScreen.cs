/*
 * Tracks the current life's statistics from player, hit-trigger and enemy events, and shows them
 * on a panel whose alpha serves as its visibility flag. Subscriptions are made in PlayerSpawned.
 * On death the panel shows the formatted results and an interstitial ad, unless LockTime is still
 * running. Closing the panel resets the counters.
 */
using UnityEngine;

public class StatScreen : MonoBehaviour
{
	private UILabel statLabel;
	private CharacterController characterController;
	private DonePlayerHealth playerHealth;
	private UIPanel screenPanel;
	private SoundController soundController;
	
	public PauseScreen pauseScreen;
	
	private float timeAlive;
	private int jumps;
	private int collectedCoins;
	private int collectedBonuses;
	private float damageDone;
	public int destroyedCars;
	public int killedPeople;
	public int killedPolice;
	
	public float LockTime { get; set; }

	void Awake()
	{
		soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
		screenPanel = GetComponent<UIPanel>();
		statLabel = GameObject.Find("statLabel").GetComponent<UILabel>();
	}
	
	void OnDestroy()
	{
		EnemyHealth.OnEnemyOfTypeDead -= OnEnemyOfTypeDead;
	}
	
	/// <summary>
	/// Hooks the new player's events. The static enemy event is removed before it is added so
	/// respawns do not double-count kills. Only timeAlive resets here; the other counters reset on
	/// close or on a locked death.
	/// </summary>
	void PlayerSpawned()
	{
		characterController = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterController>();
		characterController.OnJumpDone += OnJumpDone;
		playerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<DonePlayerHealth>();
		playerHealth.OnPlayerDead += OnPlayerDead;
		
		characterController.GetHitTrigger().OnCoinPicked += OnCoinPicked;
		characterController.GetHitTrigger().OnDamageDone += OnDamageDone;
		characterController.GetHitTrigger().OnJetPicked += OnBonusPicked;
		characterController.GetHitTrigger().OnVomitPicked += OnBonusPicked;
		characterController.GetHitTrigger().OnDamagePicked += OnBonusPicked;
		EnemyHealth.OnEnemyOfTypeDead -= OnEnemyOfTypeDead;
		EnemyHealth.OnEnemyOfTypeDead += OnEnemyOfTypeDead;
		timeAlive = 0;
		screenPanel.alpha = 0;
	}
	
	private void OnJumpDone()
	{
		jumps++;
	}
	
	private void OnBonusPicked()
	{
		collectedBonuses++;
	}
	
	private void OnDamageDone(float value)
	{
		damageDone += value;
	}
	
	void OnEnemyOfTypeDead (EnemyHealth.EnemyType type)
	{
		switch(type)
		{
		case EnemyHealth.EnemyType.civilian:
			killedPeople++;
		break;
			
		case EnemyHealth.EnemyType.soldier:
			killedPolice++;
		break;
			
		case EnemyHealth.EnemyType.car:
			destroyedCars++;
		break;
			
		default:
		break;
		}
	}
	
	private void OnCoinPicked()
	{
		collectedCoins++;
	}
	
	/// <summary>
	/// While LockTime is positive, the death is discarded with a silent reset. Otherwise the
	/// localized format string receives eight values, at indices 0 to 7.
	/// </summary>
	private void OnPlayerDead()
	{
		if (LockTime > 0)
		{
			ResetStats();
			return;
		}
		
		screenPanel.alpha = 1;
		statLabel.text = string.Format(I18n.GetString("ui.statscreen.result"), timeAlive.ToString("0.00"), jumps, collectedCoins, collectedBonuses, damageDone, destroyedCars, killedPeople, killedPolice);
		AdsController.ShowInterstitialAd();
	}
	
	private void ResetStats()
	{
		timeAlive = damageDone = 0;
		jumps = collectedCoins = collectedBonuses = destroyedCars = killedPeople = killedPolice = 0;
	}
	
	private void OnCloseButton()
	{
		soundController.PlayButtonClick();
		// Close is ignored while the panel is hidden.
		if (screenPanel.alpha != 1) return;
		screenPanel.alpha = 0;
		ResetStats();
	}
	
	void Update()
	{
		timeAlive += Time.deltaTime;
		// LockTime counts down to zero or below and stays there.
		if (LockTime > 0)
		{
			LockTime -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Requires an object named StatScreen. The English sentences are also the I18n keys. For
	/// example, 2 police, 3 civilians and 0 cars give "Goat killed 5 peoples! ", and no kills or
	/// cars give an empty string.
	/// </summary>
	public static string GetResultString()
	{
		StatScreen statScreen = GameObject.Find("StatScreen").GetComponent<StatScreen>();
		
		string result = string.Empty;
		int killCount = statScreen.killedPolice + statScreen.killedPeople;
		if (killCount > 0)
		{
			result = string.Format(I18n.GetString("Goat killed {0} peoples"), killCount);
			if (statScreen.destroyedCars > 0)
			{
				result += string.Format(I18n.GetString(" and wrecked {0} cars! "), statScreen.destroyedCars);
			} else result += "! ";
		} else if (statScreen.destroyedCars > 0)
		{
			result += string.Format(I18n.GetString("Goat wrecked {0} cars! "), statScreen.destroyedCars);
		}
		return result;
	}
	
	#region Social stuff
	
	/// <summary>
	/// Share buttons work only while the results panel is shown, and they hand off to the pause
	/// screen.
	/// </summary>
	private void OnVkButton()
	{
		if (screenPanel.alpha != 1) return;
		pauseScreen.OnVkButton();
	}
	
	public void OnTwitterButton()
	{
		if (screenPanel.alpha != 1) return;
		pauseScreen.OnTwitterButton();
	}
	
	public void OnFacebookButton()
	{
		if (screenPanel.alpha != 1) return;
		pauseScreen.OnFacebookButton();
	}
	#endregion
}
