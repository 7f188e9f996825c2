// Stand-in for Prime31's P31Prefs (cloud-synced preferences): kept in PlayerPrefs on this machine.
using UnityEngine;

namespace Prime31
{
	public static class P31Prefs
	{
		public static int getInt(string key, int defaultValue = 0)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void setInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static float getFloat(string key, float defaultValue = 0f)
		{
			return PlayerPrefs.GetFloat(key, defaultValue);
		}

		public static void setFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static string getString(string key, string defaultValue = "")
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}

		public static void setString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static bool synchronize()
		{
			// This stub always reports success because it only writes PlayerPrefs to disk, and no
			// cloud sync is attempted.
			PlayerPrefs.Save();
			return true;
		}
	}
}
