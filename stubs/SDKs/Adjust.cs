// Stand-in for the Adjust Unity SDK (Adjust.trackEvent): it records and prints the events tracked.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Adjust
{
	/// <summary>What was tracked, one line a call: "trackEvent", the token, then its parameters as k=v,k=v.</summary>
	public static readonly List<string> events = new List<string>();

	public static void trackEvent(string eventToken, Dictionary<string, string> parameters)
	{
		string line = "trackEvent " + eventToken + (parameters == null ? "" : " " + string.Join(",", parameters.Select(kv => kv.Key + "=" + kv.Value)));
		events.Add(line);
		Debug.Log("Adjust: " + line);
	}
}
