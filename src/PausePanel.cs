/*
 * Handles settings in the pause menu. OnEnable shows an interstitial when ads are on and loads the
 * SFX, music and brake-on-steer values into the sliders with setByCode raised. The handlers write
 * slider values back to PlayerProfile, log analytics only for user changes and, for brake assist,
 * apply the value to the running vehicle.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour
{
    public Slider sfxSlider;
    public Slider MusicSlider;
    public Slider steeringBrake;

    private bool setByCode;

    private void OnEnable()
    {
        if (PlayerProfile.Instance.ShowAds > 0)
            CytarenSdk.Instance.ShowInterstitial();

        // Setting Slider.value raises onValueChanged, so this flag keeps those code-driven calls
        // from being logged.
        setByCode = true;

        sfxSlider.value = PlayerProfile.Instance.SFXVolume;
        MusicSlider.value = PlayerProfile.Instance.MusicVolume;
        steeringBrake.value = PlayerProfile.Instance.BrakeOnSteer;

        setByCode = false;
    }

    public void OnBrakeAssist(bool user = false)
    {
        Debug.Log("SSSSSSSSSSSSSSSSSSSS: " + (int)steeringBrake.value);
        // The slider value is truncated to an int before it is stored; the vehicle gets 0.66 per
        // step, so 2 gives 1.32.
        PlayerProfile.Instance.BrakeOnSteer = (int)steeringBrake.value;

        if (GameLogic.Instance != null)
            GameLogic.Instance.PlayerVehicle.SetBoS(PlayerProfile.Instance.BrakeOnSteer * 0.66f);

        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("Brake on Steer");
    }

    public void OnSoundVolume(bool user = false)
    {
        PlayerProfile.Instance.SFXVolume = sfxSlider.value;

        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("SFX");
    }
    public void OnMusicVolume(bool user = false)
    {
        PlayerProfile.Instance.MusicVolume = MusicSlider.value;

        if (user && !setByCode)
            RALVENIXAnalyticsHelper.LogEvent("Music");
    }

}
