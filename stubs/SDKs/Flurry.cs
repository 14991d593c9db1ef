// Stand-in for prime31's Flurry plugin for Android (FlurryAndroid): it records the events logged.
using System.Collections.Generic;
using System.Linq;

public static class FlurryAndroid
{
	/// <summary>What was logged, one line a call: the member's name, the event, then "timed" or its parameters as k=v,k=v.</summary>
	public static readonly List<string> events = new List<string>();

	public static void onStartSession(string apiKey, bool option1, bool option2) { events.Add("onStartSession " + apiKey); }

	public static void logEvent(string eventName) { events.Add("logEvent " + eventName); }

	public static void logEvent(string eventName, bool isTimed) { events.Add("logEvent " + eventName + (isTimed ? " timed" : "")); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		events.Add("logEvent " + eventName + (parameters == null ? "" : " " + string.Join(",", parameters.Select(kv => kv.Key + "=" + kv.Value))));
	}

	public static void endTimedEvent(string eventName) { events.Add("endTimedEvent " + eventName); }
}
