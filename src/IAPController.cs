/*
 * Sells coins and the removal of ads through the store. Start connects to the store and asks for
 * the inventory, which ShopScreen prices its buttons from. A purchase the store confirms is credited
 * to the account and saved.
 */
using UnityEngine;
using OnePF;

public class IAPController : MonoBehaviour
{
	/// <summary>
	/// These store product ids are sent in the inventory query and matched in OnPurchaseSucceeded,
	/// so renaming one means changing every use of it.
	/// </summary>
	private const string SKU_COINS_50K = "coins_1";
	private const string SKU_COINS_150K = "coins_2";
	private const string SKU_COINS_500K = "coins_3";
	private const string SKU_REMOVE_ADS = "remove_ads";
	private const string SKU_COINS_50K_REMOVE_ADS = "coins_1_removeads";

	/// <summary>
	/// This stays null until a successful inventory query arrives, and a failed query leaves it
	/// null, so readers must handle null.
	/// </summary>
	public Inventory Inventory { get; private set; }

	/// <summary>
	/// The handlers are subscribed before init because init can raise billingSupportedEvent during
	/// the call itself, and a later subscription would miss it.
	/// </summary>
	void Start()
	{
		OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
		OpenIAB.init(new Options());
	}

	/// <summary>
	/// The events are static, so without this a destroyed controller would keep receiving store
	/// callbacks.
	/// </summary>
	void OnDestroy()
	{
		OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
	}

	/// <summary>
	/// The outcome is not returned; it arrives later through purchaseSucceededEvent or
	/// purchaseFailedEvent.
	/// </summary>
	public void BuyCoins50k()
	{
		OpenIAB.purchaseProduct(SKU_COINS_50K);
	}

	public void BuyCoins150k()
	{
		OpenIAB.purchaseProduct(SKU_COINS_150K);
	}

	public void BuyCoins500k()
	{
		OpenIAB.purchaseProduct(SKU_COINS_500K);
	}

	public void BuyRemoveAds()
	{
		OpenIAB.purchaseProduct(SKU_REMOVE_ADS);
	}

	public void BuyCoins50kRemoveAds()
	{
		OpenIAB.purchaseProduct(SKU_COINS_50K_REMOVE_ADS);
	}

	/// <summary>
	/// The inventory is requested only once billing is reported as supported, so the steps run in
	/// order: init, billing supported, query, then storing the result in Inventory.
	/// </summary>
	private void OnBillingSupported()
	{
		OpenIAB.queryInventory(new string[] { SKU_COINS_50K, SKU_COINS_150K, SKU_COINS_500K, SKU_REMOVE_ADS, SKU_COINS_50K_REMOVE_ADS });
	}

	private void OnQueryInventorySucceeded(Inventory inventory)
	{
		Inventory = inventory;
	}

	private void OnQueryInventoryFailed(string error)
	{
		Debug.Log("IAP: inventory query failed: " + error);
	}

	/// <summary>
	/// The combined sku grants both coins and ad removal. A sku that is not listed credits nothing,
	/// but Account.Save still runs.
	/// </summary>
	private void OnPurchaseSucceeded(Purchase purchase)
	{
		switch (purchase.Sku)
		{
			case SKU_COINS_50K:
				Account.Coins += 50000;
				break;
			case SKU_COINS_150K:
				Account.Coins += 150000;
				break;
			case SKU_COINS_500K:
				Account.Coins += 500000;
				break;
			case SKU_REMOVE_ADS:
				Account.IsAdsEnabled = false;
				break;
			case SKU_COINS_50K_REMOVE_ADS:
				Account.Coins += 50000;
				Account.IsAdsEnabled = false;
				break;
		}
		Account.Save();
	}

	/// <summary>
	/// A failure is only logged; the account stays as it was.
	/// </summary>
	private void OnPurchaseFailed(int code, string error)
	{
		Debug.Log("IAP: purchase failed: " + code + " " + error);
	}
}
