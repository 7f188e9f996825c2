/*
 * Hides the ad banner while the garage panel is shown and shows it again on close when ShowAds is
 * 1.
 */
using UnityEngine;

public class GaragePanel : MonoBehaviour
{
    public Garage g;

    void Start()
    {

    }

    private void OnEnable()
    {
        RALVENIXAdHelper.HideBanner();
    }

    private void OnDisable()
    {
        if (PlayerProfile.Instance.ShowAds == 1)
        {
            RALVENIXAdHelper.ShowBanner();
        }
    }
}
