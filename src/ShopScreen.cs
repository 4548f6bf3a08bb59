/*
 * Drives the shop screen, which has three tabs: characters, upgrades and in-app purchases. Every
 * button and progress bar is identified by its GameObject name parsed as an integer index, and
 * that index selects a price table entry, upgrade step or SKU. Labels are rebuilt from Account
 * whenever the screen is enabled and after each purchase. Purchases subtract coins, change
 * Account, save it and then refresh the labels. When coins are short the buy-coins screen opens.
 */
using UnityEngine;

public class ShopScreen : MonoBehaviour {
	
	/// <summary>
	/// These are the tab names sent to the analytics logger when the matching tab is shown.
	/// </summary>
	public const string TABNAME_ANIMALS = "Animals";
	public const string TABNAME_UPGRADES = "UPGRADES";
	public const string TABNAME_IAP = "IAP";
	
	private SoundController soundController;
	private IAPController iapController;
	
	public GameObject pauseScreen;
	public GameObject buyCoinsScreen;
	
	public UIPanel[] tabs;
	public GameObject[] charButtons;
	public GameObject[] upgradeButtons;
	public UIProgressBar[] upgradeProgBars;
	public GameObject[] premiumButtons;
	
	/// <summary>
	/// Both controllers live on the object tagged GameController. Handlers call soundController
	/// without a null check, so that object must exist.
	/// </summary>
	void Start()
	{
		soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
		iapController = GameObject.FindGameObjectWithTag("GameController").GetComponent<IAPController>();
	}
	
