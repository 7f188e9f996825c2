/*
 * Starts the built example as a child dotnet process, writes a command script to its standard
 * input and returns its standard output, with standard error appended when log is set. Each run
 * gets a new prefs path through PLAYERPREFS_FILE unless the caller passes one, which is how tests
 * carry saved state from one run into the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the example as a player would: typed commands in, what it prints out.</summary>
public static class Host
{
	public static string NewPrefs()
	{
		// Only a path is built and no file is created; a missing file stands for a fresh player.
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	}

	/// <summary>With log, the debug output (standard error) follows the output; env adds environment settings.</summary>
	public static string Run(string commands, string prefs = null, bool log = false, Dictionary<string, string> env = null)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.Environment["PLAYERPREFS_FILE"] = prefs ?? NewPrefs();
		foreach (KeyValuePair<string, string> e in env ?? new Dictionary<string, string>())
			start.Environment[e.Key] = e.Value;
		System.Text.StringBuilder errors = new System.Text.StringBuilder();
		using (Process p = Process.Start(start))
		{
			p.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
			p.BeginErrorReadLine();
			// Carriage returns are stripped and a newline is added so the last command is a
			// complete line. Closing input right after marks the end of the script.
			p.StandardInput.Write(commands.Replace("\r", "") + "\n");
			p.StandardInput.Flush();
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			if (!p.WaitForExit(120000))
				p.Kill();
			p.WaitForExit();
			if (log)
				lock (errors)
					return output + errors;
			return output;
		}
	}
}
