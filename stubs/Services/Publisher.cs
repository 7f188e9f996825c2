// Stand-in for the publisher's SDK (interstitials, rate and more-games links) and its
// achievements service: each request is printed; nothing is shown or opened.
using System;

public class CytarenSdk
{
	static CytarenSdk instance;

	public static CytarenSdk Instance
	{
		get
		{
			if (instance == null)
				instance = new CytarenSdk();
			return instance;
		}
	}

	void Record(string what)
	{
		Console.WriteLine("publisher: " + what);
	}

	public void ShowInterstitial()
	{
		Record("show interstitial");
	}

	public void OpenMoreGame()
	{
		Record("open more games");
	}

	public void RateApp()
	{
		Record("rate app");
	}
}

public class SocialHelper
{
	public enum AchievementID
	{
		None
	}

	static SocialHelper instance;

	public static SocialHelper Instance
	{
		get
		{
			if (instance == null)
				instance = new SocialHelper();
			return instance;
		}
	}

	public void ShowAchievementsUI()
	{
		Console.WriteLine("social: show achievements");
	}
}
