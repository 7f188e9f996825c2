// Stand-in for the PlayerPrefsX script package: arrays and bools kept in PlayerPrefs as text.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool SetBool(string name, bool value)
	{
		PlayerPrefs.SetInt(name, value ? 1 : 0);
		return true;
	}

	public static bool GetBool(string name, bool defaultValue = false)
	{
		return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue;
	}

	/// <summary>
	/// Here the array is stored as comma-joined text, whereas PlayerPrefsX stores arrays as
	/// Base64-encoded bytes, so values saved by one can't be read by the other.
	/// </summary>
	public static bool SetIntArray(string key, int[] values)
	{
		PlayerPrefs.SetString(key, string.Join(",", values));
		return true;
	}

	public static int[] GetIntArray(string key)
	{
		return Split(key).Select(int.Parse).ToArray();
	}

	public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		return PlayerPrefs.HasKey(key) ? GetIntArray(key) : Enumerable.Repeat(defaultValue, defaultSize).ToArray();
	}

	public static int[] GetIntArray(string key, int[] defaultValue, int defaultSize)
	{
		return PlayerPrefs.HasKey(key) ? GetIntArray(key) : defaultValue.Take(defaultSize).ToArray();
	}

	public static bool SetFloatArray(string key, float[] values)
	{
		PlayerPrefs.SetString(key, string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
		return true;
	}

	public static float[] GetFloatArray(string key)
	{
		return Split(key).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
	}

	public static float[] GetFloatArray(string key, float[] defaultValue, int defaultSize)
	{
		return PlayerPrefs.HasKey(key) ? GetFloatArray(key) : defaultValue.Take(defaultSize).ToArray();
	}

	public static bool SetStringArray(string key, string[] values)
	{
		PlayerPrefs.SetString(key, string.Join("\n", values.Select(v => Uri.EscapeDataString(v ?? ""))));
		return true;
	}

	public static string[] GetStringArray(string key)
	{
		string s = PlayerPrefs.GetString(key);
		return s.Length == 0 ? new string[0] : s.Split('\n').Select(Uri.UnescapeDataString).ToArray();
	}

	public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
	{
		return PlayerPrefs.HasKey(key) ? GetStringArray(key) : Enumerable.Repeat(defaultValue, defaultSize).ToArray();
	}

	static string[] Split(string key)
	{
		string s = PlayerPrefs.GetString(key);
		return s.Length == 0 ? new string[0] : s.Split(',');
	}
}
