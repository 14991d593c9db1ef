/*
 * Runs the level select panel. When it opens, it has MainMenuGUI select the saved level, polls the
 * online player counts every four seconds, and shows the friend-join widget only while in a Photon
 * lobby. ShowLevel fills the panel for one level: the play button slides in or out, and one of the
 * completion, stats, tank or locked panels is shown. When the panel closes, polling stops, and if
 * the saved level cannot be played, the nearest lower playable level is chosen.
 */
using UnityEngine;

public class LevelSelectGUI : MonoBehaviour
{
	public static LevelSelectGUI SP = null;
	public GameObject GOlevelLocked;
	public GameObject GOlevelLocked_Tank;
	public GameObject GOlevelCompletion;
	public GameObject GOlevelStats;
	public GameObject GOlevelStats_Tank;
	public GameObject playButton;
	public GameObject lockedGrey;


	public GameObject levelPlatformLocked;

	public UISlider levelCompletionSlider;
	public UILabel completionRingsFound;
	public UILabel completionEvents;
	public UILabel completionScore;
	public UILabel percentProgress;
	public UILabel completeThis;

	public GameObject progressLabel;
	public GameObject progressBar;
	public GameObject progressPercent;

	public UILabel stats1;
	public UILabel stats1data;
	public UILabel stats2;
	public UILabel stats2data;
	public UILabel stats3;
	public UILabel stats3data;

	public GameObject friendJoinGO;

	public UIButtonKeys levelBackButton;
	public UIButtonKeys levelRightArrow;
	public UIButtonKeys levelLeftArrow;
	public UIButtonKeys playButtonButton;

	public UILabel[] onlinePlayerLabels;

	/// <summary>
	/// Home x of the play button, captured in Awake; locked levels slide the button 750 units right
	/// of it.
	/// </summary>
	private float playButtonXStart = 1f;

	void Awake()
	{
		SP = this;
		playButtonXStart = playButton.transform.localPosition.x;

		if(Tutorial.DoingTutorial() && GameUtils.HasJoystick())
		{
			playButtonButton.selectOnUp = null;
			playButtonButton.selectOnLeft = null;
			levelLeftArrow.selectOnUp = null;
			UICamera.selectedObject = playButtonButton.gameObject;
		}
	}

