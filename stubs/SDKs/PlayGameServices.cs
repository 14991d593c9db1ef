// Stand-in for prime31's Google Play Game Services plugin (PlayGameServices, GPGManager, GPGPlayerInfo): no one signs in.
using System;
using UnityEngine;

public static class PlayGameServices
{
	internal static GPGPlayerInfo localPlayer; // null while no one is signed in

	public static void attemptSilentAuthentication() { }

	public static void authenticate()
	{
		Debug.Log("Google Play Games: sign-in asked");
	}

	public static bool isSignedIn() { return localPlayer != null; }

	/// <summary>The signed-in player; null while no one is signed in.</summary>
	public static GPGPlayerInfo getLocalPlayerInfo() { return localPlayer; }

	public static void showAchievements()
	{
		Debug.Log("Google Play Games: achievements shown");
	}

	public static void showLeaderboard(string leaderboardId)
	{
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
}
