using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Garage jobs G1-G6 (scene 2, and scene 7 in tank mode), reached from the menu's garage button.</summary>
public class GarageTests
{
	/// <summary>
	/// A returning player (tutorial done, car 0 owned, the given cash and prefs) starts the game and opens the
	/// garage from the menu.
	/// </summary>
	static void ToGarage(string flavour, int cash, params object[] prefs)
	{
		StartReturning(flavour, cash, prefs);
		TestGame.Run("send MainMenu OnPress_Garage", "seconds 1.5");
		Assert.Equal(GameUtils.buildSettings.tankBattle ? 7 : 2, Application.loadedLevel);
	}

	static void StartReturning(string flavour, int cash, params object[] prefs)
	{
		object[] profile = { "firstStartup", 1, "finishedTutorial", 1, "IsLowEnd", 0, "cash", cash, "timec", cash * 6, "car0unlocked", 1, "selectedCar", 0 };
		TestGame.Start(flavour, TestGame.Prefs(null, profile.Concat(prefs).ToArray()));
		// The splash streams the menu in (longer on the web).
		for (int i = 0; i < 1000 && Application.loadedLevel != 1; i++) Host.Frame();
		TestGame.Run("frames 10");
	}

	static void Press(string method, int times = 1)
	{
		for (int i = 0; i < times; i++) TestGame.Run("send Garage " + method, "frames 2");
	}

	static List<string> Screen() { return Commands.ScreenText(); }
	static PlayerManager P { get { return PlayerManager.SP; } }
	static string LastSound() { return Garage.SP.GetComponent<AudioSource>().played.LastOrDefault(); }
	static GameObject Shown(string prefab) { return GameObject.Find(prefab + "(Clone)"); }
	static IEnumerable<Material> Materials(GameObject go) { return go.GetComponentsInChildren<Renderer>().SelectMany(r => r.materials); }
	static string MassClass(GameObject vehicle)
	{
		int mass = vehicle.GetComponent<VehicleStatsModifier>().baseVehicleMass;
		return "MassClass: " + (mass < 3 ? "GARAGE_LIGHT" : mass < 6 ? "GARAGE_MEDIUM" : "GARAGE_HEAVY");
	}

	// ------------------------------------------------------------------ the jobs

