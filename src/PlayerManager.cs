/*
 * Holds the player's persistent progress as a scene singleton: cash, car and tank unlocks and
 * upgrade counters, selections, paint choices and lifetime statistics. Awake sizes the arrays from
 * the prefab name lists. Start marks a first launch and then ReloadInfo reads everything from
 * PlayerPrefs. SaveInfo writes the same keys back and flushes them, so a key added to one side
 * must be added to the other. Cash is kept as a doubled and a tripled copy that CheckC reconciles,
 * and GiveCash routes income into both copies and into the garage and in-game displays. Player and
 * battle levels are derived on demand from car upgrades and battle XP.
 */
using UnityEngine;
using System.Collections;

public class PlayerManager : MonoBehaviour
{
	
	/// <summary>
	/// Set in Awake; other classes reach the live instance through it, and a later Awake on another
	/// instance replaces it.
	/// </summary>
	public static PlayerManager SP;
	
	public string[] carPrefabNames;
	
	/// <summary>
	/// Both counts start at the prefab count in Awake; LoadPrefs recounts numAvailableCars as only
	/// the cars playable on this platform, and GetGameProgress divides by that count.
	/// </summary>
	public int numCars = 0;
	public int numAvailableCars = 0;
	
	[HideInInspector]
	public int tankCost = 25000;
	
	/// <summary>
	/// One entry per car prefab, allocated empty in Awake and filled by LoadPrefs, so entries stay
	/// null until the first load has run.
	/// </summary>
	public CarInfo[] cars;
	
	public int selectedTank = 0;
	
	public string[] tankPrefabNames;
	
	/// <summary>
	/// Indexed like tankPrefabNames; tank 0 counts as unlocked when nothing has been saved for it.
	/// </summary>
	public bool[] tankUnlocked;
	public int numTanks = 0;
	
	/// <summary>
	/// Raw accumulated XP; GetPlayerBattleLevelFloat converts it into a level on each call.
	/// </summary>
	public int battleXP = 0;
	
	[System.NonSerialized]
	public static float XPPerLevel = 500;
	[System.NonSerialized]
	public static float XPMultiplyPerLevel = 1.14f;
	
	public static System.Collections.Generic.List<string> bannedRoomNames = new System.Collections.Generic.List<string> ();
	
	public Color[] allColors;
	public Texture[] allCamo;
	
	/// <summary>
	/// color1 and color2 are indices into allColors; on a load with no saved value each one gets a
	/// random valid index.
	/// </summary>
	public int color1 = 0;
	public int color2 = 0;
	public int camo = 0;
	
	public string previousLevelName = "";
	public string previousRoomName = "";

	/// <summary>
	/// Per-tank counters sized from tankPrefabNames in Awake and stored under per-index keys.
	/// </summary>
	public int[] tankKills;
	public int[] tankDeaths;


	public string GetCarResource (int carNum)
	{
		// carNum must be a valid index into carPrefabNames; the prefab name is appended to the
		// Vehicles folder path.
		return "Vehicles/" + carPrefabNames [carNum];
	}
	
	public string GetTankResource (int tankNum)
	{
		return "VehiclesTanks/" + tankPrefabNames [tankNum];
	}
	
	public string GetCarOrTankResource(int CarOrTankNum)
	{
		// The same number means a tank index in tank mode and a car index otherwise, so it must
		// come from GetSelectedCarOrTank in the same mode.
		if(GameUtils.IsInTankMode())
			return GetTankResource(CarOrTankNum);
		else
			return GetCarResource(CarOrTankNum);
	}
	
	public int GetSelectedCarOrTank()
	{
		if(GameUtils.IsInTankMode())
			return selectedTank;
		else
			return selectedCar;
	}
	
	public CarInfo GetCarInfo ()
	{
		// Returns null until LoadPrefs has filled the array.
		return cars [selectedCar];
	}

	public string playerName = "";

	/// <summary>
	/// Cash lives in two scaled copies, twice and three times the amount; GetCash reads cashx2,
	/// CheckC keeps both copies in agreement, and cashx1Unu mirrors the plain amount.
	/// </summary>
	public int cashx3 = 0;
	public int cashx2 = 0;
	public int cashx1Unu = 0;

	public bool isUsingDefaultName {
		// Compares against a freshly computed default, so a stored default name stops matching if
		// the device name changes.
		get { return (playerName == GetDefaultName()); }
	}
	
