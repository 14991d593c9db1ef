// Stand-in for Amazon GameCircle (AGSClient and its player, achievements and leaderboards clients): no one signs in.
using System;
using UnityEngine;

public static class AGSClient
{
	static bool ready;

	public static void Init(bool usesLeaderboards, bool usesAchievements, bool usesWhispersync)
	{
	}

	public static bool IsServiceReady() { return ready; }
}

public class AGSPlayer
{
	public string alias = "";
}

public static class AGSPlayerClient
{
	public static event Action<AGSPlayer> PlayerReceivedEvent;
}

public static class AGSAchievementsClient
{
	public static void ShowAchievementsOverlay()
	{
		Debug.Log("GameCircle: achievements overlay");
	}
}

public static class AGSLeaderboardsClient
{
	public static void ShowLeaderboardsOverlay()
	{
		Debug.Log("GameCircle: leaderboards overlay");
	}
}
