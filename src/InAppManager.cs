/*
 * Wraps the Prime31 Google Play billing plugin as a lazily created singleton that tracks a setup
 * state and turns plugin events into caller callbacks. Init subscribes to the plugin events and
 * starts billing. A billing-supported event then queries inventory for the requested SKUs. That
 * result stores purchases and SKU details, re-grants owned non-coinpack items, requests
 * consumption of owned coin packs and sets a Ready state. PurchaseProduct and ConsumeProduct act
 * only in a Ready state and keep one pending callback each, which the matching success or failure
 * event later invokes.
 */
using Prime31;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class InAppManager
{
    /// <summary>
    /// Created on the first read of Instance and reused afterwards.
    /// </summary>
    private static InAppManager _Instance;
    /// <summary>
    /// SKU list handed to Init; when null, billing support goes straight to Ready_WO_SKU without an
    /// inventory query.
    /// </summary>
    private string[] reqSkus;
    /// <summary>
    /// Moves from Unset to Starting in Init, then to Fail, Ready_W_SKU or Ready_WO_SKU as plugin
    /// events arrive.
    /// </summary>
    private InAppManagerState _state;
    /// <summary>
    /// Filled by a successful inventory query and set to null when the query fails, so readers must
    /// handle null.
    /// </summary>
    public List<GooglePurchase> Purchases;
    public List<GoogleSkuInfo> Skus;
    public static InAppManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new InAppManager();
            }
            return _Instance;
        }
    }
    public InAppManagerState State
    {
        get { return _state; }
    }

    /// <summary>
    /// Only acts when the state is Unset or Fail, so calls made while Starting or after reaching a
    /// Ready state are ignored.
    /// </summary>
    public void Init(ref string[] skus)
    {
        if (_state == InAppManagerState.Unset || _state == InAppManagerState.Fail)
        {
            reqSkus = skus;
            _state = InAppManagerState.Starting;
            //listen for all events possible
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
            GoogleIAB.enableLogging(false);
            //start the billing service
            GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
        }
    }
    public void ConsumeProduct(string sku,Action<bool> success = null)
    {
        // The callback is stored before the state check so it gets false at once when billing is
        // not ready; a later call replaces it, so only the most recent request's callback is held.
        consumeAction = success;

        if (_state == InAppManagerState.Ready_W_SKU || _state == InAppManagerState.Ready_WO_SKU)
        {
            GoogleIAB.consumeProduct(sku);
        }
        else
        {
            if (consumeAction != null) consumeAction(false);
        }
    }
    /// <summary>
    /// Follows the same pattern as ConsumeProduct: one stored callback, RESULT_FAIL at once when
    /// not ready, otherwise the outcome arrives later through purchaseSucceededEvent or
    /// purchaseFailedEvent.
    /// </summary>
    public void PurchaseProduct(string sku, bool isConsumable = true, Action<PurchaseResponse> response = null)
    {
        purchaseAction = response;
        if (_state == InAppManagerState.Ready_W_SKU || _state == InAppManagerState.Ready_WO_SKU)
        {
            GoogleIAB.purchaseProduct(sku, String.Empty, String.Empty);
        }
        else
        {
            if (purchaseAction != null) purchaseAction(PurchaseResponse.RESULT_FAIL);
        }
    }
    public void onPurchased(bool b, String str)
    {
    }
    #region Public Classes

    /// <summary>
    /// State stays Starting here while the inventory query runs; its success or failure handler
    /// sets the Ready state.
    /// </summary>
    private void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
        if (reqSkus != null)
        {
            GoogleIAB.queryInventory(reqSkus);
        }
        else
        {
            _state = InAppManagerState.Ready_WO_SKU;
        }
    }


    private void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
        // Fail lets a later Init call subscribe and start billing again.
        _state = InAppManagerState.Fail;

    }

    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }
    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
        Purchases = purchases;
        Skus = skus;
        foreach (var item in skus)
        {
            Debug.Log(string.Format("OPSKU-{0}-{1}", item.title, item.productId));
        }
        // Only entries in the Purchased state are handled; ids containing "coinpack" in any letter
        // case go to consumption, all others to RestoreProductID.
        foreach (var p in purchases)
        {
            if(p.purchaseState != GooglePurchase.GooglePurchaseState.Purchased)
            {
                continue;
            }
            if(!p.productId.ToLower().Contains("coinpack"))
            {
                RestoreProductID(p.productId);
            }
            else
            {
                Action<bool> success = (s) =>
                {
                    if(s)
                    {
                        // The coin pack index is the id's last character as a number minus one, so
                        // an id ending in '3' reads Shop.GetDynamicCoinpackValue(2); coins are
                        // added only when the consume reports success.
                        int v = Shop.GetDynamicCoinpackValue(Convert.ToInt32("" + p.productId[p.productId.Length-1])-1);
                        PlayerProfile.Instance.Coins += v;
                        PlayerProfile.Instance.Save();
                    }
                };
                ConsumeProduct(p.productId, success);
            }
        }
        _state = InAppManagerState.Ready_W_SKU;
    }


    /// <summary>
    /// Failure clears both lists but keeps billing usable, so purchases are still accepted under
    /// Ready_WO_SKU.
    /// </summary>
    private void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
        Purchases = null;
        Skus = null;
        _state = InAppManagerState.Ready_WO_SKU;
    }


    private void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        if (purchaseAction != null)
            purchaseAction(PurchaseResponse.RESULT_OK);
    }
    private void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
        if (consumeAction != null) consumeAction(true);
    }
    /// <summary>
    /// Response 7 gives RESULT_ITEM_ALREADY_OWNED, -1005 gives RESULT_USER_CANCEL, and any other
    /// code gives RESULT_FAIL; with no stored callback the failure is only logged.
    /// </summary>
    private void purchaseFailedEvent(string error,int response)
    {
        Debug.Log("purchaseFailedEvent: " + error +", response: "+response);
        if (purchaseAction != null)
        {
            
            if(response == 7)
            {
                //<item_already_owned>
                purchaseAction(PurchaseResponse.RESULT_ITEM_ALREADY_OWNED);
            }
            else if (response == -1005)
            {
                //<user_cancelled>
                purchaseAction(PurchaseResponse.RESULT_USER_CANCEL);

            }
            else
            {
                //<something_else_went_wrong>
                purchaseAction(PurchaseResponse.RESULT_FAIL);
            }
        }
    }
    private void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        if (consumeAction != null) consumeAction(false);
    }


    #endregion
    /// <summary>
    /// Single pending slots, set by ConsumeProduct and PurchaseProduct and not cleared after they
    /// fire, so a later event invokes the last stored callback again.
    /// </summary>
    Action<bool> consumeAction;
    Action<PurchaseResponse> purchaseAction;

    /// <summary>
    /// Re-grants a non-consumable purchase from its id. The unlock-all id removes ads, unlocks cars
    /// 0 to 5 and sets ComboPurchased. The remove-ads id only removes ads. Ids starting with
    /// Shop.IAPCarTag unlock one car. Every matching branch saves the profile; any other id changes
    /// nothing.
    /// </summary>
    static void RestoreProductID(string iapID)
    {

        if (iapID == RALVENIXAdHelper.UnlockEverythingIAP)
        {
            PlayerProfile.Instance.ShowAds = 0;
            RALVENIXAdHelper.DestroyAds();
            for (int i = 0; i < 6; i++)
            {
                PlayerProfile.Instance.UnlockCar(i, false, false);
            }
            PlayerProfile.Instance.ComboPurchased = true;
            PlayerProfile.Instance.Save();
        }
        else if (iapID == RALVENIXAdHelper.RemoveAdsIAP)
        {
            PlayerProfile.Instance.ShowAds = 0;
            RALVENIXAdHelper.DestroyAds();
            PlayerProfile.Instance.Save();
        }
        else if (iapID.StartsWith(Shop.IAPCarTag))
        {
            // The trimmed id's last character minus one is the car index, so an id ending in '4'
            // unlocks car 3; a non-digit last character makes Convert.ToInt32 throw
            // FormatException.
            int car = Convert.ToInt32(iapID.Trim().Last().ToString()) - 1;

            PlayerProfile.Instance.UnlockCar(car, false, false);
            PlayerProfile.Instance.Save();
        }



    }

   
}
