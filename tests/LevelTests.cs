/*
 * Tests that drive the game through a test host and check what the player would see. Each test
 * starts the game with chosen player prefs and reaches the menu. It loads a level, then feeds
 * keys, axes, touches and messages through TestGame.Run command strings while Host advances
 * frames. It then asserts on scene state, prefs, screen text and logs. ToMenu comes first, then
 * Play or PlayTank, and Until waits between steps; Car and the accessors under it look the car up
 * again on every use, so they follow a respawned car.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>In-level jobs L1-L14 (levels 3-6, the tank level 8), played from the menu, and the rules they rest on.</summary>
public class LevelTests
{
	// ------------------------------------------------------------------ getting there and looking

	/// <summary>
	/// A returning player (tutorial done, car 0 owned, these prefs) starts the game and plays the menu's level. When the
	/// first event is announced, Return leaves it if it is a race (whose grid would take the car), as the HUD offers.
	/// </summary>
	static void Play(string flavour = "desktop", params object[] prefs)
	{
		// The prefs given here are appended after the returning-player defaults that ToMenu sets.
		ToMenu(flavour, prefs);
		// The level scene is only checked as index 3 or above, because a selectedLevel pref can
		// pick a later level.
		TestGame.Run("send MainMenu OnPress_Play", "frames 30", "send MainMenu OnPress_PlayLevel");
		// The GameManager.SP null check comes before Car because Car dereferences it; && stops
		// evaluating at the first false, so Car is never read while the manager is missing.
		Until(() => Application.loadedLevel >= 3 && GameManager.SP != null && Car != null, 10);
		// Return is held for exactly one frame and then released, and a further second runs so the
		// HUD can react before the test starts driving.
		Until(() => EventManager.SP.eventState == GameEventState.Warmup, 15);
		TestGame.Run("key Return down", "frames 1", "key Return up", "seconds 1");
	}

	/// <summary>The tank level: with level 0 done, the menu's tank level leads to the tank garage, whose play button loads it.</summary>
	static void PlayTank()
	{
		// These level 0 totals meet every cap of the progress rule: 10 gaps, 1 event and 50,000
		// score give 0.3 + 0.4 + 0.3 = 1. The progress test shows that a finished level 0 is what
		// lets CanPlayLevel(numLevels) pass.
		ToMenu("desktop", new object[] { "selectedLevel", 4, "gapsHitInLevel0", 10, "eventsWonInLevel0", 1, "totalScoreInLevel0", 50000 });
		TestGame.Run("send MainMenu OnPress_Play", "frames 30", "send MainMenu OnPress_PlayLevel");
		// Scene 7 is the garage that the tank level passes through; only its select-car press
		// loads scene 8.
		Until(() => Application.loadedLevel == 7, 10);
		TestGame.Run("frames 10", "send Garage OnPress_SelectCar");
		Until(() => Application.loadedLevel == 8 && GameManager.SP != null && Car != null, 10);
	}

	static void ToMenu(string flavour, object[] prefs)
	{
		// The defaults mark the tutorial as done, the device as not low-end, and car 0 as owned
		// and selected.
		TestGame.Start(flavour, TestGame.Prefs(null, new object[] { "firstStartup", 1, "finishedTutorial", 1, "IsLowEnd", 0, "car0unlocked", 1, "selectedCar", 0 }.Concat(prefs).ToArray()));
		// Keys a run before left held stay held across Host.Reset.
		foreach (string key in new[] { "LeftShift", "Space", "Escape", "Return" }) Host.SetKey(key, false);
		// Scene 1 is the main menu, and the game is given up to 20 s to reach it.
		Until(() => Application.loadedLevel == 1, 20);
		TestGame.Run("frames 10");
	}

	/// <summary>
	/// A room counts whether it is online or offline; the tests check PhotonNetwork.offlineMode
	/// separately.
	/// </summary>
	static void InRoom() { Until(() => PhotonNetwork.room != null, 10); }

	/// <summary>
	/// The frame budget is seconds divided by Host.FrameTime, so 10 s at a 1/50 s frame gives up to
	/// 500 frames. done is called before each frame and once more for the assert, so it must
	/// tolerate repeated calls.
	/// </summary>
	static void Until(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds / Host.FrameTime && !done(); i++) Host.Frame();
		Assert.True(done(), "still waiting after " + seconds + " s");
	}

	/// <summary>
	/// Reading Car through GameManager on every use means a test's local copy of the old car goes
	/// stale after a respawn, while this property does not.
	/// </summary>
	static GameObject Car { get { return GameManager.SP.GetPlayer(); } }
	static VehiclePhysics Phys { get { return Car.GetComponent<VehiclePhysics>(); } }
	static VehicleStunting Stunts { get { return Car.GetComponent<VehicleStunting>(); } }
	static float Speed { get { return Car.rigidbody.velocity.magnitude; } }
	static List<string> Screen() { return Commands.ScreenText(); }
	/// <summary>
	/// Flattens every trick of every combo in the current, still unpaid sequence.
	/// </summary>
	static IEnumerable<Trick> Tricks() { return Stunts.currentSequence.combos.SelectMany(c => c.tricks); }
	/// <summary>
	/// A spawn point counts as reached within 2 units of its position, so exact placement is not
	/// needed.
	/// </summary>
	static bool AtSpawnPoint() { return UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Any(p => (p.transform.position - Car.transform.position).magnitude < 2f); }

	/// <summary>Boosts down the run-up to the big ramp, lets go at its lip, tilts forward for a while, and lands.</summary>
	static void BigJump(float tiltSeconds)
	{
		// Boost stays held until the car is past z 430 and off the ground, which is taken as
		// leaving the lip of the ramp.
		TestGame.Run("axis Vertical 1", "key LeftShift down");
		Until(() => Car.transform.position.z > 430 && !Phys.chassis.onGround, 15);
		// The three frames after letting go separate the release from the tilt input that follows.
		TestGame.Run("axis Vertical 0", "key LeftShift up", "frames 3");
		// InvariantCulture keeps 2.2 written as "2.2" in the command string under a locale that
		// uses a decimal comma.
		if (tiltSeconds > 0) TestGame.Run("axis Vertical 1", "seconds " + tiltSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "axis Vertical 0");
		Until(() => Phys.chassis.onGround, 8);
	}

	/// <summary>Runs until the stunt sequence is paid; gives what it scored and the multiplier it was paid at.</summary>
	static int PaidSequence(out int multiplier)
	{
		// The lambda records score and multiplier on every check while combos remain. When the
		// sequence empties, the values from the last frame before payment are what is returned. If
		// it is already empty on the first check, the result is 0 at multiplier 1.
		int score = 0, mult = 1;
		Until(() =>
		{
			if (Stunts.currentSequence.combos.Count == 0) return true;
			score = Stunts.currentSequence.score;
			// The cast truncates, so a multiplier of 4.7 reports as 4.
			mult = (int)Stunts.trickMultiplier;
			return false;
		}, 15);
		multiplier = mult;
		return score;
	}

	// ------------------------------------------------------------------ the jobs

	[Fact]
	public void L1_TheLevelLoadsAndMatchmakingMakesARoomThatASinglePlayerKeeps()
	{
		Play();
		Assert.Equal(3, Application.loadedLevel);
		InRoom();
		Assert.False(PhotonNetwork.offlineMode);
		Assert.True(PhotonNetwork.isMasterClient);
		// The room's level property is the scene index written as a string.
		Assert.Equal("3", PhotonNetwork.room.customProperties["level"]);
		string room = PhotonNetwork.room.name;
		Assert.Equal(room, PlayerManager.SP.previousRoomName);
		// The master-client check gives up on a room whose master shows no car after 15 s: not on our own room.
		Host.RunSeconds(30);
		Assert.Equal(room, PhotonNetwork.room.name);
		Assert.DoesNotContain(room, PlayerManager.bannedRoomNames);
		Assert.Contains("ScoreboardPlayers: " + PlayerManager.SP.playerName, Screen());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L2_TheCarSpawnsAtAFreeSpawnPointAndTheCameraFollowsIt()
	{
		Play();
		Assert.True(AtSpawnPoint());
		Assert.True(Phys.chassis.onGround);
		Assert.Equal("Player", Car.tag);
		Assert.True((Camera.main.transform.position - Car.transform.position).magnitude < 12);
		TestGame.Run("axis Vertical 1", "seconds 3", "axis Vertical 0");
		Assert.False(AtSpawnPoint());
		Assert.True((Camera.main.transform.position - Car.transform.position).magnitude < 20);
		// A new car (as an event asks for one) replaces the old at a spawn point, and the camera goes with it.
		GameObject old = Car;
		GameManager.SP.RespawnVehicle();
		Host.RunSeconds(1);
		// Unity's == reports a destroyed GameObject as null, so this shows that the old car was
		// removed rather than moved.
		Assert.True(old == null);
		Assert.True(AtSpawnPoint());
		Assert.True((Camera.main.transform.position - Car.transform.position).magnitude < 12);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L3_ThrottleSteeringBoostAndHandbrakeDriveTheCarOnItsSuspension()
	{
		Play();
		Vector3 start = Car.transform.position;
		TestGame.Run("axis Vertical 1", "seconds 2");
		Assert.True(Car.transform.position.z > start.z + 20);
		Assert.True(Phys.chassis.onGround);
		// A height between 0.6 and 1.3 with all wheels grounded shows the body resting on its
		// suspension rather than on the ground.
		Assert.InRange(Car.transform.position.y, 0.6f, 1.3f);
		Assert.True(Phys.wheels.All(w => w.onGround));
		TestGame.Run("axis Horizontal 1", "seconds 1", "axis Horizontal 0");
		Assert.True(Car.transform.forward.x > 0.5f);
		// Boost burns the meter and pushes harder; an empty meter gives no boost.
		PlayerController controls = Car.GetComponent<PlayerController>();
		float before = Speed;
		TestGame.Run("key LeftShift down", "seconds 1");
		Assert.True(Phys.input.boostInput);
		// In L7 a full meter shows as 1, so the meter starts at 100 and one second of boost leaves
		// 75, a burn of 25 a second.
		Assert.Equal(75f, controls.boostLeft, 1);
		Assert.True(Speed > before);
		// At 25 a second, the 75 left lasts 3 s; 3.1 s leaves a margin, after which boostInput
		// turns off even though LeftShift is still held.
		TestGame.Run("seconds 3.1");
		Assert.Equal(0f, controls.boostLeft);
		Assert.False(Phys.input.boostInput);
		// Space is the handbrake; ten frames are enough for the chassis to report a skid.
		TestGame.Run("key LeftShift up", "key Space down", "frames 10");
		Assert.True(Phys.chassis.skidding);
		TestGame.Run("axis Vertical 0", "seconds 3");
		Assert.True(Speed < 1);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L4_AJumpWithAFlipScoresAndTheSequencePaysCashByTheMultiplier()
	{
		Play();
		BigJump(2.2f);
		Assert.Contains(Tricks(), t => t.trickType == TrickType.Airtime && t.score >= 200);
		Assert.Contains(Tricks(), t => t.trickType == TrickType.Frontflip && t.score == 500);
		Assert.Contains(Screen(), s => s.StartsWith("StuntText") && s.Contains("STUNT_FF"));
		Assert.True(Stunts.trickMultiplier >= 2);
		Assert.True(GameGUI.SP.multiplierTexts[(int)Stunts.trickMultiplier - 1].enabled);
		// The HUD shows the unpaid sequence already multiplied, with N0 thousand separators, for
		// example 1,200 at 600 × 2.
		Assert.Contains("StuntSequenceScore: " + (Stunts.currentSequence.score * (int)Stunts.trickMultiplier).ToString("N0"), Screen());
		int multiplier, score = PaidSequence(out multiplier);
		Assert.Equal(score * multiplier, Stunts.totalScore);
		// Cash starts at 15,000 and gains the total score divided by 50 using integer division, so
		// a total of 3,000 adds 60.
		Assert.Equal(15000 + Stunts.totalScore / 50, PlayerManager.SP.GetCash());
		Assert.Equal(Stunts.totalScore, LevelManager.SP.totalScore[0]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L5_FlyingThroughAGapScoresItAndRecordsItOnce()
	{
		Play();
		BigJump(0);
		// The gap's name is also its pref key, set to 1 once the gap has been flown.
		Assert.Equal(1, PlayerPrefs.GetInt("L0_BigJump"));
		Assert.Contains(Tricks(), t => t.trickType == TrickType.Gap && t.trickString == "L0_BigJump" && t.score == 300);
		int recorded = UnityEngine.Object.FindObjectsOfType<GapTrigger>().Count(g => PlayerPrefs.GetInt(g.gapName) == 1);
		Assert.Equal(recorded, LevelManager.SP.gapsHitPerLevel[0]);
		Assert.Equal(recorded, PlayerPrefs.GetInt("gapsHitInLevel0"));
		// Each recorded gap is worth at least 0.03 of level progress, which is 0.3 of the gap
		// weight spread over 10 gaps.
		Assert.True(LevelManager.SP.GetLevelProgress() >= 0.03f * recorded);
		// Again within 30 s: a quarter of the points, and the gap is not counted twice.
		int multiplier;
		PaidSequence(out multiplier);
		// The sequence must be paid first so that the second jump's gap appears in a fresh
		// sequence.
		GameManager.SP.Rerespawnvehicle();
		Host.RunSeconds(1);
		BigJump(0);
		// 75 is a quarter of the first run's 300.
		Assert.Contains(Tricks(), t => t.trickType == TrickType.Gap && t.trickString == "L0_BigJump" && t.score == 75);
		Assert.Equal(UnityEngine.Object.FindObjectsOfType<GapTrigger>().Count(g => PlayerPrefs.GetInt(g.gapName) == 1), LevelManager.SP.gapsHitPerLevel[0]);

		// A gap "To" whose starting point "From" overlaps its near end (z 1010..1020). Sitting in From on the ground and
		// taking off long after elsewhere is no run through it; nor is flying through To alone, which starts no cool-down.
		GameObject root = GameObject.Find("Level");
		// From spans z 980 to 1020 and To spans z 1010 to 1050, so they share z 1010 to 1020. To
		// is worth 200 and names From as its start.
		GapTrigger from = SceneTable.Gap(root, "L0_From", new Vector3(1000f, 10f, 1000f), new Vector3(20f, 20f, 40f), 0, null);
		SceneTable.Gap(root, "L0_To", new Vector3(1000f, 10f, 1030f), new Vector3(20f, 20f, 40f), 200, from);
		// On the ground inside From for 50 frames, then moved outside both boxes at the same
		// height for 100 frames, then raised to 8 outside both, then into To alone for 5 frames.
		Place(990f, 1.5f, 50);
		Place(1070f, Car.transform.position.y, 100);
		Place(1070f, 8f, 2);
		Place(1040f, 8f, 5);
		Assert.Equal(0, PlayerPrefs.GetInt("L0_To"));
		// In the air inside From at z 990, then at z 1015, where the two boxes overlap; the test
		// requires this to score To.
		Place(990f, 8f, 3);
		Place(1015f, 8f, 3);
		Assert.Contains(Tricks(), t => t.trickType == TrickType.Gap && t.trickString == "L0_To" && t.score == 200);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>Puts the car upright and still at x 1000 and this z and height, and runs frames.</summary>
	static void Place(float z, float y, int frames)
	{
		// x is held at 1000, the centre of the two test gaps, so only z and height choose which
		// box the car is in.
		Car.transform.position = new Vector3(1000f, y, z);
		Car.transform.rotation = Quaternion.identity;
		Car.rigidbody.velocity = Vector3.zero;
		Car.rigidbody.angularVelocity = Vector3.zero;
		for (int i = 0; i < frames; i++) Host.Frame();
	}

	[Fact]
	public void L6_FinishingALevelShowsItAndUnlocksTheNextOne()
	{
		// These prefs give level 0 a progress of 0.3 + 0.4 + 0.3 × 49,000 / 50,000 = 0.994. The
		// paid jump must raise the score past 50,000 for progress to reach 1.
		Play("desktop", "gapsHitInLevel0", 10, "eventsWonInLevel0", 1, "totalScoreInLevel0", 49000);
		Assert.False(LevelManager.SP.CanPlayLevel(1));
		Assert.False(GameGUI.SP.nextLevelButton.gameObject.activeSelf);
		BigJump(1f);
		int multiplier;
		PaidSequence(out multiplier);
		Assert.Equal(1f, LevelManager.SP.GetLevelProgress());
		Assert.True(LevelManager.SP.CanPlayLevel(1));
		// numLevels is passed as a level index here, and the progress test shows it unlocks when
		// level 0 is finished.
		Assert.True(LevelManager.SP.CanPlayLevel(LevelManager.numLevels));
		Assert.True(GameGUI.SP.nextLevelButton.gameObject.activeSelf);
		Assert.Contains(FlurryAndroid.events, e => e.StartsWith("logEvent game.level.finished"));
		// The progress step, then the completion.
		Until(() => Screen().Contains("FeedbackText: LEVEL_COMPLETED"), 10);
		// Leaving through the pause menu's garage and back, then the next level, keeps the progress (L8).
		TestGame.Run("send GameManager OnPress_OpenGarage", "seconds 1.5", "send Garage OnPress_BackToMain", "seconds 2");
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(GameGUI.SP.nextLevelButton.gameObject.activeSelf);
		TestGame.Run("send GameManager OnPress_OpenNextLevel", "seconds 1");
		Assert.Equal(4, Application.loadedLevel);
		// Opening level 1 (scene 4) is recorded in the PlayedLevel1 pref.
		Assert.Equal(1, PlayerPrefs.GetInt("PlayedLevel1"));
		TestGame.Run("send GameManager OnPress_QuitGame", "seconds 2");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(LevelManager.SP.CanPlayLevel(1));
		Assert.True(PlayerPrefs.GetInt("totalScoreInLevel0") >= 50000);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L7_TheHUDShowsCashLevelsBoostStuntsAndNewCars()
	{
		Play();
		List<string> screen = Screen();
		// The starting cash is shown with a thousands separator.
		Assert.Contains("CashText: 15,000", screen);
		Assert.Contains("PlayerLevelText: PLAYER_LEVEL: 1", screen);
		Assert.Contains("CarProgressText: CAR_PROGRESS: 1", screen);
		// Cars 1 and 2 can be bought at level 1: the garage button shows them.
		Assert.Contains("GarageNewCars: 2", screen);
		Assert.Equal(1f, GameGUI.SP.nitroBar.fillAmount);
		TestGame.Run("axis Vertical 1", "key LeftShift down", "seconds 1");
		// One second of boost from a full meter leaves 75 of 100; the range allows for frame
		// rounding.
		Assert.InRange(GameGUI.SP.nitroBar.fillAmount, 0.75f, 0.77f);
		TestGame.Run("key LeftShift up");
		BigJump(0);
		Assert.Contains(Screen(), s => s.StartsWith("StuntComboScore: "));
		int multiplier, score = PaidSequence(out multiplier);
		Host.RunSeconds(0.5f);
		// Integer division, as in L4: a score of 700 at ×2 adds 1,400 / 50 = 28.
		int cash = 15000 + score * multiplier / 50;
		Assert.Contains("CashText: " + cash.ToString("N0"), Screen());
		Assert.Contains("CashAddedLabel(Clone): +" + (score * multiplier / 50), Screen());
		Host.RunSeconds(3);
		// The floating cash label is gone again within 3 s.
		Assert.DoesNotContain(Screen(), s => s.StartsWith("CashAddedLabel"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L8_ThePauseMenuHoldsTheCarItsOptionsSaveAndQuitGoesToTheMenu()
	{
		Play();
		InRoom();
		TestGame.Run("axis Vertical 1", "key Escape down", "frames 1", "key Escape up", "seconds 1");
		Assert.True(GameGUI.showingMenu);
		// Throttle is still held, yet the open pause menu keeps the car nearly still.
		Assert.True(Speed < 0.5f);
		List<string> screen = Screen();
		Assert.Contains("MenuPingText: MENU_CONNECT_CON 0", screen);
		// The completion lines show the level 0 caps of the progress rule: 10 gaps and 50,000
		// score.
		Assert.Contains("CompletionGaps: 0/10", screen);
		Assert.Contains("CompletionScore: 0/50,000", screen);
		Assert.DoesNotContain(screen, s => s.StartsWith("CashText"));
		TestGame.Run("send GameManager OnPress_OpenOptions", "frames 2", "send SfxCheckbox OnClick", "type PlayerNameInput R", "frames 2");
		Assert.False(PlayerManager.SP.enableSFX);
		// The one-letter name is not taken as the player name, while the longer one below is.
		Assert.NotEqual("R", PlayerManager.SP.playerName);
		TestGame.Run("type PlayerNameInput Racer", "frames 2");
		// Closing the menu while the options are open is ignored.
		TestGame.Run("send GameManager OnPress_CloseMenu", "frames 2");
		Assert.True(GameGUI.showingMenu);
		// Options are closed on both objects before the menu can be shut with Escape.
		TestGame.Run("send OptionsGUI OnPress_CloseOptions", "send GameManager OnPress_CloseOptions", "frames 2");
		Assert.Equal("Racer", PhotonNetwork.playerName);
		Assert.Contains("ResumeLabel: Resume", Screen());
		TestGame.Run("key Escape down", "frames 1", "key Escape up", "seconds 1");
		Assert.False(GameGUI.showingMenu);
		// The throttle axis is still 1 from earlier, so the car speeds up as soon as the menu
		// closes.
		Assert.True(Speed > 5);
		TestGame.Run("key Escape down", "frames 1", "key Escape up", "send GameManager OnPress_QuitGame", "seconds 2");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("Racer", PlayerPrefs.GetString("playerName"));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L9_CratesGiveCashAndInTheTankLevelRapidFireOrBoost()
	{
		Play();
		InRoom();
		// The master client drops a crate (as its random drop does) ahead of the car; driving into it pays $500.
		GameManager.SP.photonView.RPC("SpawnPickup", PhotonTargets.All, Car.transform.position + new Vector3(0f, 8f, 40f));
		PickupCrate first = UnityEngine.Object.FindObjectOfType<PickupCrate>();
		TestGame.Run("axis Vertical 1", "seconds 3");
		Assert.Equal(15500, PlayerManager.SP.GetCash());
		Assert.Equal(15500, PlayerPrefs.GetInt("cash"));
		Assert.Equal(1, LevelManager.SP.statsCrates[0]);
		Assert.Contains("FeedbackText: YOU_FOUND $500!", Screen());
		Assert.True(first == null);

		// In the tank level a crate lands near a player, of any of three kinds.
		PlayTank();
		InRoom();
		bool rapid = false, boost = false;
		// There are at most 12 drops, stopping once both rapid fire and boost have been seen; each
		// drop must give one of the three rewards.
		for (int i = 0; i < 12 && !(rapid && boost); i++)
		{
			GameManager.SP.photonView.RPC("SpawnPickup", PhotonTargets.All, new Vector3(750f, 300f, 750f));
			Host.Frame();
			PickupCrate crate = UnityEngine.Object.FindObjectOfType<PickupCrate>();
			PlayerController controls = Car.GetComponent<PlayerController>();
			// The boost meter is emptied first, so a reading above 99 can only come from the
			// crate.
			controls.boostLeft = 0f;
			Shooter gun = Car.GetComponentInChildren<Shooter>();
			int cash = PlayerManager.SP.GetCash();
			// The car is put directly on the crate so that pickup does not depend on driving.
			Car.transform.position = crate.transform.position;
			Host.RunFrames(3);
			rapid |= gun.fastFirePowerupTime > 9;
			boost |= controls.boostLeft > 99;
			Assert.True(gun.fastFirePowerupTime > 9 || controls.boostLeft > 99 || PlayerManager.SP.GetCash() == cash + 500);
			// Respawning clears the car before the next drop, so any effect from the last crate is
			// not carried over.
			GameManager.SP.Rerespawnvehicle();
			Host.RunSeconds(1);
		}
		Assert.True(rapid && boost);
	}

	[Fact]
	public void L10_TheDeathZoneRespawnsTheCarAndACactusIsKnockedOver()
	{
		Play();
		// Backwards off the level's near edge, down into the death zone.
		TestGame.Run("axis Vertical -1");
		// Reversing takes the car below z 0 and off the near edge; the respawn is then expected
		// within 5 s.
		Until(() => Car.transform.position.z < 0, 10);
		Until(AtSpawnPoint, 5);
		TestGame.Run("axis Vertical 0");
		Assert.Equal(1, PlayerPrefs.GetInt("achievementLEFT_LEVEL"));
		Host.RunSeconds(1);
		// The respawn leaves the stunt multiplier back at its base of 1.
		Assert.Equal(1f, Stunts.trickMultiplier);
		// Straight ahead stands a cactus: it flies off and is gone 4 s later.
		int cacti = UnityEngine.Object.FindObjectsOfType<Cactus>().Length;
		// The cactus nearest the respawned car is the one straight ahead.
		Cactus hit = UnityEngine.Object.FindObjectsOfType<Cactus>().OrderBy(c => (c.transform.position - Car.transform.position).magnitude).First();
		TestGame.Run("axis Vertical 1");
		// Gravity turning on shows the cactus has been knocked loose.
		Until(() => hit.rigidbody.useGravity, 6);
		Host.RunSeconds(0.5f);
		Assert.True(hit.transform.position.y > 2 || hit.rigidbody.velocity.magnitude > 10);
		Host.RunSeconds(4);
		// The cactus is destroyed about 4 s after being hit, so the cactus count drops by one.
		Assert.True(hit == null);
		Assert.Equal(cacti - 1, UnityEngine.Object.FindObjectsOfType<Cactus>().Length);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L11_PaintSkidAndBoostEffectsWheelsAndBodyTilt()
	{
		Play("desktop", "color1", 1, "color2", 2, "camo", 3);
		Material body = Car.transform.Find("mesh").renderer.materials[0];
		// The test expects the color1 pref of 1 to give blue and color2 of 2 to give green.
		Assert.Equal(Color.blue, body.GetColor("_Color"));
		Assert.Equal(Color.green, body.GetColor("_SecondColor"));
		Transform wheel = Phys.wheels[0].transform;
		Quaternion still = wheel.localRotation;
		TestGame.Run("axis Vertical 1", "frames 20");
		// Accelerating tilts the body mesh, separately from the root transform.
		Assert.NotEqual(0f, Car.transform.Find("mesh").localEulerAngles.x);
		TestGame.Run("key LeftShift down", "frames 5");
		ParticleEmitter[] smoke = Car.transform.Find("Skidding").GetComponentsInChildren<ParticleEmitter>();
		Assert.True(Car.transform.Find("Boost").GetComponentInChildren<ParticleEmitter>().emit);
		Assert.True(Car.transform.Find("Boost").GetComponentInChildren<ParticleSystem>().isPlaying);
		// Boosting alone makes no skid smoke; only the handbrake below does.
		Assert.False(smoke[0].emit);
		TestGame.Run("key LeftShift up", "seconds 1", "key Space down", "frames 5");
		Assert.False(Car.transform.Find("Boost").GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(smoke.All(e => e.emit && e.minEmission > 100));
		Assert.NotEqual(still, wheel.localRotation);
		TestGame.Run("axis Vertical 0", "seconds 3");
		Assert.False(smoke[0].emit);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L12_IdlingThreeMinutesGoesOfflineAndTheFrameRateIsReported()
	{
		Play();
		InRoom();
		// 31 s in the room is long enough for both FPS reports to have been sent.
		Host.RunSeconds(31);
		Assert.Contains(FlurryAndroid.events, e => e.StartsWith("logEvent quality.performance level=Level1,avgFPS="));
		Assert.Contains(Google.analytics.events, e => e.StartsWith("logEvent Level1 Performance FPS"));
		Assert.False(PhotonNetwork.offlineMode);
		// 191 s in all, past three minutes idle, moves the player offline while they still stay in
		// a room.
		Host.RunSeconds(160);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.NotNull(PhotonNetwork.room);
		Assert.Contains("GoLocal", Host.Log);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void L13_TheTouchButtonsDriveTheCarOnAndroidAndTheHornSounds()
	{
		Play("android");
		MobileGUI mobile = MobileGUI.SP;
		// The button's collider centre is projected through the GUI camera to the screen point
		// where the touch is placed.
		Func<GameObject, Touch> touch = b => new Touch { position = mobile.guiCam.WorldToScreenPoint(b.collider.bounds.center) };
		Assert.True(GameGUI.SP.mobileButtons.gameObject.activeInHierarchy);
		float z = Car.transform.position.z;
		Host.SetTouches(touch(mobile.gasButton));
		Host.RunSeconds(2);
		Assert.Equal(1f, MobileInput.SP.forward);
		Assert.True(Car.transform.position.z > z + 15);
		Host.SetTouches(touch(mobile.gasButton), touch(mobile.rightButton), touch(mobile.boostButton));
		Host.RunSeconds(1);
		Assert.True(Car.transform.forward.x > 0.3f);
		Assert.True(Phys.input.boostInput);
		// A touch beside the buttons does nothing; lifting the fingers lets go.
		TestGame.Run("touch 640,360", "seconds 1");
		Assert.Equal(0f, MobileInput.SP.forward);
		Assert.Equal(0f, MobileInput.SP.side);
		Assert.False(MobileInput.SP.useBoost);
		int horns = PlayerManager.SP.totalHorns;
		TestGame.Run("send MobileGUI OnPress_HornButton");
		Assert.Equal(horns + 1, PlayerManager.SP.totalHorns);
	}

	[Fact]
	public void L14_DrivingRaisesTheCarsXPAndItsLevelUpShows()
	{
		// Every stat of car 0 a few XP short of level 2.
		Play("desktop", "car0topspeedcounter", 497f, "car0accelCounter", 497f, "car0handlingCounter", 499.9f, "car0boostCounter", 499.9f);
		Assert.Contains("CarProgressText: CAR_PROGRESS: 1", Screen());
		TestGame.Run("axis Vertical 1", "axis Horizontal 0.3", "key LeftShift down", "seconds 3");
		CarInfo car = PlayerManager.SP.cars[0];
		Assert.True(car.accelCounter > 500 && car.topSpeedCounter > 500 && car.handlingCounter > 500 && car.boostCounter > 500);
		Assert.Contains("CarProgressText: CAR_PROGRESS: 2", Screen());
		Assert.Contains("FeedbackText: LEVEL_UP_CAR 2", Screen());
		Assert.True(GameGUI.SP.playerLevelProgressBar.sliderValue > 0.1f);
		Assert.True(PlayerManager.SP.totalDistance > 50);
		TestGame.Run("send GameManager OnPress_OpenMenu", "send GameManager OnPress_QuitGame", "seconds 2");
		// The raised counter is saved to prefs when the player quits to the menu.
		Assert.True(PlayerPrefs.GetFloat("car0accelCounter") > 500);
		Assert.Empty(Host.Exceptions);
	}

	// ------------------------------------------------------------------ the rules

	[Fact]
	public void Stunts_AComboRaisesTheMultiplierByATenthPerHundredPointsUpToFiveAndItDecaysWhenIdle()
	{
		Play();
		// 3,000 points raise the multiplier by 0.1 per 100, from 1 to 4.
		Stunts.TriggerGap("Test", 3000);
		// A second gap within 2 s is taken for the same one.
		Stunts.TriggerGap("Again", 9000);
		Host.Frame();
		// 4, not a capped 5, shows the 9,000-point gap was ignored.
		Assert.Equal(4f, Stunts.trickMultiplier, 3);
		Assert.False(Achievements.GotAchievement(Achievement.MAX_COMBO_MULTIPLIER));
		Host.RunSeconds(2.5f);
		// After 2.5 s a gap counts again: 6,000 points would reach 7, which is held at the cap of
		// 5.
		Stunts.TriggerGap("Test", 3000);
		int multiplier, score = PaidSequence(out multiplier);
		Assert.Equal(6000, score);
		Assert.Equal(5, multiplier);
		Assert.True(Achievements.GotAchievement(Achievement.MAX_COMBO_MULTIPLIER));
		// Paid as 6,000 × 5 = 30,000, which adds 600 cash.
		Assert.Equal(15000 + 30000 / 50, PlayerManager.SP.GetCash());
		// One second after the sequence ends, the multiplier loses 0.15 a second.
		Host.RunSeconds(1);
		Assert.InRange(Stunts.trickMultiplier, 4.99f, 5f);
		Host.RunSeconds(2);
		// Two seconds of decay at 0.15 a second take 5 down to about 4.7.
		Assert.InRange(Stunts.trickMultiplier, 4.65f, 4.75f);
		// Airtime under a second scores nothing.
		Car.transform.position += Vector3.up * 3;
		Host.RunSeconds(2);
		Assert.Equal(0, Stunts.currentSequence.score);
	}

	[Fact]
	public void Progress_GapsEventsAndScoreWeighThreeFourThreeAndAFinishedLevelUnlocksTheNext()
	{
		ToMenu("desktop", new object[] { "gapsHitInLevel0", 5, "eventsWonInLevel0", 1, "totalScoreInLevel0", 25000, "eventsWonInLevel1", 2 });
		// Level 0 here: 5 of 10 gaps is 0.15, 1 event won is 0.4, and 25,000 of 50,000 is 0.15,
		// for a total of 0.7.
		Assert.Equal(0.7f, LevelManager.SP.GetLevelProgress(0), 4);
		// Level 1 needs 3 events, so 2 won is two thirds of the 0.4 event weight.
		Assert.Equal(0.4f * 2 / 3, LevelManager.SP.GetLevelProgress(1), 4);
		Assert.True(LevelManager.SP.CanPlayLevel(0));
		// Level 1 stays locked until level 0 reaches full progress.
		Assert.False(LevelManager.SP.CanPlayLevel(1));
		Assert.False(LevelManager.SP.CanPlayLevel(LevelManager.numLevels));
		// Values past every cap still give exactly 1, so each part is held at its full weight.
		ToMenu("desktop", new object[] { "gapsHitInLevel0", 12, "eventsWonInLevel0", 4, "totalScoreInLevel0", 90000 });
		Assert.Equal(1f, LevelManager.SP.GetLevelProgress(0));
		Assert.True(LevelManager.SP.CanPlayLevel(1));
		// Level 2 stays locked because level 1 is not finished.
		Assert.False(LevelManager.SP.CanPlayLevel(2));
		Assert.True(LevelManager.SP.CanPlayLevel(LevelManager.numLevels));
	}

	[Fact]
	public void SpawnPoints_ARespawnTakesAFreePointAndWhenNoneIsFreeAnyPointOfTheArea()
	{
		Play();
		TestGame.Run("axis Vertical 1", "seconds 3", "axis Vertical 0");
		SpawnPoint[] points = UnityEngine.Object.FindObjectsOfType<SpawnPoint>();
		// Parked cars on all points but one.
		foreach (SpawnPoint p in points.Skip(1))
		{
			// Each parked object is a kinematic box collider placed on a spawn point, which
			// occupies that point.
			GameObject parked = new GameObject("Parked");
			parked.transform.position = p.transform.position;
			parked.AddComponent<BoxCollider>();
			parked.AddComponent<Rigidbody>().isKinematic = true;
		}
		// One frame is run so the new colliders are in place before the respawn checks for them.
		Host.Frame();
		// Driving off between respawns frees points[0] again, so each respawn must choose it, the
		// only free point.
		for (int i = 0; i < 3; i++)
		{
			GameManager.SP.Rerespawnvehicle();
			Assert.Equal(points[0].transform.position, Car.transform.position);
			TestGame.Run("axis Vertical 1", "seconds 2", "axis Vertical 0");
		}
		GameObject last = new GameObject("Parked");
		last.transform.position = points[0].transform.position;
		last.AddComponent<BoxCollider>();
		last.AddComponent<Rigidbody>().isKinematic = true;
		Host.Frame();
		GameManager.SP.Rerespawnvehicle();
		// With every point blocked, the car still lands exactly on one of the spawn points.
		Assert.Contains(points, p => p.transform.position == Car.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Leaving_ThePauseMenusGarageButtonDisconnectsAndFadesToTheGarage()
	{
		Play();
		InRoom();
		TestGame.Run("key Escape down", "frames 1", "key Escape up", "send GameManager OnPress_OpenGarage", "frames 2");
		// The connection is gone within two frames of the press, while the garage fade plays.
		Assert.False(PhotonNetwork.connected);
		Assert.True(GameGUI.SP.fadeOutGarage.gameObject.activeSelf);
		Host.RunSeconds(1);
		Assert.Equal(2, Application.loadedLevel);
		// The last level loaded before the garage is remembered as scene 3.
		Assert.Equal(3, GameUtils.lastLevelLoaded);
	}

	[Fact]
	public void AFK_ATouchKeepsThePlayerOnlineButThreeMinutesAloneInARoomGoOffline()
	{
		Play("android");
		InRoom();
		// 120 s idle, under the three-minute limit.
		Host.RunSeconds(120);
		// A finger on the gas button, as play's touch command holds it, is input as a key is.
		TestGame.Run("touch 1138,110", "frames 1", "touch");
		// 200 s in total, but only 80 since the touch, so the player stays online.
		Host.RunSeconds(80);
		Assert.False(PhotonNetwork.offlineMode);
		Assert.DoesNotContain("GoLocal", Host.Log);
		// With the idle timer reset, being alone in the room is what takes the player offline.
		Until(() => Host.Log.Contains("Going local to reconnect after next event since we are alone!"), 20);
		Until(() => PhotonNetwork.offlineMode && PhotonNetwork.room != null, 3);
	}

	[Fact]
	public void Offline_AMachineThatMayNotConnectPlaysInAnOfflineRoomThatItKeeps()
	{
		// A low-end device may not play online.
		Play("desktop", "IsLowEnd", 1);
		InRoom();
		Assert.True(PhotonNetwork.offlineMode);
		Host.RunSeconds(30);
		Assert.NotNull(PhotonNetwork.room);
		// Even a device that starts offline logs GoLocal and shows itself on the scoreboard.
		Assert.Contains("GoLocal", Host.Log);
		Assert.Contains("ScoreboardPlayers: " + PlayerManager.SP.playerName, Screen());
		Assert.Empty(Host.Exceptions);
	}
}
