// Stand-in for Prime31's Google in-app billing plug-in (GoogleIAB): the store answers unpaid (every
// purchase fails); prices come from a local table; only tests (PaidForTests) get purchases through.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string price;
		public string priceCurrencyCode;
	}

	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			Purchased
		}

		public string productId;
		public string orderId;
		public string purchaseToken;
		public GooglePurchaseState purchaseState;

		public override string ToString()
		{
			return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseState: {2}, purchaseToken: {3}", productId, orderId, purchaseState, purchaseToken);
		}
	}

	public static class GoogleIAB
	{
		/// <summary>Set only by tests: purchases then succeed instead of being cancelled.</summary>
		public static bool PaidForTests;

		static readonly (string id, string title, float dollars)[] priceTable =
		{
			("coinpack1", "Coin Pack 1", 0.99f),
			("coinpack2", "Coin Pack 2", 2.99f),
			("coinpack3", "Coin Pack 3", 4.99f),
			("proca2", "Car 2", 0.99f),
			("proca3", "Car 3", 1.99f),
			("proca4", "Car 4", 1.99f),
			("proca5", "Car 5", 2.99f),
			("proca6", "Car 6", 2.99f),
			("removeads", "Remove Ads", 0.99f),
			("combo", "All Cars + No Ads", 9.99f),
		};
		/// <summary>
		/// Purchases are kept only in memory, so they are lost when the program restarts, whereas
		/// Google Play keeps a user's owned items.
		/// </summary>
		static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
		static int orders;

		public static void enableLogging(bool shouldEnable)
		{
			Debug.Log("billing: logging " + (shouldEnable ? "on" : "off"));
		}

		/// <summary>
		/// The key is ignored here, and billingSupportedEvent fires before this call returns; the
		/// plug-in answers later through the manager's events, so handlers here run inside the
		/// call.
		/// </summary>
		public static void init(string publicKey)
		{
			Debug.Log("billing: init");
			GoogleIABManager.billingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			Debug.Log("billing: query inventory " + string.Join(", ", skus));
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus.Distinct())
			{
				int i = Array.FindIndex(priceTable, p => p.id == sku);
				if (i < 0)
					continue;
				infos.Add(new GoogleSkuInfo
				{
					productId = sku,
					title = priceTable[i].title,
					price = "$" + priceTable[i].dollars.ToString("0.00", CultureInfo.InvariantCulture),
					priceCurrencyCode = "USD"
				});
			}
			GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase>(owned), infos);
		}

		/// <summary>
		/// Both developerPayload and oldSku are ignored here, and each result event fires before
		/// this call returns; the plug-in reports a purchase only after the store's purchase flow
		/// ends.
		/// </summary>
		public static void purchaseProduct(string sku, string developerPayload, string oldSku)
		{
			Debug.Log("billing: purchase " + sku);
			if (!PaidForTests)
			{
				GoogleIABManager.purchaseFailed("Payment declined: the purchase was not paid.", 6);
				return;
			}
			if (owned.Any(p => p.productId == sku))
			{
				GoogleIABManager.purchaseFailed("Item already owned.", 7);
				return;
			}
			GooglePurchase purchase = new GooglePurchase
			{
				productId = sku,
				orderId = "GPA.0000-" + (++orders).ToString("D4"),
				purchaseToken = Guid.NewGuid().ToString("N"),
				purchaseState = GooglePurchase.GooglePurchaseState.Purchased
			};
			owned.Add(purchase);
			GoogleIABManager.purchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			Debug.Log("billing: consume " + sku);
			GooglePurchase purchase = owned.FirstOrDefault(p => p.productId == sku);
			if (purchase == null)
			{
				GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku);
				return;
			}
			owned.Remove(purchase);
			GoogleIABManager.consumePurchaseSucceeded(purchase);
		}
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void billingSupported()
		{
			billingSupportedEvent?.Invoke();
		}

		internal static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			queryInventorySucceededEvent?.Invoke(purchases, skus);
		}

		internal static void purchaseSucceeded(GooglePurchase purchase)
		{
			purchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void purchaseFailed(string error, int response)
		{
			purchaseFailedEvent?.Invoke(error, response);
		}

		internal static void consumePurchaseSucceeded(GooglePurchase purchase)
		{
			consumePurchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void consumePurchaseFailed(string error)
		{
			consumePurchaseFailedEvent?.Invoke(error);
		}
	}
}
