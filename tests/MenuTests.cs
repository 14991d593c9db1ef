/*
 * Tests that drive the game through a test host, scene by scene. Each test starts the game with a
 * flavour ("desktop", "web", "steam", and so on) and a prefs profile built from key/value pairs.
 * It then advances frames or simulated seconds and sends scripted presses and typing through
 * TestGame.Run. Afterwards it checks the loaded scene index, label texts, which named objects are
 * active, profile fields and saved PlayerPrefs. The helpers below do the start-up, wait for the
 * main menu, and read the scene by object name. Restart tests keep the prefs that Menu returns and
 * pass them back in with returning false, so the saved values are the ones loaded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests read static singletons such as PlayerManager.SP, LevelManager.SP and MainMenu.SP. A
/// later Menu call within the same test starts the game again, so those references must be read
/// fresh after each call.
/// </summary>
public class MenuTests
{
	[Fact]
	public void M1_SplashWaitsItsMinimumThenLoadsTheMainMenu()
	{
		TestGame.Start();
		// The splash is still up at 0.9 seconds and gone by 1.2 seconds. Its minimum hold
		// therefore lies between those two times.
		Host.RunSeconds(0.9f);
		Assert.Equal(0, Application.loadedLevel);
		Host.RunSeconds(0.3f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Empty(Host.Exceptions);
	}

	// ------------------------------------------------------------ helpers

	static int Today() { return (int)(DateTime.UtcNow - new DateTime(2013, 1, 1)).TotalSeconds / 86400; }

	/// <summary>Starts the game (a returning player: tutorial done, seen today), sets the prefs as a saved profile would hold them, and runs to the menu.</summary>
	static string Menu(string flavour = "desktop", string prefs = null, bool returning = true, params object[] keys)
	{
		// The default flags skip the first-run welcome and tutorial. The caller's keys are
		// appended after them, so a caller's "lastDay" follows the default one in the list.
		if (returning) keys = new object[] { "firstStartup", 1, "finishedTutorial", 1, "lastDay", Today() }.Concat(keys).ToArray();
		// The returned prefs are what a restart test hands back in to reload the saved profile.
		prefs = TestGame.Start(flavour, TestGame.Prefs(prefs, keys));
		// The frame loop is capped at 300 so a stuck splash fails the assertion below instead of
		// hanging the run. The extra 0.3 seconds lets the menu finish its start-up.
		for (int i = 0; i < 300 && Application.loadedLevel != 1; i++) Host.Frame();
		Host.RunSeconds(0.3f);
		Assert.Equal(1, Application.loadedLevel);
		return prefs;
	}

	/// <summary>
	/// GameObject.Find returns null for a missing or inactive object, so this throws instead of
	/// returning an empty text.
	/// </summary>
	static string Text(string label) { return GameObject.Find(label).GetComponent<UILabel>().text; }
	/// <summary>
	/// Presence here means active: GameObject.Find does not see inactive objects, so a hidden panel
	/// counts as not shown.
	/// </summary>
	static bool Shown(string name) { return GameObject.Find(name) != null; }
	static PlayerManager Profile { get { return PlayerManager.SP; } }
	/// <summary>
	/// These are the profile keys for one finished level: 10 gaps, 10 events won and a score of
	/// 500000. They unlock the levels that follow it.
	/// </summary>
	static object[] LevelDone(int level) { return new object[] { "gapsHitInLevel" + level, 10, "eventsWonInLevel" + level, 10, "totalScoreInLevel" + level, 500000 }; }

	// ------------------------------------------------------------ jobs

	[Fact]
	public void M2_ProfileSurvivesQuitAndRestart()
	{
		// The garage script unlocks a car, sets a color and presses camo twice, which is why camo
		// is expected to be 2 after the restart.
		string prefs = Menu();
		TestGame.Run("send MainMenu OnPress_Garage", "seconds 1", "send Garage OnPress_Unlock", "send Garage OnPress_Color1",
			"send Garage OnPress_Camo", "send Garage OnPress_Camo", "frames 2", "send Garage OnPress_BackToMain", "seconds 1");
		Assert.Equal(1, Application.loadedLevel);
		int car = Profile.selectedCar, color1 = Profile.color1;
		// What a level leaves behind, saved as the options' close saves it.
		LevelManager.SP.eventsWon[0] = 2;
		LevelManager.SP.totalScore[0] = 12345;
		Profile.lifeTimeWins = 3;
		Profile.totalHorns = 7;
		TestGame.Run("send MainMenu OnPress_OpenOptions", "send OptionsGUI OnPress_CloseOptions", "frames 2");
		// The run ends here and the same prefs are loaded next. Passing returning false keeps the
		// default flags from being written over the saved profile.
		Host.Shutdown();

		Menu("desktop", prefs, false);
		Assert.Equal(10000, Profile.GetCash());
		Assert.True(Profile.cars[car].unlocked);
		Assert.Equal(color1, Profile.color1);
		Assert.Equal(2, Profile.camo);
		Assert.Equal(2, LevelManager.SP.eventsWon[0]);
		Assert.Equal(12345, LevelManager.SP.totalScore[0]);
		Assert.Equal(3, Profile.lifeTimeWins);
		Assert.Equal(7, Profile.totalHorns);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M3_MenuShowsStatusSceneryAndCar()
	{
		float max = GameUtils.GetXPForMaxLevel();
		// Ticks are 100 ns units, so dividing by 10,000,000 gives seconds. The boost end is set
		// one minute short of five hours ahead, yet the label is expected to read 5 hours.
		string end = (DateTime.Now.Ticks / 10000000 + 5 * 3600 - 60).ToString();
		Menu("desktop", null, true, "car1unlocked", 1, "selectedCar", 1, "selectedLevel", 2, "cash", 4321, "cashBoostEnd", end,
			"car1topspeedcounter", max, "car1accelCounter", max, "car1handlingCounter", max, "car1boostCounter", max);
		Host.RunSeconds(5f);
		// The cash label formats with a thousands separator: 4321 is shown as "4,321".
		Assert.Equal("4,321", Text("Cash"));
		Assert.Equal("MAINMENU_YOURLEVEL: 2", Text("PlayerLevel"));
		Assert.Equal("01 - MAINMENU_LEVEL 10", Text("Car"));
		Assert.Equal("MAINMENU_MAX", Text("NextCarLevel"));
		Assert.Equal("V" + GameUtils.buildSettings.gameVersion, Text("Version"));
		Assert.Contains("CASHBOOSTACTIVE 0 DAYS 5 HOURS", Text("BoostStatus"));
		Assert.Contains("STAT_CARS: 1/30", Text("Stats1"));
		// The scenery follows the saved selectedLevel of 2, and the scenery of the other levels
		// stays inactive.
		Assert.True(Shown("Scenery_Level2") && !Shown("Scenery_Level0") && Shown("GetVanButton"));
		Assert.StartsWith("vehicle_01", MainMenu.SP.spawnedVehicle.name);

		// The web build: no shop or quit, leaderboards greyed out, "add to your site" shown.
		Menu("web");
		Assert.False(Shown("ShopButton") || Shown("QuitButton") || Shown("GetVanButton"));
		Assert.False(MainMenuGUI.SP.leaderBoardsButton.isEnabled);
		Assert.True(Shown("AddToSiteButton"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M4_FirstRunWelcomeNameThenTutorialSteps()
	{
		// With returning false and no prefs, the game sees a first run and opens the welcome panel
		// instead of the main panel.
		Menu(returning: false);
		Assert.True(Shown("WelcomePanel"));
		Assert.False(Shown("MainPanel"));
		// Continuing from the welcome stores the typed name and FirstTime, and moves the tutorial
		// to its main-menu step.
		TestGame.Run("type WelcomeNameInput Alice", "send MainMenu OnPress_WelcomeContinue", "frames 1");
		Assert.Equal("Alice", PlayerManager.SP.playerName);
		Assert.Equal(1, PlayerPrefs.GetInt("FirstTime", 0));
		Assert.Equal(TutorialState.MainMenu, Tutorial.state);

		TestGame.Run("send MainMenu OnPress_Garage", "seconds 1");
		// Each step of the tutorial is tied to a scene: the garage is scene 2, the menu scene 1,
		// and the first level loads as scene 3.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(TutorialState.Garage, Tutorial.state);
		TestGame.Run("send Garage OnPress_Unlock", "frames 1");
		Assert.Equal(TutorialState.GarageBought, Tutorial.state);
		TestGame.Run("send Garage OnPress_SelectCar", "seconds 1.5");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(TutorialState.LevelSelect, Tutorial.state);
		Assert.True(Shown("LevelName0"));
		TestGame.Run("send MainMenu OnPress_PlayLevel", "seconds 1");
		Assert.Equal(TutorialState.Ingame, Tutorial.state);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M5_WelcomeBackCashOnALaterDayAndTheRollbackPenalty()
	{
		// The saved day is three days back with 1000 cash; the profile is read as 1500, and the
		// popup names $500.
		string prefs = Menu("desktop", null, true, "cash", 1000, "lastDay", Today() - 3);
		Assert.Equal(1500, Profile.GetCash());
		TestGame.Run("seconds 1");
		Assert.Equal("WELCOMEBACK_TEXT\n$500", Text("PopupText"));
		// Quitting from the menu, and starting again the same day: the cash was kept, and is not paid twice.
		Host.Shutdown();
		// A same-day restart from the saved prefs still reads 1500, so the welcome-back cash was
		// saved with the profile and not paid again.
		Menu("desktop", prefs, false);
		Assert.Equal(1500, Profile.GetCash());
		TestGame.Run("send GUIUtils PopupOKPressed", "send MainMenu OnPress_Garage", "seconds 1");
		Assert.Equal(1500, PlayerManager.SP.GetCash());
		Host.Shutdown();

		// The clock went back: the saved day lies ahead, and the cash is gone.
		Menu("desktop", prefs, false, "lastDay", Today() + 5);
		Assert.Equal(0, Profile.GetCash());
		Assert.Equal(Today(), PlayerPrefs.GetInt("lastDay", 0));
		Assert.False(Shown("Popup"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M6_LowEndProbeMeasuresTheFrameRate()
	{
		Menu();
		Host.RunSeconds(5f);
		// The default of -1 tells "never written" apart from a result. After five seconds the
		// probe has stored 0, the fast verdict.
		Assert.Equal(0, PlayerPrefs.GetInt("IsLowEnd", -1));
		Assert.Equal(0, GameUtils.isLowEnd);

		// A device once marked slow is measured again; one marked fast is not.
		Menu("desktop", null, true, "IsLowEnd", 1);
		Host.RunSeconds(5f);
		Assert.Equal(0, PlayerPrefs.GetInt("IsLowEnd", -1));
		Menu("desktop", null, true, "IsLowEnd", 0);
		Host.RunSeconds(5f);
		Assert.DoesNotContain(Host.Log, l => l.Contains("avg FPS"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M7_ChooseALevelAndPlayIt()
	{
		// Level 0 is finished, so level 1 is playable and level 2 stays locked.
		Menu("desktop", null, true, LevelDone(0));
		TestGame.Run("seconds 1", "send MainMenu OnPress_Play", "seconds 1");
		Assert.Equal(MainMenuState.LevelSelect, MainMenu.SP.state);
		Assert.True(LevelSelectGUI.SP.enabled);
		Assert.Equal("0 PLAYERSONLINE", Text("Online0"));
		Assert.True(Shown("LevelStatsPanel"));
		// Pressing and releasing the right arrow moves the selection from level 0 to level 1.
		TestGame.Run("key RightArrow down", "frames 1", "key RightArrow up", "seconds 1");
		Assert.Equal(1, Profile.selectedLevel);
		Assert.True(Shown("LevelCompletion") && !Shown("LevelLocked"));
		TestGame.Run("send MainMenu OnPress_NextLevel", "seconds 1");
		Assert.True(Shown("LevelLocked"));
		// Play on the locked level 2 starts nothing: the menu scene stays loaded.
		TestGame.Run("send MainMenu OnPress_PlayLevel", "seconds 1");
		Assert.Equal(1, Application.loadedLevel);
		// Going back to level 1 and playing shows the fader first. The level then loads as scene
		// 4, and scene 4 is also the number in the analytics event.
		TestGame.Run("send MainMenu OnPress_PrevLevel", "send MainMenu OnPress_PlayLevel", "frames 5");
		Assert.True(Shown("PlayFader"));
		TestGame.Run("seconds 1");
		Assert.Equal(4, Application.loadedLevel);
		Assert.Contains("logEvent game.level.started levelnumber=4", FlurryAndroid.events);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M8_OptionsSoundMusicNameRegionAndLanguage()
	{
		Menu();
		TestGame.Run("send MainMenu OnPress_OpenOptions", "frames 1");
		Assert.Equal(PopUpState.Options, MainMenu.SP.popUpState);
		Assert.Equal(Profile.playerName, Text("OptionsNameInputText"));
		// Each checkbox click turns its sound off (0 is saved). The new name goes to both
		// PlayerPrefs and Photon, and picking "Asia" sets the closest region to Japan.
		TestGame.Run("send SFXCheckbox OnClick", "send MusicCheckbox OnClick", "type OptionsNameInput Bob", "frames 1",
			"type ServerList Asia", "send OptionsGUI OnPress_CloseOptions", "frames 1");
		Assert.Equal(PopUpState.None, MainMenu.SP.popUpState);
		Assert.False(Shown("OptionsPanel"));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
		Assert.Equal("Bob", PlayerPrefs.GetString("playerName", ""));
		Assert.Equal("Bob", PhotonNetwork.playerName);
		Assert.Equal(CloudServerRegion.Japan, PingCloudRegions.closestRegion);

		// A new language reloads the menu.
		MainMenu before = MainMenu.SP;
		// Music is clicked again here, turning it back on. Picking Deutsch rebuilds the menu as a
		// new MainMenu instance in the same scene, and music stays enabled.
		TestGame.Run("send MainMenu OnPress_OpenOptions", "send MusicCheckbox OnClick", "type LanguageList Deutsch", "frames 5");
		Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
		Assert.NotSame(before, MainMenu.SP);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(MainMenu.SP != null && Profile.enableMusic);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M9_ShopWindowOpensAndAPurchaseStaysUnpaid()
	{
		Menu("desktop", null, true, "cash", 2500);
		Assert.False(Shown("ShopWindow"));
		TestGame.Run("send MainMenu OnPress_Shop", "frames 1");
		Assert.True(Shown("ShopWindow") && Shown("CashPanel") && !Shown("BoosterPanel") && Shown("ShopAdText"));
		Assert.Equal("2,500", Text("ShopCash"));
		Assert.Contains("logEvent business.store.entered", FlurryAndroid.events);
		// No payment is queued for this purchase, unlike when StoreBilling.PayNext is used. Ads
		// stay on and the cash is unchanged.
		M2HIAP.BuyPack(1);
		Assert.False(M2HIAP.hasBoughtAdRemove);
		Assert.Equal(2500, Profile.GetCash());
		TestGame.Run("send ShopGUI CloseShopWindow", "frames 2");
		Assert.False(Shown("ShopWindow"));

		// Behind an open popup the shop button does nothing.
		TestGame.Run("send MainMenu OnPress_OpenCredits", "send MainMenu OnPress_Shop", "frames 1");
		Assert.False(Shown("ShopWindow"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M10_LeaderboardsAchievementsCreditsAndFreeCredits()
	{
		// One achievement is saved as earned, so the title is expected to read 1 out of the total.
		Menu("desktop", null, true, "achievementWIN_25_EVENTS", 1);
		TestGame.Run("send MainMenu OnPress_OpenLeaderboards", "frames 2");
		Assert.Equal(PopUpState.Leaderboards, MainMenu.SP.popUpState);
		LeaderboardsGUIItem row = MainMenuGUI.SP.leaderboardsWorldAnchor.GetComponentInChildren<LeaderboardsGUIItem>();
		Assert.Equal("1.  " + Profile.playerName, row.nameLabel.text);
		Assert.Equal("1000", row.scoreLabel.text);
		// Opening achievements while the leaderboards popup is up does nothing, but switching to
		// the friends board still works.
		TestGame.Run("send MainMenu OnPress_OpenAchievements", "send MainMenu OnPress_SetFriendsLeaderboard", "frames 1");
		Assert.False(Shown("AchievementsPanel"));
		Assert.Equal("MAINMENU_LEADERBOARDS_FRIENDS", Text("LeaderboardsTitle"));
		TestGame.Run("send MainMenu OnPress_CloseLeaderboards", "send MainMenu OnPress_OpenAchievements", "frames 1");
		// The grid holds one child per achievement.
		Assert.Equal(Achievements.SP.GetTotalAchievements(), MainMenuGUI.SP.achievementsAnchor.childCount);
		Assert.Equal("MAINMENU_ACHIEVEMENTS 1/" + Achievements.SP.GetTotalAchievements(), Text("AchievementsTitle"));
		Assert.Contains("title: MAX_COMBO_MULTIPLIER_TITLE", Commands.ScreenText());
		Assert.Contains("desc: WIN_25_EVENTS_EARNED", Commands.ScreenText());
		TestGame.Run("send MainMenu OnPress_CloseAchievements", "send MainMenu OnPress_OpenCredits", "frames 1");
		Assert.True(Shown("CreditsText"));
		TestGame.Run("send MainMenu OnPress_CloseCredits", "send MainMenu OnPress_OpenFreeCredits", "frames 1");
		Assert.Equal(PopUpState.FreeCredits, MainMenu.SP.popUpState);
		Assert.True(Shown("FreeCreditsText"));
		TestGame.Run("send MainMenu OnPress_CloseFreeCredits", "frames 1");
		Assert.Equal(PopUpState.None, MainMenu.SP.popUpState);
		Assert.False(Shown("FreeCreditsPanel") || Shown("CreditsPanel") || Shown("LeaderboardsPanel"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M11_JoinAFriendWhoIsNotOnline()
	{
		Menu();
		// Pressing Play joins the Photon lobby, and that is where the friend-join button appears.
		TestGame.Run("seconds 1", "send MainMenu OnPress_Play", "frames 5");
		Assert.True(PhotonNetwork.insideLobby);
		Assert.True(Shown("FriendJoinButton"));
		// A name that is not online only gets feedback text: no room is joined and the friend-join
		// flag stays false.
		TestGame.Run("send MainMenu OnPress_OpenFriendJoin", "type FriendNameInput Bob", "send MainMenu OnPress_FriendJoin", "frames 5");
		Assert.Equal("Bob MAINMENU_FRIENDNOTFOUND", Text("FriendFeedbackText"));
		Assert.Null(PhotonNetwork.room);
		Assert.False(MainMenu.wasFriendJoin);
		TestGame.Run("send MainMenu OnPress_CloseFriendJoin", "frames 1");
		Assert.False(Shown("FriendJoinPanel"));
		Assert.Equal(PopUpState.None, MainMenu.SP.popUpState);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void M12_LinksBadgesAndTheReviewPromptOnQuit()
	{
		// The saved playTime of 8000 is what makes quitting ask for a review first.
		Menu("desktop", null, true, "playTime", 8000f);
		TestGame.Run("send MainMenu OnPress_MINEVELSite", "send MainMenu OnPress_OpenMoreGames");
		Assert.Equal("http://www.studio.example", Application.OpenedURLs[0]);
		Assert.EndsWith("&type=moregames&link=LinuxPlayer", Application.OpenedURLs[1]);
		// After two hours of play, quitting asks for a review first (never answered here: both answers end the process).
		TestGame.Run("send MainMenu OnPress_QuitGame", "frames 1");
		Assert.Equal("MAINMENU_STEAMREV_TITLE", Text("MinorPopupTitle"));
		Assert.Equal(1, PlayerPrefs.GetInt("AskedReviewCount", 0));
		Assert.False(Host.QuitRequested);
		// Either answer ends the process at once (so: a run of play): the profile is written first, the count with it.
		string file = TestGame.Prefs(null, "firstStartup", 1, "finishedTutorial", 1, "lastDay", Today(), "playTime", 8000f);
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "play.dll"), "--prefs", file }) start.ArgumentList.Add(arg);
		using (Process play = Process.Start(start))
		{
			// Commands go in on stdin. Closing stdin ends the script, and reading stdout to the
			// end before WaitForExit keeps a full output pipe from blocking the child.
			play.StandardInput.Write("seconds 4\nsend MainMenu OnPress_QuitGame\nframes 1\nsend MainMenu OnPress_PopupNo\n");
			play.StandardInput.Close();
			play.StandardOutput.ReadToEnd();
			play.WaitForExit();
		}
		// The written prefs file is expected to hold the review count as a tab-separated line with
		// the value 1.
		Assert.Contains("AskedReviewCount\ti\t1", File.ReadAllLines(file));

		Menu("web");
		TestGame.Run("send MobileBadges OnPress_Amazon", "send MobileBadges OnPress_Google", "send MainMenu OnPress_AddToSite");
		// The badge presses reach the page API in press order, and the add-to-site press sends no
		// such request.
		Assert.Equal(new[] { "OpenAmazonLink", "OpenGooglePlayLink" }, SelriNexAPI.requests);
		// The page did not open the Amazon link, so the game opens it; the other links always go through the page.
		Assert.Contains(Application.ExternalCalls, c => c.StartsWith("window.open('http://www.amazon.com/"));
		Assert.Contains(Application.ExternalCalls, c => c.StartsWith("window.open('http://publishers.spilgames.com/"));
		Assert.DoesNotContain(Application.ExternalCalls, c => c.Contains("play.google.com"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P8_PopupsShowTheirButtonsAndClose()
	{
		// A lastDay of yesterday brings up the welcome-back popup, which has only an OK button.
		Menu("desktop", null, true, "lastDay", Today() - 1);
		TestGame.Run("seconds 1");
		Assert.Equal("WELCOMEBACK_TITLE", Text("PopupTitle"));
		Assert.True(Shown("OKButton") && !Shown("YesButton"));
		TestGame.Run("send GUIUtils PopupOKPressed");
		Assert.False(Shown("Popup"));

		// The nullable stays null if the callback never runs, and .Value then throws, so the
		// assertion also proves the callback ran.
		bool? answer = null;
		GUIUtils.SP.ShowPopupYesNo("T", "Q", "YES", "NO", a => answer = a);
		Assert.True(Shown("YesButton") && Shown("NoButton") && !Shown("OKButton"));
		TestGame.Run("send GUIUtils PopupNoPressed");
		Assert.False(answer.Value);
		Assert.False(Shown("Popup"));

		UILabel label = GameObject.Find("Cash").GetComponent<UILabel>();
		// A linear fade to alpha 0 over 0.5 seconds leaves the label disabled by 0.6 seconds.
		GUIUtils.AlphaTween(label, 0f, 0.5f, UITweener.Method.Linear);
		TestGame.Run("seconds 0.6");
		Assert.False(label.enabled);
		Assert.Empty(Host.Exceptions);
	}

	// ------------------------------------------------------------ rules

	[Fact]
	public void CarPricesAndLevelsNeededFollowTheIndexAndPlatform()
	{
		Menu();
		// Costs are checked at indices 0, 1, 2, 3 and 10, and needed levels at 0, 8, 9 and 20. Car
		// 29 is unlocked through social media, and cars 25 to 28 are unlocked through the shady
		// dealer with no level needed.
		Assert.Equal(new[] { 5000, 5000, 5000, 20000, 37500 }, new[] { 0, 1, 2, 3, 10 }.Select(i => Profile.cars[i].cost));
		Assert.Equal(new[] { 0, 6, 7, 17 }, new[] { 0, 8, 9, 20 }.Select(i => Profile.cars[i].levelNeeded));
		Assert.Equal(CarSpecialUnlockType.socialmedia, Profile.cars[29].specialUnlockType);
		Assert.True(Enumerable.Range(25, 4).All(i => Profile.cars[i].specialUnlockType == CarSpecialUnlockType.shadydealer && Profile.cars[i].levelNeeded == 0));
		Assert.Equal(30, Profile.GetNumAvailableCars());

		// Web lowers the levels above 7 and above 13, and leaves out the special and listed cars.
		Menu("web");
		// On web, car 20 needs level 15 instead of 17, while cars 8 and 9 keep 6 and 7. Only 17
		// cars are available, against 30.
		Assert.Equal(new[] { 6, 7, 15 }, new[] { 8, 9, 20 }.Select(i => Profile.cars[i].levelNeeded));
		Assert.Equal(17, Profile.GetNumAvailableCars());

		// Steam: more start cash, and the news van is earned by level.
		Menu("steam", null, false);
		Assert.Equal(215000, Profile.GetCash());
		Assert.Equal(25, Profile.cars[29].levelNeeded);
		Assert.Equal(CarSpecialUnlockType.None, Profile.cars[29].specialUnlockType);
	}

	[Fact]
	public void CashKeepsItsTamperCopiesInStep()
	{
		// The timec key holds six times a cash value: 6 × 20000 = 120000.
		Menu("desktop", null, true, "cash", 1000, "timec", 6 * 20000);
		Assert.Equal(1000, Profile.GetCash());
		// The bump to cashx2 does not reach the result. After GiveCash(100), cash is 1100 and
		// cashx3 is 3 × 1100 = 3300.
		Profile.cashx2 += 2 * 5000;
		Profile.GiveCash(100);
		Assert.Equal(1100, Profile.GetCash());
		Assert.Equal(3300, Profile.cashx3);
		TestGame.Run("send MainMenu OnPress_OpenOptions", "send OptionsGUI OnPress_CloseOptions", "frames 1");
		// Closing the options saves timec as 6 × 1100 = 6600.
		Assert.Equal(6600, PlayerPrefs.GetInt("timec", 0));

		// Steam rebuilds a "cash" edited in the file from its six-fold copy.
		Menu("steam", null, true, "cash", 999999, "timec", 6 * 20000);
		Assert.Equal(20000, Profile.GetCash());
	}

	[Fact]
	public void LevelsUnlockInOrderAndPerPlatform()
	{
		Menu();
		LevelManager l = LevelManager.SP;
		// A fresh profile can play only level 0.
		Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(0, 5).Select(l.CanPlayLevel));
		// Leaving level select on a locked level falls back to the nearest playable one.
		TestGame.Run("send MainMenu OnPress_Play", "seconds 1", "send MainMenu OnPress_NextLevel", "send MainMenu OnPress_NextLevel",
			"frames 1", "send MainMenu OnPress_BackToMain", "frames 1");
		Assert.Equal(0, Profile.selectedLevel);

		// With levels 0 and 1 finished, desktop opens levels 1, 2 and 4 but not 3. Web also keeps
		// 2 locked, and web+winter allows only level 3 and selects it.
		Menu("desktop", null, true, LevelDone(0).Concat(LevelDone(1)).ToArray());
		Assert.Equal(new[] { true, true, true, false, true }, Enumerable.Range(0, 5).Select(LevelManager.SP.CanPlayLevel));
		Menu("web", null, true, LevelDone(0).Concat(LevelDone(1)).ToArray());
		Assert.Equal(new[] { true, true, false, false, true }, Enumerable.Range(0, 5).Select(LevelManager.SP.CanPlayLevel));
		Menu("web+winter");
		Assert.Equal(new[] { false, false, false, true, false }, Enumerable.Range(0, 5).Select(LevelManager.SP.CanPlayLevel));
		Assert.Equal(3, Profile.selectedLevel);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PlayerNamesNeedTwoLettersAndThreeToStay()
	{
		// A one-letter welcome name is ignored; the device's name stays.
		Menu(returning: false);
		string device = Profile.GetDefaultName();
		// A one-letter welcome name is dropped and the device name stays.
		TestGame.Run("type WelcomeNameInput A", "send MainMenu OnPress_WelcomeContinue", "frames 1");
		Assert.Equal(device, Profile.playerName);
		// Two letters pass the welcome and the options...
		TestGame.Run("send MainMenu OnPress_OpenOptions", "type OptionsNameInput X", "frames 1");
		Assert.Equal(device, Profile.playerName);
		TestGame.Run("type OptionsNameInput Al", "frames 1", "send OptionsGUI OnPress_CloseOptions", "frames 1");
		Assert.Equal("Al", PlayerPrefs.GetString("playerName", ""));
		// ...but opening the options again replaces a name under three letters with the device's.
		TestGame.Run("send MainMenu OnPress_OpenOptions", "frames 1");
		Assert.Equal(device, Text("OptionsNameInputText"));
		Assert.Empty(Host.Exceptions);
	}
}
