// Stand-in for prime31's Etcetera plugin for Android (EtceteraAndroid.showAlert): it records and prints the alert.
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
}
