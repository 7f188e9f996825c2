// Stand-in for the publisher's analytics service: each event is recorded and printed, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class RALVENIXAnalyticsHelper
{
	public static readonly List<string> Events = new List<string>();

	public static void LogEvent(string category, string action = null, object label = null, long value = 0)
	{
		string e = category + (action != null ? " / " + action : "") + (label != null ? " / " + label : "") + (value != 0 ? " / " + value : "");
		Events.Add(e);
		Debug.Log("analytics: " + e);
	}
}
