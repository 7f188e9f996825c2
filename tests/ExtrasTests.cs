/*
 * Exercises the game's extras through Host.Run: push registration against a local listener
 * standing in for the push server, ad banners with and without ad removal, the debug menu and
 * track selector, small scene scripts, paging with screen capture, and the UI Extensions menus.
 * Ext prefixes those classes' namespace in tap commands.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class ExtrasTests
{
	const string Ext = "UnityEngine.UI.Extensions.";

	/// <summary>
	/// Escaping stops the "(" in "Cloud(Clone)" from opening a regex group.
	/// </summary>
	static int Count(string text, string part)
	{
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	/// <summary>
	/// Serves one connection: reads until the blank line ending the headers or until the client
	/// closes, replies 200 with the body "ok", and returns what was read.
	/// </summary>
	static async Task<string> ReceiveRequest(TcpListener listener)
	{
		using (TcpClient client = await listener.AcceptTcpClientAsync())
		using (NetworkStream stream = client.GetStream())
		{
			StringBuilder request = new StringBuilder();
			byte[] buffer = new byte[4096];
			// The whole text so far is searched on each pass, since the blank line may be split
			// across reads.
			while (!request.ToString().Contains("\r\n\r\n"))
			{
				int n = await stream.ReadAsync(buffer, 0, buffer.Length);
				if (n == 0)
					break;
				request.Append(Encoding.ASCII.GetString(buffer, 0, n));
			}
			byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
			await stream.WriteAsync(reply, 0, reply.Length);
			return request.ToString();
		}
	}

	[Fact]
	public async Task PushRegistersWithTheConfiguredServerAndOpensANotificationUrlOnce()
	{
		// Port 0 lets the system choose a free port, which is read back below for the url passed
		// as PUSH_SERVER.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		try
		{
			// Accepting starts first so the game can connect while Host.Run runs.
			Task<string> request = ReceiveRequest(listener);
			string server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			string output = Host.Run("notify {\"badge\":1,\"message\":\"New cars\",\"open_url\":\"https://games.example/news\"}\n" +
				"notify {\"badge\":2,\"message\":\"More\",\"open_url\":\"https://games.example/more\"}\nshow", log: true, env: new Dictionary<string, string> { ["PUSH_SERVER"] = server });
			// If the 10 s delay finishes first, no registration arrived.
			Assert.True(await Task.WhenAny(request, Task.Delay(10000)) == request, "no registration request");
			// "ok" is the listener's reply body.
			Assert.Contains("Credentials: ok", output);
			Assert.Matches(@"^GET /android_devices/add\?registration_id=APA91\w+&app_id=122&app_version=1\.1&apns_env=production ", await request);
			// Both notifications carry open_url, yet only the first may be opened.
			Assert.Equal(1, Count(output, "open url:"));
			Assert.Contains("open url: https://games.example/news", output);
		}
		finally
		{
			listener.Stop();
		}
	}

	[Fact]
	public void BannerShowsOnTheMenuHidesOnScreensThatHideItAndNoAdsComeAfterAdsWereRemoved()
	{
		string output = Host.Run("load DebugMenu\nframes 3\nload SceneScripts", log: true);
		// Loading SceneScripts after DebugMenu must not show the banner again.
		Assert.Equal(1, Count(output, "ads: show banner"));

		string prefs = Host.NewPrefs();
		File.WriteAllText(prefs, "{\"GDPR_SHOWN\":1}");
		// Pieces 1 to 3: the main menu, the Garage, and the menu after going back.
		string[] shows = Host.Run("tap IntroSceneScript.GotoMenuScene\nframes 20\nshow\ntap MenuLogic.OnShowMenu Garage\nframes 5\nshow\ntap MenuLogic.OnBackMenu\nshow", prefs).Split("scene: ");
		Assert.Contains("banner: shown", shows[1]);
		Assert.Contains("banner: hidden", shows[2]);
		Assert.Contains("banner: shown", shows[3]);

		// With ShowADS 0 and the combo owned, a whole career race, paused and resumed with Escape
		// and run to its results, must never create or show a banner or mention an interstitial.
		File.WriteAllText(prefs, "{\"GDPR_SHOWN\":1,\"ShowADS\":0,\"ComboPurchased\":1,\"Coins\":5000,\"CareerStageUnlocked\":\"3\",\"INTRODUCED_Collector\":1}");
		output = Host.Run("tap IntroSceneScript.GotoMenuScene\nframes 20\ntap MenuLogic.OnShowMenu Options\ntap MenuLogic.OnShowMenu CareerPanel\ntap Career.OnNext Menu\ntap MenuLogic.OnStartGame\nwait 1\n"
			+ "tap Loading.OnNextClicked\nwait 1\ntap InputManager.OnGas\nwait 4\nkey Escape\nshow\nkey Escape\nwait 25\nshow", prefs, log: true);
		Assert.Contains("ig.pause.title: PAUSED", output);
		Assert.Contains("Results/Row0/Score: 5", output);
		Assert.DoesNotContain("ads: create banner", output);
		Assert.DoesNotContain("banner: shown", output);
		Assert.DoesNotContain("interstitial", output);
	}

	[Fact]
	public void DebugMainMenuBuildsAButtonPerMapAndLoadsItWithTheChosenSettings()
	{
		// Expected: OnMoarPlayer raises the drivers to 5, SwitchControl 4 selects Keyboard and
		// SwitchGameMode 3 selects Race, each marked by its button's active sel child.
		string output = Host.Run("load DebugMenu\ntap DebugMainMenu.OnMoarPlayer\ntap DebugMainMenu.SwitchControl 4\ntap DebugMainMenu.SwitchGameMode 3\nshow\nshow sel\nclick GreenFields\nshow");
		foreach (string map in new[] { "GreenFields/Label: GreenLand", "Hawaii/Label: Sahara Desert", "RedRock3/Label: Taklimakan", "SandDunes/Label: IceLand" })
			Assert.Contains("text: DebugMenu/" + map, output);
		Assert.Contains("text: DebugMenu/Drivers: Drivers: 5", output);
		Assert.Contains("object: DebugMenu/Keyboard/sel active", output);
		Assert.Contains("object: DebugMenu/TouchAll/sel inactive", output);
		Assert.Contains("object: DebugMenu/Race/sel active", output);
		Assert.Contains("object: DebugMenu/Jam/sel inactive", output);
		Assert.Contains("scene: GreenFields", output);
	}

	[Fact]
	public void TrackSelectorButtonsLoadTracksAndShowOneRaceGroupAtATime()
	{
		string output = Host.Run("load DebugMenu\ngui race1False\nshow Grating1\ngui race2False\nshow Grating1\nshow Grating2\ngui Hawaii\nshow", log: true);
		// [\s\S]* spans the lines between, so race1False must leave Grating1 drawn, then
		// race2False must hide it and show Grating2, in this order.
		Assert.Matches(@"Grating1 active[^\n]*\n  MeshRenderer enabled[\s\S]*Grating1 active[^\n]*\n  MeshRenderer disabled[\s\S]*Grating2 active[^\n]*\n  MeshRenderer enabled", output);
		Assert.Contains("scene: Hawaii", output);
	}

	[Fact]
	public void SmallSceneScriptsResizeCountFramesAndKeepTheirClouds()
	{
		string output = Host.Run("load SceneScripts\nwait 7\nshow Smoke\nwait 13\nshow\nshow Smoke\nshow Spectator\nshow Grass\nshow Cloud(Clone)\nshow Backdrop\nshow Strip\nshow Logo\nshow Spinner\nload DebugMenu\nshow Keeper", log: true);
		// Smoke emits nothing at 7 s and 10 per second at 20 s.
		Assert.Matches(@"ParticleSystem.emissionRate: 0\n[\s\S]*ParticleSystem.emissionRate: 10\n", output);
		// -?0.0 accepts a negative zero in the facing.
		Assert.Matches(@"object: Spectator active position \(10.0, 0.0, 0.0\) scale \(1.0, 1.0, 1.0\) facing \(-1.0, 0.0, -?0.0\)", output);
		Assert.Contains("MeshInstance.InstancedMesh: Grass", output);
		Assert.Contains("MeshFilter.sharedMesh: \n", output);
		Assert.Equal(6, Count(output, "object: Cloud(Clone) active"));
		// 1777.8 is 1000 × 16/9, matching the ASPECT_427_240 ratio (427/240 ≈ 1.78) checked below.
		Assert.Contains("object: Backdrop active position (0.0, 0.0, 0.0) scale (1777.8, 1000.0, 1.0)", output);
		Assert.Contains("object: Strip active position (0.0, 0.0, 0.0) scale (1777.8, 1.0, 1.0)", output);
		Assert.Contains("object: Logo active position (0.0, 0.0, 0.0) scale (0.8, 0.8, 0.8)", output);
		Assert.Matches(@"Image.sprite: (Tire|Wheel|Flag)\n", output);
		// 16.7 ms is 1000 / 60.
		Assert.Contains("text: Fps: 16.7ms 60.00FPS", output);
		Assert.Contains("Aspect Ratio: ASPECT_427_240", output);
		Assert.Contains("object: Keeper active", output);
		Assert.DoesNotContain("exception:", output);
	}

	[Fact]
	public void PagesAndCaptureWorkFromTheirButtons()
	{
		// On Windows this path is rooted, so Path.Combine returns it as is; elsewhere it is not,
		// giving one file of that literal name in the current directory. Deleting it first means
		// only this run's key C can create it.
		string capture = Path.Combine(Directory.GetCurrentDirectory(), @"C:\Users\DevUser\Desktop\RenderTexture\1.jpg");
		File.Delete(capture);
		string output = Host.Run("load SceneScripts\nshow prevButton\ntap Paginate.NextPage\nshow\ntap Paginate.NextPage\nshow nextButton\nshow prevButton\ntap " + Ext + "ScrollSnap.NextScreen\nshow P1\nkey C");
		Assert.Contains("text: Pager/Content/Page2/Title: Page2", output);
		Assert.DoesNotContain("Page1/Title", output);
		Assert.Contains("object: Pager/nextButton inactive", output);
		// prevButton is off on the first page and on after a page turn.
		Assert.Matches(@"object: Pager/prevButton inactive[\s\S]*object: Pager/prevButton active", output);
		// NextScreen moves the marker to the second dot.
		Assert.Contains("object: Pager/Dot2/P1 active", output);
		Assert.Contains("object: Pager/Dot1/P1 inactive", output);
		Assert.True(File.Exists(capture));
		File.Delete(capture);
	}

	[Fact]
	public void UIExtensionsExamplesDriveTheirControls()
	{
		string e = "tap " + Ext + "Examples.";
		// The title's 50.00 % is 0.5 formatted with P. Of the three show Options commands
		// (AwesomeMenu open, after its back, after Options' own back), only the first two may
		// print the object.
		string output = Host.Run("load UIExtensions\n" + e + "OptionsMenu.OnMagicButtonPressed\nshow\nshow Options\ntap " + Ext + "AwesomeMenu.OnBackPressed\nshow Options\n" + e + "OptionsMenu.OnBackPressed\nshow Options\n" +
			"click Dot3\nshow Snap\n" + e + "TestAddingPoints.AddNewPoint\nshow Line\n" + e + "TestAddingPoints.ClearPoints\nshow Line\n" +
			e + "UpdateRadialValue.UpdateSliderValue\nshow Radial\n", log: true);
		Assert.Contains("text: AwesomeMenu/Title: This menu is 50.00 % awesome", output);
		Assert.Matches(@"object: Options inactive[\s\S]*object: Options active", output);
		Assert.Equal(2, Count(output, "object: Options "));
		// Clicking Dot3 is expected to give page 2.
		Assert.Contains("HorizontalScrollSnap.CurrentPage: 2", output);
		Assert.Matches(@"UILineRenderer.Points: \[\(3.0, 4.0\)\][\s\S]*UILineRenderer.Points: \[\]", output);
		Assert.Contains("RadialSlider.Value: 0.25", output);
	}
}
