/*
 * Runs a shared cycle of timed multiplayer events and spawns pickup crates for every client over
 * Photon. Update works as a state machine: in Waiting the master client picks an event and
 * broadcasts an absolute network start time. In Warmup each client counts down to that time, then
 * adds the matching event component or moves to WaitingForOthers. In InEvent it waits for that
 * component to disable itself, then gives rewards and calls RemoveEventInfo, which returns to
 * Waiting. Player custom properties ("inEvent", "score", "totalwins") carry per-player state, and
 * UpdateRanking turns them into ranks every frame with PlayerScoreSort.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class EventManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the most recent instance, so other classes reach the manager through this
	/// one reference.
	/// </summary>
	public static EventManager SP;

	/// <summary>
	/// Selects which branch of Update runs each frame.
	/// </summary>
	public GameEventState eventState;
	public GameEventType curEventType;
	/// <summary>
	/// Remembers the previous event type so GetRandomEvent can avoid picking it twice in a row.
	/// </summary>
	private GameEventType lastEvent;
	public BaseEvent currentEvent;

	public GameObject 		arrowIndicator;
	public GameObject 		stuntObjectsRoot;
	/// <summary>
	/// Expected to hold exactly two entries; GetRaceFirstCheckpoint indexes it with the absolute
	/// value of selectedRaceTrack minus one.
	/// </summary>
	public GameObject[] 	raceTrackFirstCheckpoints;

	/// <summary>
	/// A countdown in seconds whose meaning depends on the state. In Waiting it runs to the next
	/// pick, in Warmup to the event start, and in InEvent it is the delay after the event ends. In
	/// WaitingForOthers it keeps falling below zero.
	/// </summary>
	private float timeLeftTillNextState = 5;

	private float warmupTime = 20;
	private float gameOverTime = 10;
	private float timeBeforeANewEvent = 30;

	/// <summary>
	/// Rebuilt every frame by UpdateRanking together with playerRanks; playerRanks[i] is the rank
	/// of rankedPlayers[i], and 0 means that player has no value to rank by.
	/// </summary>
	[HideInInspector] public PhotonPlayer[] rankedPlayers = new PhotonPlayer[0];
	[HideInInspector] public int[] playerRanks = new int[0];

	/// <summary>
	/// Set true at once for non-race events. For a race it turns true only when the warmup crosses
	/// ten seconds, unless SkipEvent has already moved the player out.
	/// </summary>
	public bool joinedNextEvent;
	/// <summary>
	/// Counts the GetSpawnPoint calls received since SetNextEvent; the master uses it to give each
	/// racer a distinct grid slot.
	/// </summary>
	private int numPlayersJoined;
	private bool hadRewards;
	/// <summary>
	/// Holds last frame's joinedNextEvent so the spawn request is sent only on the frame the player
	/// joins.
	/// </summary>
	private bool joinedLastFrame;

	/// <summary>
	/// Zero means no event is scheduled; OnPhotonPlayerConnected uses this to choose which timing
	/// RPC to send.
	/// </summary>
	private double eventStartNetworkTime;

	/// <summary>
	/// The magnitude is a 1-based track index and the sign picks the driving direction; 0 means no
	/// track has been selected.
	/// </summary>
	public int selectedRaceTrack;

	public  int ranking;

	private AudioSource eventAudio;

	private PhotonView photonViewEvents;

	public PhotonPlayer markPlayerAsYellow;

	void Awake()
	{
		SP = this;
		// we have 2 components with a photonview, one of them is used for the events
		PhotonView[] photonViews = GetComponents<PhotonView>();
		// Event RPCs go through the second PhotonView and pickup RPCs through the inherited
		// photonView. With fewer than two PhotonView components, photonViews[1] is out of range.
		if (photonViews[0] == photonView) {
			photonViewEvents = photonViews[1];
		} else {
			photonViewEvents = photonViews[0];
		}

		if (stuntObjectsRoot == null)
		{
			Debug.LogWarning("Trying to set stuntObjectsRoot via script ");
			stuntObjectsRoot = GameObject.Find("StuntObjects");
		}
		// Any array that is not exactly two entries long is replaced by a lookup of the scene
		// objects by name.
		if (raceTrackFirstCheckpoints == null || raceTrackFirstCheckpoints.Length != 2) {
			Debug.LogWarning ("Trying to set raceTrackFirstCheckpoints via script ");
			raceTrackFirstCheckpoints = new GameObject[2];
			raceTrackFirstCheckpoints[0] = GameObject.Find ("First CheckPoint 1");
			raceTrackFirstCheckpoints[1] = GameObject.Find ("First CheckPoint 2");
		}
    }

	void Start()
	{
		EventGUI.SP.SetEventText(Language.Get("EVENT_NOEVENT", "Game"));

		if(stuntObjectsRoot == null)
		{
			Debug.LogWarning("No stunt root set, therefore no Tag events will take place!");
		}

		EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_TOTALWINS", "Game"));

		// Tank mode starts the first event immediately, uses no delay between events and tries to
		// spawn pickups more often (every 15 seconds on average instead of 50).
		if (GameUtils.IsInTankMode ()) {

			if (PhotonNetwork.offlineMode || GameUtils.IsWeb())
				warmupTime = 5;
			else
				warmupTime = 5;

			timeLeftTillNextState = 0;
			timeBeforeANewEvent = 0;
			pickupSpawnRate = 15;
		}
    }
		
	#region Master Client Event Code Base

	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// Only the master brings a newcomer up to date: existing crates, the chosen track and the
		// event timing.
		if (PhotonNetwork.isMasterClient)
		{
			//Send newly joined players the power ups that have already been spawned
			MCSharePickups(newPlayer);


			if (selectedRaceTrack > 0)
			{
				photonViewEvents.RPC("SetRaceTrack", newPlayer, selectedRaceTrack);
			}

			if (eventStartNetworkTime != 0)
			{
				double sendTime = eventStartNetworkTime;

				// Moving a race start 1000 seconds into the past makes the newcomer's SetNextEvent
				// see a negative time left, so they wait in WaitingForOthers instead of joining a
				// race already under way.
				if(curEventType == GameEventType.Race)
					sendTime -= 1000;
	
				photonViewEvents.RPC("SetNextEvent", newPlayer, sendTime, curEventType);
			}
			else
			{
				//this will also include the one time offset
				photonViewEvents.RPC("SetTimeLeft", newPlayer, PhotonNetwork.time + timeLeftTillNextState);
			}
		}
	}
	[RPC]
	void SetTimeLeft(double startTime)
	{
		// Converts an absolute network time into a local countdown; a start time of 1020 received
		// at network time 1000 gives 20 seconds.
		double timeleft = startTime - PhotonNetwork.time;
		Debug.Log("SetTimeLeft starttime: " + startTime + " time left: " + (float)timeleft);
		timeLeftTillNextState = (float)timeleft;
	}


	void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		Debug.Log("OnMasterClientSwitched new=" + newMasterClient);
	}
	#endregion

	void Update()
	{
		// No countdown advances until the local vehicle exists.
		if (GameManager.SP.GetPlayer () == null)
			return;

		if (eventState == GameEventState.Waiting)
		{
			timeLeftTillNextState -= Time.deltaTime;
			
			// Clamping at zero lets the master's check below fire and shows the message without a
			// number.
			if(timeLeftTillNextState < 0) timeLeftTillNextState = 0;
			
			string message = Language.Get("EVENT_NOEVENT", "Game");
			if (timeLeftTillNextState != 0)
			{
				message += ". " + Language.Get("EVENT_NEXTEVENTIN", "Game") + " ";
				EventGUI.SP.SetEventText(message, Mathf.CeilToInt(timeLeftTillNextState));
			}
			else
				EventGUI.SP.SetEventText(message);
			
			// Only the master picks an event; other clients stay at zero until its SetNextEvent
			// RPC arrives.
			if (timeLeftTillNextState <= 0 && PhotonNetwork.isMasterClient)
			{
				int newEvent = GetRandomEvent();
				
				// The track RPC is sent on the same view before SetNextEvent, so clients have a
				// track when the race warmup begins.
				if(newEvent == (int)GameEventType.Race)
				{
					SelectRaceTrack();	
				}
				
				GameManager.SP.GetNewLevelArea();

				if (GameUtils.IsInTankMode ()) {

					if (PhotonNetwork.offlineMode || GameUtils.IsWeb())
					{
						timeLeftTillNextState = 0;
						warmupTime = 5;
					}

					timeBeforeANewEvent = 0;
					pickupSpawnRate = 15;
				}

				// An absolute network time lets every client count down to the same moment,
				// whatever its latency.
				photonViewEvents.RPC("SetNextEvent", PhotonTargets.All, PhotonNetwork.time + warmupTime, newEvent);
			}
		}
		else if (eventState == GameEventState.Warmup)
		{
			// Comparing with the previous frame's value makes the ten-second and three-second
			// checks fire once, on the frame that crosses them (for example 10.02 to 9.99).
			float oldValue = timeLeftTillNextState;
			
			timeLeftTillNextState -= Time.deltaTime;
			
			if (timeLeftTillNextState <= 10 && oldValue > 10) 
				joinedNextEvent = true;
			
			// localisation
			string message = Language.Get("EVENT_" + curEventType.ToString().ToUpper(), "Game") + 
				" " + Language.Get("EVENT_STARTING", "Game") + " " + Mathf.CeilToInt(timeLeftTillNextState);
			
			if (curEventType == GameEventType.TankBattle) {
				message = Language.Get ("TANKBATTLE_EVENT", "TankBattle") + 
				" " + Language.Get ("EVENT_STARTING", "Game") + " " + Mathf.CeilToInt (timeLeftTillNextState);
			}
			if (curEventType == GameEventType.Race && !joinedNextEvent)
			{
				if(GameUtils.IsMobile())
					message += "\n" + Language.Get("EVENT_PRESSTOLEAVE_MOBILE", "Game");
				else
					message += "\n" + Language.Get("EVENT_PRESSTOLEAVE", "Game");
			}
			
			EventGUI.SP.SetEventAnnouncement(message);
			
			
			EventGUI.SP.SetEventText(Language.Get("EVENT_EVENTCOMINGUP", "Game"));

			// if we are in sync with the rest of the game, we start to send these network calls
			if (joinedNextEvent && PhotonNetwork.player.customProperties["inEvent"] == null) {
				Hashtable table = new Hashtable();
				table["inEvent"] = true;

				if(PhotonNetwork.connected) PhotonNetwork.SetPlayerCustomProperties(table);
			}
			
			// Sent to all clients, so every client increments numPlayersJoined and the master
			// answers the sender with a grid position.
			if (!joinedLastFrame && joinedNextEvent && curEventType == GameEventType.Race)
				photonViewEvents.RPC("GetSpawnPoint", PhotonTargets.All);
			
			if (timeLeftTillNextState <= 3 && oldValue > 3) 
				AudioManager.SP.PlaySound("event-countdown");
			
			if (timeLeftTillNextState < 0)
			{
				EventGUI.SP.SetEventAnnouncement(string.Empty);
				
				if (joinedNextEvent)
				{
					// start event
					currentEvent = (BaseEvent)(gameObject.AddComponent(GetEventClassNameFromType(curEventType)));
					eventState = GameEventState.InEvent;
					timeLeftTillNextState = gameOverTime;
					
					//analytics, increase total nr of matches played by the client
					PlayerManager.SP.totalMatches++;

					if(GameUtils.IsInTankMode())
						PlayerManager.SP.totalTankMatches++;
				}
				else
				{
					RemoveNetworkProperties();
					
					eventState = GameEventState.WaitingForOthers;
				}
			}
		}
		else if (eventState == GameEventState.InEvent)
		{
			// Starts one of three looping tracks (an integer Random.Range excludes 4) once per
			// event. Turning music off destroys it, and turning music back on starts a new one.
			if (eventAudio == null && PlayerManager.SP.enableMusic)
				eventAudio = AudioManager.SP.PlaySound("Eventloop" + Random.Range (1, 4) + "OGG", Camera.main.transform, true, 1);
			else
			if (eventAudio != null && !PlayerManager.SP.enableMusic)
				Destroy(eventAudio.gameObject);
			
			// After the component disables itself, rewards come once when under one second is left
			// and the reset at zero; with gameOverTime 10 that is about 9 and 10 seconds later.
			if (currentEvent && !currentEvent.enabled)
			{
				timeLeftTillNextState -= Time.deltaTime;
				
				if(eventAudio != null) Destroy(eventAudio.gameObject);
				
				if (timeLeftTillNextState < 1 && !hadRewards)
				{
					GiveRewards();
				}
				
				if (timeLeftTillNextState < 0)
				{
					RemoveEventInfo();
				}
			}
		}
		else if (eventState == GameEventState.WaitingForOthers)
		{
			// Not clamped, so the value keeps going negative while waiting here.
			timeLeftTillNextState -= Time.deltaTime;

			string message = Language.Get("EVENT_WAITINGFOROTHERS", "Game") + " " + Language.Get("EVENT_" + curEventType.ToString().ToUpper(), "Game");
			if (curEventType == GameEventType.TankBattle) {
				message = Language.Get ("EVENT_WAITINGFOROTHERS", "Game") + " " + Language.Get ("TANKBATTLE_EVENT", "TankBattle");
			}
			EventGUI.SP.SetEventText(message);

			//count the number of people that are still in the event
			int playersInEvent = 0;
			foreach (PhotonPlayer pl in PhotonNetwork.playerList)
			{
				if (pl.customProperties["inEvent"] != null)
					playersInEvent++;
			}
	
			// When reached from a finished warmup the value is just below zero, so this waits at
			// least three more seconds. A late joiner whose time is already far negative resets as
			// soon as nobody holds "inEvent".
			if (playersInEvent == 0 && timeLeftTillNextState < -3)
			{
				RemoveEventInfo();
			}
		}

		joinedLastFrame = joinedNextEvent;

		// Ranks are updated in every state; between events they use "totalwins" instead of
		// "score".
		UpdateRanking();

		EventGUI.SP.UpdateScoreboard(rankedPlayers, playerRanks);

		if (currentEvent && currentEvent.GetType() == typeof(Event_TankBattle))
			EventGUI.SP.UpdateTankBattleScoreboard(rankedPlayers, playerRanks);
	}

	private void GiveRewards()
	{
		// Set before the early return so GiveRewards runs only once per event, even when nothing
		// is paid.
		hadRewards = true;
		
		// quit on 0 (didnt play) OR if no score is set in photon setting (wasnt a RACE-SCORE-WIN-LOSE EVENT)
		if (ranking == 0 || !HasAScore()) return;
		
		LevelManager.SP.AddStatEventsDone();
        MINEVELAnalyticsLayer.TrackEvent("game.eventdone", "ranking", ranking + ""); 
		
		if (ranking == 1)
		{
			PlayerManager.SP.previousTotalWins++;
			PlayerManager.SP.lifeTimeWins++;
			
			LevelManager.SP.AddEventWon();
			
			//-----> ACHIEVEMENT CODE
			Achievements.SP.CheckEventsWon(PlayerManager.SP.lifeTimeWins);
					
			//update winner streak stat
			Hashtable setStat = PhotonNetwork.player.customProperties;
			// Between events UpdateRanking sorts by this property, and the cast expects it to be
			// stored as a float.
			setStat["totalwins"] = (float)setStat["totalwins"] + 1;
			PhotonNetwork.SetPlayerCustomProperties(setStat);

			if(GameUtils.IsInTankMode())
				PlayerManager.SP.totalMatchesWon++;
		}
		
		//REWARD INCREASES WITH THE NR OF PLAYERS YOU BEAT
		int nrOfOtherPlayers = 0;
		// Counts only players ranked strictly worse. Tied and unranked (0) players are not
		// counted, so ranks [1,2,2,0] give 2 for the winner, which is 1000 cash at 500 per rank.
		foreach (int i in playerRanks)
		{
			if (i > ranking) nrOfOtherPlayers++;
		}
		
		int perRank = 500;
		int cash = perRank*nrOfOtherPlayers;

		// In tank mode the event's reward replaces the rank bonus. Otherwise the event reward is
		// added, capped at 10000, for multiplayer events and won singleplayer ones.
		if (GameUtils.IsInTankMode ()) {
			
			cash = currentEvent.GetPlayerReward();

		} else
		if (currentEvent)
		{
			if(!currentEvent.IsSingleplayer() || currentEvent.WonSingleplayer())
			{
				int addCash = currentEvent.GetPlayerReward();
				if (addCash > 10000) { addCash = 10000; Debug.LogError("ERROR KYLE, imba event reward " + curEventType); }
				cash += addCash;
			}
		}

		// moved here because reward per singleplayer depends on result
		Achievements.SP.CheckAchievement(Achievement.WIN_RACE_AGAINST_3, (ranking == 1 && nrOfOtherPlayers >= 3 && curEventType == GameEventType.Race));
		

		// A lost singleplayer event with no cash shows its failure text instead of an amount.
		if (cash > 0)
		{
			EventGUI.SP.ShowFeedback(Language.Get("YOU_EARNED", "Game") + " $" + cash.ToString("N0") + "!", new Color(1, 0.9F, 0), 4);
			PlayerManager.SP.GiveCash(cash);
		}
		else
		if (currentEvent != null && currentEvent.IsSingleplayer() && !currentEvent.WonSingleplayer())
		{
			EventGUI.SP.ShowFeedback(currentEvent.singlePfailedText, new Color(1, 0.9F, 0), 4);
		}
		
		PlayerManager.SP.SaveInfo();
	}
	
	private bool HasAScore()
	{
		// A score of exactly zero counts as no score, so no rewards are given.
		return (PhotonNetwork.player.customProperties["score"] != null &&
				!((float)PhotonNetwork.player.customProperties["score"] == 0));
	}

	//called from the Pause Menu
	public void ForceEventStop()
	{
		// The event ends with a null argument before the shared reset runs.
		if (currentEvent != null) currentEvent.EventEnd(null);
		RemoveEventInfo();
	}

	public void RemoveEventInfo()
	{
		// Returns every field to the Waiting state, with the next pick after timeBeforeANewEvent
		// (30 seconds, or 0 in tank mode).
		if (currentEvent != null) Destroy(currentEvent);
		
		curEventType = GameEventType.None;
		
		EventGUI.SP.SetEventAnnouncement(string.Empty);
		
		EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_TOTALWINS", "Game"));
		EventGUI.SP.EnableTankBattleScoreboard(false);
		
		eventState = GameEventState.Waiting;
		timeLeftTillNextState = timeBeforeANewEvent;
		
		eventStartNetworkTime = 0;
		
		ranking = 0;
		
		hadRewards = false;

		markPlayerAsYellow = null;

		selectedRaceTrack = 0;
		
		RemoveNetworkProperties();
		
		// Buffered RPCs of the events view are removed only from the client that owns it.
		if (photonViewEvents.isMine)
			PhotonNetwork.RemoveRPCs(photonViewEvents);
			
		if (eventAudio != null) Destroy(eventAudio.gameObject);
		
		//save stats
		PlayerManager.SP.SaveInfo();
		
		if (GameUtils.IsWeb()) {
			M2HSPIL.SP.CheckShowInterstitialAd(5);
		} else {
			M2HSPIL.SP.CheckShowInterstitialAd(10);
		}

		// After an event played offline or after losing the connection, this is the point where
		// reconnecting is tried.
		if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
		{
			GameManager.SP.RetryConnecting();
		}
	}

	// called after Event Finish/Event Failed
	public void StopEventMusic()
	{
		if(eventAudio != null) 
			Destroy(eventAudio.gameObject);
	}

	void RemoveNetworkProperties()
	{
		// In Photon, setting a custom property to null removes that key. Tank mode keeps "score"
		// across events.
		Hashtable table = new Hashtable();
		
		if (!GameUtils.IsInTankMode ()) {
			table ["score"] = null;
		}
		table["inEvent"] = null;
		table["requestStartRPC"] = null;
		
		PhotonNetwork.SetPlayerCustomProperties(table);
	}

	//called every fixed time step
	//This is where the adjusting of all the indicators arrows etc is taking place
	void FixedUpdate()
	{
		// Skipped until the player is in a room and has a vehicle.
		if (PhotonNetwork.room == null || GameManager.SP.GetPlayer() == null)
			return;

		if (arrowIndicator != null) {

			if (arrowIndicator.GetComponent<ParentObjectTo>().targetParent == null)
			{
				// Attaches the arrow to the local vehicle whenever it has no parent target yet.
				arrowIndicator.GetComponent<ParentObjectTo>().targetParent = GameManager.SP.GetPlayer().transform;
			}	
			
			if(currentEvent != null) {	

				Vector3 target = currentEvent.GetIndicatorTarget();
				
				// A zero vector from the event means no target, so the arrow is hidden.
				if (target != Vector3.zero)
				{
					arrowIndicator.SetActive (true);
					
					float distance = (target - arrowIndicator.transform.position).magnitude;
					
					// Shrinks with distance: 100 units gives 0.5, 50 or less is capped at 0.75,
					// and 160 or more is held at 0.2. The next line eases toward that size at rate
					// 5.
					float scale = Mathf.Clamp(1 - distance*0.005f, 0.2f, 0.75f);
					
					//do the size adjusting to match distance to target
					arrowIndicator.transform.localScale -= (arrowIndicator.transform.localScale - Vector3.one*scale) * 5 * Time.fixedDeltaTime;
					
					//flatten the target
					target.y = arrowIndicator.transform.position.y;
					
					//change rotation
					Quaternion indicatorRot = Quaternion.LookRotation(target - arrowIndicator.transform.position);
					
					arrowIndicator.transform.rotation = Quaternion.Slerp(arrowIndicator.transform.rotation, indicatorRot, 5 * Time.fixedDeltaTime);
				}
				else
				{
					arrowIndicator.SetActive (false);
				}
			} else {
				arrowIndicator.SetActive (false);
			}
		}

		if (PhotonNetwork.isMasterClient)
		{
		// The chance per fixed step is the step length divided by pickupSpawnRate, so there is one
		// attempt every pickupSpawnRate seconds on average, limited by the number of crates
		// already in the scene.
		if (Random.value < Time.fixedDeltaTime/pickupSpawnRate) 
		{
			int crateAmount = FindObjectsOfType(typeof(PickupCrate)).Length;
			if(crateAmount < maxPickupCrates)
			{
				//find the location to spawn the power up
				Vector3 basePos = new Vector3(750, 300, 750);
				Vector3 spawnPos = basePos + new Vector3(Random.Range(-600, 600), Random.Range(-25, 25), Random.Range(-600, 600));

				// Sent to all clients, so each one creates its own crate at the same position.
				photonView.RPC("SpawnPickup", PhotonTargets.All, spawnPos);
			}
			
		}
		}
	}

	private float pickupSpawnRate = 50;
	private int maxPickupCrates = 15;
	/// <summary>
	/// Kept index-aligned with pickupSpawns; every add and remove changes both lists together.
	/// </summary>
	private List<GameObject> pickups = new List<GameObject>();
	private List<Vector3> pickupSpawns = new List<Vector3>(); // the same on every client, unlike list indices after a removal
	
	//Help for spawning pickups on players joining
	private void MCSharePickups(PhotonPlayer pl)
	{
		// A new player receives only positions and creates each crate locally through
		// NewPlayerGetPickups.
		photonView.RPC("NewPlayerGetPickups", pl, pickupSpawns.ToArray());
	}
	
	[RPC]
	void NewPlayerGetPickups(Vector3[] pos)
	{
	foreach (Vector3 po in pos)
	{
SpawnPickup(po);
}
	}
	
	[RPC]
	void SpawnPickup(Vector3 position)
	{
		// A plain local instance, not a networked object; clients match crates to each other by
		// spawn position alone.
		GameObject temp = Instantiate(Resources.Load("PickupCrate") as GameObject, position ,Quaternion.identity) as GameObject;
		
		pickups.Add(temp);
		pickupSpawns.Add(position);
	}
	
	public void CollectPickup(GameObject go)
	{
		// An object that is not in the list is ignored. Offline the removal runs directly instead
		// of as an RPC.
		for (int i = 0; i < pickups.Count; i++) {

			if (pickups [i] == go) {


				if (PhotonNetwork.connected)
					photonView.RPC (	"RemovePickup", PhotonTargets.All, pickupSpawns [i]);
				else
					RemovePickup(pickupSpawns [i]);

				return;
			}
		}
	}
	
	[RPC]
	void RemovePickup(Vector3 spawn)
	{
	// Looks up by exact position, so a repeated removal for a crate already gone does nothing.
	int id = pickupSpawns.IndexOf (spawn);
	if (id >= 0)
{
			Destroy (pickups [id]);
			pickups.RemoveAt (id);
			pickupSpawns.RemoveAt (id);
}
	}
	
	private void RemoveAllPickups()
	{
		// Runs backwards because each call removes entry i from both lists.
		for (int i = pickups.Count-1; i >= 0; i--) {
				RemovePickup (pickupSpawns [i]);
		}
	}

	//remove all pickups that we have from the local system
	void OnJoinedRoom ()
	{
		RemoveAllPickups ();
	}

	[RPC]
	IEnumerator SetNextEvent(double startTime, int eventType)
	{
		Debug.Log("SetNExtEvent " + startTime + " time=" + PhotonNetwork.time + " eventyype=" + (GameEventType)eventType + "  photonnetwork.time=" + PhotonNetwork.time);
		// Waits while PhotonNetwork.time still reads 0, so the countdown is not computed from
		// zero.
		while (PhotonNetwork.time == 0) {
			yield return 0;
		}


		curEventType = (GameEventType)eventType;
		
		// For a tank battle the vehicle respawns when its last spawn area differs from the room's
		// "area" property.
		if(curEventType == GameEventType.TankBattle && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("area") && GameManager.SP.lastSpawnpointArea != (int)PhotonNetwork.room.customProperties["area"])
		{
			GameManager.SP.RespawnVehicle();
		}


		lastEvent = curEventType;
		eventState = GameEventState.Warmup;
		
		EventGUI.SP.EnableTankBattleScoreboard(false);
		
		eventStartNetworkTime = startTime;
		double timeLeft = startTime - PhotonNetwork.time;
		timeLeftTillNextState = (float)timeLeft;
		
		joinedNextEvent = true;
		numPlayersJoined = 0;
		
		// A race starts unjoined so the player can leave until the ten-second mark.
		if (curEventType == GameEventType.Race) joinedNextEvent = false;
		
		// A start time that has already passed, including the shifted race time sent to newcomers,
		// skips the event and waits for it to finish.
		if (timeLeftTillNextState < 0)
		{
			RemoveNetworkProperties();
			eventState = GameEventState.WaitingForOthers;
		}
	}
	
	public RaceCheckpoint GetRaceFirstCheckpoint()
	{
		// Track -2 maps to index 1. Any out-of-range index is logged and falls back to 0.
		int index = (Mathf.Abs(selectedRaceTrack)-1);

		if (index >= raceTrackFirstCheckpoints.Length || index < 0) {

			Debug.LogError (Application.loadedLevel + " has ERROR KYLE in GetRaceFirstCheckpoint" + index + " and " + raceTrackFirstCheckpoints.Length);
			index = 0;
		}
		
		GameObject rc = raceTrackFirstCheckpoints[index];
		return rc.GetComponent<RaceCheckpoint>();
	}
	
	[RPC]
	void GetSpawnPoint(PhotonMessageInfo info)
	{
		// Every client increments numPlayersJoined, but only the master places the sender, using
		// the count from before the increment.
		if(PhotonNetwork.isMasterClient)
		{
			RaceCheckpoint first = GetRaceFirstCheckpoint();
			Vector3 targetPos = first.transform.position + Vector3.down*4;
			Quaternion targetRot = first.transform.rotation;
			
			RaceCheckpoint second = null;
			// with negative checkpoint racetracknr, refer to the previous checkpoint
			if (selectedRaceTrack > 0)
				second = first.nextCheckpoint;
			else
				second = first.prevCheckpoint;

			// Faces the next checkpoint for a positive track or the previous one for a negative
			// track.
			Quaternion rot = Quaternion.LookRotation(second.transform.position - first.transform.position);
			targetRot = rot;
			
			Vector3 offset = Vector3.zero;
			
			int carsPerRow = 5;
			float w = 7;
			// Slots alternate sides by 7 units: i=0,1,2,3,4 gives x=0,-7,7,-14,14. Each full row
			// of five moves 15 units back, so count 6 gives x=-7 and z=-15, turned into the
			// checkpoint's direction.
			int i = numPlayersJoined % carsPerRow;
			
			if (i % 2 == 0)
				offset.x = (i / 2) * w;
			else
				offset.x = -(((i+ 1) / 2) * w);
			
			int n = numPlayersJoined / carsPerRow;
			offset.z = n*-15;
			
			targetPos += first.transform.TransformDirection(offset);
			// The answer goes only to the client that asked.
			photonViewEvents.RPC("RespawnVehicleRace", info.sender, targetPos, targetRot);
		}
		
		numPlayersJoined++;
	}
	
	[RPC]
	public void RespawnVehicleRace(Vector3 position, Quaternion rotation)
	{
		// Acts only on the local player's vehicle, which was reset and placed here.
		GameObject car = GameManager.SP.GetPlayer();
		car.GetComponent<VehiclePhysics>().Reset();
		car.transform.position = position;
		car.transform.rotation = rotation;
		car.GetComponent<PlayerController>().RemoveControl();
		
		Camera.main.GetComponent<FollowCamera>().ResetCamera();
	}
	
	string GetEventClassNameFromType(GameEventType type)
	{
		// The returned strings are component class names for AddComponent. PassTheBomb maps to
		// Event_KingOfTheCrown, and any unmapped type is logged and runs as a stunt event.
		if (type == GameEventType.Race)
			return "Event_Race";
		if (type == GameEventType.Stunt)
			return "Event_Stunt";
		if (type == GameEventType.Collect)
			return "Event_Collect";
		if (type == GameEventType.FindTheGap)
			return "Event_FindTheGap";
		if (type == GameEventType.PassTheBomb)
			return "Event_KingOfTheCrown";
		if (type == GameEventType.Tag)
			return "Event_Tag";
		if (type == GameEventType.TankBattle)
			return "Event_TankBattle";
		
		Debug.LogError("We dont have an event class for this type yet!");
		return "Event_Stunt";
	}

	void UpdateRanking()
	{
		// Players with the key are sorted in descending order and those without are added at the
		// end. Ties share a rank and the next lower score gets only one step more, so 30, 30, 20
		// gives ranks 1, 1, 2. AI players come from the scene because they are not in the player
		// list.
		ranking = 0;
		
		string sortval = "score";
		if (currentEvent == null) sortval = "totalwins";

		List<PhotonPlayer> plList = new List<PhotonPlayer>();
		List<PhotonPlayer> nullList = new List<PhotonPlayer>();
		
		//get a list of all players with scores
		foreach (PhotonPlayer pl in PhotonNetwork.playerList)
		{
			if (pl.customProperties[sortval] != null)
			{
				plList.Add(pl);
			}
			else
			{
				nullList.Add(pl);
			}
		}

		//get a list of AI players (they don't show up in playerlist
		foreach (GameObject go in GameManager.SP.GetAllPlayers())
		{
			if (go.GetComponent<AIPlayer>())
			{
				PhotonPlayer pl = go.GetComponent<AIPlayer>().player;
				if (pl.customProperties[sortval] != null)
				{
					plList.Add(pl);
				}
				else
				{
					nullList.Add(pl);
				}
			}
		}

		plList.Sort(new PlayerScoreSort(sortval));
		plList.AddRange(nullList);
		
		rankedPlayers = plList.ToArray();
		playerRanks = new int[rankedPlayers.Length];
		
		int rankCounter = 0;
		// Starting at float.MaxValue makes the first ranked player rank 1.
		float score = float.MaxValue;
		
		for (int i=0; i<rankedPlayers.Length; i++)
		{
			PhotonPlayer pl = rankedPlayers[i];
			if (pl.customProperties[sortval] != null)
			{
				if ((float)pl.customProperties[sortval] < score)
				{
					rankCounter++;
					score = (float)pl.customProperties[sortval];
				}
				
				playerRanks[i] = rankCounter;
				if (pl.isLocal) ranking = rankCounter;
			}
			else
			{
				playerRanks[i] = 0;
				if (pl.isLocal) ranking = 0;
			}
		}
	}
	
	void SelectRaceTrack()
	{
		// Gives 1 to Length with a random sign; with two checkpoints the result is -2, -1, 1 or 2.
		int track = Random.Range(0, raceTrackFirstCheckpoints.Length)+1;

		if (Random.value > 0.5F)
			track = -track;
		
		photonViewEvents.RPC("SetRaceTrack", PhotonTargets.All, track);
	}
	
	[RPC]
	void SetRaceTrack(int raceTrack)
	{
		selectedRaceTrack = raceTrack;
	}
	
	//click on the event message on the top of the screen
	//currently only for Race joining
	private void EventMessageClicked()
	{	
		SkipEvent();
	}

	/// <summary>
	/// Has an effect only during a race warmup before the player is auto-joined; in every other
	/// case it does nothing.
	/// </summary>
	public void SkipEvent()
	{
		//check if we are in event warmup
		if(eventState == GameEventState.Warmup)
		{
			//make event doesn't start for player
			if (curEventType == GameEventType.Race && joinedNextEvent == false)
			{
				//clear the event message within screen
				EventGUI.SP.SetEventAnnouncement (string.Empty);
				
				//removed attribute indicating that this player was part of race
				RemoveNetworkProperties();
				
				//make the player wait for the rest to catch up
				eventState = GameEventState.WaitingForOthers;
			}
		}
	}

	int GetRandomEvent()
	{
		// Tank mode always picks TankBattle.
		if (GameUtils.IsInTankMode ())
			return (int)GameEventType.TankBattle;

		// Random.Range gives 1 to 6. A repeat of the last event, or PassTheBomb with only one
		// player, draws again until another value comes up.
		int newEvent = Random.Range (1, 7);
		bool bombWithoutOthers = (PhotonNetwork.playerList.Length == 1 && newEvent == (int)GameEventType.PassTheBomb);
		if (newEvent == (int)lastEvent  || bombWithoutOthers) return GetRandomEvent();
		return newEvent;

	}
}

/// <summary>
/// Sorts players by a custom property in descending order; players without it count as -1000000 and
/// so come last.
/// </summary>
public class PlayerScoreSort : Comparer<PhotonPlayer>
{
	private string sortValue = "score";
	
	public PlayerScoreSort(string sortValueToUse)
	{
		sortValue = sortValueToUse;
	}
	
	public override int Compare (PhotonPlayer x, PhotonPlayer y)
	{
		float scoreX = -1000000;
		float scoreY = -1000000;
		
		if (x.customProperties[sortValue] != null) scoreX = (float)x.customProperties[sortValue];
		if (y.customProperties[sortValue] != null) scoreY = (float)y.customProperties[sortValue];
		
		// Negating CompareTo turns ascending order into descending.
		return -(scoreX.CompareTo(scoreY));
	}
}
