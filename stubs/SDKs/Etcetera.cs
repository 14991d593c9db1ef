// Stand-in for prime31's Etcetera plugin for Android (alerts and the review request): it records what was asked and prints the alert; no review prompt is shown.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>What the game asked, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> requests = new List<string>();

	public static void showAlert(string title, string message, string positiveButton)
	{
		requests.Add("showAlert " + title + " " + message + " " + positiveButton);
		Debug.Log("Alert: " + title + ": " + message + " [" + positiveButton + "]");
	}

	/// <summary>The plugin's rate-this-app request: it would prompt after that many launches and hours. Nobody answers here.</summary>
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, string title, string message, bool isAmazonAppStore)
	{
		requests.Add("askForReview " + launchesUntilPrompt + " " + hoursUntilFirstPrompt + " " + title + " " + isAmazonAppStore);
	}
}
