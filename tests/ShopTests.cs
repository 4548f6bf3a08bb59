// J15 shop animals, J16 upgrades, J17 coins and no-ads, J18 buy-coins screen; the shop's prices and step limit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using OnePF;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Reads a shop button's caption, where an NGUI colour code such as [ff0000] comes before the
	/// price and marks a price the current coins cannot cover.
	/// </summary>
	static string Label(string button)
	{
		return Get<UILabel>("ShopScreen/" + button + "/buttonLabel").text;
	}

	/// <summary>
	/// Value of an upgrade's progress bar, which grows a quarter per step bought, as the 0.25, 0.5
	/// and 1 readings below show.
	/// </summary>
	static float Bar(int upgrade)
	{
		return Get<UIProgressBar>("Upgrades/" + upgrade + "/" + upgrade).value;
	}

	/// <summary>
	/// Deserializes the save file from persistentDataPath, so assertions check what reached disk
	/// rather than what Account holds in memory.
	/// </summary>
	internal static AccountStorableData Saved()
	{
		using (FileStream file = File.OpenRead(Application.persistentDataPath + "/savegoat.ass"))
			return (AccountStorableData)new BinaryFormatter().Deserialize(file);
	}

	[Fact]
	public void J15_AnimalsAreBoughtThenSelected()
	{
		Account.Coins = 3500;
		Run("send PauseScreen OnShopButton");
		// With 3500 coins the 1000 price is plain and the 7000 price is red; animal 0 is already
		// active.
		Assert.Equal(new[] { "[0000ff]Active", "1000", "[ff0000]7000" }, new[] { Label("Animals/0"), Label("Animals/1"), Label("Animals/3") });
		Run("send ShopScreen OnCharButton ShopScreen/Animals/3");
		// Too dear: the buy-coins screen opens and no coins are taken.
		Assert.True(Find("BuyCoinsScreen").activeSelf);
		Assert.Equal(3500, Account.Coins);
		Run("send BuyCoinsScreen OnCloseButton", "send ShopScreen OnCharButton ShopScreen/Animals/2");
		Assert.Equal(new[] { "[00ff00]Select", "[ff0000]1000" }, new[] { Label("Animals/2"), Label("Animals/1") });
		// Animal 2 cost 3000 (3500 down to 500), which also turns the 1000 price red.
		AccountStorableData saved = Saved();
		Assert.Equal(500, saved.coins);
		Assert.Equal(new List<int> { 0, 2 }, saved.unlockedUnits);
		// Buying does not switch the player; a second press on the bought animal selects it and
		// saves its index.
		Assert.Equal("Goat", Player.name);
		Run("send ShopScreen OnCharButton ShopScreen/Animals/2");
		Assert.Equal("Unit2", Player.name);
		Assert.Equal(2, Saved().playerIndex);
		Assert.Contains("Analytics: CharacterBought", log.ToString());
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J16_UpgradesArePaidAndReachPlay()
	{
		Account.Coins = 2500;
		Run("send PauseScreen OnShopButton", "send ShopScreen OnTabButton tab-2-Button");
		// From 2500 coins, upgrade 4 costs 500 and upgrade 3 costs 500 and then 1500, leaving 0.
		// Upgrade 0 at 500 then cannot be paid and opens the buy-coins screen.
		foreach (int upgrade in new[] { 4, 3, 3, 0 })
			Run("send ShopScreen OnUpgradeButton ShopScreen/Upgrades/" + upgrade);
		Assert.Equal(0, Account.Coins);
		Assert.True(Find("BuyCoinsScreen").activeSelf);
		Assert.Equal(new[] { 0, 0, 0, 0.5f, 0.25f }, new[] { Bar(0), Bar(1), Bar(2), Bar(3), Bar(4) });
		// At 0 coins both next prices are red; upgrade 3's third step costs 3000.
		Assert.Equal(new[] { "[ff0000]500", "[ff0000]3000" }, new[] { Label("Upgrades/0"), Label("Upgrades/3") });
		AccountStorableData saved = Saved();
		Assert.Equal(new[] { 0, 2, 1 }, new[] { saved.jetTime, saved.hpUpgrade, saved.damageUpgrade });
		// A new start loads the saved upgrades: two health steps give 130 full health, and the one
		// damage step is checked by the 11.5 damage below.
		Host.Start();
		Assert.Equal(130f, Player.GetComponent<DonePlayerHealth>().fullHealth);
		Resume();
		Run("wait 18", "press Joystick 200 500", "drag 200 700");
		// Picks an NPC that has an Unspawn child and puts the goat one unit behind it, so the run
		// still held on the joystick carries it into the NPC.
		EnemyHealth npc = Array.Find((EnemyHealth[])UnityEngine.Object.FindObjectsOfType(typeof(EnemyHealth)), e => e.GetComponentInChildren<Unspawn>() != null);
		Player.transform.position = npc.transform.position - Player.transform.forward;
		Run("wait 0.1");
		Assert.Equal(npc.fullHealth - 11.5f, npc.health, 3);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Theory]
	[InlineData(0, "coins_1", 50000, true)]
	[InlineData(1, "coins_2", 150000, true)]
	[InlineData(2, "coins_3", 500000, true)]
	[InlineData(3, "remove_ads", 0, false)]
	[InlineData(4, "coins_1_removeads", 50000, false)]
	public void J17_StorePurchasesAreCreditedOnlyWhenConfirmed(int button, string sku, int coins, bool ads)
	{
		Run("send PauseScreen OnShopButton", "send ShopScreen OnTabButton tab-3-Button", "send ShopScreen OnPremiumButton ShopScreen/IAP/" + button);
		Assert.Contains("Store: purchase " + sku, log.ToString());
		// Nothing is credited yet. The store's private static success event is raised by
		// reflection below, as a confirmed purchase of this SKU.
		Assert.Equal(0, Account.Coins);
		Assert.True(Account.IsAdsEnabled);
		((Action<Purchase>)typeof(OpenIABEventManager).GetField("purchaseSucceededEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))(new Purchase { Sku = sku });
		Assert.Equal(coins, Account.Coins);
		Assert.Equal(coins.ToString(), Get<UILabel>("Coins").text);
		Assert.Equal(coins, Saved().coins);
		// Coin SKUs keep ads on; remove_ads and the coins_1_removeads bundle turn them off, and
		// the bundle also credits 50000.
		Assert.Equal(ads, Account.IsAdsEnabled);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J18_BuyCoinsScreenOpensTheShopOnItsCoinsTab()
	{
		Restart(2);
		Player.GetComponent<DonePlayerHealth>().TakeDamage(100);
		Run("wait 0.5");
		Assert.True(Find("RevivePanel").activeSelf);
		// A revive the coins cannot pay for pauses the game and offers to buy coins.
		Run("send HUD OnReviveButton");
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.True(Find("BuyCoinsScreen").activeSelf);
		// Yes opens the shop straight on its third tab, IAP, and hides both other screens.
		Run("send BuyCoinsScreen OnYesButton");
		Assert.Equal(new[] { false, false, true }, new[] { Find("BuyCoinsScreen").activeSelf, Find("PauseScreen").activeSelf, Find("ShopScreen").activeSelf });
		Assert.Equal(new[] { false, false, true }, new[] { Find("Animals").activeSelf, Find("Upgrades").activeSelf, Find("IAP").activeSelf });
		// Closing buy-coins after a refused upgrade leaves the shop on Upgrades; answering Yes
		// instead switches it to IAP.
		Run("send ShopScreen OnTabButton tab-2-Button", "send ShopScreen OnUpgradeButton ShopScreen/Upgrades/0", "send BuyCoinsScreen OnCloseButton");
		Assert.Equal(new[] { false, true }, new[] { Find("BuyCoinsScreen").activeSelf, Find("Upgrades").activeSelf });
		Run("send ShopScreen OnUpgradeButton ShopScreen/Upgrades/0", "send BuyCoinsScreen OnYesButton");
		Assert.Equal(new[] { false, false, true }, new[] { Find("BuyCoinsScreen").activeSelf, Find("Upgrades").activeSelf, Find("IAP").activeSelf });
		Assert.Contains("Analytics: ShopOpened tab=IAP", log.ToString());
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void UpgradePricesRiseByStepAndAFifthIsRefused(int upgrade)
	{
		// 20000 covers all four steps at 500, 1500, 3000 and 5000, leaving 10000.
		Account.Coins = 20000;
		Run("send PauseScreen OnShopButton", "send ShopScreen OnTabButton tab-2-Button");
		List<int> coins = new List<int>();
		for (int i = 0; i < 5; i++)
		{
			Run("send ShopScreen OnUpgradeButton ShopScreen/Upgrades/" + upgrade);
			coins.Add(Account.Coins);
		}
		// The fifth press finds the upgrade at its maximum, takes nothing and opens no buy-coins
		// screen.
		Assert.Equal(new List<int> { 19500, 18000, 15000, 10000, 10000 }, coins);
		Assert.Equal(1f, Bar(upgrade));
		Assert.Equal("Max", Label("Upgrades/" + upgrade));
		Assert.False(Find("BuyCoinsScreen").activeSelf);
		Assert.Equal(10000, Saved().coins);
		Assert.Contains("Analytics: UpgradeBought upgrade=" + upgrade + " step=4", log.ToString());
	}
}