	public int selectedCar = 0;
	public int selectedLevel = 0;

	public bool hasLoadedInfo = false;
	public int previousTotalWins = 0;
	
	public int totalCashEarned;
	public int lifeTimeWins = 0;
	public float totalPlaytime;
	public int totalScore = 0;
	public float totalDistance = 0;
	public int totalHorns = 0;
	public int totalCrashes = 0;
	public int totalMatches = 0;
	public float totalDriftDistance = 0;
	public int totalKills;
	public int totalDeaths;
	public int totalShots;
	public int totalHits;
	public int highestKillStreak;
	public int totalMatchesWon;
	public int totalTankScore;
	public int totalTankMatches;
	public float totalTankPlaytime;
	
	public bool enableSFX = true;
	public bool enableMusic = true;

	public int GetCash ()
	{
		// Every assignment to cashx2 in this class keeps it even, so the halving loses nothing.
		return cashx2 / 2;
	}
	
	// Use this for initialization
	void Awake ()
	{
		SP = this;
		
		numCars = carPrefabNames.Length;
		numAvailableCars = numCars;
		
		// Only the slots are created here; LoadPrefs creates the CarInfo objects.
		cars = new CarInfo[numCars];
		
		//now for tanks
		numTanks = tankPrefabNames.Length;
		tankUnlocked = new bool[numTanks];
		tankKills = new int[numTanks];
		tankDeaths = new int[numTanks];
		
	}

	void Start ()
	{
		// Runs only on the first launch. startCar is 0, 1 or 2 because integer Random.Range
		// excludes its maximum, and these are the three cars priced at 5000 in LoadPrefs. The
		// value is written to prefs because LoadPrefs rereads selectedCar from there.
		if (PlayerPrefs.GetInt ("firstStartup", 0) == 0) {
			//yeah? Set a car
			PlayerPrefs.SetInt ("firstStartup", 1);
			int startCar = Random.Range (0, 3);
			PlayerPrefs.SetInt ("selectedCar", startCar);
			selectedCar = startCar;
		}
		
		ReloadInfo ();
	}
	
	public void ReloadInfo ()
	{
		// Unity runs a coroutine up to its first yield inside StartCoroutine, and LoadPrefs yields
		// only at its end, so every field and hasLoadedInfo are set by the time this returns.
		StartCoroutine (LoadPrefs ());
	}
	
	public void SaveInfo ()
	{
		// SavePrefs likewise yields only after PlayerPrefs.Save, so all writes have finished by
		// the time this returns.
		StartCoroutine (SavePrefs ());
	}

