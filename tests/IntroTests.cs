/*
 * Runs the example twice on one prefs file, intro to menu and then quitting through Escape, and
 * checks what the second run saved.
 */
using System.IO;
using System.Text.Json;
using Xunit;

public class IntroTests
{
	[Fact]
	public void IntroCountsLaunchesTapsToMenuAndEscapeYesQuits()
	{
		string prefs = Host.NewPrefs();
		string first = Host.Run("show\ntap IntroSceneScript.GotoMenuScene\nshow\nframes 5\nshow", prefs);
		Assert.Contains("scene: IntroScene", first);
		Assert.Contains("LOADING", first);
		Assert.Contains("scene: MenuScene", first);
		string stamp = JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty("FIRST_LAUNCHED_ON").GetString();

		string second = Host.Run("key Escape\nanswer No\nkey Escape\nanswer Yes\nshow", prefs);
		// Splitting on the alert text yields one more piece than there are matches, so 2 means the
		// exit prompt came up for both Escape presses, after No as well as Yes.
		Assert.Equal(2, second.Split("alert: Exit?").Length - 1);
		Assert.Contains("quit", second);
		Assert.DoesNotContain("scene:", second);
		JsonElement saved = JsonDocument.Parse(File.ReadAllText(prefs)).RootElement;
		Assert.Equal(stamp, saved.GetProperty("FIRST_LAUNCHED_ON").GetString());
		Assert.Equal(2, saved.GetProperty("RALVENIX_LAUNCH_COUNT").GetInt32());
		Assert.Equal(2, saved.GetProperty("RALVENIX_SESSION_COUNT").GetInt32());
	}
}
