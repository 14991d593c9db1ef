/*
 * Runs the garage screen, where the player browses vehicles, buys them and picks one, in both car
 * mode and tank mode. Awake publishes the instance through SP so other code can push a vehicle's
 * name, stats and unlock state into it. Start waits until PlayerManager has loaded, then fills
 * cash, tank colours and tank totals, and collects freshly unlocked cars into newCars.
 * SetUnlockInfo reads newCars to place the "new" marker and refresh the side badges. Whenever
 * buttons appear or disappear, it rewires the controller navigation links between the
 * UIButtonKeys.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class GarageGUI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so callers must not use it before this object has awoken; a later instance
	/// would replace it.
	/// </summary>
	public static GarageGUI SP = null;

	public UILabel carstats;
	public UILabel baseStats;
	public GameObject unlockButton;
	public UILabel unlockButtonText;
	public GameObject selectCar;
	public UILabel cashText;
	public UILabel levelNeededText;
	public UIPanel fadeOutPlay;
	public UIPanel fadeOutBack;
	public UISlider carProgressBar;
	public UILabel carLevelLabel;

	public UILabel topSpeedText;
	public UILabel accelerationText;
	public UILabel nitroText;
	public UILabel handlingText;

	public UISlider nitroSlider;
	public UISlider handlingSlider;
	public UISlider accelSlider;
	public UISlider speedSlider;

	public GameObject leftArrow;
	public UILabel carName;
	public Transform newText;
	public UILabel tmpStatus;

	public Transform cashIndicator;
	public GameObject cashButton;

	public GameObject mobileBadges;
	public GameObject socialMediaInfo;

	public GameObject maxCarButton;
	public UILabel maxCostLabel;

	/// <summary>
	/// Filled once in Start; entries are never removed, but SetNewCars counts only those whose
	/// wasJustUnlocked flag is still set.
	/// </summary>
	private List<CarInfo> newCars = new List<CarInfo>();
	public UILabel newCarsLabel;
	public UILabel newCarsLabelLeft;

	public GameObject [] tutObjects;
	public GameObject tutBuybutton;
	public GameObject tutSelectbutton;

	public UISlider weightSlider;
	public UISlider fireRateSlider;
	public UISlider firePowerSlider;
	public UILabel weightText;
	public UILabel fireRateText;
	public UILabel firePowerText;
	public UISprite color1;
	public UISprite color2;
	public UISprite camo;
	public UILabel tankKDR;
	public UILabel tankGlobalStats;
	public UIPanel playFader;

	public GameObject backButton;

	public UIButtonKeys leftArrowKeys;
	public UIButtonKeys rightArrowKeys;

	void Awake()
	{
		SP = this;
		// In the tutorial the buy and select buttons pulse and the tutObjects are hidden; with a
		// joystick, focus starts on the buy button and the up/left links are cut so focus cannot
		// leave it that way.
		if(Tutorial.DoingTutorial()) 
		{
			tutBuybutton.GetComponent<TweenScale>().enabled = true;
			tutSelectbutton.GetComponent<TweenScale>().enabled = true;

			foreach(GameObject go in tutObjects)
			{
				go.SetActive(false);
			}

			if(GameUtils.HasJoystick())
			{
				UICamera.selectedObject = GarageGUI.SP.tutBuybutton;
				leftArrowKeys.selectOnUp = null;
				tutSelectbutton.GetComponent<UIButtonKeys>().selectOnLeft = null;
			}
		}
	}

	IEnumerator Start()
	{
		// Yields one frame per pass until player data is loaded, because every step below reads
		// PlayerManager.
		while(! PlayerManager.SP.hasLoadedInfo)
			yield return 0;

		UpdateCash();
		UpdateColors();

		if(GameUtils.IsInTankMode())
			UpdateTankGlobalStats();

		if(! GameUtils.HasShop() || Tutorial.DoingTutorial())
		{
			Destroy(cashButton);
			// With the cash button destroyed, the indicator moves to a fixed x while keeping its y
			// and z.
			cashIndicator.localPosition = new Vector3(-258.5024f,cashIndicator.localPosition.y, cashIndicator.localPosition.z);
		}

		// Only cars flagged both just unlocked and new are tracked; a car with just one of the
		// flags gets no marker.
		foreach(CarInfo inf in PlayerManager.SP.cars)
		{
			if(inf.wasJustUnlocked && inf.isNew)
				newCars.Add(inf);
		}

		SetNewCars();
	}

	/// <summary>
	/// Counts tracked cars still flagged just unlocked, split by car number relative to the
	/// selected car. Example: selected car 3 with new cars 1, 5 and 6 gives left 1 and right 2. A
	/// car equal to the selection counts on neither side. Tank mode leaves the badges untouched.
	/// </summary>
	void SetNewCars()
	{
		if(GameUtils.IsInTankMode()) return;

		int numLeft = 0;
		int numRight = 0;
		foreach(CarInfo ci in newCars)
		{
			if(ci.wasJustUnlocked)
			{
				if(ci.carNR < PlayerManager.SP.selectedCar) numLeft++;
				if(ci.carNR > PlayerManager.SP.selectedCar) numRight++;
			}
		}

		// Each badge's parent is shown only when its side has at least one car, so a zero count
		// hides the badge instead of showing "0".
		newCarsLabel.transform.parent.gameObject.SetActive(numRight > 0);
		if(numRight > 0) newCarsLabel.text = numRight + "";

		newCarsLabelLeft.transform.parent.gameObject.SetActive(numLeft > 0);
		if(numLeft > 0) newCarsLabelLeft.text = numLeft + "";
	}

	/// <summary>
	/// Only carProgressBar is checked for null; the other labels and sliders are assumed assigned
	/// whenever it is.
	/// </summary>
	public void SetCarStats(float carLevel, int topspeed, int accel, int nitro, int handling)
	{
		if(carProgressBar != null)
		{
			// The label shows carLevel times ten, truncated, and the bar maps 0.1..1 onto 0..1.
			// Example: carLevel 0.55 gives label "5" and bar (0.55-0.1)/0.9 = 0.5.
			carLevelLabel.text = Language.Get("LVL_SHORT", "MainMenu") + " " + (int) (carLevel*10);
			carProgressBar.sliderValue = ((carLevel-0.1f)/0.9f);

			topSpeedText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + topspeed;
			accelerationText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + accel;
			nitroText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + nitro;
			handlingText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + handling;

			// Stat levels 1..10 map onto 0..1, so 1 gives an empty slider, 10 a full one and 4
			// gives 0.333.
			handlingSlider.sliderValue = (handling-1)/9f;
			nitroSlider.sliderValue = (nitro-1)/9f;
			accelSlider.sliderValue = (accel-1)/9f;
			speedSlider.sliderValue = (topspeed-1)/9f;
		}
		else
		{
			Debug.LogError("Missing assignments!");
		}
	}

	public void SetTankStats(int weight, int fireRate, int firePower, int topspeed, int accel, int nitro, int handling, int kills, int deaths)
	{
		// The label shows the whole battle level and the bar shows the gap between the float and
		// int levels. Example: 7.4 and 7 gives a bar of 0.4.
		carLevelLabel.text = Language.Get("LVL_SHORT", "MainMenu") + " " + PlayerManager.SP.GetPlayerBattleLevel();
		carProgressBar.sliderValue = PlayerManager.SP.GetPlayerBattleLevelFloat() - PlayerManager.SP.GetPlayerBattleLevel();

		topSpeedText.text = topspeed + "/10";
		accelerationText.text = accel + "/10";
		nitroText.text = nitro + "/10";
		handlingText.text = handling + "/10";
		firePowerText.text = firePower + "/10";
		fireRateText.text = fireRate + "/10";
		weightText.text = weight + "/10";

		// Tank stats use a 0..10 scale divided by ten, unlike the 1..10 mapping in SetCarStats.
		handlingSlider.sliderValue = handling/10f;
		nitroSlider.sliderValue = nitro/10f;
		accelSlider.sliderValue = accel/10f;
		speedSlider.sliderValue = topspeed/10f;
		fireRateSlider.sliderValue = fireRate/10f;
		firePowerSlider.sliderValue = firePower/10f;
		weightSlider.sliderValue = weight/10f;

		float KDR = 0;
		// With zero deaths the ratio stays 0 instead of dividing by zero; 7 kills and 2 deaths
		// show "3.5".
		if(deaths != 0)
			KDR = (float)kills/deaths;

		string KDRtext = Language.Get("TANKBATTLE_KILLS", "TankBattle") + ": " + kills + " " +  Language.Get("TANKBATTLE_DEATHS", "TankBattle") + ": " + deaths + " " + Language.Get("TANKBATTLE_KDR", "TankBattle") + ": " + KDR.ToString("N1");

		tankKDR.text = KDRtext;
	}

	/// <summary>
	/// Mass below 3 reads light, 3 to 5 reads medium, and 6 or more reads heavy.
	/// </summary>
	public void SetBaseStats(int mass)
	{
		if(mass < 3)
		{
			baseStats.text = Language.Get("GARAGE_LIGHT", "Garage");
		}
		else if(mass < 6)
		{
			baseStats.text = Language.Get("GARAGE_MEDIUM", "Garage");
		}
		else
		{
			baseStats.text = Language.Get("GARAGE_HEAVY", "Garage");
		}
	}

	public void UpdateTankGlobalStats()
	{
		float accuracy = 0;
		// Accuracy is a percentage, for example 45 hits from 60 shots gives 75.0; with no shots it
		// stays 0.
		if(PlayerManager.SP.totalShots != 0) 
			accuracy = ((float)PlayerManager.SP.totalHits * 100) / PlayerManager.SP.totalShots;

		float KDR = 0;
		if(PlayerManager.SP.totalDeaths != 0)
			KDR = (float)PlayerManager.SP.totalKills / PlayerManager.SP.totalDeaths;

		// Each value is wrapped between colCode and colEnd so only the numbers are tinted, not the
		// localized captions.
		string colCode = "[DDDD22]";
		string colEnd = "[-]";

		// The {0} slot gets an empty string. The stats are laid out on three lines of three, three
		// and two entries.
		string text = string.Format("{0}{1}: {2}, {3}: {4}, {5}: {6}, {7}: {8}\n{9}: {10}, {11}: {12}, {13}: {14}, {15}: {16}\n{17}: {18}, {19}: {20}, {21}: {22}",
		                            "",
		                            Language.Get("TANKBATTLE_STAT_TOTALKILLS", "TankBattle"), colCode + PlayerManager.SP.totalKills + colEnd,
		                            Language.Get("TANKBATTLE_STAT_TOTALDEATHS", "TankBattle"), colCode + PlayerManager.SP.totalDeaths + colEnd,
		                            Language.Get("TANKBATTLE_KDR", "TankBattle"), colCode + KDR.ToString("N1") + colEnd,

		                            Language.Get("TANKBATTLE_STAT_TOTALSCORE", "TankBattle"), colCode + PlayerManager.SP.totalTankScore + colEnd,
		                            Language.Get("TANKBATTLE_STAT_SHOTS", "TankBattle"), colCode + PlayerManager.SP.totalShots + colEnd,
		                            Language.Get("TANKBATTLE_STAT_HIT", "TankBattle"), colCode + PlayerManager.SP.totalHits + colEnd,

		                            Language.Get("TANKBATTLE_STAT_ACCURACY", "TankBattle"), colCode + accuracy.ToString("N1") + "%" + colEnd,
		                            Language.Get("TANKBATTLE_STAT_TOPKILLSTREAK", "TankBattle"), colCode + PlayerManager.SP.highestKillStreak + colEnd,

		                            Language.Get("STAT_TOTALMATCHES", "MainMenu"), colCode + PlayerManager.SP.totalTankMatches + colEnd,
		                            Language.Get("STAT_TIMEPLAYED", "MainMenu"), colCode + PlayerManager.SP.GetTankPlayTime() + colEnd,
		                            Language.Get("TANKBATTLE_STAT_MATCHESWON", "TankBattle"), colCode + PlayerManager.SP.totalMatchesWon + colEnd
		);
		tankGlobalStats.text = text;
	}

	public void SetVehicleName(string name)
	{
		carName.text = name;
	}

	public void SetUnlockInfo(CarInfo info)
	{
		// During the tutorial without a joystick, the left arrow is hidden while the first car is
		// selected.
		if(Tutorial.DoingTutorial() && !GameUtils.HasJoystick()) leftArrow.SetActive(PlayerManager.SP.selectedCar != 0);
		socialMediaInfo.SetActive(false);

		if(newCars.Contains(info))
		{
			// Badges are recounted before this car's flag is cleared, and the flag stays off
			// afterwards.
			SetNewCars();
			info.wasJustUnlocked = false;
			newText.gameObject.SetActive(true);
			// Places the marker right of the car name, offset by the printed text width times 50,
			// and 20 units lower.
			newText.localPosition = new Vector3(	carName.transform.localPosition.x + carName.font.CalculatePrintedSize(carName.text, true, UIFont.SymbolStyle.None).x * 50,
				                                 	carName.transform.localPosition.y - 20,
				                                 	carName.transform.localPosition.z	) ;
		}
		else
		{
			newText.gameObject.SetActive(false);
		}

		bool isSpecialUnlock = info.specialUnlockType != CarSpecialUnlockType.None;
		bool isRestricedByPlatform = Application.isWebPlayer && info.lockedOnWeb;
		bool carIsOldFailVersion = info.carNR == 5 && (Application.isWebPlayer && !Branding.IsA10Site());

		int playerlevel = PlayerManager.SP.GetPlayerLevel();

		// && binds tighter than ||, so canBePurchased alone makes the car buyable. Otherwise every
		// other check must pass. Example: a normal car needing level 10 with the player at 8 is
		// not buyable.
		bool canBeBought = info.canBePurchased || !isSpecialUnlock && playerlevel >= info.levelNeeded && !isRestricedByPlatform && carIsOldFailVersion == false;

		bool isSelectable = canBeBought && info.unlocked;
		if(GameUtils.IsInTankMode())
			selectCar.SetActive(isSelectable);
		else
		{
			if(isSelectable)
			{
				// A selectable car slides the select button to x 0 over 0.25 s and links focus to
				// it. Otherwise the button slides to x 750 and those links are cleared or
				// redirected.
				TweenPosition.Begin(selectCar, 0.25f, new Vector3(0, selectCar.transform.localPosition.y,0)).method = UITweener.Method.EaseOut;

				rightArrowKeys.selectOnUp = tutSelectbutton.GetComponent<UIButtonKeys>();
				if(Tutorial.DoingTutorial()) leftArrowKeys.selectOnUp = tutSelectbutton.GetComponent<UIButtonKeys>();
				backButton.GetComponent<UIButtonKeys>().selectOnRight = tutSelectbutton.GetComponent<UIButtonKeys>();
			}
			else
			{
				TweenPosition.Begin(selectCar, 0.25f, new Vector3(750, selectCar.transform.localPosition.y,0)).method = UITweener.Method.EaseOut;
				rightArrowKeys.selectOnUp = Tutorial.DoingTutorial() ? null : backButton.GetComponent<UIButtonKeys>();
				backButton.GetComponent<UIButtonKeys>().selectOnRight = null;
			}
		}

		// The unlock button shows the colour-coded price, and down from either arrow leads to it.
		if(canBeBought && !info.unlocked)
		{
			leftArrowKeys.selectOnDown = unlockButton.GetComponent<UIButtonKeys>();
			rightArrowKeys.selectOnDown = unlockButton.GetComponent<UIButtonKeys>();

			if(GameUtils.IsInTankMode()) rightArrowKeys.selectOnRight = null;
			unlockButton.gameObject.SetActive(true);
			unlockButtonText.text = GameUtils.GetColoredMoneyString(info.cost);
			tmpStatus.text = "";
		}
		else
		{
			leftArrowKeys.selectOnDown = null;
			rightArrowKeys.selectOnDown = null;

			if(GameUtils.IsInTankMode()) rightArrowKeys.selectOnRight = tutSelectbutton.GetComponent<UIButtonKeys>();
			unlockButton.gameObject.SetActive(false);
		}

		if(GameUtils.IsInTankMode())
		{
			maxCarButton.SetActive(false);
		}
		else
		{
			// The max button needs a selectable, and therefore already unlocked, car below full
			// level outside the tutorial. It takes over the arrows' down link, which cannot clash
			// with the unlock button because that button is hidden for unlocked cars.
			bool maxCarButtonOn = isSelectable && GameUtils.GetCarLevel() < 1f && !Tutorial.DoingTutorial();
			maxCarButton.SetActive(maxCarButtonOn);
			if(maxCarButtonOn)
			{
				leftArrowKeys.selectOnDown = maxCarButton.GetComponent<UIButtonKeys>();
				rightArrowKeys.selectOnDown = maxCarButton.GetComponent<UIButtonKeys>();
			}

			if(GameUtils.GetCarLevel() < 1f)
			{
				// The cost turns red when it exceeds current cash. It is refreshed whenever car
				// level is below 1, even when the button is hidden.
				maxCostLabel.text = (info.buyMaxLevelCost > PlayerManager.SP.GetCash() ? "[FF0000]":"[FFFFFF]") + "$" + info.buyMaxLevelCost.ToString("N0");
			}
		}

		mobileBadges.SetActive(false);
		// Status messages are checked in order and the first match wins.
		if(carIsOldFailVersion)
		{
			tmpStatus.text = Language.Get("GARAGE_PLATFORMLOCKA10", "Garage");
		}
		else if(isRestricedByPlatform)
		{
			mobileBadges.SetActive(true);
			tmpStatus.text = Language.Get("GARAGE_PLATFORMLOCK", "Garage");
		}
		else if(isSpecialUnlock && !info.canBePurchased)
		{
			if(info.specialUnlockType == CarSpecialUnlockType.socialmedia)
			{
				tmpStatus.text = "";
				socialMediaInfo.SetActive(true);
			}
			else
			{
				tmpStatus.text = Language.Get("GARAGE_UNLOCKSHADY", "Garage");
			}
		}
		else if(!canBeBought)
		{
			// Example: a car needing level 10 with the player at 7 reports level 10 and 3 levels
			// to go.
			int levelsToGo = info.levelNeeded - PlayerManager.SP.GetPlayerLevel();
			tmpStatus.text = Language.Get("GARAGE_NEEDLEVEL3", "Garage") + " " + info.levelNeeded + " " + Language.Get("GARAGE_NEEDLEVEL4", "Garage") + " " + levelsToGo + " " + Language.Get("GARAGE_NEEDLEVEL5", "Garage");
		}

		// An owned, buyable car always ends with an empty status, overriding any message set
		// above.
		if(info.unlocked && canBeBought) tmpStatus.text = "";
	}

	// Update is called once per frame
	void Update ()
	{
		// Only standalone or editor builds react to F11, which toggles the first child camera on
		// and off.
		if(GameUtils.IsStandalone() || Application.isEditor)
		{
			if(Input.GetKeyDown(KeyCode.F11))
			{
				Camera cameraToToggle = transform.GetComponentInChildren<Camera>();
				cameraToToggle.enabled = !cameraToToggle.enabled;
			}
		}
	}

	public void UpdateCash()
	{
		// N0 groups thousands with no decimals, for example 12345 shows as "12,345" under an
		// English culture.
		cashText.text = PlayerManager.SP.GetCash().ToString("N0");
	}

	public void UpdateColors()
	{
		// Colour swatches and camo exist only in tank mode; the stored indices select entries from
		// PlayerManager's colour and camo tables.
		if(!GameUtils.IsInTankMode()) return;

		color1.color = PlayerManager.SP.allColors[PlayerManager.SP.color1];
		color2.color = PlayerManager.SP.allColors[PlayerManager.SP.color2];
		camo.spriteName = PlayerManager.SP.allCamo[PlayerManager.SP.camo].name;
	}
}
