// Stand-in for the publisher's analytics service: each event is printed, nothing is sent.
using UnityEngine;

public static class RALVENIXAnalyticsHelper
{
	public static void LogEvent(string category, string action = null, object label = null, long value = 0)
	{
		string e = category + (action != null ? " / " + action : "") + (label != null ? " / " + label : "") + (value != 0 ? " / " + value : "");
		Debug.Log("analytics: " + e);
	}
}
