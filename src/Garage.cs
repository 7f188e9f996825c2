/*
 * Runs the garage screen. It spawns a display copy of the chosen vehicle under CarHolder and shows
 * the car's name, description and coin price. It also toggles the Unlock, Next and Select buttons
 * according to whether PlayerProfile reports the car as unlocked. Browsing goes through
 * OnChangeCar, which wraps selected_car around AllVehicle and starts the ChangeCar coroutine,
 * while onChangeCarFinish keeps a second change from starting until the first has set the labels.
 * Cars are bought with coins through OnBuyCar, or with store purchases through BuyCarWithRealMoney
 * and OnBuyCombo, whose callbacks unlock cars in PlayerProfile and refresh the buttons. Update
 * polls the coin balance each frame and replays the counter animation when it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Garage : MonoBehaviour
{
    /// <summary>
    /// Set as the _CarCube texture on every material of the loaded car that has that property; when
    /// null, the materials keep their own texture.
    /// </summary>
    public Cubemap CarCubemap;
    /// <summary>
    /// Parent of the displayed car, which is placed at its local origin.
    /// </summary>
    public Transform CarHolder;

    [Space(8)]
    public Text TopLabel;
    public Text BottomLabel;
    public Text LockText;
    public Button Next;
    public Button Unlock;
    public Button SelectButton;
    
    [Space(8)]
    public static Transform megjegyzemBazdMegMertEltunikValahovaAFaszba;

    /// <summary>
    /// Index into GameSettings.Instance.AllVehicle of the car on show; it also indexes the coin and
    /// dollar cost tables, LastPainted and the decal switch.
    /// </summary>
    private int selected_car;
    /// <summary>
    /// Car instance currently displayed; each forced reload destroys it and replaces it.
    /// </summary>
    private GameObject loaded_car;

    private TextureChanger textureChanger;
    private VehicleInfo info;
    private bool carLocked;
    private Vector3 localPosition;
    /// <summary>
    /// Cleared when a change starts and set once ChangeCar has filled in the labels; OnChangeCar
    /// ignores input while it is false.
    /// </summary>
    private bool onChangeCarFinish;
    /// <summary>
    /// Paint index passed from OnBuyPaintJob to BuyPaintJobwithMoney.
    /// </summary>
    private int ForPurchasePaintJob;
    /// <summary>
    /// Car label as 1-based number, a dash and the name, for example "3-" followed by the name when
    /// selected_car is 2; OnBuyCoins reuses it for its analytics event.
    /// </summary>
    public static string GAstr;
    /// <summary>
    /// Set by OnStart and not cleared here; once true, OnChangeCar returns at once.
    /// </summary>
    private bool starting;

    public Sprite[] Car0Decals;
    public Sprite[] Car1Decals;
    public Sprite[] Car2Decals;
    public Sprite[] Car3Decals;
    public Sprite[] Car4Decals;
    public Sprite[] Car5Decals;

    public Text Coins;
    private int coins;
    private Animator CoinsAnimator;

    private void Awake()
    {
        localPosition = CarHolder.localPosition;
    }

    /// <summary>
    /// Picks the buttons for selected_car. An unlocked car shows Select when the garage was opened
    /// directly and Next otherwise, and a locked car shows only Unlock.
    /// </summary>
    void RefreshIcons()
    {
        if (PlayerProfile.Instance.IsCarUnlocked(selected_car))
        {
            Unlock.gameObject.SetActive(false);
            Next.gameObject.SetActive(true);
            SelectButton.gameObject.SetActive(RALVENIXHelper.IsDirectGarage);
            // This overrides the activation of Next just above, so exactly one of Next and Select
            // is visible for an unlocked car.
            Next.gameObject.SetActive(!RALVENIXHelper.IsDirectGarage);
        }
        else
        {
            SelectButton.gameObject.SetActive(false);
            Unlock.gameObject.SetActive(true);
            Next.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine that shows car idx. With forcereload it destroys the current car, waits to the end
    /// of the frame, then loads the prefab from Vehicles/Show named by the last '/'-separated part
    /// of the Id; for example, an Id "a/b/Truck" loads "Vehicles/Show/Truck". Without forcereload
    /// it only refreshes the buttons, saved index, price and labels.
    /// </summary>
    IEnumerator ChangeCar(int idx, bool forcereload = true) 
    {
        if (forcereload)
        {
            Destroy(loaded_car);

            info = GameSettings.Instance.AllVehicle[idx];

            yield return new WaitForEndOfFrame();

            string[] idParts = info.Id.Split('/');
            loaded_car = Instantiate(Resources.Load<GameObject>("Vehicles/Show/" + idParts[idParts.Length - 1]), Vector3.zero, Quaternion.identity);
            // The prefab needs a CarControl on its root, or GetComponent returns null and this
            // call throws.
            loaded_car.GetComponent<CarControl>().MenuMode(true);

            textureChanger = loaded_car.GetComponentInChildren<TextureChanger>();
        }

        RefreshIcons();
        // The shown index is stored as the player's vehicle even when the car is still locked;
        // Start and OnEnable read it back.
        PlayerProfile.Instance.PlayerVehicleIndex = idx;

        LockText.text = GetUnlockPrice(idx).ToString();

        if (InAppManager.Instance.Skus != null && idx != 0)
        {
            string pricestr = RALVENIXHelper.GetStorePrice(InAppManager.Instance.Skus, Shop.IAPCarTag + (idx + 1));
        }

        if (forcereload)
        {
            // OnChangePaint indexes by selected_car, so idx has to equal selected_car here, as it
            // does for both callers, Start and OnChangeCar.
            OnChangePaint(PlayerProfile.Instance.LastPainted[idx]);

            CarCamera cc = loaded_car.GetComponentInChildren<CarCamera>();
            if (cc != null)
            {
                cc.enabled = false;
            }

            Renderer[] renderers = loaded_car.GetComponentsInChildren<Renderer>();
            Bounds bounds = new Bounds();
            for (int i = 0; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            // Reparenting and resetting the local transform puts the car at the holder's pivot
            // with the holder's rotation and scale.
            loaded_car.transform.parent = CarHolder;
            loaded_car.transform.localPosition = Vector3.zero;
            loaded_car.transform.localRotation = Quaternion.identity;
            loaded_car.transform.localScale = Vector3.one;

            if (CarCubemap != null)
            {
                for (int j = 0; j < renderers.Length; j++)
                {
                    // Renderer.materials returns per-renderer material instances, so the cubemap
                    // is set on this car's copies and not on the shared material assets.
                    Material[] mat = renderers[j].materials;
                    for (int i = 0; i < mat.Length; i++)
                    {
                        if (mat[i].HasProperty("_CarCube"))
                        {
                            mat[i].SetTexture("_CarCube", CarCubemap);
                        }
                    }
                }
            }
        }

        TopLabel.text = info.Name.ToUpper();
        BottomLabel.text = info.Description;
        // Browsing input is accepted again from here, before the two frame waits below.
        onChangeCarFinish = true;
        yield return null;
        yield return null;

        // Physics is switched on for the display car only after it has sat in place for two
        // frames.
        loaded_car.GetComponent<Rigidbody>().isKinematic = false;
        yield break;
    }

    float GetUnlockPriceDollar(int idx)
    {
        return RALVENIXDynamicConstants.CarDollarCosts[idx];
    }

    int GetUnlockPrice(int carIndex)
    {
        return RALVENIXDynamicConstants.CarCoinCosts[carIndex];
    }


    /// <summary>
    /// Buys only when the balance covers UnlockPrice, and an equal balance is enough; for example,
    /// 500 coins buys a 500-coin paint. Otherwise nothing happens.
    /// </summary>
    public void OnBuyPaintJob(int index)
    {
        VehiclePaintInfo paint = GameSettings.Instance.AllVehicle[selected_car].paints[index];

        if (paint.UnlockPrice <= PlayerProfile.Instance.Coins)
        {
            ForPurchasePaintJob = index;
            BuyPaintJobwithMoney();
        }
    }

    void BuyPaintJobwithMoney()
    {
        // The buttons are refreshed only when UnlockPaintJob reports success.
        if (PlayerProfile.Instance.UnlockPaintJob(selected_car, ForPurchasePaintJob))
        {
            RefreshIcons();
            VehicleInfo info = GameSettings.Instance.AllVehicle[selected_car];
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Paintjob", info.paints[ForPurchasePaintJob].Paint);
        }
    }

    /// <summary>
    /// Buys selected_car with coins when its CarCoinCosts entry is at most the balance. Otherwise
    /// it logs the shortfall and shows a dialog whose buy-coins button calls OnBuyCoins.
    /// </summary>
    public void OnBuyCar()
    {
        info = GameSettings.Instance.AllVehicle[selected_car];

        if (RALVENIXDynamicConstants.CarCoinCosts[selected_car] <= PlayerProfile.Instance.Coins)
        {
            BuyCarWithMoney();
        }
        else
        {
            Garage.GAstr = (selected_car + 1).ToString() + "-" + info.Name;
            RALVENIXAnalyticsHelper.LogEvent("Not Enough Coins - Popup Shown", GAstr);
            Dialog.Instance.ShowDialog(string.Empty, "Oops, you do not have enough coins to unlock this car.", eDialogButton.Later_BuyCoins, new Dialog.onEventOK(this.OnBuyCoins));
        }
    }

    /// <summary>
    /// If showing the shop disables this garage, its OnDisable clears IsDirectGarage; saving the
    /// flag first and writing it back afterwards keeps the direct-garage state across the switch.
    /// </summary>
    void OnBuyCoins()
    {
        RALVENIXAnalyticsHelper.LogEvent("Not Enough Coins - Popup Buy Coins", GAstr);
        MenuLogic menu = FindObjectOfType<MenuLogic>();
        bool isdirect = RALVENIXHelper.IsDirectGarage;
        menu.OnShowMenu(menu.shopMenu);
        RALVENIXHelper.IsDirectGarage = isdirect;
    }

    /// <summary>
    /// The buttons are refreshed only when UnlockCar reports success.
    /// </summary>
    void BuyCarWithMoney()
    {
        if (PlayerProfile.Instance.UnlockCar(selected_car, true, true))
        {
            RefreshIcons();
        }
    }

    /// <summary>
    /// Needs network access. The product id is Shop.IAPCarTag plus the 1-based car number, so
    /// selected_car 2 requests IAPCarTag + "3". The callback hides the wait message before handling
    /// the result.
    /// </summary>
    public void BuyCarWithRealMoney()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            RALVENIXHelper.NoNetwork();
            return;
        }

        RALVENIXAnalyticsHelper.LogEvent(string.Format("Get Car {0}-{1}", selected_car + 1, GameSettings.Instance.AllVehicle[selected_car].Name), "Source", "Garage");
        InAppManager.Instance.PurchaseProduct(Shop.IAPCarTag + (selected_car + 1), false, (r) => {
            RALVENIXHelper.HideWaitMessage();
            CarPurchaseHandler(r);
        });
    }

    /// <summary>
    /// Success and already-owned both unlock the car and log three purchase events. Cancel and
    /// every other result change nothing.
    /// </summary>
    void CarPurchaseHandler(PurchaseResponse r)
    {
        switch (r)
        {
            case PurchaseResponse.RESULT_OK:
            case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
                {
                    PlayerProfile.Instance.UnlockCar(selected_car, false, true);
                    RefreshIcons();
                    RALVENIXAnalyticsHelper.LogEvent(string.Format("Buy Car {0}-{1}", selected_car + 1, GameSettings.Instance.AllVehicle[selected_car].Name), "Gameplays", RALVENIXHelper.LevelLaunchCount.ToString());
                    RALVENIXAnalyticsHelper.LogEvent(string.Format("Buy Car {0}-{1}", selected_car + 1, GameSettings.Instance.AllVehicle[selected_car].Name), "Source", "Garage");
                    RALVENIXAnalyticsHelper.LogEvent(string.Format("Buy Car {0}-{1}", selected_car + 1, GameSettings.Instance.AllVehicle[selected_car].Name), RALVENIXHelper.SessionCount.ToString(), RALVENIXHelper.DAYS_SINCE_FIRST_LAUNCH.ToString());
                    break;
                }
            case PurchaseResponse.RESULT_USER_CANCEL:
                {
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the profile's saved car and sets the shader keywords globally, turning SIMPLE_OFF on
    /// and SIMPLE_ON off.
    /// </summary>
    private void Start()
    {
        selected_car = PlayerProfile.Instance.PlayerVehicleIndex;
        onChangeCarFinish = false;
        StartCoroutine(ChangeCar(selected_car, true));

        Shader.EnableKeyword("SIMPLE_OFF");
        Shader.DisableKeyword("SIMPLE_ON");

        // Caching the balance here keeps Update from playing the change animation on the first
        // frame.
        coins = PlayerProfile.Instance.Coins;
        Coins.text = string.Format("{0}", coins);
        CoinsAnimator = Coins.gameObject.GetComponent<Animator>();
    }

    public void OnBack()
    {
        PlayerProfile.Instance.Save();
    }

    public void OnStart()
    {
        starting = true;
    }

    /// <summary>
    /// Steps through the list by dir with wraparound; with six vehicles, +1 from index 5 gives 0
    /// and -1 from 0 gives 5. Input is dropped after OnStart or while a previous change is
    /// unfinished.
    /// </summary>
    public void OnChangeCar(int dir)
    {
        if (starting)
        {
            return;
        }

        if (onChangeCarFinish)
        {
            selected_car += dir;
            if (selected_car >= GameSettings.Instance.AllVehicle.Length)
            {
                selected_car = 0;
            }
            else if (selected_car < 0)
            {
                selected_car = GameSettings.Instance.AllVehicle.Length - 1;
            }
            RefreshDecalButtons();

            onChangeCarFinish = false;
            StartCoroutine(ChangeCar(selected_car, true));

        }
    }

    /// <summary>
    /// Chooses the decal set for indices 0 to 5; any other index matches no case and leaves the
    /// buttons as they are.
    /// </summary>
    void RefreshDecalButtons()
    {
        switch (selected_car)
        {
            case 0:
                {
                    UpdateDecalButtons(Car0Decals);
                    break;
                }
            case 1:
                {
                    UpdateDecalButtons(Car1Decals);
                    break;
                }
            case 2:
                {
                    UpdateDecalButtons(Car2Decals);
                    break;
                }
            case 3:
                {
                    UpdateDecalButtons(Car3Decals);
                    break;
                }
            case 4:
                {
                    UpdateDecalButtons(Car4Decals);
                    break;
                }
            case 5:
                {
                    UpdateDecalButtons(Car5Decals);
                    break;
                }
        }
    }

    void UpdateDecalButtons(Sprite[] carDecals)
    {
        
    }

    /// <summary>
    /// Applies the paint to the display car at once, but saves it as LastPainted only if it is free
    /// or its Thumb is in UnlockedContent, so a locked paint can be previewed without being kept.
    /// textureChanger must already be set by ChangeCar.
    /// </summary>
    public void OnChangePaint(int index)
    {
        VehiclePaintInfo paint = GameSettings.Instance.AllVehicle[selected_car].paints[index];
        textureChanger.ChangeTexture(paint);

        if (paint.UnlockPrice == 0 || PlayerProfile.Instance.UnlockedContent.Contains(paint.Thumb))
        {
            PlayerProfile.Instance.LastPainted[selected_car] = index;
            PlayerProfile.Instance.Save();
        }
    }

    /// <summary>
    /// Sets the buttons from IsDirectGarage and the saved car, re-syncs selected_car with the
    /// profile, and hides the menu image, header and main menu while the garage is shown.
    /// </summary>
    void OnEnable()
    {
        if (InAppManager.Instance.Skus != null)
        {
            string pricestr = RALVENIXHelper.GetStorePrice(InAppManager.Instance.Skus, string.Empty);
        }

        SelectButton.gameObject.SetActive(RALVENIXHelper.IsDirectGarage);
        Next.gameObject.SetActive(!RALVENIXHelper.IsDirectGarage);
        Unlock.gameObject.SetActive(!PlayerProfile.Instance.IsCarUnlocked(PlayerProfile.Instance.PlayerVehicleIndex));

        selected_car = PlayerProfile.Instance.PlayerVehicleIndex;
        RefreshDecalButtons();

        MenuLogic.instance.image.SetActive(false);
        MenuLogic.instance.Header.SetActive(false);
        MenuLogic.instance.MainMenu.gameObject.SetActive(false);
    }

    public void OnBuyCombo()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            RALVENIXAnalyticsHelper.LogEvent("Get IAP All Cars + No Ads", "Source", "Garage");
            InAppManager.Instance.PurchaseProduct(RALVENIXAdHelper.UnlockEverythingIAP, false, (r) =>
            {
                ComboPurchaseHandler(r);
                RefreshIcons();
            });
        }
        else
        {
            RALVENIXHelper.NoNetwork();
        }
    }

    /// <summary>
    /// On success or already-owned, turns ads off (ShowAds 0, which GaragePanel checks), unlocks
    /// cars 0 to 5, marks the combo as bought and saves. The wait message is hidden for every
    /// result.
    /// </summary>
    public void ComboPurchaseHandler(PurchaseResponse r)
    {
        switch (r)
        {
            case PurchaseResponse.RESULT_OK:
            case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
                {
                    PlayerProfile.Instance.ShowAds = 0;
                    RALVENIXAdHelper.DestroyAds();

                    for (int i = 0; i < 6; i++)
                    {
                        PlayerProfile.Instance.UnlockCar(i, false, true);
                    }
                    PlayerProfile.Instance.ComboPurchased = true;
                    PlayerProfile.Instance.Save();

                    RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Current level played", RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.lastEventForGA));
                    RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Source", "Garage");
                    RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Gameplays", RALVENIXHelper.LaunchCount.ToString());
                    RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Session", RALVENIXHelper.SessionCount.ToString());
                    break;
                }
            case PurchaseResponse.RESULT_USER_CANCEL:
                {
                    break;
                }
            default:
                break;
        }
        RALVENIXHelper.HideWaitMessage();
    }

    public void OnSelectCar()
    {

    }

    /// <summary>
    /// Clears the direct-garage flag each time the garage is hidden, so the next opening shows Next
    /// unless the flag is set again first.
    /// </summary>
    void OnDisable()
    {
        RALVENIXHelper.IsDirectGarage = false;
    }

    /// <summary>
    /// Polls the balance every frame. Any change, whether made here or elsewhere, updates the text
    /// and restarts the Change animation state from its start.
    /// </summary>
    private void Update()
    {
        if (coins != PlayerProfile.Instance.Coins)
        {
            coins = PlayerProfile.Instance.Coins;
            Coins.text = string.Format("{0}", coins);
            CoinsAnimator.Play("Change", -1, 0f);
        }
    }
}
