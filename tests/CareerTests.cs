/*
 * Plays scripted sessions through Host.Run and asserts on the printed text. Each script is a
 * newline-separated list of commands such as tap, click, wait, frames, show and answer, optionally
 * run against a prefs file seeded with JSON. ToMenu leads from the intro to the main menu. Tests
 * then open a menu, check what the shows print and, where saved state should change, parse the
 * prefs file back after the run. Splitting the output on "scene: " makes piece n hold what the nth
 * show printed.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Text.Json;
using Xunit;

public class CareerTests
{
	const string ToMenu = "tap IntroSceneScript.GotoMenuScene\nframes 5\nwait 0.5\n";
	const string ToSetup = "tap MenuLogic.OnShowMenu QuickRaceMenu\nframes 2\ntap MenuLogic.OnBackMenu\nwait 1\ntap MenuLogic.OnShowMenu QuickRaceSetup\n";

	/// <summary>
	/// Returns a fresh prefs path holding exactly this JSON, which the game also writes its saved
	/// values back to.
	/// </summary>
	static string Prefs(string json)
	{
		string prefs = Host.NewPrefs();
		File.WriteAllText(prefs, json);
		return prefs;
	}

	/// <summary>
	/// Escaping makes the part match literally: in "star3.value: *" the star would otherwise be a
	/// quantifier and each dot would match any character.
	/// </summary>
	static int Count(string text, string part)
	{
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	[Fact]
	public void CareerGridShowsStarsAndLocksAndStartRaceSetsTheEventAndOpensTheGarage()
	{
		// CareerStageUnlocked "1" is expected to leave races 1 and 2 open and races 3 and 4
		// locked, and careerRewards "3,0" to give race 1 three stars and first place; race 2,
		// clicked last, sets the event the loading screen shows.
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu CareerMenu\nshow\nclick CareerMenuRace3\nclick CareerMenuRace2\nshow\ntap MenuLogic.OnStartGame\nwait 1\nshow",
			Prefs("{\"CareerStageUnlocked\":\"1\",\"careerRewards\":\"3,0\"}"));
		Assert.Contains("CareerMenuRace1/rank.value: 1st place", output);
		Assert.Equal(1, Count(output, "CareerMenuRace1/Stars/star3.value: *"));
		Assert.DoesNotContain("CareerMenuRace2/career.locked", output);
		Assert.Contains("CareerMenuRace3/career.locked: LOCKED", output);
		Assert.Contains("CareerMenuRace4/career.locked: LOCKED", output);
		Assert.Equal(1, Count(output, "CareerMenuRace1/num.value: 1"));
		// Piece 2, the show after the race clicks, must already be the garage with the default
		// car.
		Assert.Contains("Garage/TopLabel: BEETLE", output.Split("scene: ")[2]);
		Assert.Contains("scene: LoadingScene", output);
		Assert.Contains("Track value: SAHARA DESERT", output);
		Assert.Contains("Mode value: KNOCKOUT RACE", output);
		Assert.Contains("Opponents value: 3", output);
		Assert.Contains("Laps value: 3", output);
	}

	[Fact]
	public void CareerPanelBrowsesEventsTakesTheEntryFeeAndRefundsItOnBack()
	{
		string prefs = Prefs("{\"Coins\":5000}");
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu CareerPanel\nshow\ntap Career.OnCareerEventChange 1\nshow\ntap Career.OnUnlock\nshow\ntap Dialog.OnOK\nshow\n"
			+ "tap Career.OnCareerEventChange -1\ntap Career.OnNext Menu\nshow\ntap MenuLogic.OnBackMenu\nshow\nclick Back\nshow", prefs);
		// Coins trace 5000, then 4000 after paying $1000 to unlock ISLAND KNOCKOUT (piece 4), 3000
		// once Next takes the entry fee (piece 5), and 4000 again when going back refunds it
		// (piece 6); the unlock stays paid, so 4000 is saved.
		string[] shows = output.Split("scene: ");
		Assert.Contains("TopLabel: GREEN START", shows[1]);
		Assert.Contains("EventPrize: $1000", shows[1]);
		Assert.Contains("RewardFirstPrize: $500", shows[1]);
		Assert.Contains("RewardSecondPrize: $300", shows[1]);
		Assert.Contains("RewardThirdPrize: $100", shows[1]);
		Assert.Contains("CareerPanel/career.next: NEXT", shows[1]);
		Assert.Contains("TopLabel: ISLAND KNOCKOUT", shows[2]);
		Assert.Contains("CareerPanel/career.unlock: UNLOCK", shows[2]);
		Assert.Contains("DialogPanel/message.value:  $1000", shows[3]);
		Assert.Contains("coins: 4000", shows[4]);
		Assert.Contains("CareerPanel/career.next: NEXT", shows[4]);
		Assert.Contains("coins: 3000", shows[5]);
		Assert.DoesNotContain("CareerPanel", shows[5]);
		Assert.Contains("coins: 4000", shows[6]);
		Assert.Contains("TopLabel: GREEN START", shows[6]);
		Assert.Contains("MAIN MENU", shows[7]);
		// Read after the run, so the refund must have reached the file and not only the screen.
		Assert.Equal(4000, JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty("Coins").GetInt32());
	}

	[Fact]
	public void EntryFeeIsNotTakenWithoutEnoughCoinsAndIsRefundedOnce()
	{
		// With 500 coins neither the $1000 entry fee nor the unlock is paid: coins stay 500, the
		// panel stays on GREEN START and no dialog opens.
		string poor = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu CareerPanel\ntap Career.OnNext Menu\nshow\ntap Career.OnCareerEventChange 1\ntap Career.OnUnlock\nshow", Prefs("{\"Coins\":500}"));
		Assert.Contains("coins: 500", poor);
		Assert.Contains("TopLabel: GREEN START", poor);
		Assert.DoesNotContain("DialogPanel", poor);

		// 1500 coins: Next leaves 500, the first back refunds to 1500, and the second back must
		// not refund again, which would give 2500.
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu CareerPanel\ntap Career.OnNext Menu\ntap MenuLogic.OnBackMenu\ntap MenuLogic.OnBackMenu\ntap MenuLogic.OnShowMenu CareerPanel\nshow", Prefs("{\"Coins\":1500}"));
		Assert.Contains("coins: 1500", output);
		Assert.Contains("TopLabel: GREEN START", output);
	}

	[Fact]
	public void LeagueRaceSetsTheRaceAndFreeDriveGoesToItsMap()
	{
		// RALVENIX_BLProgress 1 is expected to list race 2 in the BL group, with no ML group
		// shown.
		string league = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu QuickRaceMenu\ntap RALVENIXQuickRaceSelection.SelectBL\nshow\nclick BLRacesRace2\ntap MenuLogic.OnStartGame\nwait 1\nshow",
			Prefs("{\"RALVENIX_BLProgress\":1}"));
		Assert.Contains("BLRaces/BLRacesRace2/num.value: 2", league);
		Assert.DoesNotContain("MLRaces", league);
		Assert.Contains("Track value: SAHARA DESERT", league);
		Assert.Contains("Mode value: DASH TO FINISH", league);

		string free = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu FreeDriveMenu\ntap RALVENIXQuickRaceSelection.OnGameModeFreeRide Hawaii\ntap MenuLogic.OnStartGame\nwait 1\nshow");
		Assert.Contains("scene: Hawaii", free);
	}

	[Fact]
	public void QuickRaceSetUpArrowsSetMapModeDifficultyLengthAndOpponents()
	{
		// From the default setup, one map step gives Red canyons (TAKLIMAKAN), two mode steps give
		// TRACK RACE, and one step each gives NORMAL, 2 laps and 2 opponents; unlockedContent
		// opens all maps.
		string output = Host.Run(ToMenu + ToSetup + "tap QuickRace.OnChangeMap 1\ntap QuickRace.OnGameModeChange 1\ntap QuickRace.OnGameModeChange 1\ntap QuickRace.OnDifficultyChange 1\ntap QuickRace.OnLengthChange 1\ntap QuickRace.OnOpponentsChange -1\nshow\ntap QuickRace.OnSelect\ntap MenuLogic.OnStartGame\nwait 1\nshow",
			Prefs("{\"CareerStageUnlocked\":\"15\",\"unlockedContent\":\"Vehicles/Beetle 1,GreenFields,Hawaii,RedRock3,SandDunes\"}"));
		Assert.Contains("QuickRaceSetup/TopLabel: Red canyons", output);
		Assert.Contains("QuickRaceSetup/difficulty.NORMAL: NORMAL", output);
		Assert.DoesNotContain("QuickRaceSetup/difficulty.EASY", output);
		Assert.Contains("OpponentText: opponents.2 OPPONENTS", output);
		Assert.Contains("QuickRaceSetup/career.next: NEXT", output);
		Assert.Contains("Track value: TAKLIMAKAN", output);
		Assert.Contains("Mode value: TRACK RACE", output);
		Assert.Contains("Opponents value: 2", output);
		Assert.Contains("Laps value: 2", output);

		// Left on its default mode, GATE HUNTER, two length steps give a Laps value of 15.
		string gates = Host.Run(ToMenu + ToSetup + "tap QuickRace.OnLengthChange 1\ntap QuickRace.OnLengthChange 1\ntap QuickRace.OnSelect\ntap MenuLogic.OnStartGame\nwait 1\nshow", Prefs("{\"CareerStageUnlocked\":\"15\"}"));
		Assert.Contains("Mode value: GATE HUNTER", gates);
		Assert.Contains("Laps value: 15", gates);
	}

	[Fact]
	public void LockedMapIsNotChosen()
	{
		// Without unlockedContent, Hot sands is locked and offers UNLOCK instead of NEXT, so
		// Select keeps the earlier track, GREENLAND.
		string output = Host.Run(ToMenu + ToSetup + "tap QuickRace.OnChangeMap -1\ntap QuickRace.OnChangeMap 1\nshow\ntap QuickRace.OnSelect\ntap MenuLogic.OnStartGame\nwait 1\nshow", Prefs("{\"CareerStageUnlocked\":\"15\"}"));
		Assert.Contains("QuickRaceSetup/TopLabel: Hot sands", output);
		Assert.Contains("QuickRaceSetup/career.unlock: UNLOCK", output);
		Assert.DoesNotContain("QuickRaceSetup/career.next: NEXT", output);
		Assert.Contains("Track value: GREENLAND", output);
	}

	[Fact]
	public void LoadingScreenShowsTheRaceAndRewardsThenLoadsTheMap()
	{
		// INTRODUCED_Jam is preset; the ML event must load GreenFields from the loading screen
		// with no intro popup, with the target 5 shown under LapsLabel.
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu QuickRaceMenu\ntap RALVENIXQuickRaceSelection.SelectML\ntap CareerRaceButton.StartRace\ntap MenuLogic.OnStartGame\nwait 1\nshow\ntap Loading.OnNextClicked\nwait 1\nshow",
			Prefs("{\"RALVENIX_BLProgress\":1,\"INTRODUCED_Jam\":1}"));
		Assert.Contains("Track value: GREENLAND", output);
		Assert.Contains("Mode value: GATE HUNTER", output);
		Assert.Contains("Opponents value: 3", output);
		Assert.Contains("LapsLabel value: Target", output);
		Assert.Contains("Laps value: 5", output);
		Assert.Contains("Reward1st value: 2000", output);
		Assert.Contains("Reward2nd value: 1200", output);
		Assert.Contains("Reward3rd value: 400", output);
		Assert.DoesNotContain("IntroPopup", output);
		Assert.Contains("scene: GreenFields", output);
	}

	[Fact]
	public void FirstTimeModeIntroShowsOnce()
	{
		string prefs = Prefs("{}");
		string race = ToMenu + "tap MenuLogic.OnShowMenu CareerMenu\ntap CareerRaceButton.StartRace\ntap MenuLogic.OnStartGame\nwait 1\ntap Loading.OnNextClicked\nshow\ntap Loading.IntroPopupLetsRace\ntap Loading.OnHowToPlayOk\nwait 1\nshow";
		string first = Host.Run(race, prefs);
		Assert.Contains("IntroPopup/Title value: TRACK RACE", first);
		Assert.Contains("IntroPopup/Desc value: RACE TO THE FINISH LINE", first);
		Assert.Contains("scene: GreenFields", first);
		// The same prefs file is reused, so this saved INTRODUCED_Race = 1 is what keeps the popup
		// out of the second run.
		Assert.Equal(1, JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty("INTRODUCED_Race").GetInt32());

		string second = Host.Run(race, prefs);
		Assert.DoesNotContain("IntroPopup", second);
		Assert.Contains("scene: GreenFields", second);
	}

	[Fact]
	public void OfflineGracePlaysRunOutAfterThreeEventsButGracedOnesStillStart()
	{
		// Career, BL and ML start with no connection and are recorded as grace plays. PL, the
		// fourth, gets the only No Internet Connection alert and stays on its race list (piece 1),
		// while BL, already graced, still starts (piece 2).
		string prefs = Prefs("{\"RALVENIX_BLProgress\":1}");
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu CareerMenu\ntap CareerRaceButton.StartRace\n"
			+ "tap MenuLogic.OnShowMenu QuickRaceMenu\ntap RALVENIXQuickRaceSelection.SelectBL\ntap CareerRaceButton.StartRace\n"
			+ "tap MenuLogic.OnShowMenu QuickRaceMenu\ntap RALVENIXQuickRaceSelection.SelectML\ntap CareerRaceButton.StartRace\n"
			+ "tap MenuLogic.OnShowMenu QuickRaceMenu\ntap RALVENIXQuickRaceSelection.SelectPL\ntap CareerRaceButton.StartRace\nshow\nanswer OK\n"
			+ "tap RALVENIXQuickRaceSelection.SelectBL\ntap CareerRaceButton.StartRace\nshow", prefs);
		Assert.Equal(1, Count(output, "alert: No Internet Connection"));
		string[] shows = output.Split("scene: ");
		Assert.Contains("PLRaces/PLRacesRace1/num.value: 1", shows[1]);
		Assert.DoesNotContain("QuickRaceMenu/Races", shows[2]);
		string graced = JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty("RALVENIX_GRACEPLAYS").GetString();
		// Grace plays are saved one per line in start order; StartsWith allows anything after the
		// empty line.
		Assert.StartsWith("career-0\nqr-beginnerleague-0\nqr-mediumleague-0\n\n", graced);
	}
}
