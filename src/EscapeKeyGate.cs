using System;
using UnityEngine;

/// <summary>
/// The daily reward panel. Its tiles follow MenuLogic.CanGetDays() (days reached) and
/// MenuLogic.CanGetDays2() (days claimed); the next day's reward can be claimed once a day.
/// </summary>
public class EscapeKeyGate : MonoBehaviour
{
	public static bool ignoreEscape;
	public GameObject panelDR;
	public DailyReward[] rewards;

	void OnEnable()
	{
		ShowRewards();
	}

	public static int RewardForDay(int day)
	{
		return RALVENIXDynamicConstants.BaseDR + (day - 1) * RALVENIXDynamicConstants.DRIncrement;
	}

	void ShowRewards()
	{
		int reached = MenuLogic.CanGetDays();
		int claimed = MenuLogic.CanGetDays2();
		if (claimed >= rewards.Length && reached > claimed)
		{
			PlayerPrefs.SetInt("Daily", (DateTime.Today - DateTime.MinValue).Days);
			PlayerPrefs.SetInt("Daily2", claimed = 0);
			reached = 1;
		}
		foreach (DailyReward reward in rewards)
		{
			reward.rewardAmount.text = RewardForDay(reward.day).ToString();
			if (reward.day <= claimed)
				reward.ShowAsClaimed();
			else if (reward.day == claimed + 1 && reward.day <= reached)
				reward.ShowClaimButton();
			else
				reward.ShowAsUnClaimed();
		}
	}

	public void OnClaim()
	{
		foreach (DailyReward reward in rewards)
		{
			if (!reward.canget)
				continue;
			PlayerProfile.Instance.Coins += RewardForDay(reward.day);
			PlayerPrefs.SetInt("Daily2", reward.day);
			// Counts the days reached from today, so the next reward waits for tomorrow.
			PlayerPrefs.SetInt("Daily", (DateTime.Today - DateTime.MinValue).Days - reward.day + 1);
			PlayerProfile.Instance.Save();
			ShowRewards();
			return;
		}
	}

	public void OnClose()
	{
		panelDR.SetActive(false);
	}
}
