using UnityEngine;

public static class GameUtils
{
	public static BuildSettings buildSettings = new BuildSettings();

	/// <summary>
	/// -1 unknown, 0 normal, 1 low-end (set by MainMenu.CheckFPS, pref IsLowEnd).
	/// </summary>
	public static int isLowEnd = -1;

	/// <summary>
	/// The scene the garage returns to: the last scene loaded other than the splash and the garages
	/// (2, 7). AudioManager.OnLevelWasLoaded keeps it; the menu until then.
	/// </summary>
	public static int lastLevelLoaded = 1;

	/// <summary>
	/// Stat levels run 1..10 (Garage, GarageGUI.SetCarStats).
	/// </summary>
	const int MaxStatLevel = 10;

	public static bool IsWeb()
	{
		return Application.isWebPlayer;
	}

	public static bool IsMobile()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}

	public static bool IsSteam()
	{
		return buildSettings.store == BuildSettings.Store.Steam;
	}

	public static bool IsStandalone()
	{
		return !Application.isWebPlayer && (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer);
	}

	public static bool IsLowEndDevice()
	{
		// The FPS probe of an earlier run is kept in the pref; this run's probe sets isLowEnd.
		if (isLowEnd == -1)
		{
			isLowEnd = PlayerPrefs.GetInt("IsLowEnd", -1);
		}
		return isLowEnd == 1;
	}

	public static bool HasJoystick()
	{
		// Unity lists an unplugged pad as an empty name.
		foreach (string joystick in Input.GetJoystickNames())
		{
			if (!string.IsNullOrEmpty(joystick))
			{
				return true;
			}
		}
		return false;
	}

	public static bool HasKeyboard()
	{
		return IsStandalone() || IsWeb();
	}

	/// <summary>
	/// The in-app purchase shop exists: not on Steam or the web (MainMenuGUI destroys their shop
	/// buttons).
	/// </summary>
	public static bool HasShop()
	{
		return !IsSteam() && !IsWeb();
	}

	/// <summary>
	/// The tank-battle edition, or a tank scene: 7 is the tank garage (the menu's tank level,
	/// selectedLevel 4, loads it) and 8 the tank level.
	/// </summary>
	public static bool IsInTankMode()
	{
		return buildSettings.tankBattle || Application.loadedLevel == 7 || Application.loadedLevel == 8;
	}

	/// <summary>
	/// A level is being played: scenes 3..6 and the tank level 8 (not the splash, menu or
	/// garages).
	/// </summary>
	public static bool AreWeInGame()
	{
		return Application.loadedLevel >= 3 && Application.loadedLevel != 7;
	}

	/// <summary>
	/// True for the local human vehicle; with includeLocalAI also for AI vehicles this client owns.
	/// Only in a level: the cars shown in the menu and garages are no one's. Outside a room (before
	/// joining one) every view is this client's; offline every view is.
	/// </summary>
	public static bool IsLocalPlayer(PhotonView pv, bool includeLocalAI = false)
	{
		if (pv == null || !AreWeInGame())
		{
			return false;
		}
		if (!(PhotonNetwork.room == null || PhotonNetwork.offlineMode || pv.isMine))
		{
			return false;
		}
		// An AI tank is being instantiated before its AIPlayer is added; the shady dealer is tagged AI.
		bool isAI = pv.GetComponent<AIPlayer>() != null || pv.gameObject.tag == "AI" || (GameManager.SP != null && GameManager.SP.isSpawningAI);
		return !isAI || includeLocalAI;
	}

	/// <summary>
	/// The selected car's level on a 0.1..1 scale (1 = maxed).
	/// </summary>
	public static float GetCarLevel()
	{
		return GetCarLevel(PlayerManager.SP.GetCarInfo());
	}

	/// <summary>
	/// The mean of the four stat levels (with the fraction towards the next) over 10: 0.1 with no
	/// XP, exactly 1 with every counter at GetXPForMaxLevel.
	/// </summary>
	public static float GetCarLevel(CarInfo car)
	{
		float levels = GetStatLevel(car.topSpeedCounter) + GetStatLevel(car.accelCounter) + GetStatLevel(car.handlingCounter) + GetStatLevel(car.boostCounter);
		return levels / (4f * MaxStatLevel);
	}

	static float GetStatLevel(float xpCounter)
	{
		return GetStatLevel(xpCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
	}

	/// <summary>
	/// Stat level 1..10 and the fraction towards the next: level 2 takes xpPerLevel XP, each level
	/// after it xpMultiplyPerLevel times the one before (500, 570, 650...).
	/// </summary>
	static float GetStatLevel(float xpCounter, float xpPerLevel, float xpMultiplyPerLevel)
	{
		float reached = 0;
		float needed = xpPerLevel;
		for (int level = 1; level < MaxStatLevel; level++)
		{
			if (xpCounter < reached + needed)
			{
				return level + (xpCounter - reached) / needed;
			}
			reached += needed;
			needed *= xpMultiplyPerLevel;
		}
		return MaxStatLevel;
	}

	/// <summary>
	/// Stat level 1..10 from an XP counter.
	/// </summary>
	public static int GetLevelFromCounter(float xpCounter, float xpPerLevel, float xpMultiplyPerLevel)
	{
		return (int)GetStatLevel(xpCounter, xpPerLevel, xpMultiplyPerLevel);
	}

	/// <summary>
	/// The XP counter value of stat level 10.
	/// </summary>
	public static float GetXPForMaxLevel()
	{
		float reached = 0;
		float needed = PlayerManager.XPPerLevel;
		for (int level = 1; level < MaxStatLevel; level++)
		{
			reached += needed;
			needed *= PlayerManager.XPMultiplyPerLevel;
		}
		return reached;
	}

	/// <summary>
	/// Instantiates car or tank index (PlayerManager.GetCarOrTankResource) at the transform.
	/// Outside a level, and for the shady dealer's rival (whose PlayerController is removed right
	/// after), the vehicle is not the player's: its PlayerController is switched off, as no one
	/// drives it and its Start would label it as another player's car.
	/// </summary>
	public static GameObject SpawnVehicle(int vehicle, Transform at)
	{
		GameObject prefab = (GameObject)Resources.Load(PlayerManager.SP.GetCarOrTankResource(vehicle), typeof(GameObject));
		GameObject spawned = (GameObject)Object.Instantiate(prefab, at.position, at.rotation);
		if ((!AreWeInGame() || ShadyDealerStart.spawningShadyDealerCar) && spawned.GetComponent<PlayerController>() != null)
		{
			spawned.GetComponent<PlayerController>().enabled = false;
		}
		return spawned;
	}

	public static string GetVehicleName(int car)
	{
		return NameFromPrefab(PlayerManager.SP.carPrefabNames[car]);
	}

	public static string GetTankName(int tank)
	{
		return NameFromPrefab(PlayerManager.SP.tankPrefabNames[tank]);
	}

	/// <summary>
	/// "vehicle_news_van" reads "News Van": the prefab name without its kind, in capitals.
	/// </summary>
	static string NameFromPrefab(string prefabName)
	{
		string[] words = prefabName.Split('_');
		string name = string.Empty;
		for (int i = 0; i < words.Length; i++)
		{
			if (words[i].Length == 0 || (i == 0 && words.Length > 1 && (words[i] == "vehicle" || words[i] == "tank")))
			{
				continue;
			}
			name += (name.Length > 0 ? " " : string.Empty) + char.ToUpper(words[i][0]) + words[i].Substring(1);
		}
		return name;
	}

	/// <summary>
	/// NGUI-coloured money text: red when the player can't pay it, as GarageGUI's max-car price.
	/// </summary>
	public static string GetColoredMoneyString(int amount)
	{
		return (amount > PlayerManager.SP.GetCash() ? "[FF0000]" : "[FFFFFF]") + "$" + amount.ToString("N0");
	}

	/// <summary>
	/// "m:ss".
	/// </summary>
	public static string MinSecFormat(int seconds)
	{
		seconds = Mathf.Max(0, seconds);
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}

	/// <summary>
	/// The vehicle of a player: the local one's, a tank bot's (its own PhotonPlayer) or another
	/// player's (GameManager.GetCarFromPlayer).
	/// </summary>
	public static GameObject GetPlayerFromPhotonPlayer(PhotonPlayer player)
	{
		if (player == null || GameManager.SP == null)
		{
			return null;
		}
		foreach (AIPlayer ai in Object.FindObjectsOfType(typeof(AIPlayer)))
		{
			if (ai.player == player)
			{
				return ai.gameObject;
			}
		}
		if (player == PhotonNetwork.player)
		{
			return GameManager.SP.GetPlayer();
		}
		return GameManager.SP.GetCarFromPlayer(player);
	}

	/// <summary>
	/// In the web player a link opens in a new browser tab, so the game's page stays open.
	/// </summary>
	public static void OpenURL(string url)
	{
		if (IsWeb())
		{
			Application.ExternalEval("window.open('" + url + "','_blank')");
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Connects to Photon in the saved region (OptionsGUI). While the server's block lasts it does
	/// not: in a level the game goes offline (GameManager.OnConnectCustomBlock).
	/// </summary>
	public static void PUNConnect()
	{
		if (PlatformQualitySettings.connectBlocked)
		{
			Debug.Log("PUNConnect: connecting is blocked for now");
			if (GameManager.SP != null)
			{
				GameManager.SP.OnConnectCustomBlock();
			}
			return;
		}
		if (!PlatformQualitySettings.mayConnect)
		{
			return;
		}
		PingCloudRegions.ConnectToBestRegion(buildSettings.gameVersion);
	}

	/// <summary>
	/// The Android stores' rate-this-app prompt, through prime31 Etcetera's review request: the plugin
	/// asks once the game has been launched and played long enough, and opens the store's page for
	/// this app (Steam asks when quitting instead, MainMenu.ShouldAskSteamReview).
	/// </summary>
	public static void AskForReview()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		EtceteraAndroid.askForReview(3, 2, Language.Get("MAINMENU_REVIEW_TITLE", "MainMenu"), Language.Get("MAINMENU_REVIEW_TEXT", "MainMenu"), buildSettings.IsAmazon());
	}

	/// <summary>
	/// The active object among candidates nearest to from, other than from itself; null when there is
	/// none (bots, the event arrow).
	/// </summary>
	public static GameObject NearestObject(GameObject from, System.Collections.Generic.IEnumerable<GameObject> candidates)
	{
		GameObject nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (GameObject candidate in candidates)
		{
			if (candidate == null || candidate == from || !candidate.activeInHierarchy)
				continue;

			float distance = Vector3.Distance(from.transform.position, candidate.transform.position);
			if (distance < nearestDistance)
			{
				nearest = candidate;
				nearestDistance = distance;
			}
		}
		return nearest;
	}
}
