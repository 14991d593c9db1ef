/*
 * Runs one play scene on top of Photon: it spawns the local vehicle, gets into a network room or
 * falls back to an offline room, and keeps the cars of remote players in sync. Start waits for
 * PlayerManager, then either takes the current room or connects, and JoinGameCO picks a matching
 * room or CreateNetworkGame makes one. Failure callbacks, high ping, idling and sitting alone in a
 * room all end in GoLocal, which switches Photon to offline mode. Each player's car uses a view ID
 * allocated on joining the room; peers exchange it through the SetPlayerViewIDAndCar RPC and
 * remote cars are stored in playerCars. spawningCarID is set only while a car is being
 * instantiated, so CheckMyViewID knows which ID to apply.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the latest instance; other scripts reach the manager through it.
	/// </summary>
	public static GameManager SP;
	public VehiclePhysics currentVehicle;

	/// <summary>
	/// Update compares this with Photon's player count to decide when to redo the tag search behind
	/// allPlayers.
	/// </summary>
	int prevAmountOfPlayers;
	GameObject[] allPlayers;

	[HideInInspector]
	public SpawnPoint[] spawnPoints;
	[HideInInspector]
	public bool isSpawningAI;

	public int lastSpawnpointArea;

	List<GameObject> tankLevels = new List<GameObject>();

	bool isAFK;
	/// <summary>
	/// -1 means no input time has been recorded yet, and AFKCheck skips the idle test until Start
	/// sets it.
	/// </summary>
	float lastInput = -1;
	float lastFPSTime = 0;

	/// <summary>
	/// -1 means the player is not currently alone in a room. A future time gives a grace period,
	/// because AFKCheck only acts once this value is more than 180 seconds in the past.
	/// </summary>
	float aloneInServerSince = -1;

	//FPS Logging
	int frames = -1;

	/// <summary>
	/// Keeps the first valid display name chosen for each player, so a random fallback name stays
	/// the same across rebuilds.
	/// </summary>
	Dictionary<PhotonPlayer, string> playerNameCache = new Dictionary<PhotonPlayer, string>();

	void Awake()
	{
		SP = this;

		GUIUtils.DisableLoadingWheel();

		if (PhotonNetwork.room == null)
		{
			// Only turned off before a room exists, so this setting already holds when the room is
			// joined or created later.
			PhotonNetwork.autoCleanUpPlayerObjects = false;
		}

		PhotonNetwork.isMessageQueueRunning = true;
		// Runs every second from the start; MCUpdateFreeSlots itself returns early unless this
		// client is the online master client.
		InvokeRepeating("MCUpdateFreeSlots", 1, 1);

		if (GameUtils.IsInTankMode())
		{
			// Collects objects named LEVEL_1 through LEVEL_n; Find adds a null entry for any name
			// that is missing.
			for (int i = 1; i <= LevelManager.numTankLevels; i++)
			{
				tankLevels.Add(GameObject.Find("LEVEL_" + i));
			}
		}
	}

	public GameObject GetPlayer()
	{
		if (currentVehicle == null) { return null; }

		return currentVehicle.gameObject;
	}

	IEnumerator Start()
	{
		M2HSPIL.SP.CheckShowInterstitialAd(5);

		// Everything below needs the saved player info, including the Photon player name and the
		// selected car.
		while (!PlayerManager.SP.hasLoadedInfo)
		{
			yield return 0;
		}

		PhotonNetwork.playerName = PlayerManager.SP.playerName;

		StartCoroutine(GameGUI.SP.FadeToGame());

		// If a room already exists, OnJoinedRoom is called by hand. myCar is still null then, so
		// the view ID is only stored, and RespawnVehicle applies it to the new car right after.
		if (PhotonNetwork.room != null)
		{
			OnJoinedRoom();
		}

		RespawnVehicle();

		if (PhotonNetwork.room == null)
		{
			if (!PhotonNetwork.connected)
			{
				if (PlatformQualitySettings.mayConnect)
				{
					GameUtils.PUNConnect();
				}
				else
				{
					StartCoroutine(GoLocal());
				}
			}
			else
			{
				JoinGame();
			}

			// Also waits out the offline fallback, because GoLocal creates a room after switching
			// to offline mode.
			while (!PhotonNetwork.connected)
			{
				yield return 0;
			}

			while (PhotonNetwork.room == null)
			{
				yield return 0;
			}
		}

		yield return new WaitForEndOfFrame();

		Hashtable props = new Hashtable();

		// Total wins carry over only when rejoining the same room name; any other room starts from
		// 0 and resets the saved count.
		if (PlayerManager.SP.previousRoomName == PhotonNetwork.room.name)
		{
			props["totalwins"] = (float)PlayerManager.SP.previousTotalWins;
		}
		else
		{
			props["totalwins"] = 0f;
			PlayerManager.SP.previousTotalWins = 0;
		}
		props["plevel"] = PlayerManager.SP.GetPlayerLevel();
		props["blevel"] = PlayerManager.SP.GetPlayerBattleLevel();
		PhotonNetwork.SetPlayerCustomProperties(props);

		// The offline room is not remembered, so JoinGameCO will not look for it later.
		if (!PhotonNetwork.offlineMode)
		{
			PlayerManager.SP.previousRoomName = PhotonNetwork.room.name;
			PlayerManager.SP.previousLevelName = Application.loadedLevelName;
		}
		print("saved room info: " + PhotonNetwork.room.name);

		// The first call only records a baseline frame count, and the call 30 seconds later
		// reports the average over that span.
		ReportFPS();
		Invoke("ReportFPS", 30);

		InvokeRepeating("MinuteCheck", 60, 60);

		lastInput = Time.realtimeSinceStartup;
	}

	void AFKCheck()
	{
		float standartAfkTimer = 180.0f; // Specify in seconds.

		// Any key or left mouse press counts as activity. After 180 seconds with no input, an
		// online client disconnects and goes offline once, and isAFK stops this from repeating
		// until input comes back.
		if (Input.anyKey || Input.GetMouseButton(0))
		{
			lastInput = Time.realtimeSinceStartup;
			isAFK = false;
		}
		else if (!isAFK && lastInput != -1 && lastInput < Time.realtimeSinceStartup - standartAfkTimer)
		{
			if (!PhotonNetwork.offlineMode)
			{
				PhotonNetwork.Disconnect();

				StartCoroutine(GoLocal());
			}

			isAFK = true;
		}

		if (PhotonNetwork.room != null && !PhotonNetwork.offlineMode)
		{
			// Being alone in an online room is timed as well. If the timer was set to now+30 on
			// joining, the disconnect comes about 210 seconds after joining.
			if (PhotonNetwork.room.playerCount <= 1)
			{
				if (aloneInServerSince == -1)
				{
					aloneInServerSince = Time.realtimeSinceStartup;
				}
				else if (aloneInServerSince < Time.realtimeSinceStartup - standartAfkTimer)
				{
					// Pushing the timer 120 seconds into the future keeps later frames from
					// triggering again while the disconnect and GoLocal are running.
					aloneInServerSince = Time.realtimeSinceStartup + 120;
					Debug.Log("Going local to reconnect after next event since we are alone!");
					PhotonNetwork.Disconnect();
					StartCoroutine(GoLocal());
				}
			}
			else
			{
				aloneInServerSince = -1;
			}
		}
	}

	void ReportFPS()
	{
		if (frames == -1)
		{
			frames = Time.frameCount;
			lastFPSTime = Time.realtimeSinceStartup;
			return;
		}

		// Average FPS since the last report: for example, 900 frames over 30 seconds gives 30.
		int avgFPS = (int)((Time.frameCount - frames) / (Time.realtimeSinceStartup - lastFPSTime));
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("level", Application.loadedLevelName);
		parameters.Add("avgFPS", avgFPS + string.Empty);
		// Ping is only sent when it lies strictly between 0 and 300 ms.
		if (PhotonNetwork.GetPing() > 0 && PhotonNetwork.GetPing() < 300)
		{
			parameters.Add("ping", PhotonNetwork.GetPing() + string.Empty);
		}
		MINEVELAnalyticsLayer.TrackEvent("quality.performance", parameters);

		//Google analytics:
		Google.analytics.logEvent(Application.loadedLevelName, "Performance", "FPS", Application.platform + string.Empty, avgFPS);
		if (PhotonNetwork.GetPing() > 0 && PhotonNetwork.GetPing() < 300)
		{
			Google.analytics.logEvent(Application.loadedLevelName, "Performance", "Ping", Application.platform + string.Empty, PhotonNetwork.GetPing());
		}

		// Moves the baseline forward, so any later call measures only the time since this report.
		frames = Time.frameCount;
		lastFPSTime = Time.realtimeSinceStartup;
	}

	///////////////
	///Photon functions
	///

	void OnConnectedToPhoton()
	{
		Debug.Log("OnConnectedToPhoton");
	}

	public void OnConnectCustomBlock()
	{
		Debug.Log("OnConnectCustomBlock");
		StartCoroutine(GoLocal());
	}

	void OnConnectionFail()
	{
		Debug.Log("OnConnectionFail");
		StartCoroutine(GoLocal());
	}

	void OnCustomAuthenticationFailed(string debugMessage)
	{
		// This marker sends the client back to scene 0 and skips the offline fallback.
		if (debugMessage.Contains("KILLPRELOADER"))
		{
			GUIUtils.EnableLoadingWheel();
			Application.LoadLevel(0);
			return;
		}

		// The block length comes from the first marker found in the message, checked from the
		// shortest to the longest; for example, BLOCK_THIS_PLATFORM_30MIN gives 1800 seconds.
		int seconds = -1;
		if (debugMessage.Contains("BLOCK_THIS_PLATFORM_15MIN"))
		{
			seconds = 15 * 60;
		}
		else if (debugMessage.Contains("BLOCK_THIS_PLATFORM_30MIN"))
		{
			seconds = 30 * 60;
		}
		else if (debugMessage.Contains("BLOCK_THIS_PLATFORM_1HOUR"))
		{
			seconds = 60 * 60;
		}
		else if (debugMessage.Contains("BLOCK_THIS_PLATFORM_1DAY"))
		{
			seconds = 24 * 60 * 60;
		}
		else if (debugMessage.Contains("BLOCK_THIS_PLATFORM_1WEEK"))
		{
			seconds = 24 * 60 * 60 * 7;
		}
		else if (debugMessage.Contains("BLOCK_THIS_PLATFORM_1MONTH"))
		{
			seconds = 24 * 60 * 60 * 30;
		}

		if (seconds > 0)
		{
			// Ticks divided by ten million gives whole seconds, and the block length is added to
			// that. The total is stored as a string under connectBlock.
			System.Int64 secondsSinceEpoch = System.DateTime.Now.Ticks / 10000000 + seconds;
			PlayerPrefs.SetString("connectBlock", secondsSinceEpoch.ToString());
		}

		Debug.Log("OnCustomAuthenticationFailed" + debugMessage);
		StartCoroutine(GoLocal());
	}

	void OnFailedToConnectToPhoton()
	{
		Debug.Log("OnCustomAuthenticationFailed");
		StartCoroutine(GoLocal());
	}

	public IEnumerator GoLocal()
	{
		Debug.Log("GoLocal");

		// The two-second wait lets a Disconnect issued just before this call take effect first.
		yield return new WaitForSeconds(2);

		// Calling this again while already offline does nothing, so several failure callbacks
		// never create more than one offline room.
		if (!PhotonNetwork.offlineMode)
		{
			PhotonNetwork.offlineMode = true;
			CreateNetworkGame();
		}
	}

	void OnJoinedLobby()
	{
		Debug.Log("OnJoinedLobby");
		// Waits five seconds after entering the lobby before picking a room, presumably so the
		// room list can fill.
		Invoke("JoinGame", 5);
	}

	void OnPhotonJoinRoomFailed()
	{
		Debug.Log("couldn't join this room, trying random room");
		// Clearing the previous room name makes the next JoinGameCO skip the rejoin attempt and
		// search the whole list.
		PlayerManager.SP.previousRoomName = string.Empty;

		JoinGame();
	}

	void OnPhotonRandomJoinFailed()
	{
		Debug.Log("OnPhotonRandomJoinFailed");
		CreateNetworkGame();
	}

	void OnPhotonCreateRoomFailed()
	{
		Debug.Log("OnPhotonCreateRoomFailed");
		JoinGame();
	}

	///////////
	public void JoinGame()
	{
		Debug.Log("JoinGame");
		StartCoroutine(JoinGameCO());
	}

	IEnumerator JoinGameCO()
	{
		// A ping above 750 ms, or above 300 ms on a mobile carrier network, gives up online play
		// and goes offline.
		if (PhotonNetwork.GetPing() > 750)
		{
			PhotonNetwork.Disconnect();
			StartCoroutine(GoLocal());
			yield break;
		}

		if (GameUtils.IsMobile() && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
			&& PhotonNetwork.GetPing() > 300)
		{
			PhotonNetwork.Disconnect();
			StartCoroutine(GoLocal());
			yield break;
		}

		// Waits until the lobby is entered, or until the connection state leaves Connected.
		while (PhotonNetwork.connectionState == ConnectionState.Connected && PhotonNetwork.insideLobby == false)
		{
			yield return 0;
		}

		// Rejoining the previous room is only tried when that room was in the same scene as the
		// one now loaded.
		if (PlayerManager.SP.previousRoomName != string.Empty && PlayerManager.SP.previousLevelName != string.Empty
			&& PlayerManager.SP.previousLevelName == Application.loadedLevelName)
		{
			print("trying to connect to room: " + PlayerManager.SP.previousRoomName);

			//try to connect to the same room
			if (MainMenu.wasFriendJoin)
			{
				PhotonNetwork.JoinRoom(PlayerManager.SP.previousRoomName);
				yield break;
			}
			foreach (RoomInfo room in PhotonNetwork.GetRoomList())
			{
				// Levels are compared as strings because CreateNetworkGame stores the level index
				// as a string. A room fits when it has fewer than 8 players and either has no
				// freeSlots key or shows more than 0.
				if (room.name == PlayerManager.SP.previousRoomName && room.customProperties.ContainsKey("level")
					&& room.customProperties["level"] + string.Empty == Application.loadedLevel + string.Empty
					&& room.playerCount < 8)
				{
					if (room.customProperties.ContainsKey("freeSlots"))
					{
						int freeSlots = (int)room.customProperties["freeSlots"];
						if (freeSlots > 0)
						{
							PhotonNetwork.JoinRoom(room);

							yield break;
						}
					}
					else
					{
						PhotonNetwork.JoinRoom(room);
						yield break;
					}
				}
			}
		}

		if (PhotonNetwork.room != null)
		{
			yield break;
		}

		// Same filter as above for any room, except that room names banned by CheckValidMC are
		// left out.
		foreach (RoomInfo room in PhotonNetwork.GetRoomList())
		{
			if (room.customProperties.ContainsKey("level")
				&& room.customProperties["level"] + string.Empty == Application.loadedLevel + string.Empty
				&& room.playerCount < 8 && !PlayerManager.bannedRoomNames.Contains(room.name))
			{
				if (room.customProperties.ContainsKey("freeSlots"))
				{
					int freeSlots = (int)room.customProperties["freeSlots"];
					if (freeSlots > 0)
					{
						PhotonNetwork.JoinRoom(room);

						yield break;
					}
				}
				else
				{
					PhotonNetwork.JoinRoom(room);
					yield break;
				}
			}
		}

		// No room in the list fit, so a new one is made.
		CreateNetworkGame();
	}

	void CreateNetworkGame()
	{
		Debug.Log("CreateNetworkGame couldn't find a room, creating one");
		if (PhotonNetwork.room != null)
		{
			return;
		}

		// Tank mode keeps the same 10-player limit but advertises one free slot less, 6 instead of
		// 7.
		int maxPlayers = 10;
		int freeSlots = 7;

		if (GameUtils.IsInTankMode())
		{
			maxPlayers = 10;
			freeSlots = 6;
		}

		Hashtable customRoomProperties = new Hashtable();
		customRoomProperties["level"] = Application.loadedLevel + string.Empty;
		customRoomProperties["freeSlots"] = freeSlots;
		customRoomProperties["gameversion"] = GameUtils.buildSettings.gameVersion;

		// A null name lets Photon pick a room name. The three keys are made visible in the lobby,
		// which lets JoinGameCO read them from GetRoomList.
		PhotonNetwork.CreateRoom(null, true, true, maxPlayers, customRoomProperties, new string[] { "level", "freeSlots", "gameversion" });
	}

	void OnCreatedRoom()
	{
		aloneInServerSince = Time.realtimeSinceStartup + 60; //give myself a minute to find a second player
		Debug.Log("created room");
	}

	public void RetryConnecting()
	{
		Debug.Log("Possibly   RetryConnecting  isAFK=" + isAFK + "  PlatformQualitySettings.mayConnect =" + PlatformQualitySettings.mayConnect);
		if (!isAFK && PlatformQualitySettings.mayConnect)
		{
			// Only reconnects while disconnected or in offline mode; leaving offline mode comes
			// before calling PUNConnect.
			if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
			{
				PhotonNetwork.Disconnect();
				PhotonNetwork.offlineMode = false;
				GameUtils.PUNConnect();

				Debug.Log("retrying connect...");
				return;
			}
		}

		Debug.Log("Not retyring reconnect: isAFK=" + isAFK + "    PlatformQualitySettings.mayConnect =" + PlatformQualitySettings.mayConnect + "  PhotonNetwork.connected=" + PhotonNetwork.connected + " and" + PhotonNetwork.offlineMode);
	}

	void Update()
	{
		AFKCheck();

		// allPlayers is refreshed by a tag search whenever Photon's player count differs from
		// prevAmountOfPlayers.
		if (PhotonNetwork.playerList.Length != prevAmountOfPlayers)
		{
			RebuildAllPlayersArray();
		}

		// The same key toggles the menu, depending on whether GameGUI reports it open.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Start"))
		{
			if (!GameGUI.showingMenu)
			{
				GameGUI.SP.OpenMenu();
			}
			else
			{
				GameGUI.SP.CloseMenu();
			}
		}

		//No More FPS killer debug camera :)
		if (GameUtils.IsStandalone() || Application.isEditor)
		{
			// F3 toggles the camera found under GameGUI, and only on standalone builds or in the
			// editor.
			if (Input.GetKeyDown(KeyCode.F3))
			{
				Camera c = GameGUI.SP.gameObject.transform.GetComponentInChildren<Camera>();
				c.enabled = !c.enabled;
			}
		}

		// Play time counts only after the player info has loaded; tank mode adds to a separate
		// total as well.
		if (PlayerManager.SP.hasLoadedInfo)
		{
			PlayerManager.SP.totalPlaytime += Time.deltaTime;
			if (GameUtils.IsInTankMode())
			{
				PlayerManager.SP.totalTankPlaytime += Time.deltaTime;
			}
		}
	}

	public void RebuildAllPlayersArray()
	{
		allPlayers = GameObject.FindGameObjectsWithTag("Player");
	}

	void OnPress_Shop()
	{
		// Most menu buttons do nothing while the options window is open.
		if (OptionsGUI.SP.optionsOpen) { return; }
		ShopGUI.SP.OpenShopWindow();
	}

	void OnPress_OpenMenu()
	{
		GameGUI.SP.OpenMenu();
	}

	void OnPress_CloseMenu()
	{
		if (OptionsGUI.SP.optionsOpen) { return; }
		GameGUI.SP.CloseMenu();
	}

	void OnPress_QuitGame()
	{
		Debug.Log("OnPress_QuitGame");
		if (OptionsGUI.SP.optionsOpen) { return; }
		GameGUI.SP.StartFadeOut();
	}

	void QuitTheGame()
	{
		Debug.Log("QUITTTHEGAME");
		StartCoroutine(QuitGame());
	}

	void OnPress_OpenGarage()
	{
		if (OptionsGUI.SP.optionsOpen) { return; }
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		GameGUI.SP.fadeOutGarage.gameObject.SetActive(true);
	}

	IEnumerator OnPress_OpenNextLevel()
	{
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		// The 0.2 second wait comes between the disconnect and loading the next scene in build
		// order.
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	void GoGarage()
	{
		GUIUtils.EnableLoadingWheel();
		Application.LoadLevel(2);
	}

	void OnPress_OpenOptions()
	{
		OptionsGUI.SP.OpenOptionsPopUp();
	}

	void OnPress_CloseOptions()
	{
		GameGUI.SP.CloseOptions();
	}

	/// <summary>
	/// Progress is saved before scene 1 loads.
	/// </summary>
	void GoToGarage()
	{
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		PlayerManager.SP.SaveInfo();
		GUIUtils.EnableLoadingWheel();
		Application.LoadLevel(1);
	}

	void OnApplicationQuit()
	{
		if (PlayerManager.SP != null)
		{
			PlayerManager.SP.SaveInfo();
		}
	}

	IEnumerator QuitGame()
	{
		if (PhotonNetwork.offlineMode)
		{
			PhotonNetwork.offlineMode = false;
		}
		PlayerManager.SP.SaveInfo();

		// Player info is saved first; the 0.25 second wait comes before sending an empty property
		// set and disconnecting.
		yield return new WaitForSeconds(0.25f);

		if (PhotonNetwork.connected)
		{
			PhotonNetwork.SetPlayerCustomProperties(new Hashtable());
		}

		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}

		GUIUtils.EnableLoadingWheel();
		if (GameUtils.IsInTankMode())
		{
			Application.LoadLevel(1);
		}
		else
		{
			Application.LoadLevel(1);
		}
	}

	/// <summary>
	/// Moves a vehicle that already exists to a spawn point instead of creating a new one. With no
	/// argument the local vehicle is used, and only then is the follow camera reset.
	/// </summary>
	public void Rerespawnvehicle(GameObject vehicleToRespawn = null)
	{
		if (currentVehicle == null && vehicleToRespawn)
		{
			return;
		}

		GameObject vehicle = vehicleToRespawn;
		if (vehicleToRespawn == null)
		{
			vehicle = currentVehicle.gameObject;
		}

		// Used when the scene has no SpawnPoint objects.
		Vector3 spawnPoint = new Vector3(500, 10, 500);
		Quaternion spawnRotation = Quaternion.identity;

		if (spawnPoints.Length == 0)
		{
			spawnPoints = (SpawnPoint[])FindObjectsOfType(typeof(SpawnPoint));
		}

		if (spawnPoints.Length != 0)
		{
			SpawnPoint s = GetSpawnPoint();
			spawnPoint = s.transform.position;
			spawnRotation = s.transform.rotation;
		}

		// Physics and graphics state are reset before the vehicle is moved; AI vehicles also reset
		// their AIPlayer.
		vehicle.GetComponent<VehiclePhysics>().Reset();
		vehicle.GetComponent<VehicleGraphics>().Reset();
		vehicle.transform.position = spawnPoint;
		vehicle.transform.rotation = spawnRotation;

		if (vehicle.GetComponent<AIPlayer>())
		{
			vehicle.GetComponent<AIPlayer>().Reset();
		}

		if (vehicleToRespawn == null)
		{
			Camera.main.GetComponent<FollowCamera>().ResetCamera();
		}
	}

	/// <summary>
	/// Destroys the local car if it exists and spawns a fresh one from the selected car or tank
	/// resource, then hands it camera focus, control and the EventManager.
	/// </summary>
	public void RespawnVehicle()
	{
		if (currentVehicle)
		{
			// we are respawning our own car, destroy and respawn
			currentVehicle.GetComponent<PlayerController>().RemoveControl();
			Debug.Log("RESPAWN");
			Destroy(currentVehicle.gameObject);
		}

		Vector3 spawnPoint = new Vector3(500, 10, 500);
		Quaternion spawnRotation = Quaternion.identity;

		// SpawnPoints are searched for only while the array is null or empty, and the result is
		// cached for later calls.
		if (spawnPoints == null || spawnPoints.Length == 0)
		{
			spawnPoints = (SpawnPoint[])FindObjectsOfType(typeof(SpawnPoint));
		}

		if (spawnPoints.Length != 0)
		{
			SpawnPoint s = GetSpawnPoint();
			spawnPoint = s.transform.position;
			spawnRotation = s.transform.rotation;
		}

		// While Instantiate runs, spawningCarID holds our view ID so CheckMyViewID can apply it to
		// the new car. It returns to -1 right after, so later spawns are not claimed by mistake.
		spawningCarID = myCarViewID;
		string resourceString = PlayerManager.SP.GetCarOrTankResource(PlayerManager.SP.GetSelectedCarOrTank());
		GameObject resourceGo = (GameObject)Resources.Load(resourceString, typeof(GameObject));
		myCar = (GameObject)Instantiate(resourceGo, spawnPoint, spawnRotation);
		spawningCarID = -1;

		// Before a room is joined myCarViewID is -1, and nothing is assigned until OnJoinedRoom.
		AssignNewCarViewID(myCar, myCarViewID);

		currentVehicle = myCar.GetComponent<VehiclePhysics>();
		Camera.main.GetComponent<FollowCamera>().SetTarget(currentVehicle.transform);
		currentVehicle.GetComponent<PlayerController>().AllowControl();
		this.GetComponent<EventManager>().enabled = true;
	}

	public void GetNewLevelArea()
	{
		// Picks an area from 0 to 4, since the integer Range leaves out its upper bound.
		int myArea = UnityEngine.Random.Range(0, 5);

		Hashtable customRoomProperties = new Hashtable();
		customRoomProperties["area"] = myArea;
		if (PhotonNetwork.room != null) //have to make sure we are still in a room or cant set room properties..
		{
			PhotonNetwork.room.SetCustomProperties(customRoomProperties);
		}

		// Also stored in the static offlineArea, which GetSpawnPoint uses in offline mode.
		offlineArea = myArea;
	}

	static int offlineArea = 0;

	public SpawnPoint GetSpawnPoint()
	{
		// Area 0 is the default; an area is taken from the room only in tank mode while in a room.
		lastSpawnpointArea = 0;
		if (GameUtils.IsInTankMode() && PhotonNetwork.connected && PhotonNetwork.room != null)
		{
			if (PhotonNetwork.offlineMode)
			{
				lastSpawnpointArea = offlineArea;
			}
			else
			{
				// The first client that finds no area sets a random one for the room, so every
				// player spawns in the same area. If the property still reads null afterwards, the
				// area stays 0.
				if (PhotonNetwork.room.customProperties["area"] == null)
				{
					//it hasnt been set yet, lets set it
					GetNewLevelArea();
				}

				if (PhotonNetwork.room.customProperties["area"] != null)
				{
					lastSpawnpointArea = (int)PhotonNetwork.room.customProperties["area"];
				}
			}
		}

		// Only spawn points in the chosen area are candidates.
		List<SpawnPoint> areaSpawnPoints = new List<SpawnPoint>();
		foreach (var s in spawnPoints)
		{
			if (s.spawnPointArea == lastSpawnpointArea)
			{
				areaSpawnPoints.Add(s);
			}
		}

		return GetSpawnPointRecursiveChecked(0, areaSpawnPoints);
	}

	SpawnPoint GetSpawnPointRecursiveChecked(int tryNumber, List<SpawnPoint> areaSpawnPoints)
	{
		// Draws a random candidate and draws again while it is occupied, up to 26 draws (tryNumber
		// 0 to 25). The last draw is used even if occupied, and whatever is chosen is marked
		// occupied.
		int spawnNumber = UnityEngine.Random.Range(0, areaSpawnPoints.Count);

		if (areaSpawnPoints[spawnNumber].isOccupied == true && tryNumber < 25)
		{
			tryNumber = tryNumber + 1;
			return GetSpawnPointRecursiveChecked(tryNumber, areaSpawnPoints);
		}
		else
		{
			areaSpawnPoints[spawnNumber].isOccupied = true;
			return areaSpawnPoints[spawnNumber];
		}
	}

	/////////////////
	///Custom View ID system :)

	int myCarViewID = -1;
	/// <summary>
	/// Holds a view ID only while a car is being instantiated, and -1 otherwise.
	/// </summary>
	int spawningCarID = -1;
	/// <summary>
	/// Remote players' cars, keyed by the player who sent SetPlayerViewIDAndCar.
	/// </summary>
	Dictionary<PhotonPlayer, GameObject> playerCars = new Dictionary<PhotonPlayer, GameObject>();
	GameObject myCar;
	/// <summary>
	/// Players already sent ResendCarPlz. MinuteCheck empties it once a minute so they can be asked
	/// again.
	/// </summary>
	List<PhotonPlayer> askedForCar = new List<PhotonPlayer>();
	/// <summary>
	/// Highest player count seen and when it was reached; MCUpdateFreeSlots turns these into the
	/// advertised free slots.
	/// </summary>
	float seenMaxPlayersTime = -1;
	int seenMaxPlayers = -1;

	public void CheckMyViewID(GameObject gameObject)
	{
		// No view ID is forced when there is no Photon player ID, when offline, or while AI is
		// being spawned.
		if (PhotonNetwork.player.ID == -1 || PhotonNetwork.offlineMode || isSpawningAI) //eg never connected or offline
		{
			return;
		}

		// -1 means no spawn through RespawnVehicle or SetPlayerViewIDAndCar is in progress. Only
		// cars from ShadyDealerStart may arrive here without an error log.
		if (spawningCarID == -1)
		{
			if (ShadyDealerStart.spawningShadyDealerCar)
			{
				//cars spawned by the dealer should not have this problem!
			}
			else
			{
				Debug.LogError("spawningCarID is -1 ERROR!!!");
			}
			return;
		}
		//makes the currently instantiated car become owned by me! only
		AssignNewCarViewID(gameObject, spawningCarID);
	}

	void OnJoinedRoom()
	{
		aloneInServerSince = Time.realtimeSinceStartup + 30; //give me 30 seconds to find somone

		//apparently allocateviewid depends on player id of myself being available (as viewIDNumber is player.Id)
		myCarViewID = PhotonNetwork.AllocateViewID();
		PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
		AssignNewCarViewID(myCar, myCarViewID);
		if (myCarViewID < 1)
		{
			Debug.LogError("DAVE ERROR " + myCarViewID + " as carID but I just Joined room!");
		}

		// Sent to the players already in the room; players who join later get it from
		// OnPhotonPlayerConnected.
		photonView.RPC("SetPlayerViewIDAndCar", PhotonTargets.Others, PlayerManager.SP.GetSelectedCarOrTank(), myCarViewID);

		CheckRacersMet();

		StartCoroutine(CheckValidMC());
	}

	IEnumerator CheckValidMC()
	{
		// After 10 seconds the room is checked up to 5 times, one second apart. If neither we are
		// master client nor do we know the master client's car, the room is banned, forgotten and
		// left.
		yield return new WaitForSeconds(10);

		for (int i = 0; i < 5; i++)
		{
			if (PhotonNetwork.masterClient == null)
			{
				yield break;
			}
			if (PhotonNetwork.isMasterClient || (playerCars != null && playerCars.ContainsKey(PhotonNetwork.masterClient)))
			{
				yield break;
			}
			else
			{
				yield return new WaitForSeconds(1);
			}
		}

		PlayerManager.SP.previousRoomName = string.Empty;
		PlayerManager.bannedRoomNames.Add(PhotonNetwork.room.name);
		PhotonNetwork.LeaveRoom();
	}
	/// <summary>
	/// Static, so names seen stay counted across scene loads; each new name adds one racer-met
	/// stat.
	/// </summary>
	static List<string> otherRacerPlayerNames = new List<string>();

	void CheckRacersMet()
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
		{
			if (!p.isLocal && !otherRacerPlayerNames.Contains(p.name))
			{
				otherRacerPlayerNames.Add(p.name);
				LevelManager.SP.AddStatRacerMet();
			}
		}
	}

	IEnumerator OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		MCReduceFreeSlots();

		// A player can join before our own view ID exists, so this waits frame by frame until
		// OnJoinedRoom has set it.
		if (myCarViewID == -1)
		{
			Debug.LogError("ERROR DAVE myCarViewID is " + myCarViewID);
			while (myCarViewID == -1)
			{
				yield return 0;
			}
		}

		if (myCarViewID < 1)
		{
			Debug.LogError("DAVE ERROR " + myCarViewID + " as my carID but someone just Joined room!");
		}

		photonView.RPC("SetPlayerViewIDAndCar", newPlayer, PlayerManager.SP.GetSelectedCarOrTank(), myCarViewID);

		//EVENT:
		CheckRacersMet();
	}

	void OnLeftRoom()
	{
		RemoveAllOtherPlayers();
	}

	/// <summary>
	/// Moves a car's PhotonView to the given ID: it clears the local registration, sets the ID and
	/// registers the view under it. An entry already registered under that ID is left in place.
	/// </summary>
	public void AssignNewCarViewID(GameObject car, int viewID)
	{
		if (car != null && viewID != -1)
		{
			PhotonView carPhotonView = car.transform.GetComponent<PhotonView>();
			PhotonNetwork.networkingPeer.LocalCleanPhotonView(carPhotonView);
			carPhotonView.viewID = viewID;

			if (!PhotonNetwork.networkingPeer.photonViewList.ContainsKey(viewID))
			{
				PhotonNetwork.networkingPeer.photonViewList.Add(viewID, carPhotonView);
			}
		}
	}

	[RPC]
	void SetPlayerViewIDAndCar(int carID, int viewID, PhotonMessageInfo info)
	{
		// A sender that already has a live car is ignored, so a repeated or resent RPC does not
		// spawn a second car.
		if (playerCars.ContainsKey(info.sender) && playerCars[info.sender] != null) { return; }

		// a player may only place its car on a view ID from its own allocation range
		if (info.sender == null || viewID < 1 || viewID / PhotonNetwork.MAX_VIEW_IDS != info.sender.ID)
		{
			Debug.LogWarning("Ignoring car with view ID " + viewID + " from " + info.sender);
			return;
		}

		GameObject resourceGo = (GameObject)Resources.Load(PlayerManager.SP.GetCarOrTankResource(carID), typeof(GameObject));
		if (resourceGo == null)
		{
			Debug.LogWarning("Ignoring unknown car " + carID + " from " + info.sender);
			return;
		}

		spawningCarID = viewID;
		// Spawned far below the level at y -1000; its networked state is expected to move it into
		// place.
		GameObject spawnedCarOfOtherPlayer = (GameObject)Instantiate(resourceGo, new Vector3(0, -1000, 0), Quaternion.identity);
		AssignNewCarViewID(spawnedCarOfOtherPlayer, viewID);
		spawningCarID = -1;

		if (playerCars.ContainsKey(info.sender))
		{
			playerCars[info.sender] = spawnedCarOfOtherPlayer;
		}
		else
		{
			playerCars.Add(info.sender, spawnedCarOfOtherPlayer);
		}
		// Refreshes allPlayers straight away so the new car can be found by owner.
		allPlayers = GameObject.FindGameObjectsWithTag("Player");
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			// Only the master client removes the buffered RPCs of the player who left.
			PhotonNetwork.RemoveRPCs(otherPlayer);
		}
		RemovePlayer(otherPlayer);
	}

	private void RemovePlayer(PhotonPlayer otherPlayer)
	{
		if (playerCars.ContainsKey(otherPlayer))
		{
			if (playerCars[otherPlayer] != null)
			{
				Destroy(playerCars[otherPlayer]);
			}
			playerCars.Remove(otherPlayer);
		}
	}

	void RemoveAllOtherPlayers()
	{
		foreach (var kp in playerCars)
		{
			if (kp.Value != null)
			{
				Destroy(kp.Value);
			}
		}
		// Replaced with a fresh dictionary after destroying every car still alive.
		playerCars = new Dictionary<PhotonPlayer, GameObject>();
	}

	/// <summary>
	/// Looks in the dictionary first, then in the cached allPlayers by PhotonView owner, then in a
	/// fresh tag search. If all three fail, the player is asked once to resend the car, and null is
	/// returned.
	/// </summary>
	public GameObject GetCarFromPlayer(PhotonPlayer player)
	{
		if (playerCars.ContainsKey(player) && playerCars[player] != null)
		{
			return playerCars[player];
		}

		foreach (GameObject p in allPlayers)
		{
			if (p == null)
			{
				continue;
			}
			if (p.GetPhotonView() == null)
			{
				continue;
			}

			if (p.GetPhotonView().owner == player)
			{
				return p;
			}
		}

		//Lets try here a rebuildallplayers, to see if we find it using gameobject.find and not dictionary
		allPlayers = GameObject.FindGameObjectsWithTag("Player");

		foreach (GameObject p in allPlayers)
		{
			if (p != null && p.GetPhotonView() != null && p.GetPhotonView().owner == player)
			{
				return p;
			}
		}

		if (!askedForCar.Contains(player))
		{
			askedForCar.Add(player);
			photonView.RPC("ResendCarPlz", player);
		}

		return null;
	}

	public GameObject[] GetAllPlayers()
	{
		return allPlayers;
	}

	[RPC]
	void ResendCarPlz(PhotonMessageInfo inf)
	{
		// Answers only the asking player, with our selected car and view ID.
		photonView.RPC("SetPlayerViewIDAndCar", inf.sender, PlayerManager.SP.GetSelectedCarOrTank(), myCarViewID);
	}

	void MinuteCheck()
	{
		// Runs every 60 seconds. Each failed lookup sends a ResendCarPlz, and clearing askedForCar
		// afterwards allows the next round to ask again.
		foreach (PhotonPlayer pl in PhotonNetwork.playerList)
		{
			if (!pl.isLocal && GetCarFromPlayer(pl) == null)
			{
				Debug.Log("Null carr for " + pl);
			}
		}
		askedForCar = new List<PhotonPlayer>();
	}
	//mastercliet stuffs:::::


	[RPC]
	void TellMCClientHasReallyQuit()
	{
	}


	int lastTankArea = -1;


	///////

	void MCReduceFreeSlots()
	{
	}

	void MCUpdateFreeSlots()
	{
		if (PhotonNetwork.offlineMode || !PhotonNetwork.connected || !PhotonNetwork.isMasterClient)
		{
			return;
		}

		if (PhotonNetwork.room == null) { return; }

		// The peak count is kept for 90 seconds after it was last raised and then drops to the
		// current count. For example, a peak of 6 gives 2 free slots, and once it falls to 4 the
		// room shows 4.
		if (PhotonNetwork.playerList.Length > seenMaxPlayers)
		{
			seenMaxPlayers = PhotonNetwork.playerList.Length;
			seenMaxPlayersTime = Time.realtimeSinceStartup;
		}

		if (seenMaxPlayersTime < Time.realtimeSinceStartup - 90)
		{
			seenMaxPlayers = PhotonNetwork.playerList.Length;
			seenMaxPlayersTime = Time.realtimeSinceStartup;
		}

		int freeSlots = 8 - seenMaxPlayers;

		if (freeSlots < 0) { freeSlots = 0; }

		if (PhotonNetwork.room.customProperties.ContainsKey("freeSlots"))
		{
			int existingSlots = (int)PhotonNetwork.room.customProperties["freeSlots"];

			// The room property is written only when the value has changed.
			if (existingSlots == freeSlots) { return; }
		}

		Hashtable vars = new Hashtable();
		vars["freeSlots"] = freeSlots;
		PhotonNetwork.room.SetCustomProperties(vars);
	}

	public string GetName(PhotonPlayer p)
	{
		if (!playerNameCache.ContainsKey(p))
		{
			RebuildNameCache();
		}

		if (!playerNameCache.ContainsKey(p))
		{
			return p.name; //not in roomList - can happen
		}
		return playerNameCache[p];
	}

	/// <summary>
	/// Rejects names containing &lt;unknown&gt;, names shorter than 3 characters, and names under 2
	/// characters once trimmed. For example, "  a" has length 3 but trims to 1.
	/// </summary>
	public static bool ValidName(string name)
	{
		if (name.Contains("<unknown>") || name.Length < 3 || name.Trim().Length < 2)
		{
			return false;
		}
		return true;
	}

	void RebuildNameCache()
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
		{
			string playerName = p.name;

			// On standalone builds device words become PC, for example "Bob's iPad" becomes "Bob's
			// PC". "iPod Touch" is handled before " Touch".
			if (GameUtils.IsStandalone())
			{
				playerName = playerName.Replace("iPod Touch", "PC");

				playerName = playerName.Replace(" Touch", "PC");

				playerName = playerName.Replace("iPad", "PC");
				playerName = playerName.Replace("iPhone", "PC");
			}

			// A name already cached replaces the freshly read one, so a random fallback given
			// earlier stays the same.
			if (playerNameCache.ContainsKey(p))
			{
				playerName = playerNameCache[p];
			}

			if (!ValidName(playerName))
			{
				// Invalid names get CrashDriver plus a number from 1 to 998.
				playerName = "CrashDriver " + UnityEngine.Random.Range(1, 999);
			}

			if (playerNameCache.ContainsKey(p))
			{
				playerNameCache[p] = playerName;
			}
			else
			{
				playerNameCache.Add(p, playerName);
			}
		}
	}
}
