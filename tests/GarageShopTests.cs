/*
 * Covers the garage, shop and options menus and what they save, seeding each prefs file from a
 * dictionary and reading it back with Saved. All tests but the last run the game out of process
 * through Host.Run. The last calls Program.Run twice in this process with Console redirected, so
 * it can set the static flags for network reach and paid billing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Prime31;
using Xunit;

public class GarageShopTests
{
	const string ToMenu = "tap IntroSceneScript.GotoMenuScene\nframes 20\n";
	const string ToGarage = ToMenu + "tap MenuLogic.OnShowMenu Garage\nframes 5\n";

	/// <summary>
	/// JsonSerializer keeps ints as JSON numbers and strings as JSON strings, e.g. "Coins":4000 but
	/// "careerRewards":"3,2".
	/// </summary>
	static string Prefs(Dictionary<string, object> values)
	{
		string prefs = Host.NewPrefs();
		File.WriteAllText(prefs, JsonSerializer.Serialize(values));
		return prefs;
	}

	/// <summary>
	/// GetProperty on the result throws if the run never wrote that key.
	/// </summary>
	static JsonElement Saved(string prefs)
	{
		return JsonDocument.Parse(File.ReadAllText(prefs)).RootElement;
	}

	[Fact]
	public void GarageBrowsesBuysWithCoinsOrSendsToShopAndPaints()
	{
		string prefs = Prefs(new Dictionary<string, object> { ["Coins"] = 4000 });
		// Shows 1 to 5: owned BEETLE; CUSTOM BEETLE locked at 5000; the no-coins dialog on buying
		// with 4000; the shop opened by its OK, with the offline alert; the garage after free
		// coins, the purchase, a paint job and the answered real-money alert.
		string output = Host.Run(ToGarage + "show\ntap Garage.OnChangeCar 1\nframes 5\nshow\ntap Garage.OnBuyCar\nshow\ntap Dialog.OnOK\nshow\n"
			+ "tap Shop.GetFreeCoins\ntap MenuLogic.OnBackMenu\ntap Garage.OnBuyCar\ntap Garage.OnBuyPaintJob 1\ntap Garage.OnChangePaint 1\ntap Garage.BuyCarWithRealMoney\nanswer OK\nshow", prefs);
		string[] shows = output.Split("scene: ");
		Assert.Contains("Garage/TopLabel: BEETLE", shows[1]);
		Assert.DoesNotContain("Unlock/garage.unlock", shows[1]);
		Assert.Contains("Garage/TopLabel: CUSTOM BEETLE", shows[2]);
		Assert.Contains("Garage/LockText: 5000", shows[2]);
		Assert.Contains("Garage/Unlock/garage.unlock: UNLOCK", shows[2]);
		Assert.Contains("OOPS, YOU DO NOT HAVE ENOUGH COINS TO UNLOCK THIS CAR.", shows[3]);
		Assert.Contains("storeItem_coinpack1/amount.value: 5000 COINS", shows[4]);
		Assert.Contains("alert: No Internet connection", shows[4]);
		Assert.Contains("coins: 500", shows[5]);
		Assert.DoesNotContain("Unlock/garage.unlock", shows[5]);
		JsonElement saved = Saved(prefs);
		Assert.Equal(500, saved.GetProperty("Coins").GetInt32());
		// Paint job 1 is saved as paint_thumb02 and as 1 in the second of six lastPainted slots,
		// the one for CUSTOM BEETLE.
		Assert.Contains("Vehicles/Custom Beetle,Vehicles/Custom Beetle/paint_thumb02", saved.GetProperty("unlockedContent").GetString());
		Assert.Equal("0,1,0,0,0,0", saved.GetProperty("lastPainted").GetString());
	}

	[Fact]
	public void ShopShowsStorePricesInStoreOrderAndBuysNothingOffline()
	{
		string prefs = Prefs(new Dictionary<string, object> { ["StoreOrderJSON"] = "{\"combo\": 1, \"coinpack1\": 2}" });
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu Shop\nshow\ntap Shop.OnBuyPack 0\nanswer OK\ntap Shop.OnBuyRemoveAds\nanswer OK\ntap Shop.OnBuyCombo\nanswer OK\nshow", prefs);
		Assert.Contains("Shop/storeItemsPanel/storeItem_coinpack1/price.value: USD $0.99", output);
		Assert.Contains("Shop/storeItemsPanel/storeItem_combo/price.value: USD $9.99", output);
		Assert.Contains("text: storeItem_removeads/price.value: USD $0.99", output);
		Assert.Contains("text: storeItem_coinpack3/amount.value: 75000 COINS", output);
		// n alerts split the text into n + 1 pieces, so each of the three buys hit the offline
		// alert.
		Assert.Equal(3, output.Split("alert: No Internet connection").Length - 1);
		// Piece 2 follows the buys, which granted no coins.
		Assert.Contains("coins: 0", output.Split("scene: ")[2]);
	}

	[Fact]
	public void OptionsChangeTheProfileAndSaveIt()
	{
		// BrakeOnSteer starts at 0 and FlipControls at 1, so the same true argument is expected to
		// flip them to 1 and 0.
		string prefs = Prefs(new Dictionary<string, object> { ["BrakeOnSteer"] = 0, ["FlipControls"] = 1 });
		string toOptions = ToMenu + "tap MenuLogic.OnShowMenu Options\n";
		// Pressing the SFX control at -20 saves volume 0.3; Tilt saves InputType 2 and AutoGas
		// saves auto_1 1.
		string first = Host.Run(toOptions + "press SFX -20 0\nlift\ntap Options.Tilt\ntap Options.AutoGas\ntap Options.OnKMH\ntap Options.OnBrakeAssist true\ntap Options.OnFlipControls true\ntap Options.OnBack\nshow", prefs);
		Assert.Contains("Options/Tilt/1/options.tilt: TILT", first);
		Assert.Contains("Options/options.kmh: KM/H", first);
		JsonElement saved = Saved(prefs);
		Assert.Equal(0.3f, saved.GetProperty("SFXVolume").GetSingle());
		Assert.Equal(2, saved.GetProperty("InputType").GetInt32());
		Assert.Equal(1, saved.GetProperty("auto_1").GetInt32());
		Assert.Equal(0, saved.GetProperty("MetricSystem").GetInt32());
		Assert.Equal(1, saved.GetProperty("BrakeOnSteer").GetInt32());
		Assert.Equal(0, saved.GetProperty("FlipControls").GetInt32());

		// Reset after both flips must restore SFX 0.8, arrows (InputType 0), manual gas,
		// MetricSystem 1 and both toggles on.
		string second = Host.Run(toOptions + "tap Options.ManualGas\ntap Options.OnBrakeAssist true\ntap Options.OnFlipControls true\ntap Options.OnReset\nshow", prefs);
		Assert.Contains("Options/Arrows/1/options.arrows: ARROWS", second);
		Assert.DoesNotContain("options.tilt: TILT", second);
		saved = Saved(prefs);
		Assert.Equal(0.8f, saved.GetProperty("SFXVolume").GetSingle());
		Assert.Equal(0, saved.GetProperty("InputType").GetInt32());
		Assert.Equal(0, saved.GetProperty("auto_1").GetInt32());
		Assert.Equal(1, saved.GetProperty("MetricSystem").GetInt32());
		Assert.Equal(1, saved.GetProperty("BrakeOnSteer").GetInt32());
		Assert.Equal(1, saved.GetProperty("FlipControls").GetInt32());
	}

	[Fact]
	public void ProfileKeepsCoinsUnlocksStarsAndSettingsAcrossRuns()
	{
		// The runs share the file: the first buys CUSTOM BEETLE for 5000 of 6000 coins and picks
		// the wheel and the speed unit, so the second must open with 1000 coins and those choices.
		string prefs = Prefs(new Dictionary<string, object> { ["Coins"] = 6000, ["careerRewards"] = "3,2", ["QR_BL_STARS"] = "3,1,0,0,0,0,0,0" });
		Host.Run(ToGarage + "tap Garage.OnChangeCar 1\nframes 5\ntap Garage.OnBuyCar\ntap Garage.OnBack\ntap MenuLogic.OnShowMenu Options\ntap Options.Wheel\ntap Options.OnKMH\ntap Options.OnBack", prefs);
		string second = Host.Run(ToGarage + "show\ntap MenuLogic.OnShowMenu Options\nshow", prefs);
		string[] shows = second.Split("scene: ");
		Assert.Contains("coins: 1000", shows[1]);
		Assert.Contains("Garage/TopLabel: CUSTOM BEETLE", shows[1]);
		Assert.DoesNotContain("Unlock/garage.unlock", shows[1]);
		Assert.Contains("Options/Wheel/1/options.wheel: WHEEL", shows[2]);
		Assert.Contains("Options/options.kmh: KM/H", shows[2]);
		JsonElement saved = Saved(prefs);
		// Keys neither run touches must be written back unchanged.
		Assert.Equal("3,2", saved.GetProperty("careerRewards").GetString());
		Assert.Equal("3,1,0,0,0,0,0,0", saved.GetProperty("QR_BL_STARS").GetString());
	}

	[Fact]
	public void GarageWrapsAroundTheCarsAndRefusesAPaintWithoutCoins()
	{
		string prefs = Prefs(new Dictionary<string, object> { ["Coins"] = 900 });
		// Left from the first car wraps to MONSTER TRUCK at 30000, and right from it wraps back to
		// BEETLE; the paint job tapped with 900 coins must save nothing.
		string output = Host.Run(ToGarage + "tap Garage.OnChangeCar -1\nframes 5\ntap Garage.OnBuyPaintJob 1\ntap Garage.OnChangePaint 1\nshow\ntap Garage.OnChangeCar 1\nframes 5\nshow", prefs);
		string[] shows = output.Split("scene: ");
		Assert.Contains("Garage/TopLabel: MONSTER TRUCK", shows[1]);
		Assert.Contains("Garage/LockText: 30000", shows[1]);
		Assert.Contains("coins: 900", shows[1]);
		Assert.Contains("Garage/TopLabel: BEETLE", shows[2]);
		Assert.DoesNotContain("paint_thumb02", Saved(prefs).GetProperty("unlockedContent").GetString());
		Assert.Equal("0,0,0,0,0,0", Saved(prefs).GetProperty("lastPainted").GetString());
	}

	[Fact]
	public void ShopMarksOwnedProductsPurchased()
	{
		string prefs = Prefs(new Dictionary<string, object> { ["ComboPurchased"] = 1 });
		string output = Host.Run(ToMenu + "tap MenuLogic.OnShowMenu Shop\nshow", prefs);
		// ComboPurchased alone must mark ad removal purchased too, while coin packs keep their
		// price.
		Assert.Contains("storeItem_removeads/price.value: Purchased", output);
		Assert.Contains("storeItem_combo/price.value: Purchased", output);
		Assert.Contains("storeItem_coinpack2/price.value: USD $2.99", output);
	}

	/// <summary>The one in-process test: billing set to paid among the tests only.</summary>
	[Fact]
	public void PaidBillingGrantsAndSavesCoinsCarsNoAdsAndCombo()
	{
		string prefs = Host.NewPrefs();
		// Both in-process runs read and write this prefs file through the variable.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		TextWriter console = Console.Out;
		StringWriter unpaid = new StringWriter(), paid = new StringWriter();
		try
		{
			// With the network reachable, the unpaid buy reaches billing and fails with Purchase
			// error, not the offline alert.
			UnityEngine.Application.ReachableForTests = true;
			Console.SetOut(unpaid);
			Program.Run(new StringReader(ToMenu + "tap MenuLogic.OnShowMenu Shop\ntap Shop.OnBuyPack 0\nanswer OK\nshow\ntap MenuLogic.OnBackMenu"));
			GoogleIAB.PaidForTests = true;
			Console.SetOut(paid);
			Program.Run(new StringReader(ToGarage + "tap Garage.OnChangeCar 1\nframes 5\ntap Garage.BuyCarWithRealMoney\nshow\n"
				+ "tap MenuLogic.OnShowMenu Shop\ntap Shop.OnBuyPack 0\ntap Shop.OnBuyRemoveAds\nshow\ntap Shop.OnBuyCombo\nshow"));
		}
		finally
		{
			// Console and both static flags are put back even if a run throws, so nothing later in
			// this process sees them set.
			Console.SetOut(console);
			GoogleIAB.PaidForTests = false;
			UnityEngine.Application.ReachableForTests = false;
		}
		// No engine error may be logged in either run.
		Assert.Empty(UnityEngine.Engine.Errors);
		Assert.Contains("alert: Purchase error", unpaid.ToString());
		Assert.Contains("coins: 0", unpaid.ToString());
		string[] shows = paid.ToString().Split("scene: ");
		Assert.Contains("Garage/TopLabel: CUSTOM BEETLE", shows[1]);
		Assert.DoesNotContain("Unlock/garage.unlock", shows[1]);
		// Pack 0 gives 5000 coins; ad removal shows Purchased at once, while combo keeps its price
		// until it is bought in piece 3.
		Assert.Contains("coins: 5000", shows[2]);
		Assert.Contains("storeItem_removeads/price.value: Purchased", shows[2]);
		Assert.Contains("storeItem_combo/price.value: USD $9.99", shows[2]);
		Assert.Contains("storeItem_combo/price.value: Purchased", shows[3]);
		JsonElement saved = Saved(prefs);
		Assert.Equal(5000, saved.GetProperty("Coins").GetInt32());
		Assert.Equal(0, saved.GetProperty("ShowADS").GetInt32());
		Assert.Equal(1, saved.GetProperty("ComboPurchased").GetInt32());
		// The combo is expected to unlock all six cars, including ones never bought here.
		foreach (string car in new[] { "Beetle 1", "Custom Beetle", "Pickup", "Custom Pickup", "Buggy", "Monster Truck" })
			Assert.Contains("Vehicles/" + car, saved.GetProperty("unlockedContent").GetString());
	}
}
