/*
 * Drives the settings screen. On start and each time it is enabled, it copies the stored volumes,
 * control scheme and speed unit from PlayerProfile into the widgets. Its button and slider
 * handlers write changes back to PlayerProfile, apply brake assist to the running vehicle and log
 * analytics. The setByCode flag is raised while OnEnable assigns slider values, so handlers called
 * with user set to true skip toggling and logging for those code-driven changes. Control-scheme
 * buttons change InputType and then call UpdateControlScheme, which marks the chosen option and
 * saves the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Class allows user to modify game settings
/// </summary>
public class Options : MonoBehaviour
{
    /// <summary>
    /// Only one of these two is active at a time; InitMPH_KMH, OnMPH and OnKMH switch them
    /// according to PlayerProfile.MetricSystem.
    /// </summary>
    public GameObject MphObject;
    public GameObject KmhObject;

    const string options = "Options Setting Change";

    
    public Slider sfxSlider;
    public Slider MusicSlider;
    public Slider VoiceSlider;

    public Image BASliderButtonTextParent;

    public Sprite AutoWheel;
    public Sprite AutoTilt;
    public Sprite AutoArrow;

    public Sprite ManualWheel;
    public Sprite ManualTilt;
    public Sprite ManualArrow;

    /// <summary>
    /// Tints for the brake-assist button: onColor when BrakeOnSteer is non-zero, offColor when it
    /// is zero.
    /// </summary>
    Color offColor = new Color(235f / 255, 55f / 255, 4f / 255);
    Color onColor = new Color(253f / 255, 127f / 255, 52f / 255);

    public GameObject controlsTab;
    public GameObject helpTab;

    public Sprite tabActive;
    public Sprite tabInactive;

    public Image arrow;
    public Image tilt;
    public Image wheel;

    /// <summary>
    /// Implicit numbering gives OFF=0, LOW=1, MID=2, HIGH=3.
    /// </summary>
    private enum BAValue
    {
        OFF = 0,
        LOW,
        MID,
        HIGH

    }

    /// <summary>
    /// Keyed by input scheme; RefreshCtrlLayout shows only the entry whose key equals the current
    /// InputType.
    /// </summary>
    Dictionary<InputType, Image> CtrlLayouts = new Dictionary<InputType, Image>();
    Dictionary<InputType, string> CtrlInputDescriptions = new Dictionary<InputType, string>();

    void Awake()
    {
        // The null checks let the component run without tabs assigned; the controls tab is the one
        // shown first.
        if (controlsTab) controlsTab.SetActive(true);
        if (helpTab) helpTab.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        //Settings
        sfxSlider.value = PlayerProfile.Instance.SFXVolume;
        MusicSlider.value = PlayerProfile.Instance.MusicVolume;
        VoiceSlider.value = PlayerProfile.Instance.VoiceVolume;
        RefreshCtrlLayout();

        // These handlers are called with user left false, so they write the slider values back to
        // the profile and apply the stored brake assist without toggling anything or logging
        // analytics.
        OnVoiceVolume();
        OnMusicVolume();
        OnSoundVolume();
        OnSensitivity();
        OnBrakeAssist();
        OnTilt();
        OnMetricSystem();
        InitMPH_KMH();
        OnGraphicsQuality();
    }

    #region Button Events
    public void OnBack()
    {
        // Persists every setting changed while the screen was open.
        PlayerProfile.Instance.Save();
    }

    public void OnSoundVolume(bool user = false)
    {
        PlayerProfile.Instance.SFXVolume = sfxSlider.value;

        // Logs only real user moves; setByCode filters out changes made while OnEnable loads the
        // sliders.
        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("SFX");
    }
    public void OnMusicVolume(bool user = false)
    {
        PlayerProfile.Instance.MusicVolume = MusicSlider.value;

        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("Music");
    }
    public void OnVoiceVolume(bool user = false)
    {
        PlayerProfile.Instance.VoiceVolume = VoiceSlider.value;
        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("Dialogue");
    }
    public void OnSensitivity()
    {
    }

    public void OnBrakeAssist(bool user = false)
    {
        // When the call comes from the user, it flips BrakeOnSteer between 0 and 1, recolours the
        // button, saves and logs. When called from code, it leaves the stored value as it is.
        if (user && !setByCode)
        {
            PlayerProfile.Instance.BrakeOnSteer = PlayerProfile.Instance.BrakeOnSteer != 0 ? 0 : 1;
            BASliderButtonTextParent.color = PlayerProfile.Instance.BrakeOnSteer != 0 ? onColor : offColor;
            PlayerProfile.Instance.Save();
            RALVENIXAnalyticsHelper.LogEvent("Brake on Steer");
        }

        // Applies the value to the vehicle only while a game is running: 1 gives a factor of 0.66
        // and 0 turns it off.
        if (GameLogic.Instance != null)
            GameLogic.Instance.PlayerVehicle.SetBoS(PlayerProfile.Instance.BrakeOnSteer * 0.66f);
    }

    public void OnGraphicsQuality(bool user = false)
    {
    }

    public void OnTilt()
    {
    }

    public void OnMetricSystem()
    {
    }

    public void OnRestorePurchases()
    {
    }

    void StoreKitManager_restoreTransactionsFailedEvent(string obj)
    {
        RALVENIXHelper.HideWaitMessage();
        RALVENIXHelper.ShowAlert("Restore Purchases", "Restore Failed");
    }

    void StoreKitManager_restoreTransactionsFinishedEvent()
    {
        RALVENIXHelper.HideWaitMessage();
        RALVENIXHelper.ShowAlert("Restore Purchases", "Purchases Restored");
    }

    static void RestoreProductID(string iapID)
    {
        // Unlock-everything removes ads, unlocks car indices 0 through 5 and sets ComboPurchased,
        // then saves.
        if (iapID == RALVENIXAdHelper.UnlockEverythingIAP)
        {
            PlayerProfile.Instance.ShowAds = 0;
            RALVENIXAdHelper.DestroyAds();

            for (int i = 0; i < 6; i++)
                PlayerProfile.Instance.UnlockCar(i, false, false);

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
            // Takes the last character of the trimmed ID as a one-digit car number and converts it
            // to a zero-based index; for example, an ID ending in 3 unlocks car 2. int.Parse
            // throws FormatException when that character is not a digit.
            int index = int.Parse(iapID.Trim().Last().ToString()) - 1;
            PlayerProfile.Instance.UnlockCar(index, false, false);
            PlayerProfile.Instance.Save();
        }
    }


    // ------------------------- Controls
    public void OnReset()
    {
        // After defaults are restored, the rest re-reads every widget from the profile so the
        // screen matches the reset values.
        PlayerProfile.Instance.ResetControls();

        BASliderButtonTextParent.color = PlayerProfile.Instance.BrakeOnSteer != 0 ? onColor : offColor;

        sfxSlider.value = PlayerProfile.Instance.SFXVolume;
        MusicSlider.value = PlayerProfile.Instance.MusicVolume;
        VoiceSlider.value = PlayerProfile.Instance.VoiceVolume;
        UpdateControlScheme();

        OnVoiceVolume();
        OnMusicVolume();
        OnSoundVolume();
        OnSensitivity();
        OnBrakeAssist();
        OnTilt();
        InitMPH_KMH();
        OnMetricSystem();
    }

    public void OnControl()
    {
        // Steps to the next InputType in declaration order and wraps to TouchAll when the next
        // value would be CNT, so CNT itself is never stored.
        if ((int)(PlayerProfile.Instance.InputType) + 1 == (int)InputType.CNT) PlayerProfile.Instance.InputType = InputType.TouchAll;
        else PlayerProfile.Instance.InputType = (InputType)((int)PlayerProfile.Instance.InputType + 1);

		PlayerProfile.Instance.InputType = PlayerProfile.Instance.InputType;
        RefreshCtrlLayout();
    }


    void RefreshDots()
    {
    }

    void RefreshCtrlLayout()
    {
        // Activates only the layout for the current scheme and hides the rest.
        foreach (var ctrl in CtrlLayouts.Keys)
        {
            CtrlLayouts[ctrl].gameObject.SetActive(ctrl == PlayerProfile.Instance.InputType);
        }
    }



    public void OnControlsTabClicked()
    {
        controlsTab.SetActive(true);
        helpTab.SetActive(false);
    }

    public void OnHelpTabClicked()
    {
        controlsTab.SetActive(false);
        helpTab.SetActive(true);

        // Opening the help tab is logged as a first-time-user event.
        RALVENIXAnalyticsHelper.LogEvent("FTUE", "Tap How To Play");
    }

    public void AutoGas()
    {
        Debug.Log("ZZZZZ: " + PlayerProfile.Instance.InputType);
        var currentSetting = PlayerProfile.Instance.InputType;

        // Only the three listed schemes switch to automatic gas; any other scheme leaves
        // InputAutoType unchanged.
        switch (currentSetting)
        {
            case InputType.TouchAll:
                PlayerProfile.Instance.InputAutoType = InputAuto.Auto;
                break;
            case InputType.GyroTouchGas:
                PlayerProfile.Instance.InputAutoType = InputAuto.Auto;

                break;
            case InputType.WheelTouchGas:
                PlayerProfile.Instance.InputAutoType = InputAuto.Auto;
                break;
            default:
                break;
        }
        UpdateControlScheme();
    }

    public void ManualGas()
    {
        Debug.Log("YYYY: " + PlayerProfile.Instance.InputType);
        var currentSetting = PlayerProfile.Instance.InputType;

        // Switches to semi-automatic when IsThisAuto reports true for any of the three schemes,
        // checked in this order; otherwise InputAutoType stays as it is.
        if (PlayerProfile.Instance.IsThisAuto(InputType.TouchAll))
        {
            PlayerProfile.Instance.InputAutoType = InputAuto.Semi;
        }
        else if (PlayerProfile.Instance.IsThisAuto(InputType.GyroTouchGas))
        {
            PlayerProfile.Instance.InputAutoType = InputAuto.Semi;
        }
        else if (PlayerProfile.Instance.IsThisAuto(InputType.WheelTouchGas))
        {
            PlayerProfile.Instance.InputAutoType = InputAuto.Semi;
        }

        UpdateControlScheme();
    }

    public void Tilt()
    {
        // Each scheme button stores its scheme, then immediately refreshes the marker and saves.
        PlayerProfile.Instance.InputType = InputType.GyroTouchGas;
        UpdateControlScheme();
    }

    public void Arrows()
    {
        RALVENIXAnalyticsHelper.LogEvent("Arrows");
        PlayerProfile.Instance.InputType = InputType.TouchAll;
        UpdateControlScheme();
    }

    public void Wheel()
    {
        PlayerProfile.Instance.InputType = InputType.WheelTouchGas;
        UpdateControlScheme();
    }

    void SetSetting(int scheme)
    {
        // Shows the child named "1" under the one option matching scheme (1 arrows, 2 tilt, 3
        // wheel); any other number hides all three.
        arrow.transform.Find("1").gameObject.SetActive(scheme == 1);
        tilt.transform.Find("1").gameObject.SetActive(scheme == 2);
        wheel.transform.Find("1").gameObject.SetActive(scheme == 3);
    }

    void UpdateControlScheme()
    {
        // Schemes outside these three leave the markers as they were, but the profile is still
        // saved.
        switch (PlayerProfile.Instance.InputType)
        {
            case InputType.TouchAll:
                SetSetting(1);
                break;
            case InputType.GyroTouchGas:
                SetSetting(2);
                break;
            case InputType.WheelTouchGas:
                SetSetting(3);
               
                break;
            default:
                break;
        }
        PlayerProfile.Instance.Save();

        Debug.Log("CCCCCC: " + PlayerProfile.Instance.InputType);
    }

    public void OnFlipControls(bool user = false)
    {
        // Only a user action toggles the flag; the save runs either way.
        if (user && !setByCode)
            PlayerProfile.Instance.FlipControls = !PlayerProfile.Instance.FlipControls;
        PlayerProfile.Instance.Save();
        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("Open Settings Controls", "Flip Controls");

        // On the first level launch, records which side the player chose: RHD when FlipControls is
        // true, LHD otherwise.
        if (RALVENIXHelper.LevelLaunchCount == 0 && user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("First GPlay Controls", "Controls", PlayerProfile.Instance.FlipControls ? "RHD" : "LHD");
    }
    #endregion

    #region MonoBehaviours

    /// <summary>
    /// True only inside OnEnable while it assigns slider values. Assigning Slider.value raises
    /// onValueChanged when the value changes, and the handlers check this flag to ignore those
    /// calls.
    /// </summary>
    private bool setByCode = false;
    private void OnEnable()
    {
        // Shows an interstitial each time the screen opens, unless ShowAds is 0.
        if (PlayerProfile.Instance.ShowAds > 0)
            CytarenSdk.Instance.ShowInterstitial();

        // Escape handling is suppressed while this screen is enabled and restored in OnDisable.
        EscapeKeyGate.ignoreEscape = true;

        setByCode = true;
        
        sfxSlider.value = PlayerProfile.Instance.SFXVolume;
        MusicSlider.value = PlayerProfile.Instance.MusicVolume;
        VoiceSlider.value = PlayerProfile.Instance.VoiceVolume;

        // Guarded because UpdateControlScheme reaches arrow, tilt and wheel through SetSetting.
        if (arrow)
            UpdateControlScheme();

        setByCode = false;

    }

    private void OnDisable()
    {
        EscapeKeyGate.ignoreEscape = false;
    }

    public void OnSocialButton()
    {
        SocialHelper.Instance.ShowAchievementsUI();
    }
    #endregion

    /// <summary>
    /// Initializes the miles per hour and kilometers per hour display
    /// </summary>
    private void InitMPH_KMH()
    {

        // MetricSystem true shows MphObject and false shows KmhObject; each handler also writes
        // the flag back.
        if (PlayerProfile.Instance.MetricSystem)
            OnMPH();
        else
            OnKMH();
    }

    /// <summary>
    /// Toggles MPH
    /// </summary>
    public void OnMPH()
    {
        PlayerProfile.Instance.MetricSystem = true;

        MphObject.SetActive(true);
        KmhObject.SetActive(false);
    }

    /// <summary>
    /// Toggles KMH
    /// </summary>
    public void OnKMH()
    {
        PlayerProfile.Instance.MetricSystem = false;

        MphObject.SetActive(false);
        KmhObject.SetActive(true);
    }

    public void OnPrivacyPolicy()
    {
        // Logs only when some network is reachable; offline, it shows the no-network message
        // instead.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            RALVENIXAnalyticsHelper.LogEvent("Privacy Policy");
        }
        else { RALVENIXHelper.NoNetwork(); }
    }
}