	IEnumerator LoadPrefs ()
	{
		// When no name is saved yet, the device-based default from GetDefaultName is used.
		playerName = PlayerPrefs.GetString ("playerName", GetDefaultName ());

		// Starting cash when no "cash" key exists; Steam builds start higher.
		int defaultCash = 15000;
		if (GameUtils.IsSteam ()) {
			defaultCash = 215000; 
		}

		cashx2 = PlayerPrefs.GetInt ("cash", defaultCash) * 2; // Rounded down. Must keep cash and cashx3 only for compatibility reasons
		int default6xVal = defaultCash * 6;
		// "timec" holds six times the cash and is written next to "cash" in SavePrefs. On Steam,
		// when it differs from its default and disagrees with cash, it wins: cash 1000 with timec
		// 9000 gives cashx2 = 2*(9000/6) = 3000, so GetCash returns 1500.
		int cash6x = PlayerPrefs.GetInt ("timec", default6xVal); 
		if (GameUtils.IsSteam () && cash6x != default6xVal && (GetCash () * 6 != cash6x)) {
			//CHEATEEEER:
			Debug.LogError ("CHEA TING PP!");
			cashx2 = 2 * (cash6x / 6);
			
		}
	
		
		// The tripled copy is rebuilt from the loaded amount, and CheckC then also refreshes
		// cashx1Unu.
		cashx3 = GetCash () * 3;
		CheckC ();
		
		selectedCar = PlayerPrefs.GetInt ("selectedCar", 0);
		
		// The saved level is overridden to 4 in tank-battle builds and then to 3 in winter
		// web-player builds, so the winter rule wins when both apply.
		int defaultLevel = 0;
		
		selectedLevel = PlayerPrefs.GetInt ("selectedLevel", defaultLevel);
		
		//per build settings
		if (GameUtils.buildSettings.tankBattle) {
			selectedLevel = 4;
		}
		
		if (Application.isWebPlayer && GameUtils.buildSettings.winterEdition) {
			selectedLevel = 3;
		}
		
		enableSFX = PlayerPrefs.GetInt ("sfx", 1) == 1;
		enableMusic = PlayerPrefs.GetInt ("music", 1) == 1;

		// Recounted from zero as each car is rebuilt below.
		numAvailableCars = 0;
		for (int i = 0; i < numCars; i++) {

			// Every load replaces each CarInfo, so references kept from an earlier load no longer
			// reflect later changes.
			cars [i] = new CarInfo ();
			cars [i].carNR = i;
			cars [i].unlocked = PlayerPrefs.GetInt ("car" + i + "unlocked", 0) == 1;
			cars [i].canBePurchased = PlayerPrefs.GetInt ("car" + i + "purchasepossible", 0) == 1;
			// Defaults to true for a car never saved, but is forced to false once the car is
			// unlocked.
			cars [i].wasJustUnlocked = PlayerPrefs.GetInt ("car" + i + "wasJustUnlocked", 1) == 1 && !cars [i].unlocked;
			
			cars [i].topSpeedCounter = PlayerPrefs.GetFloat ("car" + i + "topspeedcounter", 0);
			cars [i].accelCounter = PlayerPrefs.GetFloat ("car" + i + "accelCounter", 0);
			cars [i].handlingCounter = PlayerPrefs.GetFloat ("car" + i + "handlingCounter", 0);
			cars [i].boostCounter = PlayerPrefs.GetFloat ("car" + i + "boostCounter", 0);
			// Price rises by 2500 per index: car 5 costs 4*2500 + 15000 = 25000. Cars 0 to 2 are
			// reset to 5000 below.
			cars [i].cost = (i - 1) * 2500 + 15000;
			
			// The requirement is the index divided by 1.15, truncated: car 10 needs level 8. On
			// the web player, each threshold passed (above 7, above 13) removes one, so car 20
			// drops from 17 to 15.
			cars [i].levelNeeded = (int) (i / 1.15f);
			if (Application.isWebPlayer) {
				if (cars [i].levelNeeded > 7)
					cars [i].levelNeeded -= 1;
				if (cars [i].levelNeeded > 13)
					cars [i].levelNeeded -= 1;
			}
			if (i == 0 || i == 1 || i == 2)
				cars [i].cost = 5000;

			// Matched by prefab name. Outside Steam the news van has no level requirement but uses
			// the social-media unlock; on Steam it is an ordinary car needing level 25.
			if (carPrefabNames [i] == "vehicle_news_van") {
				cars [i].levelNeeded = 0;
				if (!GameUtils.IsSteam ()) {
					cars [i].specialUnlockType = CarSpecialUnlockType.socialmedia;
				}else{
					cars [i].levelNeeded = 25;
				}
			}else if(carPrefabNames [i] == "vehicle_snow_plow" || carPrefabNames [i] == "vehicle_muscle_pimp" ||  carPrefabNames [i] == "vehicle_jeep" || carPrefabNames [i] == "vehicle_tank"){
				// These named vehicles use the shadydealer unlock and have no level requirement.
				cars [i].specialUnlockType = CarSpecialUnlockType.shadydealer;
				cars [i].levelNeeded = 0;
			}
			
			// Special-unlock cars and a fixed set of indices are marked locked on the web, and
			// only cars playable on the current platform are counted.
			cars [i].lockedOnWeb = (cars [i].specialUnlockType != CarSpecialUnlockType.None) || i == 7 || i == 15 || i == 23 || i == 24 || i == 17 || i == 13 || i == 21 || i == 22;
			bool canPlay = (!Application.isWebPlayer || !cars [i].lockedOnWeb);
			if (canPlay)
				numAvailableCars++;
		}
		
		
		//now for tanks
		for (int i = 0; i < numTanks; i++) {
			int defaultUnlocked = 0;
			if (i == 0)
				defaultUnlocked = 1;
			
			tankUnlocked [i] = PlayerPrefs.GetInt ("tank" + i + "unlocked", defaultUnlocked) == 1;
			tankKills[i] = PlayerPrefs.GetInt("tank" + i + "kills", 0);
			tankDeaths[i] = PlayerPrefs.GetInt("tank" + i + "deaths", 0);
		}
		
		battleXP = PlayerPrefs.GetInt ("battleXP", 0);
		selectedTank = PlayerPrefs.GetInt ("selectedTank", 0);
		
		// Random.Range is evaluated on every load, but its result is used only when no colour was
		// saved.
		color1 = PlayerPrefs.GetInt ("color1", Random.Range (0, allColors.Length));
		color2 = PlayerPrefs.GetInt ("color2", Random.Range (0, allColors.Length));
		camo = PlayerPrefs.GetInt ("camo", 0);
		
		//stats stuff
		totalCashEarned = PlayerPrefs.GetInt ("totalCash", GetCash ());
		lifeTimeWins = PlayerPrefs.GetInt ("lifeTimeWins", 0);
		totalPlaytime = PlayerPrefs.GetFloat ("playTime", 0);
		totalScore = PlayerPrefs.GetInt ("totalScore", 0);
		totalDistance = PlayerPrefs.GetFloat ("totalDistance", 0);
		totalHorns = PlayerPrefs.GetInt ("totalHorns", 0);
		totalCrashes = PlayerPrefs.GetInt ("totalCrashes", 0);
		totalMatches = PlayerPrefs.GetInt ("totalMatches", 0);
		totalDriftDistance = PlayerPrefs.GetFloat("totalDriftDistance", 0);
		totalKills = PlayerPrefs.GetInt("totalKills", 0);
		totalDeaths = PlayerPrefs.GetInt("totalDeaths", 0);
		totalShots = PlayerPrefs.GetInt("totalShots", 0);
		totalHits = PlayerPrefs.GetInt("totalHits", 0);
		highestKillStreak = PlayerPrefs.GetInt("highestKillStreak", 0);
		totalMatchesWon = PlayerPrefs.GetInt("totalMatchesWon", 0);
		totalTankScore = PlayerPrefs.GetInt("totalTankScore", 0);
		totalTankMatches = PlayerPrefs.GetInt("totalTankMatches", 0);
		totalTankPlaytime = PlayerPrefs.GetFloat("totalTankPlaytime", 0);
		
		// Set after every field is assigned, so code that checks it sees a complete load.
		hasLoadedInfo = true;
		
		yield return true;
	}
	
