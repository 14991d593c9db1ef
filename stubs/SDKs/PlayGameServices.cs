// Stand-in for prime31's Google Play Game Services plugin (PlayGameServices, GPGManager, GPGPlayerInfo): no one signs in unless a test says so.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlayGameServices
{
	/// <summary>What the game asked, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> requests = new List<string>();

	internal static GPGPlayerInfo localPlayer; // null while no one is signed in

	public static void attemptSilentAuthentication() { requests.Add("attemptSilentAuthentication"); }

	public static void authenticate()
	{
		requests.Add("authenticate");
		Debug.Log("Google Play Games: sign-in asked");
	}

	public static bool isSignedIn() { return localPlayer != null; }

	/// <summary>The signed-in player; null while no one is signed in.</summary>
	public static GPGPlayerInfo getLocalPlayerInfo() { return localPlayer; }

	public static void showAchievements()
	{
		requests.Add("showAchievements");
		Debug.Log("Google Play Games: achievements shown");
	}

	public static void showLeaderboard(string leaderboardId)
	{
		requests.Add("showLeaderboard " + leaderboardId);
		Debug.Log("Google Play Games: leaderboard shown (" + leaderboardId + ")");
	}
}

public class GPGPlayerInfo
{
	public string name = "";
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;

	/// <summary>Test-only: a player signs in (authenticationSucceededEvent, which brings the name).</summary>
	public static void SignIn(string name)
	{
		GPGPlayerInfo player = new GPGPlayerInfo();
		player.name = name;
		PlayGameServices.localPlayer = player;
		if (authenticationSucceededEvent != null) authenticationSucceededEvent(name);
	}
}