	[Fact]
	public void G1_BrowsingShowsEachCarAndTankWithStatsMassClassLockAndBadges()
	{
		ToGarage("desktop", 30000);
		// The owned car: its level, mass class and the max-upgrade offer; no price.
		Assert.Contains("CarName: 1. 00", Screen());
		Assert.Contains("CarLevel: LVL_SHORT 1", Screen());
		Assert.Contains(MassClass(Shown("vehicle_00")), Screen());
		Assert.Contains("MaxCost: $9,000", Screen());
		Assert.DoesNotContain(Screen(), l => l.StartsWith("UnlockPrice"));
		// A new car one can buy: its price, the NEW tag, one more new car to the right.
		Press("OnPress_NextCar");
		Assert.Contains("CarName: 2. 01", Screen());
		Assert.Contains("UnlockPrice: $5,000", Screen());
		Assert.Contains("NewText: NEW", Screen());
		Assert.Contains("NewCarsRight: 1", Screen());
		Assert.Contains(MassClass(Shown("vehicle_01")), Screen());
		// A car above the player's level: the levels still to go, no price, a black silhouette.
		Press("OnPress_NextCar", 2);
		Assert.Contains("Status: GARAGE_NEEDLEVEL3 2 GARAGE_NEEDLEVEL4 1 GARAGE_NEEDLEVEL5", Screen());
		Assert.DoesNotContain(Screen(), l => l.StartsWith("UnlockPrice"));
		Assert.NotEmpty(Materials(Shown("vehicle_03")));
		Assert.All(Materials(Shown("vehicle_03")), m => { Assert.Equal(Color.black, m.color); Assert.Equal("Diffuse", m.shader.name); });
		// Back past the first car to the last: the news van, won by sharing; then a shady dealer's car.
		Press("OnPress_PrevCar", 4);
		Assert.Contains("CarName: 30. News Van", Screen());
		Assert.True(GarageGUI.SP.socialMediaInfo.activeInHierarchy);
		Press("OnPress_PrevCar");
		Assert.Contains("Status: GARAGE_UNLOCKSHADY", Screen());
		Assert.False(GarageGUI.SP.socialMediaInfo.activeInHierarchy);
		Assert.Empty(Host.Exceptions);
		// The first car shown is marked as well: in the tutorial, the first car, not yet bought.
		ToGarage("desktop", 15000, "car0unlocked", 0, "finishedTutorial", 0);
		Assert.Contains("CarName: 1. 00", Screen());
		Assert.Contains("NewText: NEW", Screen());

		// Tanks: the tank garage shows each tank's stats out of 10 and its kills and deaths.
		ToGarage("tank", 30000, "tank1kills", 6, "tank1deaths", 4);
		Press("OnPress_NextCar");
		TankStatsModifier tank = Shown("tank_01").GetComponent<TankStatsModifier>();
		Assert.Contains("CarName: 2. 01", Screen());
		Assert.Contains("FirePower: " + tank.firePower + "/10", Screen());
		Assert.Contains("FireRate: " + tank.fireRate + "/10", Screen());
		Assert.Contains("Weight: " + tank.tankMass + "/10", Screen());
		Assert.Contains("TankKDR: TANKBATTLE_KILLS: 6 TANKBATTLE_DEATHS: 4 TANKBATTLE_KDR: 1.5", Screen());
		Assert.Contains("UnlockPrice: $25,000", Screen());
		Press("OnPress_PrevCar", 2);
		Assert.Contains("CarName: 5. 04", Screen());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void G2_BuyingACarPaysAndSavesAndOneTooDearOpensTheShop()
	{
		ToGarage("desktop", 7000);
		Press("OnPress_NextCar");
		Press("OnPress_Unlock");
		Assert.True(P.cars[1].unlocked);
		Assert.Equal(2000, P.GetCash());
		Assert.Equal(1, PlayerPrefs.GetInt("car1unlocked"));
		Assert.Equal(2000, PlayerPrefs.GetInt("cash"));
		Assert.Contains("Cash: 2,000", Screen());
		Assert.DoesNotContain(Screen(), l => l.StartsWith("UnlockPrice"));
		Assert.Equal("unlockSound", LastSound());
		Assert.False(ShopGUI.SP.isVisible);
		// The next one costs 5000: refused, and the shop opens.
		Press("OnPress_NextCar");
		Press("OnPress_Unlock");
		Assert.False(P.cars[2].unlocked);
		Assert.Equal(2000, P.GetCash());
		Assert.Equal("notEnough", LastSound());
		Assert.True(ShopGUI.SP.isVisible);
		Assert.Contains("ShopCash: 2,000", Screen());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void G3_MaxUpgradingTakesEveryStatToTheTopAndOneTooDearOpensTheShop()
	{
		ToGarage("desktop", 18000, "car1unlocked", 1, "car2unlocked", 1);
		Press("OnPress_MaxCar");
		Assert.Equal(9000, P.GetCash());
		foreach (string stat in new[] { "CarLevel", "TopSpeed", "Acceleration", "Nitro", "Handling" })
			Assert.Contains(stat + ": LVL_SHORT 10", Screen());
		Assert.False(GarageGUI.SP.maxCarButton.activeSelf);
		Assert.Equal(GameUtils.GetXPForMaxLevel(), PlayerPrefs.GetFloat("car0topspeedcounter"));
		Assert.Equal("lvlMaxSound", LastSound());
		// The second takes the exact cash left.
		Press("OnPress_NextCar");
		Press("OnPress_MaxCar");
		Assert.Equal(0, P.GetCash());
		Assert.Equal(1f, GameUtils.GetCarLevel());
		// The third costs 9000 too.
		Press("OnPress_NextCar");
		Assert.Contains("MaxCost: $9,000", Screen());
		Press("OnPress_MaxCar");
		Assert.Equal(0, P.GetCash());
		Assert.Equal(0f, P.cars[2].topSpeedCounter);
		Assert.True(ShopGUI.SP.isVisible);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void G4_PaintingCyclesColour1Colour2AndCamoAndSavesThem()
	{
		ToGarage("tank", 30000, "color1", 7, "color2", 2, "camo", 3);
		Press("OnPress_Color1");
		Press("OnPress_Color2");
		Press("OnPress_Camo");
		// 8 colours and 4 camo patterns: the last ones wrap to the first.
		Assert.Equal(0, P.color1);
		Assert.Equal(3, P.color2);
		Assert.Equal(0, P.camo);
		Assert.Equal(P.allColors[0], GarageGUI.SP.color1.color);
		Assert.Equal(P.allColors[3], GarageGUI.SP.color2.color);
		Assert.Equal("camo_0", GarageGUI.SP.camo.spriteName);
		Material body = Materials(Shown("tank_00")).First(m => m.shader.name == "Custom/Tank");
		Assert.Equal(P.allColors[0], body.GetColor("_Color"));
		Assert.Equal(P.allColors[3], body.GetColor("_SecondColor"));
		Assert.Same(P.allCamo[0], body.GetTexture("_ColorMap"));
		Assert.Equal(new[] { 0, 3, 0 }, new[] { PlayerPrefs.GetInt("color1"), PlayerPrefs.GetInt("color2"), PlayerPrefs.GetInt("camo") });
		// A car takes its paint the same way.
		ToGarage("desktop", 30000, "color2", 7);
		Press("OnPress_Color2");
		Assert.Equal(P.allColors[0], Materials(Shown("vehicle_00")).First(m => m.shader.name == "Custom/Tank").GetColor("_SecondColor"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void G5_ChoosingAnOwnedCarPlaysOnWithItAndBackLeavesTheChoiceAsItWas()
	{
		// From a level's garage button: the chosen car is saved and the level loads again.
		StartReturning("desktop", 20000, "car2unlocked", 1);
		TestGame.Run("send MainMenu OnPress_Play", "frames 30", "send MainMenu OnPress_PlayLevel", "seconds 2", "send GameManager GoGarage", "seconds 1");
		Assert.Equal(2, Application.loadedLevel);
		Press("OnPress_NextCar", 2);
		TestGame.Run("send Garage OnPress_SelectCar", "seconds 1.5");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(2, PlayerPrefs.GetInt("selectedCar"));
		Assert.Equal(2, PlayerManager.SP.selectedCar);
		// From the menu: a car not yet owned cannot be chosen; painting it saves, yet back returns with car 2 still chosen and saved.
		ToGarage("desktop", 20000, "car2unlocked", 1, "selectedCar", 2);
		Press("OnPress_NextCar");
		TestGame.Run("send Garage OnPress_SelectCar", "seconds 1");
		Assert.Equal(2, Application.loadedLevel);
		Press("OnPress_Color1");
		TestGame.Run("send Garage OnPress_BackToMain", "seconds 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(2, PlayerManager.SP.selectedCar);
		Assert.Equal(2, PlayerPrefs.GetInt("selectedCar"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void G6_SharingForTheNewsVanNeverCompletesHere()
	{
		// The menu offers the van from player level 2: car 0 at its top level.
		float max = GameUtils.GetXPForMaxLevel();
		StartReturning("desktop", 20000, "car0topspeedcounter", max, "car0accelCounter", max, "car0handlingCounter", max, "car0boostCounter", max);
		Assert.True(MainMenuGUI.SP.getVanButton.activeSelf);
		TestGame.Run("send MainMenu OnPress_NewsVan", "seconds 1.5");
		Assert.Contains("CarName: 30. News Van", Screen());
		Press("OnPress_ShareFacebook");
		Press("OnPress_ShareTwitter");
		TestGame.Run("seconds 3");
		Assert.Contains(FacebookCombo.requests, r => r.StartsWith("showFacebookShareDialog"));
		Assert.Contains("showLoginDialog", TwitterCombo.requests);
		Assert.False(P.cars[29].canBePurchased);
		Assert.Equal(2, PlayerPrefs.GetInt("newsVanAttempt"));
		Assert.True(GarageGUI.SP.socialMediaInfo.activeSelf);
		Assert.DoesNotContain(Screen(), l => l.StartsWith("UnlockPrice"));
		Assert.Empty(Host.Exceptions);
	}

	// ------------------------------------------------------------------ the rules

	[Fact]
	public void TanksCostTheirFixedPriceAndOneTooDearOpensTheShop()
	{
		ToGarage("tank", 30000, "car7unlocked", 1, "selectedCar", 7);
		Press("OnPress_NextCar");
		Press("OnPress_Unlock");
		Assert.True(P.tankUnlocked[1]);
		Assert.Equal(5000, P.GetCash());
		Assert.Equal(1, PlayerPrefs.GetInt("tank1unlocked"));
		Assert.True(GarageGUI.SP.selectCar.activeSelf);
		Press("OnPress_NextCar");
		Assert.False(GarageGUI.SP.selectCar.activeSelf);
		Press("OnPress_Unlock");
		Assert.False(P.tankUnlocked[2]);
		Assert.True(ShopGUI.SP.isVisible);
		// Back: the bought tank stays chosen, and the car apart from it.
		TestGame.Run("send Garage OnPress_BackToMain", "seconds 1");
		Assert.Equal(new[] { 7, 1 }, new[] { P.selectedCar, P.selectedTank });
	}

	[Fact]
	public void TheTankLevelPickedInTheMenuOpensTheTankGarageWhoseSelectPlaysIt()
	{
		StartReturning("desktop", 30000, "gapsHitInLevel0", 10, "eventsWonInLevel0", 1, "totalScoreInLevel0", 50000);
		TestGame.Run("send MainMenu OnPress_Play", "frames 30", "send MainMenu OnPress_PrevLevel", "frames 30", "send MainMenu OnPress_PlayLevel", "seconds 1.5");
		Assert.Equal(7, Application.loadedLevel);
		Assert.True(GameUtils.IsInTankMode());
		Assert.NotNull(Shown("tank_00"));
		// Browsing while the play fade runs changes nothing: the owned tank is the one played.
		TestGame.Run("send Garage OnPress_SelectCar", "frames 1", "send Garage OnPress_NextCar", "seconds 1");
		Assert.Equal(8, Application.loadedLevel);
		Assert.Equal(0, PlayerManager.SP.selectedTank);
	}

	[Fact]
	public void ShadyAndOwnedCarsAboveThePlayersLevelFollowTheBuyAndSelectGates()
	{
		// A shady dealer's car the player won may be bought; car 5, owned but above level 1, may not be chosen.
		ToGarage("desktop", 100000, "car25purchasepossible", 1, "car5unlocked", 1);
		Press("OnPress_PrevCar", 5);
		Assert.Contains("CarName: 26. Tank", Screen());
		Assert.Contains("UnlockPrice: $75,000", Screen());
		Press("OnPress_Unlock");
		Assert.True(P.cars[25].unlocked);
		Press("OnPress_NextCar", 10);
		Assert.Contains("CarName: 6. 05", Screen());
		Assert.Contains("Status: GARAGE_NEEDLEVEL3 4 GARAGE_NEEDLEVEL4 3 GARAGE_NEEDLEVEL5", Screen());
		Assert.False(GarageGUI.SP.maxCarButton.activeSelf);
		TestGame.Run("send Garage OnPress_SelectCar", "seconds 1");
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void OnTheWebPlatformLockedCarsShowTheMobileBadgesAndThereIsNoCashButton()
	{
		ToGarage("web", 30000);
		Assert.True(GarageGUI.SP.cashButton == null);
		Press("OnPress_NextCar", 5);
		Assert.Contains("Status: GARAGE_PLATFORMLOCKA10", Screen());
		Press("OnPress_NextCar", 2);
		Assert.Contains("Status: GARAGE_PLATFORMLOCK", Screen());
		Assert.True(GarageGUI.SP.mobileBadges.activeSelf);
	}

	[Fact]
	public void NewsVanBecomesBuyableWhenAShareCompletesOrOnTheFourthAttempt()
	{
		float max = GameUtils.GetXPForMaxLevel();
		StartReturning("desktop", 20000, "car0topspeedcounter", max, "car0accelCounter", max, "car0handlingCounter", max, "car0boostCounter", max);
		TestGame.Run("send MainMenu OnPress_NewsVan", "seconds 1.5");
		Press("OnPress_ShareFacebook");
		Assert.True(FacebookManager.CompleteDialog("http://share.example/?cancelled=1"));
		Assert.False(P.cars[29].canBePurchased);
		Press("OnPress_ShareFacebook");
		Assert.True(FacebookManager.CompleteDialog("http://share.example/?post_id=12"));
		TestGame.Run("frames 2");
		Assert.True(P.cars[29].canBePurchased);
		Assert.Contains("UnlockPrice: $85,000", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("car29purchasepossible"));

		// Twitter: the player logs in, the share is posted again 2 s later and goes through.
		StartReturning("desktop", 20000, "car0topspeedcounter", max, "car0accelCounter", max, "car0handlingCounter", max, "car0boostCounter", max);
		TestGame.Run("send MainMenu OnPress_NewsVan", "seconds 1.5");
		Press("OnPress_ShareTwitter");
		Assert.True(TwitterManager.CompleteLogin("alice"));
		TestGame.Run("seconds 2.1");
		Assert.False(P.cars[29].canBePurchased);
		Assert.True(TwitterManager.CompletePost());
		Assert.True(P.cars[29].canBePurchased);

		// From the fourth attempt on the van is given without a completed share.
		StartReturning("desktop", 20000, "newsVanAttempt", 3);
		TestGame.Run("send MainMenu OnPress_Garage", "seconds 1.5", "send Garage OnPress_PrevCar", "frames 2", "send Garage OnPress_ShareFacebook", "frames 2");
		Assert.True(P.cars[29].canBePurchased);
		Assert.Equal(4, PlayerPrefs.GetInt("newsVanAttempt"));
	}

	[Fact]
	public void PaintingALockedTankThenGoingBackLeavesAnOwnedTankChosen()
	{
		// Slip S3 mended: the tank to fall back to is kept apart from the car (car 7 is no tank).
		ToGarage("tank", 30000, "car7unlocked", 1, "selectedCar", 7);
		Press("OnPress_NextCar");
		Press("OnPress_Color1");
		TestGame.Run("send Garage OnPress_BackToMain", "seconds 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(0, P.selectedTank);
		Assert.Empty(Host.Exceptions);
	}
}