	/// <summary>
	/// On first activation Unity runs OnEnable before Start, so the controllers may still be null
	/// here. That is why the lookup is repeated before the labels are refreshed.
	/// </summary>
	void OnEnable()
	{
		if (soundController == null)
		{
			soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();	
		}
		if (iapController == null)
		{
			iapController = GameObject.FindGameObjectWithTag("GameController").GetComponent<IAPController>();	
		}
		UpdateCharButtons();
		UpdateUpgradeButtons();
		UpdatePremiumButtons();
		
		//Tab-1
		GameObject tab = new GameObject("tab-1-Button");
		// OnTabButton only reads the sender's name, so a temporary object named like the first tab
		// button opens the characters tab. It also plays the click sound. The object is destroyed
		// immediately afterwards.
		OnTabButton(tab);
		Destroy(tab);
	}

	
	/// <summary>
	/// Indices 0–4 map to SKUs and show "price + buy". Indices 3 and 4 show the bought label once
	/// ads are disabled. If the IAP controller or its inventory is null, the labels keep their
	/// previous text.
	/// </summary>
	private void UpdatePremiumButtons()
	{
		foreach (GameObject button in premiumButtons)
		{
			// int.Parse throws on a non-numeric name, so every premium button must be named with a
			// plain integer.
			int index = int.Parse(button.name);
			
			if (iapController != null && iapController.Inventory != null)
			{
				switch (index)
				{
				case 0:
					SetButtonText(button, iapController.Inventory.GetSkuDetails("coins_1").Price + " " + I18n.GetString("ui.shop.buy"));
					break;
				case 1:
					SetButtonText(button, iapController.Inventory.GetSkuDetails("coins_2").Price + " " + I18n.GetString("ui.shop.buy"));
					break;
				case 2:
					SetButtonText(button, iapController.Inventory.GetSkuDetails("coins_3").Price + " " + I18n.GetString("ui.shop.buy"));
					break;
				case 3:
					SetButtonText(button, Account.IsAdsEnabled ? iapController.Inventory.GetSkuDetails("remove_ads").Price + " " + I18n.GetString("ui.shop.buy") :  I18n.GetString("ui.shop.bought"));
					break;
				case 4:
					SetButtonText(button, Account.IsAdsEnabled ? iapController.Inventory.GetSkuDetails("coins_1_removeads").Price + " " + I18n.GetString("ui.shop.buy") :  I18n.GetString("ui.shop.bought"));
					break;
				default:
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Each character button takes one of three states. The active one is blue and its icon is
	/// hidden. An unlocked one is green with the select text. A locked one shows its icon and
	/// price. The bracketed hex prefix colours the label text.
	/// </summary>
	private void UpdateCharButtons()
	{
		foreach (GameObject button in charButtons)
		{
			int index = int.Parse(button.name);
			if (index == Account.PlayerIndex)
			{
				button.transform.FindChild("icon").GetComponent<UITexture>().enabled = false;
				SetButtonText(button, "[0000ff]" + I18n.GetString("ui.shop.active"));
			} else if (Account.UnlockedUnits.Contains(index)) {
				button.transform.FindChild("icon").GetComponent<UITexture>().enabled = false;
				SetButtonText(button, "[00ff00]" + I18n.GetString("ui.shop.select"));
			} else {
				button.transform.FindChild("icon").GetComponent<UITexture>().enabled = true;
				// The price turns red when coins fall short. For example, a price of 500 with 300
				// coins gives "[ff0000]500", and with 600 coins gives "500". The index must lie
				// within pricesForCharacters.
				SetButtonText(button, (Account.Coins >= Account.pricesForCharacters[index] ? string.Empty : "[ff0000]") + Account.pricesForCharacters[index]);
			}
		}
	}
	
	/// <summary>
	/// Indices 0–4 map to the jet time, quad damage time, vomit shots, HP and damage upgrade steps.
	/// Below MAX_UPGRADE_STEP the label shows pricesForUpgrades[step], the price of the next step,
	/// in red if unaffordable. At the maximum it shows the max-upgrade text and hides the icon.
	/// </summary>
	private void UpdateUpgradeButtons()
	{
		foreach (GameObject button in upgradeButtons)
		{
			int index = int.Parse(button.name);
			switch (index)
			{
				case 0:
					SetButtonText(button, (Account.JetTimeUpgradeStep < Account.MAX_UPGRADE_STEP) ? ((Account.pricesForUpgrades[Account.JetTimeUpgradeStep] > Account.Coins ? "[ff0000]" : string.Empty) + Account.pricesForUpgrades[Account.JetTimeUpgradeStep]) : I18n.GetString("ui.shop.maxupgrade"));
					button.transform.FindChild("icon").GetComponent<UITexture>().enabled = (Account.JetTimeUpgradeStep < Account.MAX_UPGRADE_STEP);
				break;
					
				case 1:
					SetButtonText(button, (Account.QuadDamageTimeUpgradeStep < Account.MAX_UPGRADE_STEP) ? ((Account.pricesForUpgrades[Account.QuadDamageTimeUpgradeStep] > Account.Coins ? "[ff0000]" : string.Empty) + Account.pricesForUpgrades[Account.QuadDamageTimeUpgradeStep]) : I18n.GetString("ui.shop.maxupgrade"));
					button.transform.FindChild("icon").GetComponent<UITexture>().enabled = (Account.QuadDamageTimeUpgradeStep < Account.MAX_UPGRADE_STEP);
				break;
					
				case 2:
					SetButtonText(button, (Account.VomitShotsUpgradeStep < Account.MAX_UPGRADE_STEP) ? ((Account.pricesForUpgrades[Account.VomitShotsUpgradeStep] > Account.Coins ? "[ff0000]" : string.Empty) + Account.pricesForUpgrades[Account.VomitShotsUpgradeStep]) : I18n.GetString("ui.shop.maxupgrade"));
					button.transform.FindChild("icon").GetComponent<UITexture>().enabled = (Account.VomitShotsUpgradeStep < Account.MAX_UPGRADE_STEP);
				break;
					
				case 3:
					SetButtonText(button, (Account.HPUpgradeStep < Account.MAX_UPGRADE_STEP) ? ((Account.pricesForUpgrades[Account.HPUpgradeStep] > Account.Coins ? "[ff0000]" : string.Empty) + Account.pricesForUpgrades[Account.HPUpgradeStep]) : I18n.GetString("ui.shop.maxupgrade"));
					button.transform.FindChild("icon").GetComponent<UITexture>().enabled = (Account.HPUpgradeStep < Account.MAX_UPGRADE_STEP);
				break;
					
				case 4:
					SetButtonText(button, (Account.DamageUpgradeStep < Account.MAX_UPGRADE_STEP) ? ((Account.pricesForUpgrades[Account.DamageUpgradeStep] > Account.Coins ? "[ff0000]" : string.Empty) + Account.pricesForUpgrades[Account.DamageUpgradeStep]) : I18n.GetString("ui.shop.maxupgrade"));
					button.transform.FindChild("icon").GetComponent<UITexture>().enabled = (Account.DamageUpgradeStep < Account.MAX_UPGRADE_STEP);
				break;
				
				default:
				break;
			}
		}
		
		// Progress bars use the same name-to-index scheme. The float cast keeps the division
		// fractional: step 2 of a maximum of 5 gives 0.4 instead of integer 0.
		foreach (UIProgressBar progBar in upgradeProgBars)
		{
			int index = int.Parse(progBar.name);
			switch (index)
			{
			case 0:
				progBar.value = Account.JetTimeUpgradeStep / (float)Account.MAX_UPGRADE_STEP;
				break;
				
			case 1:
				progBar.value = Account.QuadDamageTimeUpgradeStep / (float)Account.MAX_UPGRADE_STEP;
				break;
				
			case 2:
				progBar.value = Account.VomitShotsUpgradeStep / (float)Account.MAX_UPGRADE_STEP;
				break;
				
			case 3:
				progBar.value = Account.HPUpgradeStep / (float)Account.MAX_UPGRADE_STEP;
				break;
				
			case 4:
				progBar.value = Account.DamageUpgradeStep / (float)Account.MAX_UPGRADE_STEP;
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Every button must have a child named buttonLabel with a UILabel component.
	/// </summary>
	private void SetButtonText(GameObject button, string text)
	{
		button.transform.FindChild("buttonLabel").GetComponent<UILabel>().text = text;
	}
	
	/// <summary>
	/// Closing returns to the pause screen.
	/// </summary>
	private void OnCloseButton()
	{
		soundController.PlayButtonClick();
		gameObject.SetActive(false);
		pauseScreen.SetActive(true);
	}
	
	/// <summary>
	/// All tabs are hidden first, so a sender name other than the three tab names leaves no tab
	/// visible. The tabs array needs at least three entries.
	/// </summary>
	private void OnTabButton(GameObject sender)
	{
		soundController.PlayButtonClick();
		foreach (UIPanel tab in tabs)
		{
			tab.gameObject.SetActive(false);
		}
		
		switch (sender.name)
		{
			case "tab-1-Button":
				tabs[0].gameObject.SetActive(true);
				FlurryController.Instance().LogShopOpened(TABNAME_ANIMALS);
			break;
				
			case "tab-2-Button":
				tabs[1].gameObject.SetActive(true);
				FlurryController.Instance().LogShopOpened(TABNAME_UPGRADES);
			break;
				
			case "tab-3-Button":
				tabs[2].gameObject.SetActive(true);
				FlurryController.Instance().LogShopOpened(TABNAME_IAP);
			break;
				
			default:
			break;
		}
	}
	
	/// <summary>
	/// Pressing the active character does nothing. An unlocked character becomes active, is saved,
	/// and the level reloads to apply it. An affordable locked character is bought, saved and
	/// relabelled, but it is not selected; that needs a second press.
	/// </summary>
	private void OnCharButton(GameObject sender)
	{
		soundController.PlayButtonClick();
		int index = int.Parse(sender.name);
		if (index == Account.PlayerIndex)
		{
			return;
		}
		
		if (Account.UnlockedUnits.Contains(index))
		{
			Account.PlayerIndex = index;
			Account.Save();
			Utils.ReloadLevel();
		} else if (Account.Coins >= Account.pricesForCharacters[index])
		{
			Account.Coins -= Account.pricesForCharacters[index];
			Account.UnlockedUnits.Add(index);
			Account.Save();
			UpdateCharButtons();
			
			// The index is cast to FlurryController.CharacterNames, so that enum's order must
			// match the character button names.
			FlurryController.Instance().LogCharacterBought(((FlurryController.CharacterNames)index).ToString());
		} else {
			buyCoinsScreen.SetActive(true);
		}
	}
	
	/// <summary>
	/// Each case follows the same pattern. The price is the one for the current step. On success,
	/// coins drop, the step rises, the account is saved, and the new step is logged. At the maximum
	/// step nothing happens and the buy-coins screen stays closed.
	/// </summary>
	private void OnUpgradeButton(GameObject sender)
	{
		soundController.PlayButtonClick();
		int index = int.Parse(sender.name);
		int price = 0;
		switch (index)
		{
			case 0:
				if (Account.JetTimeUpgradeStep < Account.MAX_UPGRADE_STEP)
				{
					// For example, with JetTimeUpgradeStep 1 the price is pricesForUpgrades[1].
					// After buying, the step becomes 2, and 2 is the value logged.
					price = Account.pricesForUpgrades[Account.JetTimeUpgradeStep];
					if (price <= Account.Coins)
					{
						Account.Coins -= price;
						Account.JetTimeUpgradeStep++;
						Account.Save();
						
						FlurryController.Instance().LogUpgradeBought(index, Account.JetTimeUpgradeStep);
					} else
					{
						buyCoinsScreen.SetActive(true);
					}
				}
			break;
			
			case 1:
				if (Account.QuadDamageTimeUpgradeStep < Account.MAX_UPGRADE_STEP)
				{
					price = Account.pricesForUpgrades[Account.QuadDamageTimeUpgradeStep];
					if (price <= Account.Coins)
					{
						Account.Coins -= price;
						Account.QuadDamageTimeUpgradeStep++;
						Account.Save();
						
						FlurryController.Instance().LogUpgradeBought(index, Account.QuadDamageTimeUpgradeStep);
					} else
					{
						buyCoinsScreen.SetActive(true);
					}
				}
			break;
			
			case 2:
				if (Account.VomitShotsUpgradeStep < Account.MAX_UPGRADE_STEP)
				{
					price = Account.pricesForUpgrades[Account.VomitShotsUpgradeStep];
					if (price <= Account.Coins)
					{
						Account.Coins -= price;
						Account.VomitShotsUpgradeStep++;
						Account.Save();
						
						FlurryController.Instance().LogUpgradeBought(index, Account.VomitShotsUpgradeStep);
					} else
					{
						buyCoinsScreen.SetActive(true);
					}
				}
			break;
			
			case 3:
				if (Account.HPUpgradeStep < Account.MAX_UPGRADE_STEP)
				{
					price = Account.pricesForUpgrades[Account.HPUpgradeStep];
					if (price <= Account.Coins)
					{
						Account.Coins -= price;
						Account.HPUpgradeStep++;
						Account.Save();
						
						FlurryController.Instance().LogUpgradeBought(index, Account.HPUpgradeStep);
					} else
					{
						buyCoinsScreen.SetActive(true);
					}
				}
			break;
			
			case 4:
				if (Account.DamageUpgradeStep < Account.MAX_UPGRADE_STEP)
				{
					price = Account.pricesForUpgrades[Account.DamageUpgradeStep];
					if (price <= Account.Coins)
					{
						Account.Coins -= price;
						Account.DamageUpgradeStep++;
						Account.Save();
						
						FlurryController.Instance().LogUpgradeBought(index, Account.DamageUpgradeStep);
					} else
					{
						buyCoinsScreen.SetActive(true);
					}
				}
			break;
			default:
			break;
		}
		// Runs whether or not a purchase happened, so the red price colouring follows the current
		// coin count.
		UpdateUpgradeButtons();
	}
	
	/// <summary>
	/// Logs that the purchase started, then calls the matching IAPController buy method. Cases 3
	/// and 4 do nothing once ads are already disabled.
	/// </summary>
	private void OnPremiumButton(GameObject sender)
	{
		soundController.PlayButtonClick();
		int index = int.Parse(sender.name);
		switch (index)
			{
				case 0:
					FlurryController.Instance().LogIAPInitiated(FlurryController.IAPNames.Coins50k.ToString());
					iapController.BuyCoins50k();
				break;
					
				case 1:
					FlurryController.Instance().LogIAPInitiated(FlurryController.IAPNames.Coins150k.ToString());
					iapController.BuyCoins150k();
				break;
					
				case 2:
					FlurryController.Instance().LogIAPInitiated(FlurryController.IAPNames.Coins500k.ToString());
					iapController.BuyCoins500k();
				break;
				
				
				case 3:
					if (Account.IsAdsEnabled)
					{
						FlurryController.Instance().LogIAPInitiated(FlurryController.IAPNames.RemoveAds.ToString());
						iapController.BuyRemoveAds();
					}
				break;
				
				
				case 4:
					if (Account.IsAdsEnabled)
					{
						FlurryController.Instance().LogIAPInitiated(FlurryController.IAPNames.Coins50kRemoveAds.ToString());
						iapController.BuyCoins50kRemoveAds();
					}
				break;
				
				default:
				break;
			}
		// Character and upgrade labels depend on the coin balance, so they are rebuilt from
		// whatever Account holds when the buy call returns. The premium labels are not rebuilt
		// here.
		UpdateCharButtons();
		UpdateUpgradeButtons();
	}


}