	IEnumerator SavePrefs ()
	{
		// Reconciling first makes "cash" and "timec" agree, so the comparison in LoadPrefs passes
		// on the next load.
		CheckC ();

		PlayerPrefs.SetString ("playerName", playerName);
		PlayerPrefs.SetInt ("cash", GetCash ());
		PlayerPrefs.SetInt ("timec", GetCash () * 6);
		PlayerPrefs.SetInt ("selectedCar", selectedCar);
		
		PlayerPrefs.SetInt ("selectedLevel", selectedLevel);
		
		PlayerPrefs.SetInt ("sfx", enableSFX ? 1 : 0);
		PlayerPrefs.SetInt ("music", enableMusic ? 1 : 0);
		
		for (int i = 0; i < numCars; i++) {
			PlayerPrefs.SetInt ("car" + i + "unlocked", cars [i].unlocked ? 1 : 0);
			PlayerPrefs.SetInt ("car" + i + "purchasepossible", cars [i].canBePurchased ? 1 : 0);
			PlayerPrefs.SetInt ("car" + i + "wasJustUnlocked", cars [i].wasJustUnlocked ? 1 : 0);
			
			PlayerPrefs.SetFloat ("car" + i + "topspeedcounter", cars [i].topSpeedCounter);
			PlayerPrefs.SetFloat ("car" + i + "accelCounter", cars [i].accelCounter);
			PlayerPrefs.SetFloat ("car" + i + "handlingCounter", cars [i].handlingCounter);
			PlayerPrefs.SetFloat ("car" + i + "boostCounter", cars [i].boostCounter);
		}
		//now for tanks
		for (int i = 0; i < numTanks; i++) {
			PlayerPrefs.SetInt ("tank" + i + "unlocked", tankUnlocked [i] ? 1 : 0);
			PlayerPrefs.SetInt("tank" + i + "kills", tankKills[i]);
			PlayerPrefs.SetInt("tank" + i + "deaths", tankDeaths[i]);
		}
		
		PlayerPrefs.SetInt ("battleXP", battleXP);
		PlayerPrefs.SetInt ("selectedTank", selectedTank);
		
		PlayerPrefs.SetInt ("color1", color1);
		PlayerPrefs.SetInt ("color2", color2);
		PlayerPrefs.SetInt ("camo", camo);
		
		PlayerPrefs.SetInt ("totalCash", totalCashEarned);
		PlayerPrefs.SetInt ("lifeTimeWins", lifeTimeWins);
		PlayerPrefs.SetFloat ("playTime", totalPlaytime);
		PlayerPrefs.SetInt ("totalScore", totalScore);
		PlayerPrefs.SetFloat ("totalDistance", totalDistance);
		PlayerPrefs.SetInt ("totalHorns", totalHorns);
		PlayerPrefs.SetInt ("totalCrashes", totalCrashes);
		PlayerPrefs.SetInt ("totalMatches", totalMatches);
		PlayerPrefs.SetFloat("totalDriftDistance", totalDriftDistance);
		PlayerPrefs.SetInt ("totalKills", totalKills);
		PlayerPrefs.SetInt ("totalDeaths", totalDeaths);
		PlayerPrefs.SetInt ("totalShots", totalShots);
		PlayerPrefs.SetInt ("totalHits", totalHits);
		PlayerPrefs.SetInt ("highestKillStreak", highestKillStreak);
		PlayerPrefs.SetInt ("totalMatchesWon", totalMatchesWon);
		PlayerPrefs.SetInt("totalTankScore", totalTankScore);
		PlayerPrefs.SetInt ("totalTankMatches", totalTankMatches);
		PlayerPrefs.SetFloat("totalTankPlaytime", totalTankPlaytime);

		// Level data is saved and, on Steam, XP is uploaded before PlayerPrefs.Save flushes the
		// keys written above to disk.
		LevelManager.SP.SaveStuff ();
		
		if (GameUtils.IsSteam ()) {
			MINEVELSteamworks.SP.UploadPersonalXPToLeaderboard ();

		}

		PlayerPrefs.Save ();
		yield return true;
	}

