/*
 * Runs the main menu scene as a singleton MonoBehaviour. Awake sets Photon and platform options,
 * and the Start coroutine waits for PlayerManager to finish loading. Start then shows the player's
 * level, selected track and vehicle, schedules frame-rate checks and posts the score. The
 * OnPress_* handlers switch between the Main and LevelSelect states and open popups. Most openers
 * need popUpState to be None and set it, and the close handlers reset it, so other buttons stay
 * blocked while a popup is open. Scene loads wait until the streamed scene is available, and
 * friend joining pairs a Photon friend lookup with a room search before OnJoinedRoom loads the
 * room's scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Records which minor popup is showing, so the shared Yes and No handlers know whether to open
	/// the review page, quit, or just close.
	/// </summary>
	private enum MinorPopups { none = 0, review = 1, error = 2, message = 3 }
	
	public MainMenuState state;
	public PopUpState popUpState;
    /// <summary>
    /// Set when this menu joins a friend's room, and reset on every Awake of the menu.
    /// </summary>
    public static bool wasFriendJoin = false;
	
	public Transform carSpawnPoint;
	public GameObject spawnedVehicle;
	public GameObject[] levels;
	
	/// <summary>
	/// Singleton handle assigned in Awake; the last MainMenu to wake replaces any earlier one.
	/// </summary>
	public static MainMenu SP = null;
	
	bool didAchievements = false;
	bool didLeaderboards = false;
	public GameObject quitButton;
    float lastFPSTime;
    /// <summary>
    /// The value -1 means CheckFPS has not yet recorded a starting frame count.
    /// </summary>
    int frames = -1;
    /// <summary>
    /// Cash paid by the welcome-back reward; the same value is printed in its popup.
    /// </summary>
    int reward = 500;
	
    MinorPopups currentMinorPopup;
    
    int friendJoinLevel = -1;
    
    /// <summary>
    /// Cleared by OnUpdatedFriendList; OnPress_FriendJoin polls it until the friend lookup returns.
    /// </summary>
    bool waitingForFriendList = true;
    
    void Awake()
    {
        wasFriendJoin = false;
        
		SP = this;
		GUIUtils.DisableLoadingWheel();
        // Web and iPhone builds get no quit button, so it is destroyed here.
        if( GameUtils.IsWeb() || Application.platform == RuntimePlatform.IPhonePlayer )
        {
            Object.Destroy(quitButton);
        }
        // Turned off only when not already in a room, so an existing room keeps its cleanup
        // setting.
        if( PhotonNetwork.room == null )
        {
            PhotonNetwork.autoCleanUpPlayerObjects = false;
        }
        PhotonNetwork.automaticallySyncScene = true;
        if( GameUtils.buildSettings.tankBattle )
        {
            Application.runInBackground = false;
        }
    }
	
	IEnumerator Start()
	{
        if (GameUtils.buildSettings.tankBattle)
        {
            PlayerManager.SP.selectedLevel = 4;
        }
		M2HSPIL.SP.CheckShowInterstitialAd(5);
		
		GameUtils.AskForReview();
		
		// The PlayerManager values read below are only valid once its info has loaded, so this
		// polls once per frame until then.
		while(!PlayerManager.SP.hasLoadedInfo)
		{
			yield return 0;
		}
        CheckWelcomeBackReward();
		
		MainMenuGUI.SP.SetPlayerLevel(PlayerManager.SP.GetPlayerLevelFloat());
		MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, true);
		
		SwitchLevel();
		
		Achievements.SP.CheckMaxedOutCars();
		Achievements.SP.CheckUnlockedCars();
		
		// Checks are scheduled unless an earlier run stored IsLowEnd as 0. The call at 1 s only
		// records a baseline, and the calls at 2 s and 5 s measure the 1 s and 3 s windows after
		// it.
		if (PlayerPrefs.GetInt("IsLowEnd", -1) != 0)
        {
			Invoke("CheckFPS", 1.0f);
			Invoke("CheckFPS", 2);
			Invoke("CheckFPS", 5);
        }
        PlayGameServices.attemptSilentAuthentication();
		
		if( GameUtils.buildSettings.IsAmazon() )
		{
			Debug.Log("Init amazon AGS");
			AGSClient.Init(true, true, false);
		}
		
		MINEVELLeaderBoards.SP.RetrieveHighscores();
		
		// The score is the player level times 1000, truncated, so level 3.25 posts 3250.
		MINEVELLeaderBoards.SP.PostHighScore(string.Empty, (int)(PlayerManager.SP.GetPlayerLevelFloat() * 1000));
    }
	
    void CheckFPS()
    {
        // The first call only records the baseline frame count and time.
        if( frames == -1 )
        {
            frames = Time.frameCount;
            lastFPSTime = Time.realtimeSinceStartup;
            return;
        }
        
		// Average frames per second since the previous call. For example, 75 frames over 3 s gives
		// 25, which counts as low end.
		int fps = (int)((Time.frameCount - frames) / (Time.realtimeSinceStartup - lastFPSTime));
        Debug.Log(fps + " avg FPS systemMemorySize=" + SystemInfo.systemMemorySize + "  graphmem=" + SystemInfo.graphicsMemorySize + "  pixelfullrate=" + SystemInfo.graphicsPixelFillrate + "  sysModelme=" + SystemInfo.deviceModel);
        if (fps <= 25)
        {
			// Once a faster reading has stored 0, later slow readings do not mark the device as
			// low end again.
			if (PlayerPrefs.GetInt("IsLowEnd", -1) != 0)
			{
            	PlayerPrefs.SetInt("IsLowEnd", 1);
				GameUtils.isLowEnd = 1;
			}
        }
        else
        {
			PlayerPrefs.SetInt("IsLowEnd", 0);
			GameUtils.isLowEnd = 0;
		}
        
        // Moves the baseline forward, so the next call measures only the interval since this one.
        frames = Time.frameCount;
        lastFPSTime = Time.realtimeSinceStartup;
    }
	
	void Update()
	{
		if(state == MainMenuState.LevelSelect)
		{
			if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				OnPress_NextLevel();
			}
			
			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				OnPress_PrevLevel();
			}
		}
	}
    /// <summary>
    /// Acts only on the level select screen; a right swipe goes to the previous level and a left
    /// swipe to the next.
    /// </summary>
    void OnSwipeRight()
	{
		if(state == MainMenuState.LevelSelect)
		{
			OnPress_PrevLevel();
		}
	}
	
	void OnSwipeLeft()
	{
		if(state == MainMenuState.LevelSelect)
		{
			OnPress_NextLevel();
		}
	}
    
    void OnPress_NewsVan()
    {
		MINEVELAnalyticsLayer.TrackEvent("game.socialmedia", "newsvanclicked", "newsvanclicked");
        // Sets the static flag and then takes the normal garage path, which still requires that no
        // popup is open.
        Garage.openNewsVan = true;
        OnPress_Garage();
    }
	
	/// <summary>
	/// Fills the achievement list once per menu instance. The row index t counts only the
	/// achievements actually listed, so rows skipped on web leave no gaps.
	/// </summary>
	void SetAchievements()
	{
		if(!didAchievements)
		{
			int total = Achievements.SP.GetTotalAchievements();
			int t = 0;
			
			for( int i = 0; i < total; ++i)
			{
				Achievement achievement = (Achievement) i;
        		// Web builds leave these eight achievements out of the list.
        		if (GameUtils.IsWeb() && (achievement == Achievement.COMPLETED_LEVEL_3 || achievement == Achievement.COMPLETED_LEVEL_4 || achievement == Achievement.COLLECT_30_CARS || achievement == Achievement.FULLY_LEVEL_30_CARS || achievement == Achievement.FULLY_LEVEL_20_CARS || achievement == Achievement.COLLECT_20_CARS || achievement == Achievement.GET_SPECIAL_CARS || achievement == Achievement.SHOT_PLAYER))
				{
					continue;
				}
				
				MainMenuGUI.SP.SetAchievement(Achievements.SP.GetAchievTitle(achievement, "_TITLE"), Achievements.SP.GetAchievTitle(achievement, "_EARNED"), Achievements.SP.GetAchievTitle(achievement, string.Empty), Achievements.GotAchievement(achievement), t);
				t++;
			}
            if (GameUtils.IsWeb())
            {
				// Subtracts the eight achievements skipped above, so on web a total of 30 is shown
				// as 22.
				total -= 8;
            }
			
			MainMenuGUI.SP.SetAchievementTitle(Achievements.SP.GetUnlockedAchievments(), total);
			
			didAchievements = true;
		}
	}
	
	
	/// <summary>
	/// Switches to World right away, then fills both lists once after the highscores arrive;
	/// reopening the popup afterwards only switches the tab.
	/// </summary>
	IEnumerator SetLeaderboards()
	{
		MainMenuGUI.SP.SwitchLeaderboards("World");
		
		if(!didLeaderboards)
		{
			while(!MINEVELLeaderBoards.SP.highscoresReady)
			{
				yield return 0;
			}
			
			
			
			// Ranks are 1-based in the label and 0-based as the slot index. A list shorter than
			// numberOfItems leaves its remaining slots untouched.
			for(int i = 1; i <= MINEVELLeaderBoards.SP.numberOfItems; ++i)
			{
				if(i <= MINEVELLeaderBoards.SP.worldItems.Count)
				{
					MainMenuGUI.SP.SetLeaderboards(i+".  "+MINEVELLeaderBoards.SP.worldItems[i-1].name, i-1, MINEVELLeaderBoards.SP.worldItems[i-1].score, "World");
				}
				
				if(i <= MINEVELLeaderBoards.SP.friendsItems.Count)
				{
					MainMenuGUI.SP.SetLeaderboards(i+".  "+MINEVELLeaderBoards.SP.friendsItems[i-1].name, i-1, MINEVELLeaderBoards.SP.friendsItems[i-1].score, "Friends");
				}
			}
			
			didLeaderboards = true;
			
			MainMenuGUI.SP.SwitchLeaderboards("World");
		}
	    yield return 0;
	}
	
	void OnPress_Play()
	{
		Debug.Log("OnPress_Play");
		if(state == MainMenuState.Main && popUpState == PopUpState.None)
	    {
	        state = MainMenuState.LevelSelect;
			LevelSelectGUI.SP.enabled = true;
			
            MainMenuGUI.SP.TransitionToLevelSelect();
	    }
        // Web tank battle builds also load scene 7 directly, once it has streamed in.
        if (GameUtils.IsWeb() && GameUtils.buildSettings.tankBattle )
        {
            StartCoroutine(Play7());
        }
	}
    
    IEnumerator Play7()
    {
        while(!Application.CanStreamedLevelBeLoaded(7))
        {
            yield return 0;
        }
        
        Application.LoadLevel(7);
    }
	
	void OnPress_PlayLevel()
	{
		// Does nothing while the selected level cannot be played or a popup is open.
		if(LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel) && popUpState == PopUpState.None)
		{
            
			Tutorial.NextTut();
			
			MainMenuGUI.SP.PlayFade();
		}
	}
	
	void PlayLevel()
	{
        // The scene index is the menu's own index plus the selected level plus 2. With the menu at
        // index 1 and level 4 selected the sum is 7, which becomes 8 inside a Photon room.
        int level = Application.loadedLevel + PlayerManager.SP.selectedLevel + 2;
        if ((PhotonNetwork.room != null) && level == 7) level = 8;
        Debug.Log(PhotonNetwork.room + "  "+level);
           
		StartCoroutine(DoPlayLevel(level));
	}
	
	IEnumerator DoPlayLevel(int l)
	{
		Debug.Log("DoPlayLevel" + l);
		MINEVELAnalyticsLayer.TrackEvent("game.level.started", "levelnumber", (l) + string.Empty);
		
		// Waits until the scene's data has streamed in, then shows the loading wheel for the
		// blocking load.
		while(!Application.CanStreamedLevelBeLoaded(l))
		{
			yield return 0;
		}
		
		GUIUtils.EnableLoadingWheel();
		
		Application.LoadLevel(l);
	}
	
	void OnPress_Garage()
	{
		if(popUpState == PopUpState.None)
		{
			Tutorial.NextTut();
			
			MainMenuGUI.SP.GarageFade();
		}
	}
	
	void OnPress_MINEVELSite()
	{
        // The button does nothing in tank mode.
        if (GameUtils.IsInTankMode())
        {
            return;
        }
		GameUtils.OpenURL("http://www.studio.example");
	}
	
	void OnPress_AddToSite()
	{
		string urlstr = Application.absoluteURL;
        // Strips the src value from the page URL, so only the hosting page is passed as the
        // tracking source.
        if (Application.srcValue != string.Empty)
		{
			urlstr = urlstr.Replace(Application.srcValue, string.Empty);
		}
		string trackingParams = "?utm_medium=brandedgames_external&utm_campaign=crashdrive2&utm_source=" + urlstr + "&utm_content=add_to_your_site";
		GameUtils.OpenURL("http://publishers.spilgames.com/en/catalog#s_pageIndex=1&s_search=crash&section=Search" + trackingParams);
	}
	
	IEnumerator GoGarage()
	{
        // The garage is scene 2, or scene 7 in tank mode.
        int garageLevel = 2;
        if (GameUtils.IsInTankMode())
        {
            garageLevel = 7;
        }
		while(!Application.CanStreamedLevelBeLoaded(garageLevel))
		{
			yield return 0;
		}
		
		GUIUtils.EnableLoadingWheel();
        Application.LoadLevel(garageLevel);
	}
	
	void OnPress_Shop()
	{
		if(popUpState == PopUpState.None)
		{
			ShopGUI.SP.OpenShopWindow();
		}
	}
	
	void OnPress_OpenOptions()
	{
		if(popUpState == PopUpState.None)
		{
			OptionsGUI.SP.OpenOptionsPopUp();
			
			popUpState = PopUpState.Options;
		}
	}
	
	void OnPress_OpenLeaderboards()
	{
		if(popUpState == PopUpState.None)
		{
            // Steam builds show the Steam overlay instead of the in-game popup.
            if( GameUtils.IsSteam() )
            {
                Steamworks.SteamFriends.ActivateGameOverlay("Stats");
                return;
            }
			
			if(GameUtils.buildSettings.IsGooglePlay())
			{
				Debug.Log("Trying Google Leaderboards");
				// If the player is not signed in, sign-in is started and the code falls through to
				// the in-game popup, so the player still sees scores.
				if(!PlayGameServices.isSignedIn())
				{
					PlayGameServices.attemptSilentAuthentication();
					PlayGameServices.authenticate();
				}
				else
				{
                    Debug.Log("Opening Google Leaderboards");
					PlayGameServices.showLeaderboard("GOOGLE_PLAY_LEADERBOARD_ID");
					return;
				}
			}
			else if(GameUtils.buildSettings.IsAmazon())
			{
				Debug.Log("Trying Amazon Leaderboards");
				// If the Amazon service is not ready, the code falls through to the in-game popup.
				if(AGSClient.IsServiceReady())
				{
					Debug.Log("Opening Amazon Leaderboards");
					AGSLeaderboardsClient.ShowLeaderboardsOverlay();
					return;
				}
			}
			
			// The coroutine fills the lists once highscores are ready. popUpState is set now, so
			// other buttons stay blocked in the meantime.
			MainMenuGUI.SP.OpenLeaderboardsPopUp();
			StartCoroutine(SetLeaderboards());
			
			popUpState = PopUpState.Leaderboards;
		}
	}
	
	void OnPress_OpenMoreGames()
	{
		// Requires that no popup is open, but sets no popUpState afterwards.
		if(popUpState == PopUpState.None)
		{
			if(GameUtils.IsWeb())
			{
				M2HSPIL.WebMoreGames();
			}
			else if(GameUtils.IsMobile())
			{
				M2HSPIL.ShowMoreGames();
			}
			else
			{
				GameUtils.OpenURL("http://crashdrive2.studio.example/links.php?game=cd2&type=moregames&link=" + Application.platform);
			}
		}
	}
	
	void OnPress_OpenAchievements()
	{
		if(popUpState == PopUpState.None)
		{
			
			// Uses the same order as the leaderboards: platform overlay when available, otherwise
			// the in-game popup.
			if(GameUtils.buildSettings.IsGooglePlay())
			{
				Debug.Log("Trying to open Google Achievments");
				if(!PlayGameServices.isSignedIn())
				{
					PlayGameServices.attemptSilentAuthentication();
					PlayGameServices.authenticate();
				}
				else
				{
					Debug.Log("Opening Google Achievments");
					PlayGameServices.showAchievements();
					return;
				}
			}
			else if(GameUtils.buildSettings.IsAmazon())
			{
				Debug.Log("Trying to open Amazon Achievments");
				if(AGSClient.IsServiceReady())
				{
					Debug.Log("Opening Amazon Achievments");
					AGSAchievementsClient.ShowAchievementsOverlay();
					return;
				}
			}
			
			MainMenuGUI.SP.OpenAchievementsPopUp();
			// SetAchievements fills the list only the first time it is called.
			SetAchievements();
			
			popUpState = PopUpState.Achievements;
		}
	}
	
	void OnPress_OpenCredits()
	{
		if(popUpState == PopUpState.None)
		{
			MainMenuGUI.SP.OpenCreditsPopUp();
			
			popUpState = PopUpState.Credits;
		}
	}
	
	/// <summary>
	/// The close handlers reset popUpState without checking which popup was open.
	/// </summary>
	void OnPress_CloseLeaderboards()
	{
		popUpState = PopUpState.None;
		MainMenuGUI.SP.CloseLeaderboardsPopUp();
	}
	
	void OnPress_CloseAchievements()
	{
		popUpState = PopUpState.None;
		MainMenuGUI.SP.CloseAchievementsPopUp();
	}
	
	void OnPress_CloseCredits()
	{
		popUpState = PopUpState.None;
		MainMenuGUI.SP.CloseCreditsPopUp();
	}
	
	void OnPress_QuitGame()
	{
		if(popUpState == PopUpState.None)
		{
            // When the review prompt is due, quitting waits for the player's answer in the minor
            // popup; both answers end in RealQuit.
            if( ShouldAskSteamReview() )
            {
                AskSteamReview();
                return;
            }
            else
            {
                RealQuit();
            }
		}
	}
    
    /// <summary>
    /// Asks at most twice: first after 2 hours of playtime, then after 4 hours (7200 s times
    /// asks+1). The counter is set before the popup is shown, and RealQuit writes it.
    /// </summary>
    bool ShouldAskSteamReview()
    {
        int timesAsked = PlayerPrefs.GetInt("AskedReviewCount", 0);
        if( timesAsked >= 2 ) return false;
        if( PlayerManager.SP.totalPlaytime > ( 2 * 60 * 60 ) * (timesAsked + 1) )
        {
            PlayerPrefs.SetInt("AskedReviewCount", timesAsked + 1);
            return true;
        }
        return false;
    }
    
    void OnPhotonJoinRoomFailed()
    {
        // The notice is shown only when the failed join came right after a Steam friend join.
        if( GameUtils.IsSteam() && MINEVELSteamworks.SP.JustTriedFriendJoin() )
        {
            ShowNoticePopup("Notice", "Could not join friend: her/his game is full right now");
        }
    }

	/// <summary>
	/// Sets popUpState to Options, which blocks the handlers that require no open popup. An empty
	/// yes or no string hides that button.
	/// </summary>
	public void OpenMinorPopup(string title, string text, string yes, string no)
	{
        popUpState = PopUpState.Options;
		
		MainMenuGUI.SP.popupPanel.gameObject.SetActive(true);
		MainMenuGUI.SP.popupTitleLabel.text = title;
		MainMenuGUI.SP.popupTextLabel.text = text;
		MainMenuGUI.SP.popupYesLabel.transform.gameObject.SetActive( yes != string.Empty );
		MainMenuGUI.SP.popupYesLabel.text = yes;
		MainMenuGUI.SP.popupNoLabel.transform.gameObject.SetActive( no != string.Empty );
		MainMenuGUI.SP.popupNoLabel.text = no;
	}

    void ShowNoticePopup(string title, string message)
    {
        currentMinorPopup = MinorPopups.message;
        OpenMinorPopup(title, message, "OK", string.Empty);
    }
    
    void AskSteamReview()
    {
        currentMinorPopup = MinorPopups.review;
        OpenMinorPopup(Language.Get("MAINMENU_STEAMREV_TITLE", "MainMenu"), Language.Get("MAINMENU_STEAMREV_TEXT", "MainMenu"), Language.Get("MAINMENU_STEAMREV_YES", "MainMenu"), Language.Get("MAINMENU_STEAMREV_NO", "MainMenu"));
    }
    
    /// <summary>
    /// This popup has no buttons, so it cannot be dismissed from the menu.
    /// </summary>
    public void SteamStartupError()
    {
        currentMinorPopup = MinorPopups.error;
        OpenMinorPopup("Steam error", "Please start the game via the Steam Library!", string.Empty, string.Empty);
    }
    
	/// <summary>
	/// For a message, No just closes the popup; for a review or error popup it quits.
	/// </summary>
	void OnPress_PopupNo()
	{
        if( currentMinorPopup == MinorPopups.message )
        {
            MainMenuGUI.SP.popupPanel.gameObject.SetActive(false);
            popUpState = PopUpState.None;
            return;
        }
        
        RealQuit();
	}
	
	void OnPress_PopupYes()
	{
        // Yes on the review popup opens the store page and quits. Yes on the error popup does
        // nothing.
        if( currentMinorPopup == MinorPopups.review )
        {
            WriteReviewQuit();
            return;
        }
        
        if( currentMinorPopup == MinorPopups.message )
        {
            MainMenuGUI.SP.popupPanel.gameObject.SetActive(false);
            popUpState = PopUpState.None;
        }
	}
    
    void WriteReviewQuit()
    {
        Application.OpenURL("http://store.steampowered.com/recommended/recommendgame/STEAM_APP_ID");
        RealQuit();
    }
    
    public static void RealQuit()
    {
        // Preferences are saved first because the process is then killed outright, with no further
        // Unity callbacks.
        PlayerPrefs.Save();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
	
	void OnPress_SetWorldLeaderboard()
	{
		MainMenuGUI.SP.SwitchLeaderboards("World");
	}
	
	void OnPress_SetFriendsLeaderboard()
	{
		MainMenuGUI.SP.SwitchLeaderboards("Friends");
	}

	void OnPress_SetLocalLeaderboard()
	{
		MainMenuGUI.SP.SwitchLeaderboards("Local");
	}
	
	void OnPress_BackToMain()
	{
		if(state == MainMenuState.LevelSelect && popUpState == PopUpState.None)
		{
			LevelSelectGUI.SP.enabled = false;
			
			state = MainMenuState.Main;
			
			MainMenuGUI.SP.TransitionBackToMain();
		}
	}
	
	void OnPress_PrevLevel()
	{
		if(popUpState == PopUpState.None)
		{
			MainMenuGUI.SP.NextLevel();
			
			PlayerManager.SP.selectedLevel--;
			// Going back from level 0 wraps to the last level.
			if(PlayerManager.SP.selectedLevel < 0)
			{
				PlayerManager.SP.selectedLevel = GameInfo.levelCount-1;
			}
			
			MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, false);
		}
	}
	
	void OnPress_NextLevel()
	{
		if(popUpState == PopUpState.None)
		{
			MainMenuGUI.SP.NextLevel();
			
			PlayerManager.SP.selectedLevel++;
			// Wraps to 0; with 5 levels, level 4 becomes 0.
			PlayerManager.SP.selectedLevel %= GameInfo.levelCount;
			
			MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, true);
		}
	}
	
    void OnPress_WelcomeContinue()
    {
        PlayerPrefs.SetInt("FirstTime", 1);
        MainMenuGUI.SP.CloseWelcome();
    }
    
    void OnPress_OpenFreeCredits()
    {
        if( popUpState == PopUpState.None )
        {
            MainMenuGUI.SP.OpenFreeCredits();
			popUpState = PopUpState.FreeCredits;
        }
    }
    
    void OnPress_CloseFreeCredits()
    {
        MainMenuGUI.SP.CloseFreeCredits();
		popUpState = PopUpState.None;
    }
    
    void OnPress_OpenFriendJoin()
    {
        if( popUpState == PopUpState.None )
        {
            MainMenuGUI.SP.OpenFriendJoin();
            popUpState = PopUpState.FriendJoin;
        }
    }
    
    void OnPress_CloseFriendJoin()
    {
        MainMenuGUI.SP.CloseFriendJoin();
        popUpState = PopUpState.None;
    }
    
    IEnumerator OnPress_FriendJoin()
    {
        // Reset before FindFriends, so an earlier friend-list update cannot end the wait early.
        waitingForFriendList = true;
        
        string pName = MainMenuGUI.SP.friendNameInput.text;
        PhotonNetwork.FindFriends( new string[] { pName } );
        while( waitingForFriendList )
        {
            yield return 0;
        }
        
        bool roomFull = false;
        bool wrongLevel = false;
        
        // Rooms store a scene index. This maps the selected level the way PlayLevel does when the
        // menu is scene 1, including its change of 7 to 8 inside a room.
        int selectedLevel = PlayerManager.SP.selectedLevel + 3;
        if( selectedLevel == 7 ) selectedLevel = 8;
        
        if( PhotonNetwork.Friends != null )
        {
            foreach(FriendInfo info in PhotonNetwork.Friends)
            {
                if( info.Name == pName && info.IsInRoom )
                {
                    Debug.Log("OnPress_FriendJoin Found player " + pName + " in room " + info.Room + "  checking if correct room..");
                    foreach(RoomInfo room in PhotonNetwork.GetRoomList())
                    {
                        if(room.name == info.Room)
                        {
                            // roomFull and wrongLevel keep the values from the last matching room,
                            // for the not-found message.
                            roomFull = ( room.playerCount >= room.maxPlayers );
                            // Levels are compared as strings, so the property matches if it prints
                            // as the same number.
                            wrongLevel = !( room.customProperties.ContainsKey("level") && ( room.customProperties["level"] + string.Empty == selectedLevel + string.Empty ) );
							
                            if(room.customProperties.ContainsKey("level") && ( room.customProperties["level"] + string.Empty == selectedLevel + string.Empty ) && room.playerCount < room.maxPlayers)
                            {
                                Debug.Log("OnPress_FriendJoin joining friends room");
                                // Scene sync is turned off, so OnJoinedRoom loads the room's level
                                // itself with PhotonNetwork.LoadLevel.
                                PhotonNetwork.automaticallySyncScene = false;
                                friendJoinLevel = int.Parse( room.customProperties["level"] + string.Empty );
                                wasFriendJoin = true;
                                PhotonNetwork.JoinRoom(room);
                                yield break;
                            }
                        }
                    }
                }
            }
        }
       
        Debug.Log("OnPress_FriendJoin Could not join friend :(");
        MainMenuGUI.SP.SetFriendNotFound(pName, roomFull, wrongLevel);
    }
    
    /// <summary>
    /// Photon callback that fires when FindFriends results arrive; it releases the wait in
    /// OnPress_FriendJoin.
    /// </summary>
    void OnUpdatedFriendList()
    {
        waitingForFriendList = false;
    }
    
    
    IEnumerator OnJoinedRoom()
    {
        // Stops processing Photon messages while the scene changes.
        PhotonNetwork.isMessageQueueRunning = false;
        // Closes the friend-join popup first, so the no-popup check in OnPress_PlayLevel can pass.
        OnPress_CloseFriendJoin();
        OnPress_PlayLevel();
        yield return new WaitForSeconds(0.25f);
        GUIUtils.EnableLoadingWheel();
        // The room's level property holds the scene index to load.
        int levelNr = int.Parse(PhotonNetwork.room.customProperties["level"] + string.Empty);

        while (!Application.CanStreamedLevelBeLoaded(levelNr))
        {
            yield return 0;
        }
        Debug.Log("load level " + levelNr);
        PhotonNetwork.LoadLevel(levelNr);
    }

    

    void SwitchLevel()
	{
		// Shows only the selected level's scenery; levels needs an entry for every possible
		// selectedLevel index.
		DisableAllLevels();
		
		levels[PlayerManager.SP.selectedLevel].SetActive(true);
		
		RespawnVehicle();
	}
    
	void RespawnVehicle()
	{
		// Destroys the previous vehicle, so only one stands at the spawn point.
		if(spawnedVehicle)
		{
			Destroy(spawnedVehicle);
		}
		
		// Runs before selectedCar is read, so any change it makes to the selection is used.
		Garage.CheckCanPlaySelectedCar();
		
		int selected = PlayerManager.SP.selectedCar;
        if (GameUtils.IsInTankMode())
        {
            selected = PlayerManager.SP.selectedTank;
        }
        
        spawnedVehicle = GameUtils.SpawnVehicle(selected, carSpawnPoint);
	}
	
	void DisableAllLevels()
	{
		foreach(GameObject level in levels)
		{
			level.SetActive(false);
		}
	}
	
	public void CheckWelcomeBackReward()
	{
        // Counts whole UTC days since a fixed epoch; for example, 172800 seconds elapsed gives day
        // 2.
        System.TimeSpan ts = System.DateTime.UtcNow - new System.DateTime(2013, 1, 1);
        int totalSec = (int) ts.TotalSeconds;
        int dayDiff = totalSec / 86400;
        int currDay = int.Parse(string.Empty + dayDiff);
        
		int lastDate = PlayerPrefs.GetInt("lastDay", 0);
		
		// Today is stored before any check, so each day pays out at most once.
		PlayerPrefs.SetInt("lastDay", currDay);
		
		// With no stored day, as on a first run, nothing is paid.
		if(lastDate <= 0)
        {
            return;
        }
        
		// A stored day later than today means the clock went backwards. All cash is then removed
		// by giving minus the current amount, unless ad removal was bought or this is Steam.
		if(lastDate > currDay)
		{
			if(!M2HIAP.hasBoughtAdRemove && !GameUtils.IsSteam())
			{
				PlayerManager.SP.GiveCash(-PlayerManager.SP.GetCash());
			}
			return;
		}
		
		// A gap of any number of days, one or more, pays the same fixed reward.
		if(lastDate < currDay) //one or more days
		{
			PlayerManager.SP.GiveCash(reward);
			// Saved with the day it is paid for, so quitting from the menu keeps it.
			PlayerManager.SP.SaveInfo();
			
			// The popup appears one second after the reward is paid.
			Invoke("DoWelcomePopup", 1);
		}
	}
	
	void DoWelcomePopup()
	{
		GUIUtils.SP.ShowPopup(Language.Get("WELCOMEBACK_TITLE", "MainMenu"), Language.Get("WELCOMEBACK_TEXT", "MainMenu") + "\n$" + reward, Language.Get("POPUP_CLOSEOK", "MainMenu"));
	}
}
