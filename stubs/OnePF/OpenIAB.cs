// Stand-in for the billing plugin: a store with no products that answers every purchase unpaid.
using System;
using UnityEngine;

namespace OnePF
{
	public class Options { }

	public static class OpenIAB
	{
		public static void init(Options options) { OpenIABEventManager.BillingSupported(); }

		public static void queryInventory(string[] skus) { OpenIABEventManager.QueryInventoryFailed("no inventory"); }

		public static void purchaseProduct(string sku)
		{
			Debug.Log("Store: purchase " + sku);
			// Every purchase fails here with code -1, so purchaseSucceededEvent is never raised.
			OpenIABEventManager.PurchaseFailed(-1, "unpaid");
		}
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;

		internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void QueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
		internal static void PurchaseFailed(int code, string error) { purchaseFailedEvent?.Invoke(code, error); }
	}

	public class Inventory
	{
		// The stand-in store lists no products.
		public SkuDetails GetSkuDetails(string sku) { return null; }
	}

	public class SkuDetails { public string Price; }

	public class Purchase { public string Sku; }
}