	public string GetDefaultName ()
	{
		// The device name is cut to 12 characters. "<unknown>" becomes CrashDriver plus a number
		// from 0 to 98, so that case can give a different result on each call.
		string playerName = SystemInfo.deviceName;
		if (playerName.Length > 12)
			playerName = playerName.Substring (0, 12);
		if (playerName == "<unknown>")
			playerName = "CrashDriver" + Random.Range (0, 99);

		return playerName;
	}
	
	public void GiveCash (int newCash)
	{
		// Goes through the overload with the cash boost allowed.
		GiveCash (newCash, false);
	}
	
	
	void CheckC ()
	{
		// Both copies must decode to the same amount. On a mismatch both are reset to the smaller:
		// cashx2 2000 (1000) and cashx3 2700 (900) become 1800 and 2700.
		if (cashx2 / 2 != cashx3 / 3) {
			//wait. WHAT? Thats not right! CHEATEEEEER!
			int Ell = Mathf.Min (cashx2 / 2, cashx3 / 3);
			cashx2 = Ell * 2;
			cashx3 = Ell * 3;

			Debug.LogError (" CH EATER CASH");
		}
		cashx1Unu = cashx2 / 2;
	}
	
	public void GiveCash (int newCash, bool ignoreCashBoost)
	{
		// The boost doubles only positive amounts and the caller can skip it: 300 boosted becomes
		// 600, adding 1200 to cashx2 and 1800 to cashx3.
		if (!ignoreCashBoost && M2HIAP.IsCashBoostActive () && newCash > 0)
			newCash *= 2;

		cashx2 += newCash * 2;
		cashx3 += newCash * 3;
		cashx1Unu = cashx2 / 2;
		CheckC ();
		
		if (newCash > 0) //no negatives please!
		{		
			// Negative amounts (spending) lower both copies above but skip the lifetime total, the
			// purchase check and all feedback.
			totalCashEarned += newCash;
			CheckIfWeCanBuyNewCars ();
			if (GarageGUI.SP != null)
				GarageGUI.SP.UpdateCash ();
			if (ShopGUI.SP != null)
				ShopGUI.SP.UpdateCash ();
			// Feedback, the sound for amounts of 500 or more, and match stats happen only inside a
			// match.
			if (GameUtils.AreWeInGame ()) {
				GameGUI.SP.AddCashFeedback (newCash);
				if (newCash >= 500)
					AudioManager.SP.PlaySound ("cash_earned", Camera.main.transform, false);

				LevelManager.SP.AddStatCashEarned (newCash);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.F5)) {
			// Captures at twice the screen resolution; the file name uses only the current minute
			// and second.
			Application.CaptureScreenshot ("CD2Screenshot_" + System.DateTime.Now.Minute + "_" + System.DateTime.Now.Second + ".png", 2);
			Debug.Log ("CD2Screenshot_)");
		}
	}
	
