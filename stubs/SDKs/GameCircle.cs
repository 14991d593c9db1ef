// Stand-in for Amazon GameCircle (AGSClient and its player, achievements and leaderboards clients): no one signs in unless a test says so.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AGSClient
{
	/// <summary>What the game asked of GameCircle, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> requests = new List<string>();

	static bool ready;

	public static void Init(bool usesLeaderboards, bool usesAchievements, bool usesWhispersync)
	{
		requests.Add("Init " + usesLeaderboards + " " + usesAchievements + " " + usesWhispersync);
	}

	public static bool IsServiceReady() { return ready; }

	/// <summary>Test-only: a player signs in: the service is ready and PlayerReceivedEvent brings the player.</summary>
	public static void SignIn(string alias)
	{
		ready = true;
		AGSPlayer player = new AGSPlayer();
		player.alias = alias;
		AGSPlayerClient.Receive(player);
	}
}

public class AGSPlayer
{
	public string alias = "";
}

public static class AGSPlayerClient
{
	public static event Action<AGSPlayer> PlayerReceivedEvent;

	internal static void Receive(AGSPlayer player)
	{
		if (PlayerReceivedEvent != null) PlayerReceivedEvent(player);
	}
}

public static class AGSAchievementsClient
{
	public static void ShowAchievementsOverlay()
	{
		AGSClient.requests.Add("ShowAchievementsOverlay");
		Debug.Log("GameCircle: achievements overlay");
	}
}

public static class AGSLeaderboardsClient
{
	public static void ShowLeaderboardsOverlay()
	{
		AGSClient.requests.Add("ShowLeaderboardsOverlay");
		Debug.Log("GameCircle: leaderboards overlay");
	}
}
