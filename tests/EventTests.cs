using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Jobs E1-E10: the level's timed events, from the start (splash, menu, level) alone in the stand-in lobby's own
/// room, driven as a player would: the car follows the event's arrow (BaseEvent.GetIndicatorTarget) or goes straight on.
/// Which event comes is steered the way the master client's own call does it: EventManager's SetNextEvent (and
/// SetRaceTrack) RPC through its events PhotonView.
/// </summary>
public class EventTests
{
	static EventManager Events { get { return EventManager.SP; } }
	static PlayerManager P { get { return PlayerManager.SP; } }
	static GameObject Car { get { return GameManager.SP.GetPlayer(); } }
	static Hashtable Props { get { return PhotonNetwork.player.customProperties; } }
	static List<string> Screen() { return Commands.ScreenText(); }
	static string Label(string name) { return Screen().FirstOrDefault(l => l.StartsWith(name + ": ")); }

	/// <summary>From the splash through the menu into the first level (or, in the tank edition, the tank garage and level).</summary>
	static void ToLevel(string flavour = "desktop", params object[] prefs)
	{
		string path = null;
		if (prefs.Length > 0)
		{
			// A returning player's profile.
			path = TestGame.Prefs(null, new object[] { "firstStartup", 1, "finishedTutorial", 1, "IsLowEnd", 0, "cash", 15000, "timec", 90000, "car0unlocked", 1 }.Concat(prefs).ToArray());
		}
		TestGame.Start(flavour, path);
		foreach (string key in new[] { "Return", "LeftShift", "Fire1" }) Host.SetKey(key, false);
		Stop();
		TestGame.Run("seconds 4", "send MainMenu OnPress_Play", "seconds 1", "send MainMenu OnPress_PlayLevel", "seconds 2");
		if (Application.loadedLevel == 7) TestGame.Run("send Garage OnPress_SelectCar", "seconds 1");
		Until(() => Car != null && PhotonNetwork.room != null && Props["totalwins"] != null, 500);
	}

	/// <summary>The master's announcement: the event (and race track) for everyone, starting after the warm-up.</summary>
	static void Announce(GameEventType type, int track = 0)
	{
		PhotonView events = GameManager.SP.GetComponents<PhotonView>()[1];
		if (track != 0) events.RPC("SetRaceTrack", PhotonTargets.All, track);
		events.RPC("SetNextEvent", PhotonTargets.All, PhotonNetwork.time + 20, (int)type);
	}

