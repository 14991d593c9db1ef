// Stand-in for prime31's Flurry plugin for Android (FlurryAndroid): it records and prints the events logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
	/// <summary>What was logged, one line a call: the member's name, the event, then "timed" or its parameters as k=v,k=v.</summary>
	public static readonly List<string> events = new List<string>();

	static void Record(string line)
	{
		events.Add(line);
		Debug.Log("Flurry: " + line);
	}

	public static void onStartSession(string apiKey, bool option1, bool option2) { Record("onStartSession " + apiKey); }

	public static void logEvent(string eventName) { Record("logEvent " + eventName); }

	public static void logEvent(string eventName, bool isTimed) { Record("logEvent " + eventName + (isTimed ? " timed" : "")); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Record("logEvent " + eventName + (parameters == null ? "" : " " + string.Join(",", parameters.Select(kv => kv.Key + "=" + kv.Value))));
	}

	public static void endTimedEvent(string eventName) { Record("endTimedEvent " + eventName); }
}
