/*
 * Plays races end to end through Host. Prefs seeds a returning player, Career puts the menu,
 * career panel and loading screen in front of each test's commands and fails on any logged
 * exception, and the tests read the show dumps, fmod, alert and debug lines and the saved JSON.
 * Coverage runs from the countdown through each event type, free ride, cameras, pause and results
 * navigation to league runs and offline purchases.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

public class RaceTests
{
	const string Menu = "tap IntroSceneScript.GotoMenuScene\nframes 5\nwait 0.5\n";
	/// <summary>
	/// Starts the chosen event and taps past the loading screen, with a second's wait on each side.
	/// </summary>
	const string Load = "tap MenuLogic.OnStartGame\nwait 1\ntap Loading.OnNextClicked\nwait 1\n";
	const string Gas = "tap InputManager.OnGas\n";
	const string End = "tap GameLogic.OnShowLEScreen\n";
	/// <summary>The debug line the profile writes when the races-won count goes from 0 to 1.</summary>
	const string RaceWon = @"(?m)^100 10 2\r?$";

	/// <summary>A returning player's prefs (intros seen, career unlocked up to the given event), plus extra JSON members.</summary>
	static string Prefs(int stage, string extra = "")
	{
		string prefs = Host.NewPrefs();
		// stage is written as a JSON string, and extra is spliced in before the closing brace, so
		// it must start with a comma.
		File.WriteAllText(prefs, "{\"GDPR_SHOWN\":1,\"Coins\":5000,\"CareerWinsToUnlockQR\":1,\"CareerStageUnlocked\":\"" + stage + "\",\"unlockedContent\":\"Vehicles/Beetle 1,GreenFields\",\"INTRODUCED_Race\":1,\"INTRODUCED_Knockout\":1,\"INTRODUCED_ABRace\":1,\"INTRODUCED_Jam\":1,\"INTRODUCED_Collector\":1" + extra + "}");
		return prefs;
	}

	/// <summary>
	/// Has no Menu prefix, so it can also be appended after a return to the menu, as the camera
	/// test does.
	/// </summary>
	const string CareerEvent = "tap MenuLogic.OnShowMenu CareerPanel\ntap Career.OnNext Menu\n" + Load;

	/// <summary>Career event n (0 race, 1 knockout, 2 gate jam, 3 collector) from the career panel through the loading screen, then the commands.</summary>
	static string Career(int n, string commands, string prefs = null)
	{
		// With log on, exception lines from standard error reach the output, and any of them fails
		// the calling test.
		string output = Host.Run(Menu + CareerEvent + commands, prefs ?? Prefs(n), log: true);
		Assert.DoesNotContain("exception:", output);
		return output;
	}

	static JsonElement Saved(string prefs)
	{
		return JsonDocument.Parse(File.ReadAllText(prefs)).RootElement;
	}

	static int Count(string text, string part)
	{
		// Regex.Escape makes the part match literally, so a '.' or other pattern character in an
		// event name is taken as itself.
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	[Fact]
	public void RaceSceneBuildsThePlayAreaSpawnsThePlayerAndTheOpponentsInTheirOwnPaintsAndFillsTheHud()
	{
		string output = Career(0, "show\nshow PlayerArea\nshow 3\nshow Body\n", Prefs(0, ",\"lastPainted\":\"1,0,0,0,0,0\""));
		Assert.Contains("scene: GreenFields", output);
		Assert.Contains("object: PlayerArea active", output);
		Assert.Contains("  DriverPlayer enabled", output);
		// Three opponents fill Pos0 to Pos2 with one-word names, and the player starts last in
		// Pos3 at 4/4.
		Assert.Equal(3, Regex.Matches(output, @"text: GameLogic/Pos[0-2]/Name: \w+").Count);
		Assert.Contains("text: GameLogic/Pos3/Name: Player", output);
		Assert.Contains("text: GameLogic/PositionPanel/Position: 4/4", output);
		Assert.Contains("text: GameLogic/CountDownPanel/CountDownLabel: 3", output);
		// Each pattern ties a numbered Body object to the texture line under its MeshRenderer,
		// across line breaks.
		Assert.Matches(@"object: 0/Body .*\s+MeshRenderer enabled\s+Renderer.texture: chassis_01", output);
		Assert.Matches(@"object: 3/Body .*\s+MeshRenderer enabled\s+Renderer.texture: chassis_02", output);
	}

	[Fact]
	public void CountdownStartsTheCircuitRaceWhichFlagsAWrongCheckpointCountsLapsAndEndsBehindTheOpponentsThatLappedFirst()
	{
		// Shows at 0, 1, 2, 3 and 3.9 s catch each countdown label. The brake and the long idle
		// come before any gas, so the gas run after them has to produce the lap label and the
		// results.
		string output = Career(0, "show\nwait 1\nshow\nwait 1\nshow\nwait 1\nshow\nwait 0.9\nshow\ntap InputManager.OnBreak\nwait 6\nshow\ntap InputManager.OnBrakeRelease\nwait 40\nshow\nwait 80\n" + Gas + "wait 25\nshow\nwait 50\nshow\n");
		foreach (string label in new[] { "3", "2", "1", "GO!" })
			Assert.Contains("CountDownLabel: " + label, output);
		Assert.Matches(@"Voice=0.5[\s\S]*Voice=1.5[\s\S]*Voice=2.5[\s\S]*Voice=3.5", output);
		Assert.Contains("ig.wrongcheckpoint: WRONG CHECKPOINT", output);
		// Index 7 of the split is the seventh show, 40 s after the brake release and before any
		// gas.
		string lapped = output.Split("scene: ")[7];
		Assert.Contains("Position: 4/4", lapped);
		Assert.Contains("Pos3/Name: Player", lapped);
		Assert.Contains("Voice=6.5", output);
		Assert.Contains("TopInfoLabel: Laps: 1/2", output);
		Assert.Contains("Results/ScoreLabel: CHECKPOINTS", output);
		Assert.Contains("Results/Row3/Name: You", output);
		Assert.DoesNotMatch(RaceWon, output);
	}

	[Fact]
	public void KnockoutTellsWhoIsOutAndTheWinPaysTheTablesRewardUnlocksTheNextStageAndTheMapAndIsSaved()
	{
		string prefs = Prefs(1, ",\"CareerRewardCoins1stPlace\":\"100,600,300,700\"");
		// Ten shows a second apart catch the elimination banner while it lasts, then 25 s more and
		// the end screen.
		string output = Career(1, Gas + "wait 60\n" + string.Concat(Enumerable.Repeat("wait 1\nshow\n", 10)) + "wait 25\nshow\n" + End, prefs);
		string[] shows = output.Split("scene: ");
		Assert.Contains("was knocked out", output);
		Assert.Contains("GameLogic/ig.opponenteliminated: OPPONENT ELIMINATED", output);
		Assert.DoesNotContain("OPPONENT ELIMINATED", shows[shows.Length - 1]);
		Assert.Contains("scene: Hawaii", output);
		Assert.Contains("Results/Row0/Name: You", output);
		Assert.Contains("Results/Row0/Score: WINNER", output);
		Assert.Equal(3, Regex.Matches(output, @"Results/Row[1-3]/Score: KO").Count);
		// 600 is the entry at index 1 of the seeded CareerRewardCoins1stPlace table, matching
		// event 1.
		Assert.Contains("Results/Reward: 600", output);
		// The totals here and in the loss test fit a 1000-coin drop over a career run: 5000 - 1000
		// + 600 = 4600 here, 5000 - 1000 + 0 = 4000 there.
		Assert.Contains("coins: 4600", output);
		JsonElement saved = Saved(prefs);
		Assert.Equal(4600, saved.GetProperty("Coins").GetInt32());
		Assert.Equal("2", saved.GetProperty("CareerStageUnlocked").GetString());
		Assert.Equal("3", saved.GetProperty("careerRewards").GetString().Split(',')[1]);
		Assert.Contains("Hawaii", saved.GetProperty("unlockedContent").GetString());
		Assert.Matches(RaceWon, output);

		// Fresh prefs: 6 s of gas and then 120 s of coasting leave the player knocked out in last
		// place.
		string knockedOut = Career(1, Gas + "wait 6\ntap InputManager.OnGasRelease\nwait 120\nshow\n");
		Assert.Contains("Results/Row3/Name: You", knockedOut);
		Assert.Contains("Results/Row3/Score: KO", knockedOut);
		Assert.DoesNotMatch(RaceWon, knockedOut);
	}

	[Fact]
	public void GateJamMovesTheGateOnAfterEachPassUntilTheTarget()
	{
		string output = Career(2, "wait 3\nshow Gate(Clone)\n" + Gas + "wait 14\nshow\nshow Gate(Clone)\nwait 80\nshow\n");
		// Captures the three coordinate tokens after position; the two dumps come 3 s into the
		// event and after 14 s of gas.
		string[] gates = Regex.Matches(output, @"object: Gate\(Clone\) active position (\S+ \S+ \S+)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(2, gates.Length);
		Assert.NotEqual(gates[0], gates[1]);
		Assert.Matches(@"TopInfoLabel: Gates: [1-4]/5", output);
		Assert.Contains("Results/ScoreLabel: GATES", output);
		Assert.Contains("Results/Row0/Name: You", output);
		Assert.Contains("Results/Row0/Score: 5", output);
	}

	[Fact]
	public void CollectorCountsPickupsToTheTargetWithMusicAmbienceEngineAndVoiceOversThroughFmodStoppedWithTheScene()
	{
		string output = Career(3, Gas + "wait 9\nshow\nwait 16\nshow\n" + End + "tap GameLogic.OnMenuFromLE\nwait 2\n");
		Assert.Matches(@"TopInfoLabel: Score: [1-4]/5", output);
		Assert.Contains("Results/ScoreLabel: COLLECTED", output);
		Assert.Contains("Results/Row0/Name: You", output);
		Assert.Contains("Results/Row0/Score: 5", output);
		Assert.Contains("fmod: start event:/Music/Race", output);
		Assert.Contains("fmod: start event:/Ambience/Wind", output);
		Assert.Contains("fmod: start event:/CarSounds/Engine", output);
		// The voice-over values must appear in this order, the second within the range given.
		Assert.Matches(@"fmod: start event:/VoiceOver Voice=3.5[\s\S]*fmod: start event:/VoiceOver Voice=(9|10|11|12|13).5", output);
		Assert.Contains("fmod: start event:/You_Win", output);
		// Each of these sounds must be stopped as often as it was started once OnMenuFromLE has
		// left the race.
		foreach (string sound in new[] { "Music/Race", "CarSounds/Engine", "RPM", "Speed", "Slide", "CarSounds/Ground", "CarSounds/Impacts" })
			Assert.Equal(Count(output, "fmod: start event:/" + sound), Count(output, "fmod: stop event:/" + sound));
	}

	[Fact]
	public void FreeRideRunsWithoutAnEnd()
	{
		// Free ride is picked from the free-drive menu with a map name and then uses the same
		// loading steps.
		string output = Host.Run(Menu + "tap MenuLogic.OnShowMenu FreeDriveMenu\ntap RALVENIXQuickRaceSelection.OnGameModeFreeRide Hawaii\n" + Load + Gas + "wait 60\nshow\n", Prefs(0), log: true);
		Assert.Contains("scene: Hawaii", output);
		Assert.Contains("text: GameLogic/SpeedPanel/Speed: ", output);
		Assert.DoesNotContain("Pos0", output);
		Assert.DoesNotContain("ResultsPanel", output);
		Assert.DoesNotContain("exception:", output);
	}

	[Fact]
	public void CameraViewsCycleAndTheNextRaceStartsWithTheLastOne()
	{
		// Two changes in the first race give Hood and then Roof. After a return to the menu and a
		// new start of the event, one change gives Chase, so the second race began in Roof. No
		// other view line may appear.
		string output = Career(3, "wait 4\ntap GameLogic.OnCameraChange\ntap GameLogic.OnCameraChange\n" + Gas + "wait 25\n" + End + "tap GameLogic.OnMenuFromLE\nwait 2\n" + CareerEvent + "wait 4\ntap GameLogic.OnCameraChange\n");
		string[] views = Regex.Matches(output, @"Camera View Screen / (\w+)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "Hood", "Roof", "Chase" }, views);
	}

	[Fact]
	public void EscapePausesAndResumesAndThePauseMenuRestartsOrLeavesAfterTheConfirm()
	{
		// shows[1] pauses after 6 s of gas, and shows[2], 2 s later, must keep the same
		// DistanceLabel; after Escape and 1 s, shows[3] has moved on. A Yes after the No must not
		// restart, so shows[4] is still paused; restart with Yes gives the countdown in shows[5],
		// and menu with Yes gives shows[6].
		string output = Career(0, Gas + "wait 6\nkey Escape\nshow\nwait 2\nshow\nkey Escape\nwait 1\nshow\nkey Escape\ntap GameLogic.OnRestartFromPause\ntap GameLogic.OnPopupNo\ntap GameLogic.OnPopupYes\nshow\ntap GameLogic.OnRestartFromPause\ntap GameLogic.OnPopupYes\nwait 1\nshow\nwait 4\nkey Escape\ntap GameLogic.OnMenuFromPause\ntap GameLogic.OnPopupYes\nwait 2\nshow\n");
		string[] shows = output.Split("scene: ");
		Assert.Contains("ig.pause.title: PAUSED", shows[1]);
		string distance = Regex.Match(shows[1], @"DistanceLabel: \S+").Value;
		Assert.Contains(distance, shows[2]);
		Assert.DoesNotContain("PAUSED", shows[3]);
		Assert.DoesNotContain(distance, shows[3]);
		Assert.Contains("PAUSED", shows[4]);
		Assert.DoesNotContain("PAUSED", shows[5]);
		Assert.Contains("CountDownLabel: 3", shows[5]);
		Assert.StartsWith("MenuScene", shows[6]);
	}

	[Fact]
	public void CareerLossPaysNothingAndUnlocksNothing()
	{
		string prefs = Prefs(2);
		// No gas for 120 s loses the gate jam.
		string output = Career(2, "wait 120\nshow\n", prefs);
		Assert.Contains("Results/Row3/Name: You", output);
		Assert.Contains("Results/Reward: 0", output);
		JsonElement saved = Saved(prefs);
		Assert.Equal(4000, saved.GetProperty("Coins").GetInt32());
		Assert.Equal("2", saved.GetProperty("CareerStageUnlocked").GetString());
		// No 3 anywhere in careerRewards, unlike the 3 saved after the knockout win.
		Assert.DoesNotContain("3", saved.GetProperty("careerRewards").GetString());
		Assert.DoesNotContain("SandDunes", saved.GetProperty("unlockedContent").GetString());
	}

	[Fact]
	public void LeagueWinGivesStarsAndCoinsUnlocksTheNextRaceAndNextRunsItAsAnABSprint()
	{
		string prefs = Prefs(3);
		// The league race is chosen from the quick race menu instead of the career panel.
		string league = "tap MenuLogic.OnShowMenu QuickRaceMenu\ntap RALVENIXQuickRaceSelection.SelectBL\ntap CareerRaceButton.StartRace\n";
		// shows[1] holds the first race's results; shows[2] and shows[3] come 9 s and 20 s into
		// the next event after OnNextLevel.
		string output = Host.Run(Menu + league + Load + Gas + "wait 65\nshow\n" + End + "tap GameLogic.OnNextLevel\nwait 1\ntap Loading.OnNextClicked\nwait 1\n" + Gas + "wait 9\nshow\nwait 11\nshow\n" + End, prefs, log: true);
		Assert.DoesNotContain("exception:", output);
		string[] shows = output.Split("scene: ");
		Assert.Contains("Results/Reward: 1000", shows[1]);
		Assert.Matches(@"TopInfoLabel: [1-9]\d?%", shows[2]);
		Assert.Contains("Results/Row0/Name: You", shows[3]);
		Assert.Contains("Results/Reward: 1000", shows[3]);
		JsonElement saved = Saved(prefs);
		Assert.StartsWith("3,", saved.GetProperty("QR_BL_STARS").GetString());
		Assert.True(saved.GetProperty("RALVENIX_BLProgress").GetInt32() >= 1);
		// Two rewards of 1000 on 5000 give 7000, with no drop as in the career runs.
		Assert.Equal(7000, saved.GetProperty("Coins").GetInt32());
	}

	[Fact]
	public void AfterTheResultsRestartNextEventMenuLevelSelectGarageAndShopLeadOn()
	{
		// The same run comes before each results button below.
		string race = Gas + "wait 25\n" + End;
		string restart = Career(3, race + "tap GameLogic.OnRestartFromLE\nwait 1\nshow\n");
		Assert.Contains("CountDownLabel: 3", restart);
		// Event 2 takes 97 s of gas here; OnNextLevel then opens RedRock3 with the score back at
		// 0/5.
		string next = Career(2, Gas + "wait 97\n" + End + "tap GameLogic.OnNextLevel\nwait 1\ntap Loading.OnNextClicked\nwait 5\nshow\n");
		Assert.Contains("scene: RedRock3", next);
		Assert.Contains("TopInfoLabel: Score: 0/5", next);
		string menu = Career(3, race + "tap GameLogic.OnMenuFromLE\nwait 2\nshow\n");
		Assert.Contains("MainMenu/menu.title.main: MAIN MENU", menu);
		string select = Career(3, race + "tap GameLogic.OnLSFromLE\nwait 2\nshow\n");
		Assert.Contains("CareerMenu/CareerMenuRace4/rank.value: 1st place", select);
		Assert.Contains("Garage/TopLabel: BEETLE", Career(3, race + "tap GameLogic.OnShowGarageDirectLE\nwait 2\nshow\n"));
		Assert.Contains("storeItem_coinpack1/amount.value: 5000 COINS", Career(3, race + "tap GameLogic.OnShop\nwait 2\nshow\n"));
	}

	[Fact]
	public void InRacePurchasesNeedTheNetworkAndChangeNothingOffline()
	{
		string prefs = Prefs(3);
		// Neither ShowADS nor ComboPurchased is in the seeded prefs, so both saved values come
		// from this run.
		string output = Career(3, "wait 1\ntap GameLogic.OnComboPurchase\ntap GameLogic.OnRemoveAdsPurchase\n", prefs);
		Assert.Equal(2, Count(output, "alert: No Internet connection"));
		Assert.DoesNotContain("billing: purchase", output);
		JsonElement saved = Saved(prefs);
		Assert.Equal(1, saved.GetProperty("ShowADS").GetInt32());
		Assert.Equal(0, saved.GetProperty("ComboPurchased").GetInt32());
	}
}