	public void CheckIfWeCanBuyNewCars ()
	{
		// Acts only during a car match; outside one, no flag changes and nothing is shown.
		if (GameUtils.AreWeInGame () && !GameUtils.IsInTankMode ()) {
			//check for ALL cars to be bought and notify of this
			System.Collections.Generic.List<int> newLevelsAchieved = new System.Collections.Generic.List<int> ();
			
			for (int i = 0; i < cars.Length; i++) {
				CarInfo car = cars [i];
				// A car becomes purchasable once it is affordable and the player level is reached.
				// The flag is stored only on the next SaveInfo.
				if (!car.unlocked && !car.canBePurchased && GetCash () >= car.cost && GetPlayerLevel () >= car.levelNeeded) {
					if (car.specialUnlockType == CarSpecialUnlockType.None || car.canBePurchased) {
						if (!Application.isWebPlayer || !car.lockedOnWeb) {
							car.canBePurchased = true;
							newLevelsAchieved.Add (i);
						}
					}	
				}
			}
			
			//new garage levels achieved
			if (newLevelsAchieved.Count > 0) {
				// Names are appended each followed by ", ", and Remove then drops the last
				// separator.
				string msg = Language.Get ("CAR_AVAILABLE", "Game") + " ";
				foreach (int iCar in newLevelsAchieved) {
					msg = msg + "[39ea21]" + GameUtils.GetVehicleName (iCar) + ", ";
				}
				msg = msg.Remove (msg.Length - 2);
				EventGUI.SP.ShowFeedback (msg, Color.white, 5);

				GameGUI.SP.ShowGarageButton (newLevelsAchieved.Count);
			}
		}
	
	}
	
	public void CheckIfWeUnlockedNewCars ()
	{
		if (GameUtils.AreWeInGame () && !GameUtils.IsInTankMode ()) {
			//check for ALL cars to be bought and notify of this
			System.Collections.Generic.List<int> newLevelsAchieved = new System.Collections.Generic.List<int> ();
			
			for (int i = 0; i < cars.Length; i++) {
				CarInfo car = cars [i];
				// Unlike CheckIfWeCanBuyNewCars, this only reports and changes no flag; it lists
				// the cars still marked wasJustUnlocked whose level has been reached.
				if (!car.unlocked && car.wasJustUnlocked && GetPlayerLevel () >= car.levelNeeded) {
					if (car.specialUnlockType == CarSpecialUnlockType.None || car.canBePurchased) {
						if (!Application.isWebPlayer || !car.lockedOnWeb) {
							newLevelsAchieved.Add (i);
						}
					}	
				}
			}
			
			//new garage levels achieved
			if (newLevelsAchieved.Count > 0) {
				string msg = Language.Get ("CAR_UNLOCKED", "Game") + " ";
				foreach (int iCar in newLevelsAchieved) {
					msg = msg + "[39ea21]" + GameUtils.GetVehicleName (iCar) + ", ";
				}
				msg = msg.Remove (msg.Length - 2);
				EventGUI.SP.ShowFeedback (msg, Color.white, 5);

				GameGUI.SP.ShowGarageButton (newLevelsAchieved.Count);
			}
		}
	}
	
	
	
	public int GetPlayerLevel ()
	{
		// Truncates, so 3.9 counts as level 3.
		return (int)GetPlayerLevelFloat ();
	}
	
	public float GetPlayerLevelFloat ()
	{
		//first car is default, gives us level 1, minimum level at all times
		float level = 1;

		// Each unlocked car adds 0 to 1. InverseLerp maps car level 0.1 to 0 and 1.0 to 1 and
		// clamps outside that range, so a car at 0.55 adds 0.5.
		foreach (CarInfo car in cars) {

			if (car.unlocked)
				level += Mathf.InverseLerp (0.1f, 1.0f, GameUtils.GetCarLevel (car));
		}

		return level;
	}

