// Stand-in for the publisher's ad service: banner and interstitial requests are
// printed; no ad is shown. It also names the in-app products that turn ads off.
using UnityEngine;

public static class RALVENIXAdHelper
{
	public const string RemoveAdsIAP = "removeads";
	public const string UnlockEverythingIAP = "combo";
	public static bool BannerCreated;
	public static bool BannerVisible;
	static bool bannerAsked;

	static void Record(string what)
	{
		Debug.Log("ads: " + what);
	}

	public static void CreateBanner()
	{
		BannerCreated = true;
		BannerVisible = bannerAsked;
		Record("create banner");
	}

	public static void ShowBanner()
	{
		bannerAsked = true;
		BannerVisible = BannerCreated;
		Record("show banner");
	}

	public static void HideBanner()
	{
		bannerAsked = BannerVisible = false;
	}

	public static void DestroyAds()
	{
		BannerCreated = BannerVisible = false;
		Record("destroy ads");
	}

	public static void RequestInterstitial()
	{
		Record("request interstitial");
	}
}
