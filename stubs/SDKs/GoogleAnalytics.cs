// Stand-in for the Google Analytics plugins (GoogleAnalyticsV3, and the older Google.analytics): they record and print the hits.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	/// <summary>The hits sent, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> events = new List<string>();

	static GoogleAnalyticsV3 instance;

	void Awake() { instance = this; }

	public static GoogleAnalyticsV3 getInstance() { return instance; }

	static void Record(string line)
	{
		events.Add(line);
		Debug.Log("Google Analytics: " + line);
	}

	public void StartSession() { Record("StartSession"); }

	public void LogEvent(string category, string action, string label, long value)
	{
		Record("LogEvent " + category + " " + action + " " + label + " " + value);
	}

	public void LogScreen(string title) { Record("LogScreen " + title); }
}

namespace Google
{
	public static class analytics
	{
		/// <summary>The hits sent, one line a call: the member's name, then its arguments.</summary>
		public static readonly List<string> events = new List<string>();

		public static void logEvent(string page, string category, string action, string label, int value)
		{
			string line = "logEvent " + page + " " + category + " " + action + " " + label + " " + value;
			events.Add(line);
			Debug.Log("Google Analytics: " + line);
		}
	}
}
