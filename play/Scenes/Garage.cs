using UnityEngine;

public static partial class SceneTable
{
	/// <summary>Scene 2: the garage.</summary>
	static void Garage() { GarageScene(); }

	/// <summary>Scene 7: the tank garage, the same scripts (GameUtils.IsInTankMode decides the mode).</summary>
	static void TankGarage() { GarageScene(); }

	/// <summary>
	/// The garage: the Garage object the buttons send to (OnPress_NextCar/PrevCar/Unlock/MaxCar/
	/// Color1/Color2/Camo/SelectCar/BackToMain/Shop/ShareFacebook/ShareTwitter), the car spawn point, GarageGUI
	/// with its labels, buttons and faders, the shop window and the popups.
	/// </summary>
	static void GarageScene()
	{
		Add<Achievements>(Obj("Achievements"));

		// The turntable: its floor, the spawn point on it and the camera looking at it.
		Box("Floor", null, new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
		GameObject cam = Obj("Main Camera", null, new Vector3(0f, 2f, -6f));
		cam.tag = "MainCamera";
		Add<Camera>(cam);

		GameObject ui = Obj("UI Root");
		GameObject tutorial = Obj("TutorialGUI", ui);
		Add<TutorialGUI>(tutorial, t => { t.tutorialPanel = Obj("TutorialPanel", tutorial); t.tutorialLabel = Label(t.tutorialPanel, "TutorialText"); });
		GameObject guiGo = Obj("GarageGUI", ui);
		// Created after GarageGUI, whose Start lists the new cars before Garage.Start shows the first one.
		GameObject garageGo = Obj("Garage");
		Add<AudioSource>(garageGo);
		Add<Garage>(garageGo, g => g.carSpawnPoint = Obj("CarSpawnPoint", null, new Vector3(0f, 0.5f, 0f)).transform);
		// The GUI camera (F11 toggles it on desktop).
		Add<Camera>(Obj("GUICamera", guiGo));
		Add<GarageGUI>(guiGo, g =>
		{
			g.carName = Label(guiGo, "CarName");
			g.newText = Label(guiGo, "NewText", "NEW").transform;
			g.baseStats = Label(guiGo, "MassClass");
			g.tmpStatus = Label(guiGo, "Status");
			g.carLevelLabel = Label(guiGo, "CarLevel");
			g.carProgressBar = Add<UISlider>(Obj("CarProgressBar", guiGo));
			g.topSpeedText = Label(guiGo, "TopSpeed");
			g.accelerationText = Label(guiGo, "Acceleration");
			g.nitroText = Label(guiGo, "Nitro");
			g.handlingText = Label(guiGo, "Handling");
			g.speedSlider = Add<UISlider>(Obj("TopSpeedSlider", guiGo));
			g.accelSlider = Add<UISlider>(Obj("AccelerationSlider", guiGo));
			g.nitroSlider = Add<UISlider>(Obj("NitroSlider", guiGo));
			g.handlingSlider = Add<UISlider>(Obj("HandlingSlider", guiGo));
			// Tank only: fire power, fire rate, weight, kills/deaths and the battle totals.
			g.firePowerText = Label(guiGo, "FirePower");
			g.fireRateText = Label(guiGo, "FireRate");
			g.weightText = Label(guiGo, "Weight");
			g.firePowerSlider = Add<UISlider>(Obj("FirePowerSlider", guiGo));
			g.fireRateSlider = Add<UISlider>(Obj("FireRateSlider", guiGo));
			g.weightSlider = Add<UISlider>(Obj("WeightSlider", guiGo));
			g.tankKDR = Label(guiGo, "TankKDR");
			g.tankGlobalStats = Label(guiGo, "TankStats");
			// The paint swatches: colour 1, colour 2 and the camo pattern.
			g.color1 = Sprite(guiGo, "Color1Swatch");
			g.color2 = Sprite(guiGo, "Color2Swatch");
			g.camo = Sprite(guiGo, "CamoSwatch");

			// Cash: the indicator (moved left when the cash button goes) with its background sprite.
			GameObject cash = Obj("CashIndicator", guiGo, new Vector3(-100f, 300f, 0f));
			Sprite(cash, "Sprite (cashBackground)", "cash_background");
			g.cashIndicator = cash.transform;
			g.cashText = Label(cash, "Cash");
			g.cashButton = Obj("CashButton", guiGo);

			// Browsing arrows; the left one is hidden on the first car during the tutorial.
			g.leftArrow = Obj("LeftArrow", guiGo);
			g.leftArrowKeys = Add<UIButtonKeys>(g.leftArrow);
			g.rightArrowKeys = Add<UIButtonKeys>(Obj("RightArrow", guiGo));
			// New-car badges: each label sits on a badge that is shown only with a count.
			g.newCarsLabel = Label(Obj("NewCarsBadgeRight", guiGo), "NewCarsRight");
			g.newCarsLabelLeft = Label(Obj("NewCarsBadgeLeft", guiGo), "NewCarsLeft");

			// Buy: the unlock button with its price (it pulses in the tutorial).
			g.unlockButton = Obj("UnlockButton", guiGo);
			Add<UIButtonKeys>(g.unlockButton);
			Add<TweenScale>(g.unlockButton, t => { t.to = new Vector3(1.1f, 1.1f, 1f); t.enabled = false; });
			g.unlockButtonText = Label(g.unlockButton, "UnlockPrice");
			g.tutBuybutton = g.unlockButton;
			// Select: the panel that slides in for a selectable vehicle, with its button.
			g.selectCar = Obj("SelectCar", guiGo, new Vector3(750f, -300f, 0f));
			g.tutSelectbutton = Obj("SelectButton", g.selectCar);
			Add<UIButtonKeys>(g.tutSelectbutton);
			Add<TweenScale>(g.tutSelectbutton, t => { t.to = new Vector3(1.1f, 1.1f, 1f); t.enabled = false; });
			// Max upgrade with its price.
			g.maxCarButton = Obj("MaxCarButton", guiGo);
			Add<UIButtonKeys>(g.maxCarButton);
			g.maxCostLabel = Label(g.maxCarButton, "MaxCost");
			g.backButton = Obj("BackButton", guiGo);
			Add<UIButtonKeys>(g.backButton);
			// Hidden during the tutorial.
			g.tutObjects = new[] { g.backButton };
			// Platform-locked cars point to the mobile stores; the news van to the share buttons.
			g.mobileBadges = Obj("MobileBadges", guiGo);
			g.socialMediaInfo = Obj("SocialMediaInfo", guiGo);
			Label(g.socialMediaInfo, "ShareInfo", "GARAGE_SHARE_NEWSVAN");

			// The faders: each fades in when activated, then calls the Garage object.
			g.fadeOutPlay = Fader(guiGo, "FadeOutPlay", garageGo, "SelectCar");
			g.fadeOutBack = Fader(guiGo, "FadeOutBack", garageGo, "BackToMain");
			g.playFader = Fader(guiGo, "PlayFader", garageGo, "PlayLevel");
		});

		ShopWindow(ui);
		Popups(ui);
	}
}
