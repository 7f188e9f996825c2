/*
 * Drives the in-app store screen. Enabling it fills coin and price labels, swaps in store-reported
 * prices when the SKU list has loaded, locks entitlements already owned and re-parents the store
 * item objects in the order given by a JSON map. Each buy button checks for a network connection,
 * starts a purchase through InAppManager, hides the wait message in the callback and passes the
 * response to a handler that updates PlayerProfile, saves and logs analytics. Coin packs are
 * consumed after purchase so they can be bought again; remove-ads and the combo are not consumed.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using SimpleJSON;

public class Shop : MonoBehaviour {
	public ShopItem[] Items;
	public UnityEngine.UI.Image CurrencyPanel;
	public GameObject MainMenu;

	public Text coinPack1Value;
	public Text coinPack2Value;
	public Text coinPack3Value;

	public Text coinPack1DollarCost;
	public Text coinPack2DollarCost;
	public Text coinPack3DollarCost;
	public Text removeAdsDollarCost;
	public Text comboDollarCost;

	public Button comboButton;
	public Button raButton;

	public const string IAPCarTag = "proca";
	/// <summary>
	/// OnBuyPack and GetDynamicCoinpackValue share this index order, with 0 to 2 as the coin packs:
	/// OnBuyPack(1) buys "coinpack2" and credits Coinpack2Value, while a higher index buys its SKU
	/// here and credits 0 coins.
	/// </summary>
	public static string[] SkusAndroid = new string[] {"coinpack1", "coinpack2", "coinpack3", RALVENIXAdHelper.RemoveAdsIAP, RALVENIXAdHelper.UnlockEverythingIAP, "proca2","proca3","proca4","proca5","proca6"};
	
	public GameObject[] storeItems;
	public GameObject storeItemsPanel;
	List<OrderedItem> goOrders;

	void OnEnable () {
		for (int i = 0; i < Items.Length; i++) {
			Items[i].PrizeLabel.text = Items[i].Prize.ToString ();
		}

		// Fallback labels from the dynamic constants; the price labels are overwritten below when
		// the store has returned its SKU list.
		coinPack1Value.text = RALVENIXDynamicConstants.Coinpack1Value + "\nCOINS";
		coinPack2Value.text = RALVENIXDynamicConstants.Coinpack2Value + "\nCOINS";
		coinPack3Value.text = RALVENIXDynamicConstants.Coinpack3Value + "\nCOINS";

		coinPack1DollarCost.text = "$ " + RALVENIXDynamicConstants.Coinpack1DollarCost;
		coinPack2DollarCost.text = "$ " + RALVENIXDynamicConstants.Coinpack2DollarCost;
		coinPack3DollarCost.text = "$ " + RALVENIXDynamicConstants.Coinpack3DollarCost;
		removeAdsDollarCost.text = "$ " + RALVENIXDynamicConstants.RemoveAdsDollarCost;
		comboDollarCost.text = "$ " + RALVENIXDynamicConstants.ComboDollarCost;
		
		List<GoogleSkuInfo> prices = InAppManager.Instance.Skus;
		// Without a SKU list the fallback dollar prices stay and the currency panel is hidden.
		if (prices != null) {
			coinPack1DollarCost.text  = RALVENIXHelper.GetStorePrice (prices, "coinpack1");		
			coinPack2DollarCost.text = RALVENIXHelper.GetStorePrice (prices, "coinpack2");		
			coinPack3DollarCost.text = RALVENIXHelper.GetStorePrice (prices, "coinpack3");		
			removeAdsDollarCost.text = RALVENIXHelper.GetStorePrice (prices, RALVENIXAdHelper.RemoveAdsIAP);
			comboDollarCost.text = RALVENIXHelper.GetStorePrice (prices, RALVENIXAdHelper.UnlockEverythingIAP);
		} else
			CurrencyPanel.gameObject.SetActive (false);
		
		// Runs after the prices are written, so its "Purchased" text replaces them for anything
		// already owned.
		UpdatePurchaseUI();
		RALVENIXAnalyticsHelper.LogEvent ("Open Store");		

		// Needs a MenuLogic in the scene with CurrentMenu set, or this line throws.
		RALVENIXAnalyticsHelper.LogEvent ("Open Store Source", FindObjectOfType<MenuLogic> ().CurrentMenu.name);
	}	

	void UpdatePurchaseUI ()
	{
		// The combo includes ad removal, so both the combo row and the remove-ads row are marked
		// and locked.
		if (PlayerProfile.Instance.ComboPurchased) { 
			removeAdsDollarCost.text = comboDollarCost.text = "Purchased";
			comboButton.interactable = raButton.interactable = false;
		}		
		// The purchase handlers set ShowAds to 0, which is read here as ads removed.
		if (PlayerProfile.Instance.ShowAds == 0) {
			removeAdsDollarCost.text = "Purchased";
			raButton.interactable = false;
		}
		
		StoreOrder ();
	}

	void StoreOrder ()
	{
		// The JSON is read as an object mapping a store item suffix to an integer position. For
		// example, {"a":2,"b":1} attaches storeItem_b and then storeItem_a, and because SetParent
		// makes each the last child, b comes before a in the panel.
		var o = JSON.Parse (RALVENIXDynamicConstants.StoreOrderJSON);
						
		goOrders = new List<OrderedItem> ();
		
		// Detaching every item first means only items named in the JSON return to the panel, in
		// sorted order; any other item is left with no parent.
		foreach (var go in storeItems)
			go.transform.SetParent (null);
		
		foreach (var pair in o)
			goOrders.Add (new OrderedItem () { 
				name = pair.Key, order = pair.Value
			});
		
		goOrders = (from order in goOrders
						orderby order.order
		            	select order).ToList ();
		
		foreach (var item in goOrders) {
			
			// SingleOrDefault throws if two store items share a name; a JSON key with no matching
			// object is skipped.
			var go = storeItems.SingleOrDefault (storeItem => storeItem.name == ("storeItem_" + item.name));
			
			if (go != null)
				go.transform.SetParent (storeItemsPanel.transform);		
											
		}
	}

	private class OrderedItem {
		public string name;
		public int order;
	}

	/// <summary>
	/// Used only to build analytics event names; this class never assigns it.
	/// </summary>
	public string packName {
		get;
		set;
	}
	
	/// <summary>
	/// With no network connection, the purchase is not started and the no-network message is shown
	/// instead.
	/// </summary>
	public void OnBuyPack(int index)
	{		
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			RALVENIXAnalyticsHelper.LogEvent ("Get IAP " + packName, GetDynamicCoinpackValue(index).ToString());
			
			InAppManager.Instance.PurchaseProduct(SkusAndroid[index], true, (r) => {
				RALVENIXHelper.HideWaitMessage();
				
				CoinPackPurchaseHandler (index, r);
			});
		}
		else
		{
			RALVENIXHelper.NoNetwork ();
		}
	}
	
	/// <summary>
	/// Only RESULT_OK credits coins, and only after ConsumeProduct reports success, so a failed
	/// consume leaves the coin total unchanged.
	/// </summary>
	void CoinPackPurchaseHandler (int index, PurchaseResponse result)
	{
		switch (result)
		{
		case PurchaseResponse.RESULT_OK:			
			RALVENIXHelper.ShowWaitMessage ("Please wait...");
			InAppManager.Instance.ConsumeProduct(SkusAndroid[index], (success) => {
				
				RALVENIXHelper.HideWaitMessage ();
				
				if (success)
				{
					int Coins = GetDynamicCoinpackValue(index);
					
					RALVENIXAnalyticsHelper.LogEvent ("Buy IAP " + packName, "Gameplays", RALVENIXHelper.LaunchCount.ToString());
					RALVENIXAnalyticsHelper.LogEvent ("Buy IAP " + packName, "Current level played", RALVENIXHelper.GetChapterStringGA (GameSettings.Instance.lastEventForGA));
					RALVENIXAnalyticsHelper.LogEvent ("Buy IAP " + packName, "Session", RALVENIXHelper.SessionCount.ToString());
					RALVENIXAnalyticsHelper.LogEvent ("Buy IAP " + packName, "Source", "Store");
					
					PlayerProfile.Instance.Coins += (Coins);	
					PlayerProfile.Instance.Save();
				}
			});
			
			break;	
			
		// An owned but unconsumed pack is consumed first. On success, this re-enters the RESULT_OK
		// branch, which shows the wait message and consumes the SKU again before crediting coins.
		case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
			InAppManager.Instance.ConsumeProduct(SkusAndroid[index], (success) => {
				
				if (success)
				{
					CoinPackPurchaseHandler (index, PurchaseResponse.RESULT_OK);
				}
				else
				{
					RALVENIXHelper.ShowAlert (Locale.Get("dialog.title.Purchaseerror"), Locale.Get("dialog.message.Purchaseerror"));
				}
			});
			
			break;
		case PurchaseResponse.RESULT_USER_CANCEL:
			Debug.Log ("User Cancel");
			break;
		default:
			RALVENIXHelper.ShowAlert (Locale.Get("dialog.title.Purchaseerror"), Locale.Get("dialog.message.Purchaseerror"));
			break;
		}
	}
	
	/// <summary>
	/// Maps a pack index to its coin count: for example, 1 gives Coinpack2Value, and any index
	/// outside 0 to 2 gives 0.
	/// </summary>
	public static int GetDynamicCoinpackValue (int index)
	{
		int value = 0;
		switch (index) {
		case 0:
			value = RALVENIXDynamicConstants.Coinpack1Value;
			break;
		case 1:
			value = RALVENIXDynamicConstants.Coinpack2Value;
			break;
		case 2:
			value = RALVENIXDynamicConstants.Coinpack3Value;
			break;
		}
		
		return value;
	}
	
	public void OnBuyRemoveAds ()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			RALVENIXAnalyticsHelper.LogEvent ("Get IAP Remove Ads", "Source", "Store");
			
			InAppManager.Instance.PurchaseProduct(RALVENIXAdHelper.RemoveAdsIAP, false, (r2) => {
				
				RALVENIXHelper.HideWaitMessage ();
				
				RemoveAdsHandler (r2);
				
			});	
		}
		else
		{
			RALVENIXHelper.NoNetwork ();
		}
	}
	
	/// <summary>
	/// RESULT_ITEM_ALREADY_OWNED also counts as a grant, so buying again restores ad removal.
	/// UpdatePurchaseUI runs after every outcome, refreshing the labels and rerunning StoreOrder.
	/// </summary>
	void RemoveAdsHandler (PurchaseResponse r)
	{
		switch (r)
		{
		case PurchaseResponse.RESULT_OK:
		case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
			
			PlayerProfile.Instance.ShowAds = 0;
			RALVENIXAdHelper.DestroyAds ();
			
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP Remove Ads", "Current level played", RALVENIXHelper.GetChapterStringGA (GameSettings.Instance.lastEventForGA));
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP Remove Ads", "Source", "Store");
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP Remove Ads", "Gameplays", RALVENIXHelper.LaunchCount.ToString());
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP Remove Ads", "Session", RALVENIXHelper.SessionCount.ToString());

			PlayerProfile.Instance.Save();
				
			break;	
		case PurchaseResponse.RESULT_USER_CANCEL:
			break;
		default:
			RALVENIXHelper.ShowAlert (Locale.Get("dialog.title.Purchaseerror"), Locale.Get("dialog.message.Purchaseerror"));
			break;
		}
		UpdatePurchaseUI();
	}

	public void OnBuyCombo ()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			RALVENIXAnalyticsHelper.LogEvent ("Get IAP All Cars + No Ads", "Source", "Store");
			
			InAppManager.Instance.PurchaseProduct(RALVENIXAdHelper.UnlockEverythingIAP, false, r =>  {
				RALVENIXHelper.HideWaitMessage();
				ComboPurchaseHandler (r);
			});	
		}
		else
		{
			RALVENIXHelper.NoNetwork ();
		}
	}

	/// <summary>
	/// Follows the same flow as RemoveAdsHandler, and also unlocks car indices 0 to 5 and sets
	/// ComboPurchased, which makes UpdatePurchaseUI lock both the combo and remove-ads buttons.
	/// </summary>
	public void ComboPurchaseHandler (PurchaseResponse r)
	{
		switch (r)
		{
		case PurchaseResponse.RESULT_OK:
		case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
			
			PlayerProfile.Instance.ShowAds = 0;
			RALVENIXAdHelper.DestroyAds ();				
			
			for (int i = 0; i < 6; ++i)
				PlayerProfile.Instance.UnlockCar (i, false, true);	
			
			PlayerProfile.Instance.ComboPurchased = true;	
			PlayerProfile.Instance.Save();
						
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP All Cars + No Ads", "Current level played", RALVENIXHelper.GetChapterStringGA (GameSettings.Instance.lastEventForGA));
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP All Cars + No Ads", "Source", "Store");
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP All Cars + No Ads", "Gameplays", RALVENIXHelper.LaunchCount.ToString());
			RALVENIXAnalyticsHelper.LogEvent ("Buy IAP All Cars + No Ads", "Session", RALVENIXHelper.SessionCount.ToString());
			
			break;	
		case PurchaseResponse.RESULT_USER_CANCEL:
			break;
		default:
			RALVENIXHelper.ShowAlert (Locale.Get("dialog.title.Purchaseerror"), Locale.Get("dialog.message.Purchaseerror"));
			break;
		}
		UpdatePurchaseUI();
	}

	/// <summary>
	/// MainMenu is optional; when it is unassigned, only the store is hidden.
	/// </summary>
	public void OnBack ()
	{
		if (MainMenu) MainMenu.SetActive (true);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Adds 2500 coins directly, with no purchase or network check.
	/// </summary>
	public void GetFreeCoins() {
		PlayerProfile.Instance.Coins += 2500;
	}
	
}
