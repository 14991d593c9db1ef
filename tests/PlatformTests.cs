using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>P1-P7: Steam's start-up and tamper checks and what lies behind them, ads, analytics, the web page.</summary>
public class PlatformTests : IDisposable
{
	readonly string workDir = Environment.CurrentDirectory;
	readonly List<string> installs = new List<string>();

	public void Dispose()
	{
		Environment.CurrentDirectory = workDir;
		foreach (string dir in installs) Directory.Delete(dir, true);
	}

	// ------------------------------------------------------------ helpers

	/// <summary>The folder PreHash.Check reads, as its own code names it (the first string it loads).</summary>
	static string CheckedFolder()
	{
		MethodInfo check = typeof(PreHash).GetMethod("Check");
		byte[] il = check.GetMethodBody().GetILAsByteArray();
		for (int i = 0; i + 4 < il.Length; i++)
			if (il[i] == 0x72 && il[i + 4] == 0x70) return check.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
		throw new InvalidOperationException("PreHash.Check loads no string");
	}

	/// <summary>A temporary install: the script assembly and an ID.txt of its MD5 (the other three assemblies are not
	/// in this project, so they add nothing); changed alters the assembly after its hash was taken.</summary>
	string Install(bool changed)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		installs.Add(dir);
		string managed = Path.Combine(dir, CheckedFolder());
		Directory.CreateDirectory(managed);
		byte[] dll = File.ReadAllBytes(typeof(PreHash).Assembly.Location);
		File.WriteAllText(Path.Combine(managed, "ID.txt"), Convert.ToHexString(MD5.HashData(dll)));
		if (changed) dll[dll.Length / 2] ^= 1;
		File.WriteAllBytes(Path.Combine(managed, "Assembly-CSharp.dll"), dll);
		return dir;
	}

	/// <summary>The Steam build started from its install, behind the start-up check: the test starts the stand-in's
	/// Steam client before scene 0.</summary>
	SteamLocalClient StartSteam(string prefs = null, bool changed = false)
	{
		Environment.CurrentDirectory = Install(changed);
		SteamLocalClient client = null;
		TestGame.Start("steam", prefs ?? TestGame.Prefs(null), () => client = SteamAPI.StartLocalClientForTests());
		return client;
	}

	static bool Logged(string line) { return Host.Log.Any(l => l.Contains(line)); }

	static string Ticks(double minutesAgo) { return ((long)(DateTime.Now.AddMinutes(-minutesAgo).Ticks / 10000000)).ToString(); }

	// ------------------------------------------------------------ jobs

	[Fact]
	public void P1_SteamWithoutTheClientShowsTheErrorAndQuitsAfterFiveSeconds()
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" steam --prefs prefs.txt");
		start.WorkingDirectory = Install(false);
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		Process play = Process.Start(start);
		play.StandardInput.Write("seconds 5.9\nscreen\nseconds 0.2\nscreen\n");
		play.StandardInput.Close();
		string output = play.StandardOutput.ReadToEnd();
		Assert.True(play.WaitForExit(60000));

		Assert.Contains("ERROR: User did not start Game via Steam. Quitting game.", output);
		Assert.Contains("MinorPopupText: Please start the game via the Steam Library!", output);
		Assert.Contains("> seconds 0.2", output);
		Assert.DoesNotContain("> screen", output.Substring(output.IndexOf("> seconds 0.2")));
		Assert.NotEqual(0, play.ExitCode); // killed by MainMenu.RealQuit (137 on Linux)
	}

	[Fact]
	public void P2_SteamBehindItsCheck_LeaderboardLobbiesFriendJoinAchievementTicket()
	{
		object[] cars = Enumerable.Range(0, 20).SelectMany(i => new object[] { "car" + i + "unlocked", 1 }).ToArray();
		SteamLocalClient steam = StartSteam(TestGame.Prefs(null, cars));
		Host.RunSeconds(2);
		Assert.Equal(1, Application.loadedLevel);
		MINEVELSteamworks sw = MINEVELSteamworks.SP;
		CSteamID me = SteamUser.GetSteamID();
		Assert.Equal(SteamFriends.GetPersonaName(), PlayerManager.SP.playerName); // the default name gives way to Steam's

		// the auth ticket (the user's id and ticket 1) and the friend queries (no friend is seen playing here)
		Assert.Equal(MINEVELSteamworks.ByteArrayToString(BitConverter.GetBytes(me.m_SteamID)) + "01000000", sw.steamHexUTF);
		Assert.Equal(me.ToString(), sw.GetMySteamID());
		Assert.Equal(me.m_SteamID, MINEVELSteamworks.GetSteamID(me.ToString()).m_SteamID);
		Assert.False(sw.FriendIsPlayingThisGame(me.ToString()));
		Assert.False(sw.FriendIsPlayingThisGameLobby(me.ToString()));

		// 20 cars owned: the menu's check unlocks the achievement, on Steam too
		Assert.True(MINEVELSteamworks.GetAchievement("COLLECT_20_CARS"));

		// a level joins a room: a lobby is made with the room's name; leaving the room leaves it, and the save on
		// leaving uploads the player's level x 100 to the XP board
		int score;
		Assert.False(steam.TryGetScore("Player XP", out score));
		TestGame.Run("send MainMenu OnPress_Play", "frames 30", "send MainMenu OnPress_PlayLevel", "seconds 4");
		Assert.Equal(3, Application.loadedLevel);
		string room = PhotonNetwork.room.name;
		CSteamID lobby = sw.lobby;
		Assert.Equal(room, SteamMatchmaking.GetLobbyData(lobby, "room"));
		TestGame.Run("send GameManager OnPress_OpenMenu", "send GameManager OnPress_QuitGame", "seconds 3");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(0ul, sw.lobby.m_SteamID);
		Assert.Equal("", SteamMatchmaking.GetLobbyData(lobby, "room"));
		Assert.True(steam.TryGetScore("Player XP", out score));
		Assert.Equal((int)(PlayerManager.SP.GetPlayerLevelFloat() * 100), score);
		Assert.Equal(SteamFriends.GetPersonaName(), PlayerPrefs.GetString("playerName"));

		// a friend's invite accepted in the overlay: its lobby read, then its room joined, and a lobby of our own made
		GameLobbyJoinRequested_t invite = new GameLobbyJoinRequested_t();
		invite.m_steamIDLobby = lobby;
		steam.Post(invite);
		Host.RunSeconds(8);
		Assert.Equal(room, PhotonNetwork.room.name);
		Assert.Equal(3, Application.loadedLevel);
		Assert.NotEqual(lobby.m_SteamID, sw.lobby.m_SteamID);
		Assert.Equal(room, SteamMatchmaking.GetLobbyData(sw.lobby, "room"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P3_InterstitialAfterItsTime_ChartboostSetUpAndMoreGames_SoundMutedAroundTheAd()
	{
		TestGame.Start("android", TestGame.Prefs(null, "finishedTutorial", 1, "lastChartBoost", Ticks(6)));
		Chartboost.adsAvailable = true;
		Host.RunSeconds(4); // the menu, six minutes after the last ad
		Assert.Equal(new[] { "init YOUR_CHARTBOOST_APP_ID YOUR_CHARTBOOST_IOS_APP_ID", "cacheMoreApps more", "showInterstitial default" }, Chartboost.requests);
		Assert.True(Logged("Chartboost: showInterstitial default (shown)"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(Chartboost.CloseInterstitial());
		Assert.Equal(1f, AudioListener.volume);
		Host.RunSeconds(10);
		Assert.Equal(2, Chartboost.requests.Count(r => r == "cacheInterstitial default")); // after the start, after the show

		TestGame.Run("send MainMenu OnPress_OpenMoreGames");
		Assert.Equal("showMoreApps more", Chartboost.requests.Last());
		Assert.True(Chartboost.CloseMoreApps());

		TestGame.Run("send MainMenu OnPress_Garage", "seconds 2"); // the garage asks again: too soon
		Assert.Equal(2, Application.loadedLevel);
		Assert.Single(Chartboost.requests, "showInterstitial default");

		StoreBilling.PayNext(0); // the test pays for a pack: ads are removed
		M2HIAP.BuyPack(0);
		PlayerPrefs.SetString("lastChartBoost", Ticks(6));
		TestGame.Run("send Garage OnPress_BackToMain", "seconds 2");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Single(Chartboost.requests, "showInterstitial default");
		Assert.True(Logged("No PollChartboost because we bought adremove"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P4_RewardedVideoNeverAvailableHere_ATestsVideoPaysItsCash()
	{
		TestGame.Start("android", TestGame.Prefs(null, "finishedTutorial", 1));
		Host.RunSeconds(4);
		Assert.Equal("Configure version:1.0,store:google YOUR_ADCOLONY_APP_ID YOUR_ADCOLONY_ZONE_ID", AdColony.requests.Single());
		Assert.False(MINEVELAdcolony.SP.HaveVideo());
		int cash = PlayerManager.SP.GetCash();

		TestGame.Run("send MainMenu OnPress_OpenFreeCredits", "send SDKs StartVideo", "frames 1");
		Assert.StartsWith("showAlert ADCOLONY_TITLE", EtceteraAndroid.requests.Last()); // "no video" alert
		Assert.Single(AdColony.requests);
		Assert.Equal(1f, AudioListener.volume);

		AdColony.videoAvailable = true; // the test's own video, paying 250
		AdColony.rewardAmount = 250;
		TestGame.Run("send SDKs StartVideo", "frames 1");
		Assert.Equal("ShowV4VC False YOUR_ADCOLONY_ZONE_ID", AdColony.requests.Last());
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(AdColony.FinishVideo(true));
		Host.RunFrames(1);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(cash + 250, PlayerManager.SP.GetCash());
		Assert.Equal(cash + 250, PlayerPrefs.GetInt("cash"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P5_AnalyticsEventsReachTheStandInsWithTheirValues()
	{
		TestGame.Start("android", TestGame.Prefs(null, "finishedTutorial", 1, "firstStartup", 1, "selectedCar", 0, "car0unlocked", 1,
			"eventsWonInLevel0", 1, "totalScoreInLevel0", 50000));
		Host.RunSeconds(4);
		TestGame.Run("send MainMenu OnPress_Garage", "seconds 2", "send Garage OnPress_NextCar", "send Garage OnPress_Unlock",
			"send Garage OnPress_Shop", "send Garage OnPress_BackToMain", "seconds 2",
			"send MainMenu OnPress_Play", "frames 30", "send MainMenu OnPress_PlayLevel");
		while (Application.loadedLevel != 3 && Time.time < 60f) Host.Frame();
		// the profile (events and score of level 1 done) has found every gap of the level but counted none: the
		// level's check half a second in corrects the count, which completes the level
		foreach (GapTrigger gap in UnityEngine.Object.FindObjectsOfType(typeof(GapTrigger))) PlayerPrefs.SetInt(gap.gapName, 1);
		Host.RunSeconds(2);

		string[] expected =
		{
			"game_started", "game_scene scene=Preloader", "game_scene scene=MainMenu", "game_scene scene=Garage", "game_boughtcar carID=1",
			"business_store_entered", "game_scene scene=MainMenu", "game_level_started levelnumber=3", "game_scene scene=Level1", "game_level_finished levelnumber=3"
		};
		Assert.Equal(expected.Select(e => "trackEvent " + e), Adjust.events.Where(e => !e.Contains("tutorial") && !e.Contains("quality")));
		Assert.Equal(expected.Select(e => "logEvent " + e.Split(' ')[0].Replace('_', '.') + (e.Contains(" ") ? " " + e.Split(' ')[1] : "")),
			FlurryAndroid.events.Skip(1).Where(e => !e.Contains("tutorial") && !e.Contains("quality")));
		Assert.Contains("LogEvent game.boughtcar carID 1 0", GoogleAnalyticsV3.events);
		Assert.Contains("LogScreen Level1", GoogleAnalyticsV3.events);
		// The run prints each call, as a player's run shows it.
		Assert.True(Logged("Adjust: trackEvent game_boughtcar carID=1") && Logged("Flurry: logEvent game.boughtcar carID=1") && Logged("Google Analytics: LogScreen Level1"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P6_WebBrandingItsClick_AndThePagesHostUnlocksTheA10Car()
	{
		object[] profile = { "finishedTutorial", 1, "firstStartup", 1 };
		for (int i = 0; i < 3; i++) // three maxed cars: player level 4, car 5's level
			profile = profile.Concat(new object[] { "car" + i + "unlocked", 1, "car" + i + "topspeedcounter", 1e7f, "car" + i + "accelCounter", 1e7f,
				"car" + i + "handlingCounter", 1e7f, "car" + i + "boostCounter", 1e7f }).ToArray();
		TestGame.Start("web", TestGame.Prefs(null, profile));
		Host.RunSeconds(4);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(GameObject.Find("MobileBranding").activeInHierarchy);
		TestGame.Run("send MobileBranding On_Press_Branding");
		Assert.Equal(new[] { "ClickOnBranding" }, SpilGamesAPI.requests);

		TestGame.Run("send MainMenu OnPress_Garage", "seconds 2");
		for (int i = 0; i < 5; i++) TestGame.Run("send Garage OnPress_NextCar"); // to car 5
		Host.RunFrames(1);
		Assert.Contains("Status: GARAGE_PLATFORMLOCKA10", Commands.ScreenText());
		Assert.Null(GameObject.Find("UnlockButton"));

		TestGame.Run("send WebCommunication SetWebURL a10.com", "send Garage OnPress_NextCar", "send Garage OnPress_PrevCar", "frames 1");
		Assert.Equal("a10.com", WebCommunication.webURL);
		Assert.DoesNotContain("Status: GARAGE_PLATFORMLOCKA10", Commands.ScreenText());
		Assert.Contains("UnlockPrice: $25,000", Commands.ScreenText());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P7_TamperCheckPassesWithTheInstallsHashesAndQuitsOnAChangedAssembly()
	{
		StartSteam();
		Host.RunSeconds(1.5f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.False(Host.QuitRequested);
		Assert.Empty(Host.Exceptions);

		StartSteam(changed: true);
		Host.RunSeconds(1.5f);
		Assert.True(Logged(" INV FILE "));
		Assert.True(Host.QuitRequested);
		Assert.Equal(0, Application.loadedLevel);
	}

	// ------------------------------------------------------------ rules

	[Fact]
	public void InterstitialCap_FirstCallOnlyStartsTheClock_TutorialBlocks_WebAsksForAGameBreak()
	{
		TestGame.Start("android", TestGame.Prefs(null, "finishedTutorial", 1));
		Host.RunSeconds(4); // the menu's call was the first: it only stored the time
		Assert.DoesNotContain("showInterstitial default", Chartboost.requests);
		Assert.True(Logged("No CB because first time"));
		PlayerPrefs.SetString("lastChartBoost", Ticks(4.9));
		Assert.False(M2HSPIL.SP.CheckShowInterstitialAd(5));
		PlayerPrefs.SetString("lastChartBoost", Ticks(5.1));
		Assert.True(M2HSPIL.SP.CheckShowInterstitialAd(5));
		Assert.InRange(long.Parse(Ticks(0)) - long.Parse(PlayerPrefs.GetString("lastChartBoost")), 0, 2); // the clock restarts

		TestGame.Start("android", TestGame.Prefs(null, "lastChartBoost", Ticks(11))); // a new player, in the tutorial
		Host.RunSeconds(4);
		Assert.True(Logged("No CB because tutorial didnt start"));
		Assert.DoesNotContain("showInterstitial default", Chartboost.requests);

		TestGame.Start("web", TestGame.Prefs(null, "finishedTutorial", 1, "lastChartBoost", Ticks(11)));
		Host.RunSeconds(4);
		Assert.Equal(new[] { "GameBreak" }, SpilGamesAPI.requests);
		Assert.Empty(Chartboost.requests.Where(r => r.StartsWith("show")));
	}

	[Fact]
	public void LeaderboardCap_NoUploadBeforeTheBoardIsFoundNorAboveLevel500()
	{
		SteamLocalClient steam = StartSteam();
		Host.RunFrames(1);
		MINEVELSteamworks.SP.UploadPersonalXPToLeaderboard();
		Host.RunSeconds(2);
		int score;
		Assert.False(steam.TryGetScore("Player XP", out score));
		Assert.True(Logged("UploadPersonalXPToLeaderboard but no LeaderboardHandle available"));

		float max = GameUtils.GetXPForMaxLevel();
		PlayerManager.SP.cars = Enumerable.Range(0, 500).Select(i => new CarInfo { unlocked = true, topSpeedCounter = max, accelCounter = max, handlingCounter = max, boostCounter = max }).ToArray();
		Assert.Equal(501f, PlayerManager.SP.GetPlayerLevelFloat());
		MINEVELSteamworks.SP.UploadPersonalXPToLeaderboard();
		Host.RunFrames(2);
		Assert.False(steam.TryGetScore("Player XP", out score));
		Assert.Equal(1, PlayerPrefs.GetInt("cheatingscore"));
	}

	[Fact]
	public void SteamCloud_AValueAndAnArrayRoundTrip_AMissingKeyGivesTheDefault_WipeEmptiesIt()
	{
		StartSteam();
		Host.RunSeconds(2);
		MINEVELSteamworks.SetInt("i", 123456);
		MINEVELSteamworks.SetIntArray("ia", new[] { 1, -2, 3 });
		Assert.Equal(123456, MINEVELSteamworks.GetInt("i", 0));
		Assert.Equal(new[] { 1, -2, 3 }, MINEVELSteamworks.GetIntArray("ia"));
		Assert.Equal(-1, MINEVELSteamworks.GetInt("missing", -1));
		MINEVELSteamworks.SP.WipeSteamCloud();
		Assert.False(MINEVELSteamworks.HasKey("i"));
	}
}