	static void Until(Func<bool> done, int frames, Action drive = null)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			if (drive != null) drive();
			Host.Frame();
		}
		Assert.True(done());
	}

	/// <summary>Steers at the target, easing off when it lies well to the side.</summary>
	static void Toward(Vector3 target)
	{
		Vector3 local = Car.transform.InverseTransformPoint(target);
		float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		float speed = Car.rigidbody.velocity.magnitude;
		// Too close to turn onto it: straight on first, to come round wider.
		bool wide = Mathf.Abs(angle) > 50f && local.magnitude < 20f;
		Host.SetAxis("Horizontal", wide ? 0f : Mathf.Clamp(angle / 15f, -1f, 1f));
		Host.SetAxis("Vertical", Mathf.Abs(angle) < 25f || wide ? 1f : speed > 15f ? 0f : speed > 7f ? -1f : 0.5f);
	}

	static int stuck;

	/// <summary>Follows the event's arrow (with no arrow, straight on); stuck against something, backs off for a second.</summary>
	static void FollowArrow()
	{
		stuck = Car.rigidbody.velocity.magnitude < 1f ? stuck + 1 : Math.Max(stuck - 1, 0);
		Vector3 target = Events.currentEvent != null ? Events.currentEvent.GetIndicatorTarget() : Vector3.zero;
		if (stuck > 25) { Host.SetAxis("Horizontal", 1f); Host.SetAxis("Vertical", -1f); if (stuck > 75) stuck = 0; }
		else if (target != Vector3.zero) Toward(target);
		else { Host.SetAxis("Horizontal", 0f); Host.SetAxis("Vertical", 1f); }
	}

	static void Stop() { Host.SetAxis("Horizontal", 0f); Host.SetAxis("Vertical", 0f); }

	/// <summary>Warm-up to the start of the event: joined at 10 s left, then the event's component.</summary>
	static void WarmUp()
	{
		Until(() => Events.eventState == GameEventState.InEvent, 1100);
		Assert.Equal(true, Props["inEvent"]);
	}

	/// <summary>Runs on to the reward's feedback (it follows the level's progress feedback).</summary>
	static void Paid(int cash)
	{
		Until(() => Label("FeedbackText") == "FeedbackText: YOU_EARNED $" + cash.ToString("N0") + "!", 800);
	}

	/// <summary>Plays the event to its end and on through rewards back to waiting.</summary>
	static void PlayOut(Action drive)
	{
		Until(() => Events.eventState == GameEventState.Waiting, 12000, drive);
		Stop();
	}

	[Fact]
	public void E1_TheCycleWaitsAnnouncesWarmsUpRunsRanksPaysAndWaitsAgain_ReturnSkipsARace()
	{
		ToLevel("desktop", "lifeTimeWins", 24);
		Assert.Equal(GameEventState.Waiting, Events.eventState);
		Assert.Equal("EventText: EVENT_NOEVENT. EVENT_NEXTEVENTIN", Label("EventText"));
		Announce(GameEventType.Race, 1);
		TestGame.Run("seconds 5");
		Assert.Equal(GameEventState.Warmup, Events.eventState);
		Assert.Equal("InfoMessage: EVENT_RACE EVENT_STARTING 15 | EVENT_PRESSTOLEAVE", Label("InfoMessage"));
		Assert.Equal("EventText: EVENT_EVENTCOMINGUP", Label("EventText"));
		TestGame.Run("key Return down", "frames 2", "key Return up", "frames 2");
		Assert.Equal(GameEventState.WaitingForOthers, Events.eventState);
		Assert.Null(Label("InfoMessage"));
		Assert.Equal("EventText: EVENT_WAITINGFOROTHERS EVENT_RACE", Label("EventText"));
		TestGame.Run("seconds 20");
		Assert.Equal(GameEventState.Waiting, Events.eventState);
		Assert.Null(GameManager.SP.GetComponent<BaseEvent>());
		Assert.Equal(0, P.totalMatches);

		// The next round: joined at 10 s left, placed on the grid, the event runs, ranks, pays and waits again.
		int cash = P.GetCash();
		Announce(GameEventType.Race, 1);
		WarmUp();
		Assert.Equal(1, P.totalMatches);
		Assert.NotNull(GameManager.SP.GetComponent<Event_Race>());
		Assert.Equal("ScoreTabScore: SCORETAB_RACE:", Label("ScoreTabScore"));
		Until(() => !Events.currentEvent.enabled, 6000, FollowArrow);
		Stop();
		TestGame.Run("frames 2");
		Assert.Equal(1, Events.ranking);
		Assert.Equal(new[] { 1 }, Events.playerRanks);
		Assert.Equal(cash, P.GetCash());
		TestGame.Run("seconds 9.5");
		Assert.Equal(cash + 1000, P.GetCash());
		Assert.Equal(25, P.lifeTimeWins);
		Assert.True(Achievements.GotAchievement(Achievement.WIN_25_EVENTS));
		Assert.Equal(1f, Props["totalwins"]);
		TestGame.Run("seconds 1");
		Assert.Equal(GameEventState.Waiting, Events.eventState);
		Assert.Null(Props["inEvent"]);
		Assert.Null(Props["score"]);
		Assert.Equal("EventTimer: 0:30", Label("EventTimer"));
		Assert.Equal(cash + 1000, PlayerPrefs.GetInt("cash"));
		// A lap under the 2:00 goal: the next goal is 5 s less.
		Assert.Equal(115, PlayerPrefs.GetInt("eventSPEvent_Race"));
		Until(() => Label("FeedbackText") == "FeedbackText: YOU_EARNED $1,000!", 300);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E2_RaceFromTheGridThroughTheCheckpointsInOrderToTheFinish()
	{
		ToLevel();
		Assert.Null(GameObject.Find("ShadyDealer"));
		Announce(GameEventType.Race, -2);
		WarmUp();
		// Track 2 driven backwards: the grid is 4 m under the first gate, facing the gate before it.
		RaceCheckpoint first = GameObject.Find("First CheckPoint 2").GetComponent<RaceCheckpoint>();
		Assert.True(Vector3.Distance(first.transform.position + Vector3.down * 4f, Car.transform.position) < 0.2f);
		Assert.True(Vector3.Angle(Car.transform.forward, first.prevCheckpoint.transform.position - first.transform.position) < 1f);
		Assert.Equal(Color.green, first.prevCheckpoint.ren.material.color);
		Assert.Equal(Color.gray, first.nextCheckpoint.ren.material.color);
		// Through the gate after it first: out of order, it does not count.
		Until(() => Vector3.Distance(Car.transform.position, first.nextCheckpoint.transform.position) < 5f, 3000, () => Toward(first.nextCheckpoint.transform.position));
		TestGame.Run("frames 20");
		Assert.Equal(0f, Events.currentEvent.currentScore);
		Assert.Equal("ScoreboardScore: 0/3", Label("ScoreboardScore"));
		Until(() => Events.currentEvent.currentScore == 2f, 3000, FollowArrow);
		TestGame.Run("frames 20");
		Assert.Equal("ScoreboardScore: 2/3", Label("ScoreboardScore"));
		Until(() => !Events.currentEvent.enabled, 3000, FollowArrow);
		Stop();
		Assert.Equal("specialMessageTopText: EVENT_RACE_FINISHED", Label("specialMessageTopText"));
		// The finisher's score is the 3 gates and the seconds left; the board shows it as the lap time.
		float score = (float)Props["score"];
		string lap = GameUtils.MinSecFormat(Mathf.CeilToInt(180f - (score - 3f)));
		Assert.Equal(Events.currentEvent.currentScore, score);
		Assert.True(score > 100f && score < 183f);
		Assert.Equal("ScoreboardScore: " + lap, Label("ScoreboardScore"));
		Assert.Equal("InfoMessage: EVENT_FINALSCORE: " + lap, Label("InfoMessage"));
		int cash = P.GetCash();
		PlayOut(null);
		Assert.Equal(cash + 1000, P.GetCash());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E3_StuntScoresTheStuntPointsOfTheEvent()
	{
		ToLevel();
		Announce(GameEventType.Stunt);
		WarmUp();
		VehicleStunting stunting = Car.GetComponent<VehicleStunting>();
		int before = stunting.GetRealtimeScore();
		// Straight on over the jumps, pulling back in the air for flips.
		Until(() => !Events.currentEvent.enabled, 6100, () => { FollowArrow(); if (!Car.GetComponent<VehiclePhysics>().chassis.onGround) Host.SetAxis("Vertical", -1f); });
		float score = (float)Props["score"];
		Assert.Equal(stunting.GetRealtimeScore() - before, (int)score);
		Assert.True(score > 0f);
		// Each full 5000 points pays 1000, the singleplayer goal (5000) being met; the goal rises by 1000.
		Paid((int)score / 5000 * 1000);
		Assert.Equal(6000, PlayerPrefs.GetInt("eventSPEvent_Stunt"));
		PlayOut(null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E4_CollectCoinsThatRainDownByDrivingThroughThem()
	{
		ToLevel();
		Announce(GameEventType.Collect);
		WarmUp();
		TestGame.Run("frames 2");
		Coin[] coins = (Coin[])UnityEngine.Object.FindObjectsOfType(typeof(Coin));
		Assert.Single(coins);
		Assert.True(coins[0].transform.position.y > 35f);
		Vector3 at = coins[0].transform.position;
		TestGame.Run("seconds 2");
		Assert.Equal(5, UnityEngine.Object.FindObjectsOfType(typeof(Coin)).Length);
		Assert.True(coins[0].transform.position.y < 2f && coins[0].transform.position.x == at.x);
		Until(() => !Events.currentEvent.enabled, 6100, FollowArrow);
		Stop();
		float score = (float)Props["score"];
		Assert.True(score >= 30f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Coin)));
		Paid((int)score * 50);
		PlayOut(null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E5_FindTheGapsTheArrowPointsAt()
	{
		ToLevel();
		Announce(GameEventType.FindTheGap);
		WarmUp();
		TestGame.Run("frames 2");
		Event_FindTheGap gaps = (Event_FindTheGap)Events.currentEvent;
		Assert.Equal("EventText: EVENTINFO_GAP_SP1 3  EVENTINFO_GAP_SP2 TIME_LEFT:", Label("EventText"));
		Until(() => gaps.currentScore == 1f, 3000, FollowArrow);
		Assert.StartsWith("FeedbackText: EVENT_GAPFOUND L0_", Label("FeedbackText"));
		Until(() => !gaps.enabled, 9000, FollowArrow);
		Stop();
		Assert.True(gaps.currentScore >= 3f);
		Paid((int)gaps.currentScore * 500);
		PlayOut(null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E6_PassTheBombAloneLeavesTheBombWithThePlayerAndPaysNothing()
	{
		ToLevel();
		Announce(GameEventType.PassTheBomb);
		WarmUp();
		TestGame.Run("frames 2");
		Assert.Same(PhotonNetwork.player, Events.markPlayerAsYellow);
		Assert.StartsWith("EventText: EVENTINFO_BOMB_YOU", Label("EventText"));
		Assert.Null(Props["requestStartRPC"]);
		int cash = P.GetCash();
		TestGame.Run("seconds 121");
		Assert.Equal("InfoMessage: EVENT_BOMB_EXPLODED", Label("InfoMessage"));
		Assert.Equal(0f, Props["score"]);
		PlayOut(null);
		Assert.Equal(cash, P.GetCash());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E7_TagTheStuntPropsWithCombos()
	{
		ToLevel();
		Announce(GameEventType.Tag);
		WarmUp();
		Renderer[] props = GameObject.Find("StuntObjects").GetComponentsInChildren<Renderer>();
		Assert.Equal(6, props.Length);
		// Straight on: over the big ramp and the two kickers, each piece a prop claimed by the jump's combo.
		Until(() => Events.currentEvent.currentScore == 3f, 4000, FollowArrow);
		Assert.Equal(3, props.Count(r => r.material.color == new Color(0.5f, 1f, 0f)));
		Until(() => (Label("FeedbackText") ?? "").StartsWith("FeedbackText: EVENT_TAGGED 3 EVENT_TAGGED_2"), 200, FollowArrow);
		// The time runs out while the next jump's combo, over three more props, is still going: they count to the goal.
		VehicleStunting stunts = Car.GetComponent<VehicleStunting>();
		Until(() => stunts.currentCombo != null && stunts.currentCombo.score > 0, 4000, FollowArrow);
		Events.currentEvent.timeLeft = 0.01f;
		Until(() => !Events.currentEvent.enabled, 10, FollowArrow);
		Stop();
		Assert.Equal(6f, Props["score"]);
		Assert.All(props, r => Assert.Equal(Color.white, r.material.color));
		Paid(1000);
		Assert.Equal(8, PlayerPrefs.GetInt("eventSPEvent_Tag"));
		PlayOut(null);
		Assert.Empty(Host.Exceptions);
	}

	static GameObject Nearest(IEnumerable<GameObject> tanks)
	{
		return tanks.OrderBy(t => Vector3.Distance(t.transform.position, Car.transform.position)).FirstOrDefault();
	}

	static GameObject[] Bots() { return GameManager.SP.GetAllPlayers().Where(t => t != null && t.GetComponent<AIPlayer>()).ToArray(); }

	/// <summary>Turns the tank's gun on the nearest bot, closes in, and holds Fire1 while it is lined up.</summary>
	static void Fight()
	{
		GameObject bot = Nearest(Bots());
		if (bot == null || !Events.currentEvent || !Events.currentEvent.enabled) { Stop(); Host.SetKey("Fire1", false); return; }
		Vector3 local = Car.transform.InverseTransformPoint(bot.transform.position);
		float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		Host.SetAxis("Horizontal", Mathf.Clamp(angle / 15f, -1f, 1f));
		Host.SetAxis("Vertical", local.magnitude > 40f ? 1f : 0f);
		Host.SetKey("Fire1", Mathf.Abs(angle) < 5f && local.magnitude < 140f);
	}

	static readonly object[] TankPlayer = { "gapsHitInLevel0", 10, "eventsWonInLevel0", 1, "totalScoreInLevel0", 50000 };

	[Fact]
	public void E8_TankBattleAgainstBotsWithTheGunKillsDeathsBattleXPAndTheScoreboard()
	{
		ToLevel("tank", TankPlayer);
		Assert.Equal(8, Application.loadedLevel);
		Until(() => Events.eventState == GameEventState.InEvent, 400);
		TestGame.Run("frames 2");
		Event_TankBattle battle = GameManager.SP.GetComponent<Event_TankBattle>();
		Assert.True(battle.IsSingleplayer());
		GameObject[] bots = Bots();
		Assert.Equal(new[] { -2, -3, -4, -5, -6 }, bots.Select(b => b.GetPhotonView().viewID).OrderByDescending(v => v));
		Assert.Equal(6, Events.rankedPlayers.Length);
		Assert.All(Events.playerRanks, r => Assert.Equal(1, r));
		// The gun fires once, then reloads while Fire1 is held.
		Shooter gun = Car.GetComponentInChildren<Shooter>();
		Until(() => P.totalShots == 1, 1500, Fight);
		TestGame.Run("key Fire1 down", "seconds " + (gun.reloadTime - 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.Equal(1, P.totalShots);
		// Bots knocked off by the gun's blasts are the player's kills, the player knocked off by theirs a death.
		Until(() => (int)Props["kills"] >= 1 && (int)Props["deaths"] >= 1, 8000, Fight);
		Host.SetKey("Fire1", false);
		Stop();
		// A bot leads, and the rest of the battle's time runs out at once: a lost battle.
		bots[0].GetComponent<AIPlayer>().score = 1400f;
		battle.timeLeft = 0.1f;
		int below = 0;
		Until(() => !battle.enabled, 100, () => below = Events.playerRanks.Count(r => r > Events.ranking));
		TestGame.Run("frames 2");
		float score = (float)Props["score"];
		Assert.Equal((int)score, P.battleXP);
		// The battle's board, with the bots ranked until the rewards; then they leave with the battle.
		Assert.True(EventGUI.SP.TBSB_Parent.activeInHierarchy);
		Assert.Equal(6, Events.rankedPlayers.Length);
		Assert.True(Events.ranking > 1);
		int row = Array.FindIndex(Events.rankedPlayers, p => p.isLocal);
		Assert.Equal(Props["kills"].ToString(), Label("TankKills").Substring("TankKills: ".Length).Split(" | ")[row]);
		Assert.Equal(Props["deaths"].ToString(), Label("TankDeaths").Substring("TankDeaths: ".Length).Split(" | ")[row]);
		int cash = P.GetCash();
		PlayOut(null);
		Assert.Equal(cash + below * 100 + (int)score, P.GetCash());
		Assert.Equal((int)score, PlayerPrefs.GetInt("battleXP"));
		Assert.Equal(1, PlayerPrefs.GetInt("totalTankMatches"));
		Assert.Equal(0, P.totalMatchesWon);
		TestGame.Run("frames 2");
		Assert.Empty(Bots());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E9_TheSingleplayerGoalRisesAfterAWinAndFallsAfterALoss()
	{
		ToLevel();
		Announce(GameEventType.Collect);
		WarmUp();
		TestGame.Run("frames 2");
		Assert.StartsWith("EventText: EVENTINFO_COLLECT_SP1 30  ", Label("EventText"));
		PlayOut(FollowArrow);
		Assert.Equal(35, PlayerPrefs.GetInt("eventSPEvent_Collect"));
		int cash = P.GetCash();
		Announce(GameEventType.Collect);
		WarmUp();
		TestGame.Run("frames 2");
		Assert.StartsWith("EventText: EVENTINFO_COLLECT_SP1 35  ", Label("EventText"));
		// A few coins, then a rest: short of the goal.
		Until(() => Events.currentEvent.currentScore >= 3f, 3000, FollowArrow);
		Stop();
		Until(() => !Events.currentEvent.enabled, 6100);
		Assert.Equal(20, PlayerPrefs.GetInt("eventSPEvent_Collect"));
		Until(() => Label("FeedbackText") == "FeedbackText: EVENT_LOST_SINGLEPLAYER", 600);
		PlayOut(null);
		Assert.Equal(cash, P.GetCash());
		// Read back, a goal below the first one is the first one again.
		Announce(GameEventType.Collect);
		WarmUp();
		TestGame.Run("frames 2");
		Assert.StartsWith("EventText: EVENTINFO_COLLECT_SP1 30  ", Label("EventText"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void E10_RaceTheShadyDealerLoseOnceThenBuyTheWinAndTakeHisCar()
	{
		// The Android build keeps the dealer; the player drives the fast car 24 (the rival's agent runs at 50 or more).
		ToLevel("android", "car24unlocked", 1, "selectedCar", 24);
		GameObject start = GameObject.Find("ShadyDealerStart");
		Assert.NotNull(start);
		// The rival's visible parts have all moved to the copy that follows its agent.
		Assert.Equal(0, ShadyDealer.SP.transform.childCount);
		Action toStart = () => { Toward(start.transform.position); Host.SetKey("Return", Events.curEventType == GameEventType.Race); };
		Until(() => GameGUI.SP.shadyDealerPanel.gameObject.activeSelf, 3000, toStart);
		Host.SetKey("Return", false);
		Stop();
		Assert.Equal("ShadyTitle: SHADY_EVENT_TEXT", Label("ShadyTitle"));
		// Not now: the offer closes and nothing starts; driving back in offers it again.
		TestGame.Run("send GameGUI ShadyNoPressed", "frames 2");
		Assert.False(GameGUI.SP.shadyDealerPanel.gameObject.activeSelf || ShadyDealerStart.nowRacing);
		TestGame.Run("axis Vertical -1", "seconds 2", "axis Vertical 0", "seconds 1");
		Until(() => GameGUI.SP.shadyDealerPanel.gameObject.activeSelf, 3000, toStart);
		Stop();
		TestGame.Run("send GameGUI ShadyYesPressed", "frames 2");
		Assert.Equal("PopupText: SHADY_IAP", Label("PopupText"));
		TestGame.Run("send GUIUtils PopupNoPressed", "frames 2");
		Assert.True(ShadyDealerStart.nowRacing);
		Assert.Equal(GameEventState.Waiting, Events.eventState);
		Assert.False(PhotonNetwork.connected);
		int cash = P.GetCash();
		Func<Vector3> finish = () => GameObject.FindObjectsOfType(typeof(ShadyDealerEnd)).Cast<ShadyDealerEnd>().Select(e => e.transform.position).OrderBy(e => Vector3.Distance(e, Car.transform.position)).First();
		Action race = () => { Toward(finish()); Host.SetKey("LeftShift", true); };
		// The rival's pace follows how much the player gains each frame, not the whole gap: it stays near its 55 while
		// the player catches up and takes the lead; then the player brakes and the rival wins.
		NavMeshAgent agent = ShadyDealer.SP.GetComponent<NavMeshAgent>();
		float fastest = 0f;
		Until(() => Car.transform.position.z > ShadyDealer.SP.transform.position.z + 10f, 3000, () => { race(); fastest = Mathf.Max(fastest, agent.speed); });
		Assert.InRange(fastest, 55f, 60f);
		Host.SetKey("LeftShift", false);
		Until(() => !ShadyDealerStart.nowRacing, 3000, () => Host.SetAxis("Vertical", -1f));
		Stop();
		Assert.Equal("PopupTitle: SHADY_LOST_TITLE", Label("PopupTitle"));
		Assert.Equal(cash - 1000, P.GetCash());
		Assert.Equal(1, PlayerPrefs.GetInt("LoseShady3"));
		TestGame.Run("send GUIUtils PopupOKPressed", "seconds 1");
		Assert.NotNull(ShadyDealer.SP);
		// Outside a race no finish gate is live: driving through the second one wins nothing.
		Vector3 gate = ShadyDealerStart.SP.nextCheckpoint[1].transform.position;
		Until(() => Vector3.Distance(Car.transform.position, gate) < 4f, 3000, () => Toward(gate));
		TestGame.Run("seconds 1");
		Assert.False(P.cars[25].canBePurchased);

		// Back to the dealer, and this time the win is bought (the store's answer is the test's own call).
		StoreBilling.PayNext(13);
		Until(() => GameGUI.SP.shadyDealerPanel.gameObject.activeSelf, 3000, toStart);
		Stop();
		TestGame.Run("send GameGUI ShadyYesPressed", "frames 2", "send GUIUtils PopupYesPressed", "frames 2");
		Assert.Equal(1, PlayerPrefs.GetInt("ShouldWinShady3"));
		Assert.Equal(0f, Time.timeScale);
		TestGame.Run("seconds 5.1");
		Assert.Equal(1f, Time.timeScale);
		Until(() => !ShadyDealerStart.nowRacing, 3000, race);
		Host.SetKey("LeftShift", false);
		Stop();
		TestGame.Run("frames 2");
		Assert.Equal("PopupTitle: SHADY_WON_TITLE", Label("PopupTitle"));
		Assert.True(P.cars[25].canBePurchased && P.cars[25].wasJustUnlocked);
		Assert.Equal(1, PlayerPrefs.GetInt("car25purchasepossible"));
		Assert.StartsWith("FeedbackText: CAR_UNLOCKED", Label("FeedbackText"));
		TestGame.Run("frames 2");
		Assert.Null(GameObject.Find("ShadyDealerStart"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void StoredRaceGoalIsReadWithinItsFirstValueAndALossStepsItThreeTimesBack()
	{
		// The race's goal is a time, so its step is negative: a loss gives three steps more time.
		ToLevel("desktop", "eventSPEvent_Race", 200);
		Announce(GameEventType.Race, 1);
		WarmUp();
		TestGame.Run("frames 2");
		Assert.StartsWith("EventText: EVENTINFO_RACE_SP1 2:00", Label("EventText"));
		// Stopped with no score (as starting the shady dealer's race does): a loss.
		Events.ForceEventStop();
		Assert.Equal(135, PlayerPrefs.GetInt("eventSPEvent_Race"));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>A bot or the player shot by the other falls into the death zone (as a blast that pushed it off would).</summary>
	static void KnockOff(GameObject victim, GameObject shooter)
	{
		victim.GetComponent<VehicleGraphics>().lastHitBy = shooter;
		victim.transform.position = new Vector3(victim.transform.position.x, -40f, victim.transform.position.z);
		TestGame.Run("frames 2");
	}

	[Fact]
	public void TankKillsScoreWithTheirBonusesTiesShareARankAndTheRewardCountsThoseBelow()
	{
		ToLevel("tank", TankPlayer);
		Until(() => Events.eventState == GameEventState.InEvent, 400);
		TestGame.Run("frames 2");
		Event_TankBattle battle = GameManager.SP.GetComponent<Event_TankBattle>();
		GameObject[] bots = Bots();
		// Three kills a second apart: 50 + first kill 25; 50 + double kill 25; 50 + triple kill 50 + streak of 3 (15).
		KnockOff(bots[0], Car);
		Assert.Equal(75f, battle.currentScore);
		TestGame.Run("seconds 1");
		KnockOff(bots[1], Car);
		TestGame.Run("seconds 1");
		KnockOff(bots[2], Car);
		Assert.Equal(265f, battle.currentScore);
		Assert.Equal(3, (int)Props["kills"]);
		Assert.Equal(265, P.battleXP);
		// The bot that ends the player's streak of 3 gets 50 and 10 for ending it.
		KnockOff(Car, bots[3]);
		Assert.Equal(60f, bots[3].GetComponent<AIPlayer>().score);
		Assert.Equal(1, (int)Props["deaths"]);
		// A fall nobody caused costs 25.
		KnockOff(bots[4], null);
		Assert.Equal(-25f, bots[4].GetComponent<AIPlayer>().score);
		TestGame.Run("seconds 0.3");
		Assert.Equal(new[] { 1, 2, 3, 3, 3, 4 }, Events.playerRanks);
		Assert.Equal(1, Events.ranking);
		TestGame.Run("seconds 5");
		// The victim's PlayerDied RPC credits the killer on the killer's own client: 50, streak ender 10, long shot 10, air shot 15.
		battle.photonView.RPC("PlayerDied", PhotonTargets.All, PhotonNetwork.player, 3, true, true);
		Assert.Equal(265f + 50f + 10f + 10f + 15f, battle.currentScore);
		// On to 1500, which ends the battle; the reward is 100 per player ranked below plus the score.
		for (int i = 0; battle.enabled && i < 40; i++) KnockOff(bots[i % 3], Car);
		Assert.False(battle.enabled);
		int cash = P.GetCash();
		float score = battle.currentScore;
		PlayOut(null);
		Assert.Equal(cash + 500 + (int)score, P.GetCash());
		Assert.Empty(Host.Exceptions);
	}
}
