/*
 * Drives the menu scene through Host with typed taps, keys and waits, then checks the text each
 * show prints and the JSON the run saved. Most tests seed prefs through Prefs, often with
 * GDPR_SHOWN set so no consent screen covers the main menu, and cut the output with Shows so an
 * assertion can point at the state after a given step.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Taps through the intro and lets 30 frames pass, so the test's own commands start in the menu
	/// scene.
	/// </summary>
	const string ToMenu = "tap IntroSceneScript.GotoMenuScene\nframes 30\n";

	static string Prefs(string json)
	{
		string prefs = Host.NewPrefs();
		File.WriteAllText(prefs, json);
		return prefs;
	}

	static JsonElement Saved(string prefs)
	{
		return JsonDocument.Parse(File.ReadAllText(prefs)).RootElement;
	}

	static string[] Shows(string output)
	{
		// Dropping the first piece leaves one string per show command, each starting with the
		// scene name; any text printed before the first show is discarded.
		return output.Split("scene: ").Skip(1).ToArray();
	}

	[Fact]
	public void MenuStackBackEscapeGdprQuickRaceLockAndBackToIntro()
	{
		string prefs = Host.NewPrefs();
		// s[0] and s[1] are the menu before the GDPR close, the second after Escape; s[2] credits;
		// s[3] and s[4] the main menu after Escape and after OnBackMenu; s[5] the locked quick
		// race message, still up after Escape; s[6] after its OK; s[7] the intro scene that Escape
		// from the main menu leads to.
		string[] s = Shows(Host.Run(ToMenu + "show\nkey Escape\nshow\ntap MenuLogic.CloseGDPR\nwait 0.6\ntap MenuLogic.OnShowMenu CreditsMenu\nshow\nkey Escape\nshow\ntap MenuLogic.OnShowMenu CreditsMenu\ntap MenuLogic.OnBackMenu\n"
			+ "show\ntap MenuLogic.OnShowMenu QuickRaceMenu\nkey Escape\nshow\ntap MenuLogic.QRUnlockPopupOK\nshow\nkey Escape\nshow", prefs));
		Assert.Equal(1, Saved(prefs).GetProperty("GDPR_SHOWN").GetInt32());
		Assert.DoesNotContain("MAIN MENU", s[0]);
		Assert.StartsWith("MenuScene", s[1]);
		Assert.DoesNotContain("MAIN MENU", s[1]);
		Assert.Contains("CREDITS", s[2]);
		Assert.DoesNotContain("MAIN MENU", s[2]);
		Assert.Contains("MAIN MENU", s[3]);
		Assert.DoesNotContain("CREDITS", s[3]);
		Assert.Contains("MAIN MENU", s[4]);
		Assert.DoesNotContain("CREDITS", s[4]);
		Assert.Contains("MenuScene", s[5]);
		Assert.Contains("qr.value: YOU NEED TO WIN 15 RACES IN CAREER MODE TO UNLOCK QUICK RACE!!", s[5]);
		Assert.DoesNotContain("YOU NEED TO WIN", s[6]);
		Assert.Contains("MAIN MENU", s[6]);
		Assert.StartsWith("IntroScene", s[7]);
	}

	[Theory]
	[InlineData("14", "0", false)]
	[InlineData("15", "0", true)]
	[InlineData("0", "1", true)]
	public void QuickRaceOpensFromEnoughCareerStagesOrAPlayedLeague(string stage, string blStage, bool opens)
	{
		// CareerStageUnlocked goes in as a JSON string and RALVENIX_BLProgress as a number. The
		// rows put the lock between 14 and 15 stages and show that league progress 1 opens it at
		// stage 0.
		string prefs = Prefs("{\"GDPR_SHOWN\": 1, \"CareerStageUnlocked\": \"" + stage + "\", \"RALVENIX_BLProgress\": " + blStage + "}");
		string s = Shows(Host.Run(ToMenu + "tap MenuLogic.OnShowMenu QuickRaceMenu\nshow", prefs))[0];
		Assert.Equal(opens, !s.Contains("YOU NEED TO WIN"));
		Assert.Equal(opens, !s.Contains("MAIN MENU"));
	}

	[Fact]
	public void HeaderShowsProfileCoinsOpensShopAndReachesPublisher()
	{
		string prefs = Prefs("{\"GDPR_SHOWN\": 1, \"Coins\": 1234}");
		// The three header taps have no show between them, so their publisher and social lines are
		// checked in the whole output. s[0] is the menu, s[1] the shop and s[2] the menu after
		// Shop.OnBack.
		string output = Host.Run(ToMenu + "show\ntap Header.RateUs\ntap Header.OPenMoregame\ntap Header.OnSocialButton\ntap Header.OnShop\nshow\ntap Shop.OnBack\nshow", prefs);
		string[] s = Shows(output);
		Assert.Contains("Header/coins.value: 1234", s[0]);
		Assert.Contains("publisher: rate app", output);
		Assert.Contains("publisher: open more games", output);
		Assert.Contains("social: show achievements", output);
		Assert.DoesNotContain("MAIN MENU", s[1]);
		Assert.Contains("storeItem_coinpack1/amount.value: 5000 COINS", s[1]);
		Assert.Contains("MAIN MENU", s[2]);
	}

	[Fact]
	public void DailyRewardClaimAddsTheDaysCoinsOnceADayAlsoAfterMissedDaysAndStartsAgainAfterTheSeventh()
	{
		string prefs = Host.NewPrefs();
		// Fresh prefs offer day 1 and preview day 2 at 750. Of the two claims only one may pay, so
		// coins end at 500.
		string[] s = Shows(Host.Run(ToMenu + "tap MenuLogic.OnClickDaily\nshow\ntap EscapeKeyGate.OnClaim\ntap EscapeKeyGate.OnClaim\nshow", prefs));
		Assert.Contains("Day1/Claim/claim.value: CLAIM", s[0]);
		Assert.Contains("Day2/reward.value: 750", s[0]);
		Assert.Contains("Day2/day.value: DAY 2", s[0]);
		Assert.Contains("coins: 500", s[1]);
		Assert.Contains("Header/coins.value: 500", s[1]);
		Assert.Contains("Day1/Claim/claim.value: CLAIMED", s[1]);
		Assert.Equal(500, Saved(prefs).GetProperty("Coins").GetInt32());
		Assert.Equal(1, Saved(prefs).GetProperty("Daily2").GetInt32());

		// Second run on the same day and prefs: claiming again leaves coins at 500, with day 2
		// still next.
		string again = Shows(Host.Run(ToMenu + "tap MenuLogic.OnClickDaily\ntap EscapeKeyGate.OnClaim\nshow", prefs))[0];
		Assert.Contains("coins: 500", again);
		Assert.Contains("Day2/day.value: DAY 2", again);

		// Day numbers are counted from DateTime.MinValue, the scale the test writes into the Daily
		// pref and reads back from it.
		int today = (DateTime.Today - DateTime.MinValue).Days;
		// Last claim three days ago on day 1: the late claim still pays day 2's 750, only once for
		// two taps, and saves Daily2 as 2.
		string missed = Prefs("{\"GDPR_SHOWN\": 1, \"Daily\": " + (today - 3) + ", \"Daily2\": 1}");
		string late = Shows(Host.Run(ToMenu + "tap MenuLogic.OnClickDaily\ntap EscapeKeyGate.OnClaim\ntap EscapeKeyGate.OnClaim\nshow", missed))[0];
		Assert.Contains("coins: 750", late);
		Assert.Contains("Day2/Claim/claim.value: CLAIMED", late);
		Assert.Contains("Day3/day.value: DAY 3", late);
		Assert.Equal(2, Saved(missed).GetProperty("Daily2").GetInt32());
		Assert.Equal(today - 1, Saved(missed).GetProperty("Daily").GetInt32());

		// After day 7 the next claim starts over at day 1, paying 500 and saving Daily2 as 1.
		string next = Prefs("{\"GDPR_SHOWN\": 1, \"Daily\": " + (today - 7) + ", \"Daily2\": 7}");
		string cycle = Shows(Host.Run(ToMenu + "tap MenuLogic.OnClickDaily\ntap EscapeKeyGate.OnClaim\nshow", next))[0];
		Assert.Contains("coins: 500", cycle);
		Assert.Contains("Day1/Claim/claim.value: CLAIMED", cycle);
		Assert.Contains("Day2/day.value: DAY 2", cycle);
		Assert.Equal(1, Saved(next).GetProperty("Daily2").GetInt32());
	}

	[Fact]
	public void CreditsScrollLoopAndHideTheHeader()
	{
		// Object shows print no scene line, so all three CreditsView dumps land in s[0], and s[1]
		// is the show after OnBackMenu. The view starts near the top, is about halfway down 2 s
		// later and back near the top at 4.4 s, so the scroll wraps around.
		string[] s = Shows(Host.Run(ToMenu + "tap MenuLogic.OnShowMenu CreditsMenu\nframes 2\nshow\nshow CreditsView\nwait 2\nshow CreditsView\nwait 2.4\nshow CreditsView\ntap MenuLogic.OnBackMenu\nshow"));
		Assert.DoesNotContain("Header/", s[0]);
		float[] at = Regex.Matches(s[0], "verticalNormalizedPosition: ([0-9.]+)").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		Assert.Equal(3, at.Length);
		Assert.InRange(at[0], 0.95f, 1f);
		Assert.InRange(at[1], 0.5f, 0.56f);
		Assert.InRange(at[2], 0.9f, 1f);
		Assert.Contains("Header/coins.value: 0", s[1]);
	}

	[Fact]
	public void DialogShowsItsButtonsGatesEscapeAndDropsRequestsWhileOpen()
	{
		string prefs = Prefs("{\"GDPR_SHOWN\": 1}");
		// The second OnBuyCar comes while the first dialog is still open, and one OnCancel already
		// leaves s[1] without a DialogPanel, so that request was dropped rather than queued.
		// Escape left the dialog up in s[0].
		string[] s = Shows(Host.Run(ToMenu + "tap MenuLogic.OnShowMenu Garage\nframes 5\ntap Garage.OnChangeCar 1\nframes 5\ntap Garage.OnBuyCar\nkey Escape\nshow\n"
			+ "tap Garage.OnBuyCar\ntap Dialog.OnCancel\nshow\nkey Escape\nshow", prefs));
		Assert.Contains("DialogPanel/message.value: OOPS, YOU DO NOT HAVE ENOUGH COINS TO UNLOCK THIS CAR.", s[0]);
		Assert.Contains("DialogPanel/dialog.ok: BUY COINS", s[0]);
		Assert.Contains("DialogPanel/dialog.cancel: LATER", s[0]);
		Assert.Contains("Garage/TopLabel: CUSTOM BEETLE", s[0]);
		Assert.DoesNotContain("DialogPanel", s[1]);
		Assert.Contains("Garage/TopLabel", s[1]);
		Assert.Contains("MAIN MENU", s[2]);
	}

	[Fact]
	public void PopupGatesEscapeUntilClosed()
	{
		string prefs = Prefs("{\"GDPR_SHOWN\": 1}");
		// The first Escape closes only the daily popup, leaving the main menu in s[0]; the second
		// goes to the intro.
		string[] s = Shows(Host.Run(ToMenu + "tap MenuLogic.OnClickDaily\nkey Escape\nshow\nkey Escape\nshow", prefs));
		Assert.Contains("MAIN MENU", s[0]);
		Assert.DoesNotContain("DAILY REWARD", s[0]);
		Assert.StartsWith("IntroScene", s[1]);
	}

	[Fact]
	public void LocaleLoadsEnAndMenuLabelsShowItsText()
	{
		// Each label prints as path/locale key: text, so these lines pair keys with their English
		// strings.
		string s = Shows(Host.Run(ToMenu + "tap MenuLogic.OnClickDaily\nshow", Prefs("{\"GDPR_SHOWN\": 1}")))[0];
		Assert.Contains("MainMenu/menu.title.main: MAIN MENU", s);
		Assert.Contains("DailyRewardPanel/menu.title.daily: DAILY REWARD", s);
		Assert.Contains("DailyRewardPanel/Close/menu.back: BACK", s);
	}

	[Fact]
	public void MoreGamesPanelShowsTilesFromTheLocalDataAndHides()
	{
		// Hide 0.2 s after opening leaves the tiles up in s[2]; the same tap 2 s later clears them
		// in s[3]. The reopened panel in s[4] has only boxes 0 and 1. In s[5] Escape closes the
		// panel but stays in MenuScene.
		string[] s = Shows(Host.Run(ToMenu + "show\ntap MenuLogic.OnGetMore\nwait 0.2\nshow\ntap FenleMex.MoreGamesPanelController.Hide\nshow\nwait 2\n"
			+ "tap FenleMex.MoreGamesPanelController.Hide\nshow\ntap MenuLogic.OnGetMore\nwait 0.2\nshow\nwait 2\nkey Escape\nshow", Prefs("{\"GDPR_SHOWN\": 1}")));
		Assert.DoesNotContain("MORE GAMES", s[0]);
		Assert.Contains("MoreGames/Root/header.value: MORE GAMES", s[1]);
		Assert.Contains("Game Box 0/name.value: Truck Trials", s[1]);
		Assert.Contains("Game Box 1/description.value: Race buggies over desert dunes.", s[1]);
		Assert.Contains("Truck Trials", s[2]);
		Assert.DoesNotContain("Truck Trials", s[3]);
		Assert.Contains("MAIN MENU", s[3]);
		Assert.Contains("Game Box 1/name.value: Dune Buggy Rush", s[4]);
		Assert.DoesNotContain("Game Box 2", s[4]);
		Assert.StartsWith("MenuScene", s[5]);
		Assert.Contains("MAIN MENU", s[5]);
		Assert.DoesNotContain("Truck Trials", s[5]);
	}
}
