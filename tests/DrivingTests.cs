/*
 * Checks car physics, controls and cameras by driving free rides and one career race through
 * Host.Run and reading what each show prints. Cars parses every "car: 0:" line into speed, gear,
 * steer and position, and Cameras parses every "camera: at" line. Both keep output order, so index
 * n follows the nth show. The car drives along +Z, so progress is a rise in Z and a right turn is
 * a rise in X.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DrivingTests
{
	class Car
	{
		public float Kmh, Steer, X, Y, Z;
		public int Gear;
	}

	static Car[] Cars(string output)
	{
		return Regex.Matches(output, @"car: 0: (\S+) km/h, gear (\d+), rpm \S+, steer (\S+), at (\S+) (\S+) (\S+)").Select(m => new Car
		{
			Kmh = F(m.Groups[1].Value),
			Gear = int.Parse(m.Groups[2].Value),
			Steer = F(m.Groups[3].Value),
			X = F(m.Groups[4].Value),
			Y = F(m.Groups[5].Value),
			Z = F(m.Groups[6].Value),
		}).ToArray();
	}

	static float[][] Cameras(string output)
	{
		return Regex.Matches(output, @"camera: at (\S+) (\S+) (\S+)").Select(m => new[] { F(m.Groups[1].Value), F(m.Groups[2].Value), F(m.Groups[3].Value) }).ToArray();
	}

	const string ToRace = "tap IntroSceneScript.GotoMenuScene\nframes 5\nwait 0.5\ntap MenuLogic.OnShowMenu CareerMenu\ntap CareerRaceButton.StartRace\ntap MenuLogic.OnStartGame\nwait 1\n"
		+ "tap Loading.OnNextClicked\ntap Loading.IntroPopupLetsRace\ntap Loading.OnHowToPlayOk\nwait 1\n";

	/// <summary>
	/// Invariant culture parses "12.5" the same on machines whose locale uses a decimal comma.
	/// </summary>
	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>A free ride on GreenFields (the player's car alone, no end), shown once the countdown has passed GO, then the commands; with no exception.</summary>
	static string FreeRide(string commands, string prefs = null)
	{
		// Five seconds let the countdown end, which the first test checks by finding no
		// CountDownLabel.
		string output = Host.Run("tap IntroSceneScript.GotoMenuScene\nframes 5\nwait 0.5\ntap MenuLogic.OnShowMenu FreeDriveMenu\ntap RALVENIXQuickRaceSelection.OnGameModeFreeRide GreenFields\n"
			+ "tap MenuLogic.OnStartGame\nwait 5\nshow\n" + commands, prefs, log: true);
		Assert.DoesNotContain("exception:", output);
		return output;
	}

	static bool Level(Car car)
	{
		// A height between 0.8 and 1.2 counts as level on the wheels: 1.05 passes, 1.5 does not.
		return car.Y > 0.8f && car.Y < 1.2f;
	}

	[Fact]
	public void TouchControlsDriveSteerBrakeAndShiftOnTheSuspension()
	{
		string output = FreeRide("tap InputManager.OnGas\nwait 4\nshow\ntap InputManager.OnRight\nwait 1\nshow\nshow FLPhysics\nshow FRPhysics\n"
			+ "tap InputManager.OnRightRelease\ntap InputManager.OnGasRelease\ntap InputManager.OnBreak\nwait 2\nshow\nwait 3\nshow");
		// Shows: [0] at rest, [1] after 4 s of gas, [2] after 1 s of full right, [3] after 2 s of
		// brake, [4] 3 s later.
		Car[] cars = Cars(output);
		Assert.DoesNotContain("CountDownLabel", output);
		Assert.Equal(5, cars.Length);
		Assert.True(cars[0].Kmh < 2 && cars[0].Gear == 1 && Level(cars[0]), output);
		Assert.True(cars[1].Kmh > 40 && cars[1].Gear >= 3 && cars[1].Z > cars[0].Z + 20 && Level(cars[1]), output);
		Assert.True(cars[2].Steer == 1f && cars[2].X > cars[1].X + 1, output);
		// Taking the FL then FR dumps as the two angles, the right front wheel must turn over 5
		// more than the left in a right turn.
		float[] angles = Regex.Matches(output, @"steeringAngle: (\S+)").Select(m => F(m.Groups[1].Value)).ToArray();
		Assert.True(angles[1] > angles[0] + 5, output);
		Assert.True(cars[3].Kmh < cars[2].Kmh && cars[3].Steer == 0f, output);
		Assert.Equal(0, cars[4].Gear);

		// 20 frames of hard braking from speed must lock the rear left wheel: no spin, longslip 1.
		string locked = FreeRide("tap InputManager.OnGas\nwait 4\ntap InputManager.OnGasRelease\ntap InputManager.OnBreak\nframes 20\nshow RLPhysics");
		Assert.Contains("WheelPhysics.angularVelocity: 0\n", locked);
		Assert.Contains("WheelPhysics.longslip: 1\n", locked);
	}

	[Fact]
	public void KeyboardSchemeGivesThrottleAndFullLockSteeringAndTiltAndWheelSchemesSteerByTheDevice()
	{
		string prefs = Host.NewPrefs();
		// InputType 4 is keyboard; the loop below rewrites the file with 2 (tilt) and 1 (wheel)
		// before its runs.
		File.WriteAllText(prefs, "{\"InputType\":4}");
		string output = FreeRide("hold UpArrow\nwait 3\nshow\nhold LeftArrow\nwait 1\nshow\nrelease LeftArrow\nrelease UpArrow\nhold DownArrow\nwait 1\nshow\nwait 5\nshow\nshow FLPhysics", prefs);
		Car[] cars = Cars(output);
		Assert.True(cars[1].Kmh > 30 && cars[1].Steer == 0f, output);
		Assert.True(cars[2].Steer == -1f && cars[2].X < cars[1].X - 1, output);
		Assert.True(cars[3].Kmh < cars[2].Kmh, output);
		// Held down past a stop, the car must move on in gear 0 at over 10 km/h with no brake on
		// the front left wheel.
		Assert.True(cars[4].Gear == 0 && cars[4].Kmh > 10, output);
		Assert.Contains("WheelPhysics.brake: 0\n", output);
		foreach ((int scheme, string turn, string straighten) in new[] { (2, "tilt 0.5", "tilt 0"), (1, "press Wheel 0 100\ndrag 100 0", "lift") })
		{
			File.WriteAllText(prefs, "{\"InputType\":" + scheme + "}");
			output = FreeRide("tap InputManager.OnGas\nwait 2\nshow\n" + turn + "\nwait 1\nshow\n" + straighten + "\nwait 1\nshow", prefs);
			cars = Cars(output);
			// Tilt 0.5 and the Wheel drag must each steer over 0.3 right, and releasing them must
			// bring steer back to exactly 0.
			Assert.True(cars[2].Steer > 0.3f && cars[2].X > cars[1].X + 1, output);
			Assert.Equal(0f, cars[3].Steer);
		}
	}

	[Fact]
	public void AutoGasDrivesWithoutTheGasButtonAndOpposedSteerCancels()
	{
		string output = FreeRide("tap InputManager.OnClickAuto\ntap InputManager.OnLeft\ntap InputManager.OnRight\nwait 3\nshow\ntap InputManager.OnRightRelease\nwait 1\nshow\ntap InputManager.OnLeftRelease\ntap InputManager.OnClickAuto\nwait 2\nshow");
		Car[] cars = Cars(output);
		// Left and right held together cancel to 0 while auto gas drives; releasing right leaves
		// -1, and turning auto gas off must cost 10 km/h in 2 s.
		Assert.True(cars[1].Kmh > 30 && cars[1].Steer == 0f && cars[1].Gear >= 2, output);
		Assert.Equal(-1f, cars[2].Steer);
		Assert.True(cars[3].Kmh < cars[2].Kmh - 10, output);
	}

	[Fact]
	public void CameraFollowsInChaseHoodAndRoofViews()
	{
		string output = FreeRide("tap InputManager.OnGas\nwait 3\nshow\ntap GameLogic.OnCameraChange\nshow\ntap GameLogic.OnCameraChange\nshow\ntap GameLogic.OnCameraChange\nwait 2\nshow");
		// Skip(1) drops the show before driving, so [0] is the default view and each later index
		// is one camera change further.
		Car[] cars = Cars(output).Skip(1).ToArray();
		float[][] cams = Cameras(output).Skip(1).ToArray();
		// A camera Z below the car's is behind it: views 0 and 2 sit behind, and view 1 sits
		// ahead, between 1 and 2 above.
		Assert.True(cams[0][2] < cars[0].Z - 2 && cams[0][1] > cars[0].Y + 1.5f, output);
		Assert.True(cams[1][2] > cars[1].Z && cams[1][1] > cars[1].Y + 1f && cams[1][1] < cars[1].Y + 2f, output);
		Assert.True(cams[2][2] < cars[2].Z && cams[2][1] > cars[2].Y + 2.2f, output);
		Assert.True(cams[3][2] < cars[3].Z - 2 && cars[3].Z > cars[0].Z + 20, output);
	}

	[Fact]
	public void InARaceAIFollowTheTrackCatchUpLiftsTheTrailersAndRescueSetsThePlayerBackOnTheLine()
	{
		string output = Host.Run(ToRace + "show\ntap InputManager.OnGas\nwait 17\nshow\ntap InputManager.OnRight\nwait 1\ntap InputManager.OnRightRelease\nshow\ntap InputManager.OnRescue\nframes 2\nshow");
		// Pieces: [0] race start, [1] after 17 s of gas, [2] after a 1 s right turn, [3] two
		// frames after rescue.
		string[] shows = output.Split("scene: GreenFields").Skip(1).ToArray();
		Match[][] cars = shows.Select(s => Regex.Matches(s, @"car: (\d): ([-\d.]+) km/h.*? at ([-\d.]+) ([-\d.]+) ([-\d.]+)(, level ([-\d.]+))?").ToArray()).ToArray();
		for (int i = 0; i < 3; i++)
		{
			Assert.True(F(cars[1][i].Groups[5].Value) > F(cars[0][i].Groups[5].Value) + 30, output);
			Assert.True(Math.Abs(F(cars[1][i].Groups[3].Value)) < 3, output);
		}
		// Each of the first three lines here needs a level, or F fails on the empty group; the car
		// furthest back must hold the highest level, above 0.
		float[] levels = cars[1].Take(3).Select(m => F(m.Groups[7].Value)).ToArray();
		float[] zs = cars[1].Take(3).Select(m => F(m.Groups[5].Value)).ToArray();
		Assert.True(levels.Max() > 0 && levels[Array.IndexOf(zs, zs.Min())] == levels.Max(), output);
		Assert.Contains("text: GameLogic/SpeedPanel/Speed: 4", shows[1]);
		Match before = cars[2][3], after = cars[3][3];
		Assert.True(F(before.Groups[3].Value) > 3 && Math.Abs(F(after.Groups[3].Value)) < 2 && F(after.Groups[2].Value) < 3, output);
		// Precision 0 compares Z rounded to whole units, so rescue only moves the car sideways:
		// 152.3 and 151.8 both round to 152.
		Assert.Equal(F(before.Groups[5].Value), F(after.Groups[5].Value), 0);
	}
}