	void OnEnable()
	{
		MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, true);
		// Starts at once and repeats every 4 s; OnDisable cancels it so reopening the panel does
		// not stack a second repeat.
		InvokeRepeating("UpdateOnline", 0f, 4f);
		SetFriendJoin();
	}

	void OnJoinedLobby()
	{
		SetFriendJoin();
	}

	void OnDisconnectedFromPhoton()
	{
		SetFriendJoin();
	}

	void SetFriendJoin()
	{
		if(Tutorial.DoingTutorial())
		{
			friendJoinGO.SetActive(false);
			return;
		}

		friendJoinGO.SetActive(PhotonNetwork.connected && PhotonNetwork.insideLobby);
	}

	void OnDisable()
	{
		CancelInvoke("UpdateOnline");
		// Searches downward from the level below the saved one and stops at the first playable
		// level, which then replaces the saved selection after MainMenuGUI advances.
		if(!LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel))
		{
			int lvl;
			for(lvl = PlayerManager.SP.selectedLevel - 1; lvl >= 0; lvl--)
			{
				if(LevelManager.SP.CanPlayLevel(lvl)) break;
			}

			MainMenuGUI.SP.NextLevel();
			PlayerManager.SP.selectedLevel = lvl;
		}

	}

	void UpdateOnline()
	{
		// Label i shows the count for level i+3, so the first label reports level 3.
		for(int i = 0; i < onlinePlayerLabels.Length; i++)
		{
			onlinePlayerLabels[i].text = OnlinePlayers(i+3) + " " + Language.Get("PLAYERSONLINE", "MainMenu");
		}
	}

	string OnlinePlayers(int level)
	{
		// Shows "-" when not connected or in offline mode instead of a count.
		if(! PhotonNetwork.connected || PhotonNetwork.offlineMode) return "-";

		int numOnline = 0;
		RoomInfo [] rooms = PhotonNetwork.GetRoomList();
		foreach(RoomInfo room in rooms)
		{
			// Room levels are compared as strings. When asked for level 7, rooms tagged 8 also
			// count; for example, rooms at 7 with 2 players and at 8 with 3 give "5".
			if(room.customProperties.ContainsKey("level") && (""+room.customProperties["level"]  == "" + level || (level == 7 && ""+room.customProperties["level"]  == "8")))
			{
				numOnline += room.playerCount;
			}
		}

		return numOnline.ToString();
	}

	public void ShowLevel(int lvl)
	{
		bool unlocked = LevelManager.SP.CanPlayLevel(lvl);
		bool platformLocked = LevelManager.SP.IsLevelLockedForPlatform(lvl);

		float progress = LevelManager.SP.GetLevelProgress(lvl);
		// Truncates progress, so 0.876 shows "87%".
		percentProgress.text = (int)(progress*100) + "%";
		// Level 4 is the only level shown with the tank logo and tank panels.
		bool showTankProgress = lvl == 4;

		if(showTankProgress)
		{
			MainMenuGUI.SP.cd2_tank_logo.gameObject.SetActive(true);
		}
		else
		{
			MainMenuGUI.SP.cd2_tank_logo.gameObject.SetActive(false);
		}

		if(unlocked)
		{
			if(Tutorial.DoingTutorial()) levelLeftArrow.selectOnUp = playButtonButton;
			levelRightArrow.selectOnUp = playButtonButton;
			levelBackButton.selectOnRight = playButtonButton;

			TweenPosition.Begin(playButton, 0.25f, new Vector3(playButtonXStart, playButton.transform.localPosition.y,0)).method = UITweener.Method.EaseOut;
		}
		else
		{
			// A joystick user focused on the play button is moved to the right arrow before the
			// button slides away.
			if(UICamera.selectedObject == playButtonButton.gameObject && GameUtils.HasJoystick())
				UICamera.selectedObject = levelRightArrow.gameObject;

			levelRightArrow.selectOnUp = Tutorial.DoingTutorial() ? null : levelBackButton;
			levelBackButton.selectOnRight = levelRightArrow;

			TweenPosition.Begin(playButton, 0.25f, new Vector3(playButtonXStart + 750, playButton.transform.localPosition.y,0)).method = UITweener.Method.EaseOut;
		}

		// At most one of the completion, stats and tank panels is active; a platform lock replaces
		// the generic locked panel.
		GOlevelCompletion.SetActive(unlocked && progress < 1 && !showTankProgress);
		GOlevelStats.SetActive(unlocked && progress >= 1 && !showTankProgress);
		GOlevelStats_Tank.SetActive(unlocked && showTankProgress);

		levelPlatformLocked.SetActive(platformLocked);

		GOlevelLocked.SetActive(!unlocked && !platformLocked && !showTankProgress);
		GOlevelLocked_Tank.SetActive(!unlocked && !platformLocked && showTankProgress);

		levelCompletionSlider.sliderValue = progress;
		lockedGrey.SetActive(! unlocked);

		// Locked levels hide the progress widgets and skip all detail filling.
		if(!unlocked)
		{
			progressLabel.SetActive(false);
			progressBar.SetActive(false);
			progressPercent.SetActive(false);
			return;
		}


		if(!showTankProgress)
		{
			progressLabel.SetActive(progress < 1);
			progressBar.SetActive(progress < 1);
			progressPercent.SetActive(progress < 1);

			if(progress < 1) //Completion
			{
				int target = 0;
				int current = 0;

				target = LevelManager.SP.totalGapsPerLevel[lvl];
				current = LevelManager.SP.gapsHitPerLevel[lvl];

				completionRingsFound.text = current + "/" + target;
				float prog = ((float) current) / target;
				// At or below half, the computed colour is not applied and the label keeps its
				// colour. Above half, the colour fades from yellow to green: 0.75 gives red 127
				// and green 255, and 1.0 gives pure green.
				int red = prog <= 0.5f ? 255 : (int) ((1.0f - prog) * 2.0f * 255.0f);
				int green = prog <= 0.5f ? (int) (prog * 2.0f * 255.0f) : 255;
				if(prog > 0.5f) completionRingsFound.color = new Color(red / 255f, green / 255f, 0);

				target = LevelManager.SP.GetLevelTargetEventsWon(lvl);
				current = LevelManager.SP.eventsWon[lvl];
				
				completionEvents.text =  current + "/" + target;
				prog = ((float) current) / target;
				red = prog <= 0.5f ? 255 : (int) ((1.0f - prog) * 2.0f * 255.0f);
				green = prog <= 0.5f ? (int) (prog * 2.0f * 255.0f) : 255;
				if(prog > 0.5f) completionEvents.color = new Color(red / 255f, green / 255f, 0);

				target = LevelManager.SP.GetLevelTargetScore(lvl);
				current = LevelManager.SP.totalScore[lvl];
				
				completionScore.text =  current.ToString("N0") + "/" + target.ToString("N0");
				prog = ((float) current) / target;
				red = prog <= 0.5f ? 255 : (int) ((1.0f - prog) * 2.0f * 255.0f);
				green = prog <= 0.5f ? (int) (prog * 2.0f * 255.0f) : 255;
				if(prog > 0.5f) completionScore.color = new Color(red / 255f, green / 255f, 0);

				// The hint appears only for levels 0 to 2.
				if(lvl+1 < 4) 
				{
					completeThis.text = Language.Get("LEVEL_COMPLETETHIS", "MainMenu");
				}
				else
				{
					completeThis.text = "";
				}
			}
			else //Stats
			{
				// Each stats column holds three values on separate lines; distance gets a "KM"
				// suffix.
				stats1data.text = LevelManager.SP.statsStartedLevel[lvl].ToString("N0")
					+ "\n" + LevelManager.SP.statsRacersMet[lvl].ToString("N0")
					+ "\n" + LevelManager.SP.statsDistanceDriven[lvl].ToString("N0") + "KM";
				
				stats2data.text = LevelManager.SP.statsEventsDone[lvl].ToString("N0")
					+ "\n" + LevelManager.SP.eventsWon[lvl].ToString("N0")
					+ "\n" + LevelManager.SP.totalScore[lvl].ToString("N0");
				
				stats3data.text = LevelManager.SP.statsCashEarned[lvl].ToString("N0")
					+ "\n" + LevelManager.SP.statsHighestCombo[lvl].ToString("N0")
					+ "\n" + LevelManager.SP.statsCrates[lvl].ToString("N0");
			}
		}
	}
}
