using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// Scenes 3-6: levels 0-3. A plain ground (top at y 0) over the crates' drop area, five spawn lanes at z 100
	/// facing +z, a row of cacti at z 200, the big ramp at z 400 with two gaps over its jump (the second needs the
	/// first on the same jump), eight side ramps with a gap each and a simple gap, the shady dealer's start and
	/// ends, and a death zone under everything. Level 3 (snow) has an ice patch on the landing.
	/// </summary>
	static void Level(int level)
	{
		string prefix = "L" + level + "_";
		GameObject root = LevelCommon();
		Box("Ground", root, new Vector3(750f, -5f, 750f), new Vector3(1500f, 10f, 1500f));
		for (int i = 0; i < 5; i++)
			Add<SpawnPoint>(Obj("SpawnPoint" + i, root, new Vector3(480f + 10f * i, 1.5f, 100f)));
		for (int i = 0; i < 5; i++)
		{
			GameObject cactus = Box("Cactus", root, new Vector3(480f + 10f * i, 1.5f, 200f), new Vector3(1f, 3f, 1f));
			Add<MeshRenderer>(Obj("cactus_mesh", cactus));
			Add<Rigidbody>(cactus, r => { r.useGravity = false; r.mass = 0.2f; });
			Add<Cactus>(cactus);
		}

		// The big jump leaves its ramp at z ~434, y ~14. Its far gap counts only while the car is still in the first
		// one's volume (GapTrigger.startingPoint), and only 2 s after it (VehicleStunting.TriggerGap): a boosted jump.
		float top = Ramp("BigRamp", root, new Vector3(500f, 0f, 400f), 60f, 40f, 30f).z;
		GapTrigger first = Gap(root, prefix + "BigJump", new Vector3(500f, 19f, top + 52f), new Vector3(60f, 42f, 100f), 300, null);
		Gap(root, prefix + "BigJumpFar", new Vector3(500f, 19f, top + 85f), new Vector3(60f, 42f, 6f), 500, first);
		// A row of smaller ramps, each with its gap (GapsPerLevel in all); the one at x 300 also has a simple gap.
		foreach (float x in new[] { 100f, 200f, 300f, 400f, 600f, 700f, 800f, 900f })
		{
			float side = Ramp("SideRamp" + x, root, new Vector3(x, 0f, 400f), 20f, 24f, 24f).z;
			Gap(root, prefix + "SideJump" + x, new Vector3(x, 19f, side + 15f), new Vector3(20f, 42f, 6f), 200, null);
		}
		GameObject simple = Box("SimpleGap", root, new Vector3(300f, 18f, 460f), new Vector3(20f, 24f, 6f), true);
		Add<SimpleGapTrigger>(simple, g => { g.gapName = prefix + "SideAir"; g.gapPoints = 150; });
		if (level == 3) Box("Ice", root, new Vector3(500f, -0.45f, 560f), new Vector3(60f, 1f, 80f));

		GameObject dealer = Obj("ShadyDealer", root, new Vector3(650f, 0f, 150f));
		Obj("path", dealer).AddComponent<MeshRenderer>();
		// ShadyDealerStart switches only the first finish gate on for a race and off outside one: the other lies under it.
		ShadyDealerEnd firstEnd = DealerEnd(dealer, new Vector3(-20f, 1f, 750f));
		ShadyDealerEnd[] ends = { firstEnd, DealerEnd(firstEnd.gameObject, new Vector3(40f, 0f, 0f)) };
		GameObject start = Box("ShadyDealerStart", dealer, new Vector3(0f, 1.5f, 0f), new Vector3(6f, 5f, 8f), true);
		Add<MeshRenderer>(Obj("Plane", start));
		Add<ShadyDealerStart>(start, s => s.nextCheckpoint = ends);

		EventObjects(3 + level, root);
		SetStuntRoot();
	}

	/// <summary>Scene 8: the tank level, five arenas LEVEL_1..LEVEL_5 (spawn point areas 0..4), each with its own ground and eight spawn points round its middle.</summary>
	static void TankLevel()
	{
		GameObject root = LevelCommon();
		for (int a = 0; a < 5; a++)
		{
			Vector3 middle = new Vector3(150f + 300f * a, 0f, 750f);
			GameObject arena = Obj("LEVEL_" + (a + 1), root, middle);
			Box("Ground", arena, new Vector3(0f, -5f, 0f), new Vector3(250f, 10f, 250f));
			for (int i = 0; i < 8; i++)
			{
				float angle = i * 45f;
				GameObject sp = Obj("SpawnPoint" + i, arena, Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 1.5f, -60f));
				sp.transform.rotation = Quaternion.Euler(0f, angle, 0f);
				int area = a;
				Add<SpawnPoint>(sp, s => s.spawnPointArea = area);
			}
		}
		EventObjects(8, root);
		SetStuntRoot();
	}

	/// <summary>What every level scene holds: HUD, event HUD, menus, managers, camera, death zone; returns the geometry root.</summary>
	static GameObject LevelCommon()
	{
		Add<Achievements>(Obj("Achievements"));
		Add<AudioManager>(Obj("AudioManager"));
		GameObject effects = Obj("EffectsManager");
		Add<EffectsManager>(effects, e => e.effects = new[] { "VehicleCollision", "Coingrab", "BombExplosion" }.Select(n =>
		{
			GameObject effect = Obj(n, effects);
			Add<ParticleSystem>(effect);
			effect.SetActive(false);
			return effect;
		}).ToArray());
		GameObject ui = Obj("UI Root", null, new Vector3(-5000f, 0f, 0f));
		Popups(ui);
		GameObject gameManager = Obj("GameManager");
		// The touch buttons wake before GameGUI hides them on desktop: PlayerController reads MobileInput.SP everywhere.
		MobileGUI mobile = MobileControls(ui);
		OptionsGUI options = Options(ui);
		HUD(ui, gameManager, options, mobile);
		EventHUD(ui);
		ShopWindow(ui);
		GameObject tutorial = Obj("TutorialGUI", ui);
		GameObject tutorialPanel = Obj("TutorialPanel", tutorial);
		Add<TutorialGUI>(tutorial, t => { t.tutorialPanel = tutorialPanel; t.tutorialLabel = Label(tutorialPanel, "TutorialLabel"); });

		GameObject cam = Obj("Main Camera", null, new Vector3(500f, 6f, 85f));
		cam.tag = "MainCamera";
		Add<Camera>(cam);
		Add<AudioListener>(cam);
		Add<FollowCamera>(cam);

		Add<PhotonView>(gameManager, v => v.viewID = 1);
		Add<PhotonView>(gameManager, v => v.viewID = 2);
		Add<GameManager>(gameManager);
		GameObject arrow = Obj("ArrowIndicator");
		Add<MeshRenderer>(Obj("arrow_mesh", arrow));
		Add<ParentObjectTo>(arrow);
		Add<EventManager>(gameManager, e => { e.arrowIndicator = arrow; e.enabled = false; });

		Add<DeathZone>(Box("DeathZone", null, new Vector3(750f, -40f, 750f), new Vector3(6000f, 20f, 6000f), true));
		return Obj("Level");
	}

	static void SetStuntRoot()
	{
		EventManager events = GameObject.Find("GameManager").GetComponent<EventManager>();
		events.stuntObjectsRoot = GameObject.Find("StuntObjects");
	}

	/// <summary>A ramp rising towards +z from foot (the middle of its lower edge): three pieces at a third, two thirds and all of
	/// the angle, so a car's nose rides up it; returns the middle of its upper edge.</summary>
	static Vector3 Ramp(string name, GameObject parent, Vector3 foot, float width, float length, float angle)
	{
		for (int i = 1; i <= 3; i++)
		{
			Quaternion rot = Quaternion.Euler(-angle * i / 3f, 0f, 0f);
			float piece = length * (i == 3 ? 0.5f : 0.25f);
			GameObject ramp = Box(name + i, parent, foot + rot * new Vector3(0f, -1f, piece * 0.5f), new Vector3(width, 2f, piece));
			ramp.transform.rotation = rot;
			foot += rot * Vector3.forward * piece;
		}
		return foot;
	}

	/// <summary>A gap trigger from below the ground up high, with its marker renderer.</summary>
	public static GapTrigger Gap(GameObject parent, string gapName, Vector3 centre, Vector3 size, int points, GapTrigger startingPoint)
	{
		GameObject go = Box("Gap_" + gapName, parent, centre, size, true);
		Add<MeshRenderer>(Obj("marker", go));
		return Add<GapTrigger>(go, g => { g.gapName = gapName; g.gapPoints = points; g.startingPoint = startingPoint; });
	}

	static ShadyDealerEnd DealerEnd(GameObject dealer, Vector3 position)
	{
		GameObject end = Box("ShadyDealerEnd", dealer, position, new Vector3(10f, 6f, 4f), true);
		Add<MeshRenderer>(Obj("Plane", end));
		return Add<ShadyDealerEnd>(end);
	}

	/// <summary>The in-game HUD (GameGUI) with its GUI camera, pause menu, fades and shady dealer offer.</summary>
	static void HUD(GameObject ui, GameObject gameManager, OptionsGUI options, MobileGUI mobileGUI)
	{
		GameObject go = Obj("GameGUI", ui);
		mobileGUI.guiCam = Add<Camera>(Obj("GUICamera", go, new Vector3(0f, 0f, -10f)));
		GameObject ingame = Obj("Ingame", go);
		GameObject mobile = mobileGUI.leftButton.transform.parent.gameObject;
		GameObject templates = Obj("Templates", go);
		templates.SetActive(false);
		GameObject menu = Obj("Menu", go);
		GameObject menuBG = Obj("MenuBG", go);
		GameObject fade = Obj("FadePanel", go);
		// The fades end by telling the game manager to leave.
		GameObject fadeOut = Fader(go, "FadeOut", gameManager, "QuitTheGame").gameObject;
		GameObject fadeOutGarage = Fader(go, "FadeOutGarage", gameManager, "GoGarage").gameObject;
		GameObject shady = Obj("ShadyDealerPanel", go);
		foreach (GameObject panel in new[] { ingame, menu, menuBG, fade, shady }) Add<UIPanel>(panel);
		foreach (GameObject hidden in new[] { menu, menuBG, shady }) hidden.SetActive(false);

		GameObject cash = Obj("CashIndicator", ingame);
		Sprite(cash, "Sprite (cashBackground)", "cash_background_shop");
		GameObject multiplier = Obj("Multiplier", ingame, new Vector3(600f, 175f, 0f));
		GameObject nitro = Obj("Nitro", ingame, new Vector3(-85f, 54f, 0f));
		GameObject cashAdded = Obj("CashAdded", ingame);
		UILabel cashAddedTemplate = Label(templates, "CashAddedLabel");
		Add<TweenAlpha>(cashAddedTemplate.gameObject, t => { t.from = 1f; t.to = 0f; t.duration = 0.5f; t.delay = 2f; });
		GameObject garageButton = Obj("GarageButton", ingame);
		GameObject levelProgress = Obj("LevelProgress", menu);
		Label(Obj("ResumeButton", menu), "ResumeLabel", "Resume");
		Label(Obj("OptionsButton", menu), "OptionsLabel", "Options");
		Label(Obj("GarageButton_Menu", menu), "GarageMenuLabel", "Garage");
		Label(Obj("QuitButton", menu), "QuitLabel", "Quit");
		Label(Obj("NextLevelButton", ingame), "NextLevelLabel", "Next level");
		Label(garageButton, "GarageLabel", "Garage");
		Label(shady, "ShadyTitle", "SHADY_EVENT_TEXT");
		Label(Obj("ShadyYesButton", shady), "ShadyYesLabel", "SHADY_YES");
		Label(Obj("ShadyNoButton", shady), "ShadyNoLabel", "SHADY_NO");

		Add<GameGUI>(go, g =>
		{
			g.multiplierX = Sprite(multiplier, "MultiplierX", "x");
			g.multiplierBackground = Sprite(multiplier, "MultiplierBackground", "multiplier_bg");
			g.multiplierBar = Add<UIFilledSprite>(Obj("MultiplierBar", multiplier));
			g.bulletIcon = Sprite(multiplier, "BulletIcon", "bullet");
			g.multiplierTexts = new UISprite[5];
			for (int i = 0; i < 5; i++) g.multiplierTexts[i] = Sprite(multiplier, "Multiplier" + (i + 1), (i + 1).ToString());
			g.multiplierObject = multiplier.transform;
			g.nitroBar = Add<UIFilledSprite>(Obj("NitroBar", nitro));
			g.nitroFire = Sprite(nitro, "NitroFire", "fire");
			g.nitroObject = nitro.transform;
			g.stuntText = Label(ingame, "StuntText");
			Add<TweenScale>(g.stuntText.gameObject, t => t.enabled = false);
			g.stuntTextSmall = Label(ingame, "StuntTextSmall");
			g.stuntComboScore = Label(ingame, "StuntComboScore");
			g.stuntSequenceScore = Label(ingame, "StuntSequenceScore");
			g.playerLevelText = Label(ingame, "PlayerLevelText");
			g.carProgressText = Label(ingame, "CarProgressText");
			g.playerLevelProgressBar = Add<UISlider>(Obj("PlayerLevelBar", ingame));
			g.carProgressBar = Add<UISlider>(Obj("CarProgressBar", ingame));
			g.cashText = Label(cash, "CashText");
			g.cashIndicator = cash.transform;
			g.cashButton = Obj("CashButton", cash);
			g.cashAddedContainer = cashAdded.transform;
			g.cashAddedPrefab = cashAddedTemplate.transform;
			g.playerNamesContainer = Obj("PlayerNames", ingame);
			g.FadePanel = fade.GetComponent<UIPanel>();
			g.FadePlane = Sprite(fade, "FadePlane", "black");
			g.IntroText = Label(fade, "IntroText");
			g.ingamePanel = ingame.GetComponent<UIPanel>();
			g.menu = menu.GetComponent<UIPanel>();
			g.menuBG = menuBG.GetComponent<UIPanel>();
			g.options = options.optionsPanel.GetComponent<UIPanel>();
			g.fadeOut = fadeOut.GetComponent<UIPanel>();
			g.fadeOutGarage = fadeOutGarage.GetComponent<UIPanel>();
			g.mobileButtons = mobile.GetComponent<UIPanel>();
			g.resumeButton = menu.transform.Find("ResumeButton").gameObject;
			g.optionsKeys = Add<UIButtonKeys>(menu.transform.Find("OptionsButton").gameObject);
			g.quitKeys = Add<UIButtonKeys>(menu.transform.Find("QuitButton").gameObject);
			g.garageButton_Menu = Add<UIImageButton>(menu.transform.Find("GarageButton_Menu").gameObject);
			g.nextLevelButton = Add<UIImageButton>(ingame.transform.Find("NextLevelButton").gameObject);
			g.garageButton = Add<UIImageButton>(garageButton);
			g.garageNewCarsText = Label(garageButton, "GarageNewCars");
			g.menuPingText = Label(menu, "MenuPingText");
			g.levelProgress = levelProgress;
			g.completionScore = Label(levelProgress, "CompletionScore");
			g.completionRingsFound = Label(levelProgress, "CompletionGaps");
			g.completionEvents = Label(levelProgress, "CompletionEvents");
			g.completeThis = Label(levelProgress, "CompleteThis");
			g.shadyDealerPanel = shady.GetComponent<UIPanel>();
			g.shadyCarSprite = Sprite(shady, "ShadyCarSprite");
			g.sfxCheckbox = options.sfxCheckbox;
			g.musicCheckbox = options.musicCheckbox;
			g.playerNameInput = options.playerNameInput;
		});
	}

	/// <summary>The options popup (OptionsGUI) that the pause menu opens; its lists answer to OptionsGUI.</summary>
	static OptionsGUI Options(GameObject ui)
	{
		GameObject go = Obj("OptionsGUI", ui);
		GameObject panel = Obj("OptionsPanel", go);
		GameObject language = Obj("LanguageSelector", panel);
		GameObject server = Obj("ServerSelector", panel);
		GameObject config = Obj("StandaloneConfig", panel);
		foreach (GameObject hidden in new[] { panel, language, server, config }) hidden.SetActive(false);
		Label(Obj("CloseOptionsButton", panel), "CloseOptionsLabel", "Back");
		Label(panel, "SoundLabel", "Sound");
		Label(panel, "MusicLabel", "Music");
		return Add<OptionsGUI>(go, o =>
		{
			o.optionsPanel = panel;
			o.languageSelector = language;
			o.serverSelector = server;
			o.standaloneConfig = config;
			o.configLabel = Label(config, "ConfigLabel");
			o.startButton = Obj("SfxCheckbox", panel);
			o.sfxCheckbox = Add<UICheckbox>(o.startButton);
			o.musicCheckbox = Add<UICheckbox>(Obj("MusicCheckbox", panel));
			GameObject name = Obj("PlayerNameInput", panel);
			o.playerNameInput = Add<UIInput>(name, i => i.label = Label(name, "PlayerNameText"));
			o.languageList = Add<UIPopupList>(Obj("LanguageList", language), l => { l.eventReceiver = go; l.functionName = "OnLanguageChange"; });
			o.serverList = Add<UIPopupList>(Obj("ServerList", server), l => { l.eventReceiver = go; l.functionName = "OnServerChange"; l.items.AddRange(new[] { "EU", "US", "Asia" }); });
			o.restoreIAPbutton = Obj("RestoreIAPButton", panel);
		});
	}

	/// <summary>The event HUD (EventGUI): feedback, event text and announcement, the scoreboard and the tank battle's board.</summary>
	static void EventHUD(GameObject ui)
	{
		GameObject go = Obj("EventGUI", ui);
		Add<AudioSource>(go);
		GameObject board = Obj("Scoreboard", go);
		GameObject tank = Obj("TankScoreboard", go);
		GameObject extra = Obj("ExtraStats", tank);
		GameObject info = Obj("InfoMessageBackground", go);
		Sprite(info, "InfoBackground", "info_bg");
		Add<EventGUI>(go, e =>
		{
			e.feedbackText = Label(go, "FeedbackText");
			e.scoreboardParent = board;
			e.scoreboardPlayerTabText = Label(board, "ScoreTabPlayers", "PLAYERS");
			e.scoreboardScoreTabText = Label(board, "ScoreTabScore");
			e.scoreboardPlayers = Label(board, "ScoreboardPlayers");
			e.scoreboardScore = Label(board, "ScoreboardScore");
			e.scoreboardRankings = Label(board, "ScoreboardLevels");
			e.infoMessageText = Label(go, "InfoMessage");
			e.infoMessageBackgroundGO = info;
			e.eventText = Label(go, "EventText");
			e.eventTextNumber = Label(go, "EventTimer");
			e.TBSB_Parent = tank;
			e.TBSB_Players = Label(tank, "TankPlayers");
			e.TBSB_Score = Label(tank, "TankScore");
			e.TBSB_Kills = Label(tank, "TankKills");
			e.TBSB_Deaths = Label(tank, "TankDeaths");
			e.TBSB_Wins = Label(tank, "TankWins");
			e.TBSB_Rankings = Label(tank, "TankRanks");
			e.playerLevelBar = Add<UISlider>(Obj("BattleLevelBar", tank));
			e.playerLevel = Label(tank, "BattleLevel");
			e.playerLevelNext = Label(tank, "BattleLevelNext");
			e.extraStats = extra.transform;
			e.extraStats1 = Label(extra, "ExtraStats1");
			e.extraStats2 = Label(extra, "ExtraStats2");
			e.extraStats3 = Label(extra, "ExtraStats3");
			e.extraStats4 = Label(extra, "ExtraStats4");
			e.MobilePromo = Obj("MobilePromo", go).transform;
		});
		tank.SetActive(false);
	}

	/// <summary>The touch buttons (the HUD's mobile panel; each with its MobileInput part) and MobileGUI, which turns touches into their OnPress.</summary>
	static MobileGUI MobileControls(GameObject ui)
	{
		GameObject panel = Obj("MobileButtons", ui);
		Add<UIPanel>(panel);
		Label(Obj("HornButton", panel, new Vector3(0f, -4f, 0f)), "HornLabel", "Horn");
		return Add<MobileGUI>(Obj("MobileGUI", ui), m =>
		{
			m.leftButton = TouchButton(panel, "LeftButton", "left", new Vector3(-8f, -4f, 0f));
			m.rightButton = TouchButton(panel, "RightButton", "right", new Vector3(-5f, -4f, 0f));
			m.reverseButton = TouchButton(panel, "ReverseButton", "reverse", new Vector3(5f, -4f, 0f));
			m.gasButton = TouchButton(panel, "GasButton", "gas", new Vector3(8f, -4f, 0f));
			m.boostButton = TouchButton(panel, "BoostButton", "boost", new Vector3(8f, -1f, 0f));
			m.shootButton = TouchButton(panel, "ShootButton", "", new Vector3(5f, -1f, 0f));
		});
	}

	static GameObject TouchButton(GameObject panel, string name, string part, Vector3 position)
	{
		GameObject b = Box(name, panel, position, new Vector3(2f, 2f, 0.1f), true);
		b.layer = 5;
		Sprite(b, name + "Sprite", name.ToLower());
		Add<MobileInput>(b, i => i.button = part);
		return b;
	}
}
