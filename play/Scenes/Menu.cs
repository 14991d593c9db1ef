/*
 * Builds the main menu scene as a tree of named objects and wires each script by assigning its
 * fields directly, so no lookups by name are needed at run time. MainMenu first creates the
 * service objects, five scenery roots and the camera. It then builds the main panel, the level
 * select panel parked 2000 units to the right, the popups and the row templates, and fills
 * MainMenuGUI and LevelSelectGUI inside their Add callbacks from objects made just before. The
 * options, the shop window, the tutorial GUI and the shared popups follow under the same UI Root,
 * and most hidden panels are switched off together at the end. The small helpers below each create
 * a named child and attach one widget with its label or sprite.
 */
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// Scene 1: the main menu. The buttons send to the MainMenu object (OnPress_Play, OnPress_PlayLevel, OnPress_Garage,
	/// OnPress_PrevLevel/NextLevel, OnPress_BackToMain, OnPress_Shop, OnPress_OpenOptions, OnPress_Open/Close*,
	/// OnPress_WelcomeContinue, OnPress_FriendJoin, OnPress_QuitGame, OnPress_PopupYes/No...), the options to OptionsGUI
	/// (OnPress_CloseOptions; the SFXCheckbox/MusicCheckbox take OnClick, LanguageList/ServerList take a typed pick),
	/// the shop window to ShopGUI (CloseShopWindow), the popup to GUIUtils (PopupOKPressed).
	/// </summary>
	static void MainMenu()
	{
		Add<Achievements>(Obj("Achievements"));
		Add<MINEVELLeaderBoards>(Obj("LeaderBoards"), b => b.numberOfItems = 10);
		Add<Tutorial>(Obj("Tutorial"));

		// The scenery of each level (level 4 is the tank level); MainMenu shows the selected one with the car on it.
		GameObject scenery = Obj("Scenery");
		// There are five roots, indices 0 to 3 and 4, matching the five level names built below.
		// MainMenu receives this array, so its length and order must stay in step with levelNames.
		GameObject[] levels = new GameObject[5];
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i] = Obj("Scenery_Level" + i, scenery);
			Box("Ground", levels[i], new Vector3(0f, -0.5f, 0f), new Vector3(50f, 1f, 50f));
		}
		// The spawn point sits 0.5 above the origin, on top of the ground boxes: each is centred
		// at -0.5 with height 1, so its top face is at y = 0.
		Transform spawn = Obj("CarSpawnPoint", scenery, new Vector3(0f, 0.5f, 0f)).transform;
		GameObject cam = Obj("Main Camera", null, new Vector3(0f, 2f, -6f));
		// The "MainCamera" tag is what Unity's Camera.main looks up.
		cam.tag = "MainCamera";
		Add<Camera>(cam);

		GameObject ui = Obj("UI Root");
		// The MainMenu object is a root of its own, not under UI Root. It is created this early
		// because the faders further down take it as their receiver.
		GameObject mainMenuGo = Obj("MainMenu");
		GameObject guiGo = Obj("MainMenuGUI", ui);

		// ---- main panel
		GameObject main = Obj("MainPanel", guiGo);
		GameObject quit = Obj("QuitButton", main);
		GameObject garageButton = Obj("GarageButton", main);
		// The tween starts disabled, so nothing plays at load. Once enabled, it scales the button
		// to 110% in x and y.
		Add<TweenScale>(garageButton, t => { t.to = new Vector3(1.1f, 1.1f, 1f); t.enabled = false; });
		GameObject logo = Obj("Logo", main);
		GameObject branding = Obj("MobileBranding", main);
		Add<Branding>(branding, b =>
		{
			b.defaultBranding = Sprite(branding, "DefaultBranding", "publisher_logo").gameObject;
			b.customBrandingTexture = Add<UITexture>(Obj("CustomBranding", branding));
			// At load the default branding sprite shows and the custom texture stays hidden.
			b.customBrandingTexture.gameObject.SetActive(false);
		});
		GameObject badges = Obj("MobileBadges", main);
		// The three badge children are only named objects, and they exist before MobileBadges is
		// added.
		foreach (string b in new[] { "amazonBadge", "googleBadge", "iphoneBadge" }) Obj(b, badges);
		Add<MobileBadges>(badges);

		// ---- level select panel, off screen to the right until Play
		GameObject select = Obj("LevelSelectPanel", guiGo, new Vector3(2000f, 0f, 0f));
		Transform[] levelNames = new Transform[5];
		UILabel[] online = new UILabel[5];
		for (int i = 0; i < levelNames.Length; i++)
		{
			// For example, i = 0 gives "LEVEL 1", i = 3 gives "LEVEL 4" and i = 4 gives "TANK
			// BATTLE". Each online label is a child of its level name, so it moves with it.
			levelNames[i] = Label(select, "LevelName" + i, i < 4 ? "LEVEL " + (i + 1) : "TANK BATTLE").transform;
			online[i] = Label(levelNames[i].gameObject, "Online" + i);
		}
		GameObject levelPlay = Obj("LevelPlayButton", select);
		Add<TweenScale>(levelPlay, t => { t.to = new Vector3(1.1f, 1.1f, 1f); t.enabled = false; });
		UIButtonKeys levelPlayKeys = Add<UIButtonKeys>(levelPlay);
		GameObject friendButton = Obj("FriendJoinButton", select);
		GameObject cashLs = Obj("CashIndicatorLS", select, new Vector3(-100f, 300f, 0f));

		GameObject completion = Obj("LevelCompletion", select);
		GameObject stats = Obj("LevelStatsPanel", select);
		GameObject progressLabel = Label(select, "ProgressLabel", "LEVEL_PROGRESS").gameObject;
		GameObject progressPercent = Obj("ProgressPercent", select);
		// The component is disabled inside its own callback, so Unity calls none of its Update
		// methods until some code enables it.
		Add<LevelSelectGUI>(Obj("LevelSelectGUI", select), s =>
		{
			s.enabled = false;
			s.playButton = levelPlay;
			// playButton and playButtonButton are the same object: the GameObject and its
			// UIButtonKeys.
			s.playButtonButton = levelPlayKeys;
			s.levelBackButton = Add<UIButtonKeys>(Obj("BackButton", select));
			s.levelRightArrow = Add<UIButtonKeys>(Obj("NextLevelButton", select));
			s.levelLeftArrow = Add<UIButtonKeys>(Obj("PrevLevelButton", select));
			s.friendJoinGO = friendButton;
			s.onlinePlayerLabels = online;
			s.GOlevelLocked = Label(select, "LevelLocked", "LEVEL_LOCKED").gameObject;
			s.GOlevelLocked_Tank = Label(select, "LevelLockedTank", "LEVEL_LOCKED_TANK").gameObject;
			s.levelPlatformLocked = Label(select, "LevelPlatformLocked", "LEVEL_PLATFORMLOCKED").gameObject;
			s.lockedGrey = Sprite(select, "LockedGrey").gameObject;
			s.GOlevelCompletion = completion;
			s.levelCompletionSlider = Add<UISlider>(Obj("CompletionSlider", completion));
			s.completionRingsFound = Label(completion, "GapsFound");
			s.completionEvents = Label(completion, "EventsWon");
			s.completionScore = Label(completion, "Score");
			s.completeThis = Label(completion, "CompleteThis");
			s.GOlevelStats = stats;
			s.stats1 = Label(stats, "Stats1", "STARTED | RACERS MET | DISTANCE");
			s.stats1data = Label(stats, "Stats1Data");
			s.stats2 = Label(stats, "Stats2", "EVENTS | WON | SCORE");
			s.stats2data = Label(stats, "Stats2Data");
			s.stats3 = Label(stats, "Stats3", "CASH | COMBO | CRATES");
			s.stats3data = Label(stats, "Stats3Data");
			s.GOlevelStats_Tank = Label(select, "LevelStatsTank", "TANK_STATS").gameObject;
			s.progressLabel = progressLabel;
			s.progressBar = Add<UISlider>(Obj("ProgressBar", select)).gameObject;
			s.progressPercent = progressPercent;
			s.percentProgress = Label(progressPercent, "Percent");
		});

		// ---- popups (hidden) and faders
		GameObject popups = Obj("Popups", guiGo);
		GameObject welcome = Obj("WelcomePanel", popups);
		Label(welcome, "WelcomeTitle", "WELCOME_TITLE");
		// This one input is assigned to two MainMenuGUI fields further down.
		UIInput welcomeName = TextInput(welcome, "WelcomeNameInput");
		GameObject welcomeContinue = Obj("WelcomeContinue", welcome);
		GameObject leaderboards = Obj("LeaderboardsPanel", popups);
		GameObject achievements = Obj("AchievementsPanel", popups);
		GameObject credits = Obj("CreditsPanel", popups);
		Label(credits, "CreditsText", "CREDITS");
		GameObject freeCredits = Obj("FreeCreditsPanel", popups);
		Label(freeCredits, "FreeCreditsText", "FREECREDITS_TEXT");
		GameObject friendJoin = Obj("FriendJoinPanel", popups);
		Label(friendJoin, "FriendJoinTitle", "MAINMENU_JOINFRIEND");
		GameObject feedback = Obj("FriendFeedback", friendJoin);
		GameObject minor = Obj("MinorPopup", popups);
		GameObject levelFade = Obj("LevelFade", guiGo);
		// The panel starts at alpha 0. Both tweens act on the same object: fadeIn goes 0 to 1 over
		// 0.25 s, and fadeOut waits 0.25 s, then goes 1 to 0 over 0.25 s. If both start together,
		// the panel is fully opaque at 0.25 s and clear again at 0.5 s.
		UIPanel levelFadePanel = Add<UIPanel>(levelFade, p => p.alpha = 0f);
		TweenAlpha fadeIn = Add<TweenAlpha>(levelFade, t => { t.from = 0f; t.to = 1f; t.duration = 0.25f; t.enabled = false; });
		TweenAlpha fadeOut = Add<TweenAlpha>(levelFade, t => { t.from = 1f; t.to = 0f; t.delay = 0.25f; t.duration = 0.25f; t.enabled = false; });

		// Row prefabs the lists are filled with (kept under a hidden holder, as prefabs are not in the scene).
		GameObject templates = Obj("Templates", guiGo);
		GameObject achievementEntry = Obj("AchievementEntry", templates);
		Label(achievementEntry, "title");
		Label(achievementEntry, "desc");
		Obj("SilverCup", achievementEntry);
		// In a new achievement row, the silver cup shows and the gold cup is hidden.
		Obj("GoldCup", achievementEntry).SetActive(false);
		GameObject leaderboardEntry = Obj("LeaderboardEntry", templates);
		// Leaderboard rows have their labels wired into a LeaderboardsGUIItem. Achievement rows
		// get no item component, only the named children above.
		Add<LeaderboardsGUIItem>(leaderboardEntry, e => { e.nameLabel = Label(leaderboardEntry, "Name"); e.scoreLabel = Label(leaderboardEntry, "Score"); });

		Add<MainMenuGUI>(guiGo, g =>
		{
			// The UIPanel components for the main and level select panels are created here, not
			// earlier.
			g.mainPanel = Add<UIPanel>(main);
			g.levelSelectPanel = Add<UIPanel>(select);
			g.playButton = Obj("PlayButton", main);
			g.tutGarageButton = garageButton;
			// tutPlayButton and levelPlayButton point at the same object, the level select Play
			// button.
			g.tutPlayButton = levelPlay;
			g.levelPlayButton = levelPlay;
			g.quitButton = quit;
			g.cashText = Label(main, "Cash");
			g.carText = Label(main, "Car");
			g.carProgressBar = Add<UISlider>(Obj("CarProgressBar", main));
			g.nextCarLevel = Label(main, "NextCarLevel");
			g.playerLevel = Label(main, "PlayerLevel");
			g.playerProgressBar = Add<UISlider>(Obj("PlayerProgressBar", main));
			g.nextPlayerLevel = Label(main, "NextPlayerLevel");
			g.gameProgressBar = Add<UISlider>(Obj("GameProgressBar", main));
			g.gameProgressLabel = Label(main, "GameProgress");
			g.playerStats1 = StatsTicker(main, "Stats1");
			g.playerStats2 = StatsTicker(main, "Stats2");
			g.boostStatusLabel = Label(main, "BoostStatus");
			g.gameversionLabel = Label(main, "Version");
			// The badge count label is nested two levels down, under a GarageBadge child of the
			// garage button.
			g.garageBadge = Label(Obj("GarageBadge", garageButton), "GarageBadgeCount");
			g.shopButton = Obj("ShopButton", main);
			g.freeCashButton = Obj("FreeCashButton", main).transform;
			g.getVanButton = Obj("GetVanButton", main);
			g.leaderBoardsButton = ImageButton(main, "LeaderboardsButton");
			g.leaderBoardsIcon = Sprite(g.leaderBoardsButton.gameObject, "LeaderboardsIcon");
			g.achievementsButton = ImageButton(main, "AchievementsButton");
			g.achievementsIcon = Sprite(g.achievementsButton.gameObject, "AchievementsIcon");
			GameObject creditsButton = Obj("CreditsButton", main);
			// This holds four main panel buttons. CreditsButton is made here and referenced
			// nowhere else in this method.
			g.tutObjects = new[] { g.leaderBoardsButton.gameObject, g.achievementsButton.gameObject, creditsButton, g.freeCashButton.gameObject };
			g.logo = logo;
			// The three logo sprites share the Logo parent, so whatever shows one of them works
			// inside that single object.
			g.cd2_logo = Sprite(logo, "GameLogo", "logo");
			g.cd2_christmas_logo = Sprite(logo, "WinterLogo", "logo_christmas");
			g.cd2_tank_logo = Sprite(logo, "TankLogo", "logo_tank");
			g.christmasTransform = Obj("WinterDecoration", main);
			g.addToSite = Obj("AddToSiteButton", main);
			// Add to site and standalone branding both start inactive, while mobile branding stays
			// active.
			g.addToSite.SetActive(false);
			g.mobileBranding = branding.transform;
			g.standaloneBranding = Obj("StandaloneBranding", main);
			g.standaloneBranding.SetActive(false);
			g.friendButton = friendButton;

			g.shopButtonLevelSelect = Obj("ShopButtonLS", select);
			g.cashIndicatorLevelSelect = cashLs.transform;
			g.cashText2 = Label(cashLs, "CashLS");
			g.mainmenuIndicatorLevelSelect = Obj("MainMenuIndicatorLS", select).transform;
			g.levelNames = levelNames;
			g.levelProgressbar = Add<UISlider>(Obj("LevelProgressBar", select));
			g.levelStats = Label(select, "LevelStats");

			g.welcomePanel = Add<UIPanel>(welcome);
			g.welcomeNameInput = welcomeName;
			g.welcomeScreenInputName = welcomeName;
			g.welcomeButtonSelected = welcomeContinue;

			g.leaderboardsPanel = Add<UIPanel>(leaderboards);
			g.leaderBoardsTitle = Label(leaderboards, "LeaderboardsTitle");
			g.leaderboardsWorldAnchor = Obj("World", leaderboards).transform;
			g.leaderboardsFriendsAnchor = Obj("Friends", leaderboards).transform;
			g.leaderboardsLocalAnchor = Obj("Local", leaderboards).transform;
			// The leaderboard clip is a separate UIPanel on its own child, apart from the
			// leaderboards panel itself.
			g.leaderboardPanelFix = Add<UIPanel>(Obj("LeaderboardsClip", leaderboards));
			g.leaderboardsDraggable = Add<UIDraggablePanel>(Obj("LeaderboardsScroll", leaderboards));
			g.leaderboardsEntry = leaderboardEntry;

			g.achievementsPanel = Add<UIPanel>(achievements);
			g.achievementsTitle = Label(achievements, "AchievementsTitle");
			g.achievementsAnchor = Obj("AchievementsList", achievements).transform;
			// The achievements list object is both the anchor rows go under and the draggable
			// scroll view.
			g.AchievementsScrollview = Add<UIDraggablePanel>(g.achievementsAnchor.gameObject);
			g.achievementSelectedButton = Obj("AchievementsClose", achievements);
			g.achievementEntry = achievementEntry;

			g.creditsPanel = Add<UIPanel>(credits);
			// This finds the "CreditsText" label created with the credits panel. If either name
			// changes, Find returns null and the .gameObject access throws a
			// NullReferenceException.
			g.creditsScrollview = Add<UIDraggablePanel>(credits.transform.Find("CreditsText").gameObject);
			g.creditsSelectedButton = Obj("CreditsClose", credits);
			g.freeCreditsPanel = Add<UIPanel>(freeCredits);
			g.friendJoinPanel = Add<UIPanel>(friendJoin);
			g.friendNameInput = TextInput(friendJoin, "FriendNameInput");
			g.friendsjoinSelectedObject = g.friendNameInput.gameObject;
			g.friendFeedback = feedback;
			g.friendFeedBackText = Label(feedback, "FriendFeedbackText");

			g.popupPanel = Add<UIPanel>(minor);
			g.popupTitleLabel = Label(minor, "MinorPopupTitle");
			g.popupTextLabel = Label(minor, "MinorPopupText");
			g.popupYesLabel = Label(minor, "MinorPopupYes");
			g.popupNoLabel = Label(minor, "MinorPopupNo");

			// Each fader takes the MainMenu object and a method name (PlayLevel or GoGarage), and
			// gets its loading label as a child.
			g.playFader = Fader(guiGo, "PlayFader", mainMenuGo, "PlayLevel");
			g.playLoadingLabel = Label(g.playFader.gameObject, "PlayLoading", "LOADING");
			g.garageFader = Fader(guiGo, "GarageFader", mainMenuGo, "GoGarage");
			g.garageLoadingLabel = Label(g.garageFader.gameObject, "GarageLoading", "LOADING");
			g.levelFadeIn = levelFadePanel;
			g.levelFadeInAlpha = fadeIn;
			g.levelFadeOutAlpha = fadeOut;
		});

		// MainMenu is added after MainMenuGUI. It shares the quit button object with the GUI.
		Add<MainMenu>(mainMenuGo, m =>
		{
			m.levels = levels;
			m.carSpawnPoint = spawn;
			m.quitButton = quit;
		});

		// ---- options: the panel and the two selectors open together
		GameObject optionsGo = Obj("OptionsGUI", ui);
		// The options panel and the two selectors are siblings under OptionsGUI. All three are
		// switched off at the end of this callback, after their children exist.
		Add<OptionsGUI>(optionsGo, o =>
		{
			o.optionsPanel = Obj("OptionsPanel", optionsGo);
			o.languageSelector = Obj("LanguageSelector", optionsGo);
			o.serverSelector = Obj("ServerSelector", optionsGo);
			Label(o.optionsPanel, "OptionsTitle", "MAINMENU_OPTIONS");
			o.startButton = Obj("OptionsClose", o.optionsPanel);
			o.sfxCheckbox = Add<UICheckbox>(Obj("SFXCheckbox", o.optionsPanel));
			o.musicCheckbox = Add<UICheckbox>(Obj("MusicCheckbox", o.optionsPanel));
			o.playerNameInput = TextInput(o.optionsPanel, "OptionsNameInput");
			// Both lists report a pick to the OptionsGUI object by method name: OnLanguageChange
			// or OnServerChange.
			o.languageList = PopupList(o.languageSelector, "LanguageList", optionsGo, "OnLanguageChange");
			o.serverList = PopupList(o.serverSelector, "ServerList", optionsGo, "OnServerChange");
			// The server list gets three fixed entries, while the language list is left empty
			// here.
			o.serverList.items.AddRange(new[] { "EU", "US", "Asia" });
			o.standaloneConfig = Obj("StandaloneConfig", o.optionsPanel);
			// The config object is hidden, but its ConfigHint label is still created beneath it
			// and assigned.
			o.standaloneConfig.SetActive(false);
			o.configLabel = Label(o.standaloneConfig, "ConfigHint");
			o.restoreIAPbutton = Obj("RestorePurchases", o.optionsPanel);
			o.optionsPanel.SetActive(false);
			o.languageSelector.SetActive(false);
			o.serverSelector.SetActive(false);
		});

		// ---- the coin shop window
		ShopWindow(ui);

		Add<TutorialGUI>(Obj("TutorialGUI", ui));
		Popups(ui);

		// These are deactivated last, once every component has been added to them. Feedback is a
		// child of friendJoin, so it stays off even when that panel is shown. The templates holder
		// keeps both row prefabs inactive.
		foreach (GameObject hidden in new[] { welcome, leaderboards, achievements, credits, freeCredits, friendJoin, feedback, minor, levelFade, templates })
			hidden.SetActive(false);
	}

	static UIInput TextInput(GameObject parent, string name)
	{
		GameObject go = Obj(name, parent);
		// The input's label is named after the input, for example "WelcomeNameInput" gives
		// "WelcomeNameInputText".
		return Add<UIInput>(go, i => i.label = Label(go, name + "Text"));
	}

	static UIPopupList PopupList(GameObject parent, string name, GameObject receiver, string function)
	{
		GameObject go = Obj(name, parent);
		// The list calls functionName on receiver, and its text label child is named name +
		// "Text".
		return Add<UIPopupList>(go, p => { p.eventReceiver = receiver; p.functionName = function; p.textLabel = Label(go, name + "Text"); });
	}

	static UIImageButton ImageButton(GameObject parent, string name)
	{
		GameObject go = Obj(name, parent);
		// The button's target sprite is named name + "Background", for example
		// "LeaderboardsButtonBackground".
		return Add<UIImageButton>(go, b => b.target = Sprite(go, name + "Background"));
	}

	/// <summary>A stats ticker label; it fades out (TweenAlpha played forward) when level select opens.</summary>
	static UILabel StatsTicker(GameObject parent, string name)
	{
		UILabel l = Label(parent, name);
		// The tween fades from 1 to 0 over 0.5 s and stays disabled until played.
		Add<TweenAlpha>(l.gameObject, t => { t.from = 1f; t.to = 0f; t.duration = 0.5f; t.enabled = false; });
		return l;
	}
}
