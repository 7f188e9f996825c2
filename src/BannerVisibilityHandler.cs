/*
 * Shows or hides the ad banner, according to show, on enable when onEnabled is set and on disable
 * otherwise.
 */
using UnityEngine;

public class BannerVisibilityHandler : MonoBehaviour {
    public bool show = false;
    public bool onEnabled = false;

    void OnEnable() {
        if (onEnabled)
        {
            if (show)
                RALVENIXAdHelper.ShowBanner();
            else
                RALVENIXAdHelper.HideBanner();
        }
    }

    void OnDisable() {
        if (!onEnabled)
        {
            if (show)
                RALVENIXAdHelper.ShowBanner();
            else
                RALVENIXAdHelper.HideBanner();
        }
    }

    void Update()
    {
        // Hides the banner every frame, undoing any show from elsewhere.
        if (onEnabled && !show)
            RALVENIXAdHelper.HideBanner();
    }
}