	public int GetPlayerBattleLevel ()
	{
		return (int)GetPlayerBattleLevelFloat ();
	}
	
	public float GetPlayerBattleLevelFloat ()
	{
		// The first level costs 1000 XP and each later level costs 250 more. With 2500 XP: 1500
		// remain at level 2, then 250 remain at level 3 with 1500 needed, giving 3 + 250/1500 ≈
		// 3.17. The result is capped at 99.
		float level = 1;
		
		float xp = battleXP;
		float xpNeeded = 1000;
		while (xp > xpNeeded) {
			xp -= xpNeeded;
			level++;
			xpNeeded += 250;
		}
		level += Mathf.InverseLerp (0, xpNeeded, xp);
		
		//custom: max (getting too high is a focus issue!)
		if (level >= 99)
			level = 99;
		
		return level;
	}
	
	public float GetGameProgress ()
	{
		//cars, achievements and levels combined
		
		float carProgress = 0;
		foreach (CarInfo car in cars)
			carProgress += GameUtils.GetCarLevel (car) - 0.1f;
		
		// Car levels above 0.1 are summed over all cars and divided by 0.9 per available car, so
		// each fully upgraded car contributes 1.
		carProgress = carProgress / ((GetNumAvailableCars () * 0.9f));
		

		float achievementsProgress = (float)(Achievements.SP.GetUnlockedAchievments ()) /
										Achievements.SP.GetTotalAvailableAchievements ();
		
		int levelsDone = 0;
		float levelProgress = 0;
		// Only levels 0 to 3 are considered, and those locked on this platform are left out of the
		// average.
		for (int i = 0; i < 4; i++) {
			bool locked = LevelManager.SP.IsLevelLockedForPlatform (i);
			if (!locked) {
				levelProgress += LevelManager.SP.GetLevelProgress (i);
				levelsDone++;
			}
		}
		
		levelProgress = levelProgress / levelsDone;
		
		// Cars, achievements and levels are weighted equally.
		return (carProgress + achievementsProgress + levelProgress) / 3.0f;
	}
	
	
	
	public int GetNumAvailableCars ()
	{
		return numAvailableCars;
	}

	public int GetNumUnlockedCars ()
	{
		int num = 0;

		for (int i = 0; i < numCars; i++) {
			if (
				cars [i].unlocked
			)
				num++;
		}
	
		return num;
	}
	
	public int GetNumMaxedCars ()
	{
		int num = 0;

		for (int i = 0; i < numCars; i++) {
			// Counts only cars whose level is exactly 1.
			if (GameUtils.GetCarLevel (cars [i]) == 1)
				num++;
		}
	
		return num;
	}
	
	public int GetTotalCashEarned ()
	{
		return totalCashEarned;
	}
	
	public int GetLifetimeWins ()
	{
		return lifeTimeWins;
	}
	
	public string GetPlayTime ()
	{
		// Treats the total as seconds and formats hours:minutes with two-digit minutes: 3725 gives
		// "1:02". Hours are not limited to 24.
		int hours = Mathf.FloorToInt (totalPlaytime / 3600);
		int minutes = Mathf.FloorToInt ((totalPlaytime - hours * 3600) / 60);
		return hours + ":" + minutes.ToString ("D2");
	}
	
	public string GetTankPlayTime ()
	{
		int hours = Mathf.FloorToInt (totalTankPlaytime / 3600);
		int minutes = Mathf.FloorToInt ((totalTankPlaytime - hours * 3600) / 60);
		return hours + ":" + minutes.ToString ("D2");
	}
	
	public int GetTotalScore ()
	{
		return totalScore;
	}
	
	public int GetTotalDistance ()
	{
		// Whole thousands of the stored distance, rounded down.
		return Mathf.FloorToInt (totalDistance / 1000);
	}
	
	public int GetTotalHorns ()
	{
		return totalHorns;
	}
	
	public int GetTotalCrashes ()
	{
		return totalCrashes;
	}

	public int GetTotalMatches ()
	{
		return totalMatches;
	}
	
	public int GetTotalDriftDistance ()
	{
		return Mathf.FloorToInt (totalDriftDistance);
	}
}
