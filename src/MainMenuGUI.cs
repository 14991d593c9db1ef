/*
 * Drives the main menu screen's interface. Awake picks which panels, logos and buttons show for
 * the tutorial state, platform and build edition, and Start waits for player data before it fills
 * in the branding, van button, garage badge and network connection. Each frame, Update refreshes
 * cash, car level and game progress, and scrolls two copies of a stats text as one endless ticker.
 * Public methods slide between the main and level-select panels, open and close popups while
 * moving joystick focus, and build achievement and leaderboard rows from data that other scripts
 * push in.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MainMenuGUI : MonoBehaviour
{
	/// <summary>
	/// Static handle to the last instance that ran Awake, so other scripts can reach this menu
	/// without a scene lookup.
	/// </summary>
	public static MainMenuGUI SP;
	public UIPanel mainPanel;
	public UIPanel levelSelectPanel;
	public UIPanel optionsPanel;
	public UIPanel leaderboardsPanel;
	public UIPanel achievementsPanel;
	public UIPanel creditsPanel;
	public UIPanel playFader;
	public UIPanel garageFader;
	public UILabel playLoadingLabel;
	public UILabel garageLoadingLabel;
	public UILabel gameversionLabel;

	public UIPanel welcomePanel;
	public UIPanel languageSelector;
	public UIPanel serverSelector;
	public UIPanel freeCreditsPanel;
	public UIPanel friendJoinPanel;

	public UIInput welcomeNameInput;

	public UIPanel levelFadeIn;
	public TweenAlpha levelFadeInAlpha;
	public TweenAlpha levelFadeOutAlpha;

	public GameObject playButton;


	//Garage notification
	public UILabel garageBadge;

	//PopupPanel
	public UIPanel popupPanel;
	public UILabel popupTitleLabel;
	public UILabel popupTextLabel;
	public UILabel popupYesLabel;
	public UILabel popupNoLabel;

	//Main panel
	public UILabel cashText;
	public UISlider carProgressBar;
	public UILabel carText;
	public UILabel nextCarLevel;
	public UILabel playerLevel;
	public UISlider playerProgressBar;
	public UILabel nextPlayerLevel;
	public UISlider gameProgressBar;
	public UILabel gameProgressLabel;
	public UILabel playerStats1;
	public UILabel playerStats2;
	public GameObject shopButton;
	public Transform freeCashButton;
	public GameObject getVanButton;
	public UIImageButton leaderBoardsButton;
	public UISprite leaderBoardsIcon;
	public UIImageButton achievementsButton;
	public UISprite achievementsIcon;

	//Level select
	public GameObject shopButtonLevelSelect;
	public Transform cashIndicatorLevelSelect;
	public Transform mainmenuIndicatorLevelSelect;
	/// <summary>
	/// One label object per level; Awake hides them all, and SelectLevel shows and slides in one at
	/// a time by index.
	/// </summary>
	public Transform[] levelNames;
	public UILabel cashText2;
	public UISlider levelProgressbar;
	public UILabel levelStats;

	//Achievements panel
	public Transform achievementsAnchor;
	public GameObject achievementEntry;
	public UILabel achievementsTitle;
	public GameObject achievementSelectedButton;
	public UIDraggablePanel AchievementsScrollview;
	public UIFont goldFont;

	//Leaderboards panel
	public Transform leaderboardsWorldAnchor;
	public Transform leaderboardsFriendsAnchor;
	public Transform leaderboardsLocalAnchor;
	public UILabel leaderBoardsTitle;
	public UIPanel leaderboardPanelFix;
	public GameObject leaderboardsEntry;
	public UIDraggablePanel leaderboardsDraggable;

    public UIInput welcomeScreenInputName;
    public UIInput friendNameInput;
    public UILabel friendFeedBackText;
    public GameObject friendFeedback;

    public GameObject quitButton;
	public GameObject[] tutObjects;
	public GameObject tutGarageButton;
	public GameObject tutPlayButton;
	public GameObject logo;
	public GameObject addToSite;
	public Transform mobileBranding;
	public GameObject standaloneBranding;


	//Credits pop up
	public GameObject creditsSelectedButton;
	public UIDraggablePanel creditsScrollview;

	//Friend join
	public GameObject friendsjoinSelectedObject;
	public GameObject levelPlayButton;

	//Welcome pop up
	public GameObject welcomeButtonSelected;

	public UISprite cd2_logo;
	public UISprite cd2_christmas_logo;
    public UISprite cd2_tank_logo;
    public GameObject christmasTransform;
    public GameObject friendButton;

	//Text scrolling
	float textScrollingSpeed = 100f;


	//Boosts
	public UILabel boostStatusLabel;

    /// <summary>
    /// Objects hidden in Awake only when buildSettings.tankBattle is set.
    /// </summary>
    public GameObject[] disableForTankMode;
	public GameObject[] disableForSteam;

	/// <summary>
	/// Lets the first Update that has player data start the ticker at a random offset.
	/// </summary>
	bool firstUpdate = true;
	/// <summary>
	/// Whole-second Time.time of the last stats rebuild; -1 forces a rebuild on the first Update
	/// with player data.
	/// </summary>
	int lastStatUpdate=-1;
	
	void Awake()
	{
		// Assigned first so anything that runs after Awake can use SP.
		SP = this;
		// Both slide panels start active so the tweens can move them; only their positions decide
		// which one is on screen.
		mainPanel.gameObject.SetActive(true);
		levelSelectPanel.gameObject.SetActive(true);

		foreach(Transform tr in levelNames)
		{
			tr.gameObject.SetActive(false);
		}

		foreach (GameObject g in disableForTankMode)
		{
            if (GameUtils.buildSettings.tankBattle)
            {
                g.SetActive(false);
            }
		}

		float time=PlayerPrefs.GetFloat("playTime", 0f);
		// Shows the standalone branding only after more than 7200 of the saved playTime
		// preference, and only on standalone builds.
		if (time>7200f && GameUtils.IsStandalone())
		{
			standaloneBranding.active=true;
		}

		if (GameUtils.IsStandalone())
		{
			foreach (GameObject g in disableForSteam)
			{
				g.SetActive(false);
			}
		}

		// Three-way start: an unfinished tutorial that is not at its level-select step shows the
		// welcome popup in place of the main panel; the level-select step jumps straight to level
		// select with the play button pulsing; otherwise the main panel shows.
		if (!Tutorial.HasFinishedTutorial() && Tutorial.state!= TutorialState.LevelSelect)
		{
			welcomePanel.gameObject.SetActive(true);
			mainPanel.gameObject.SetActive(false);
			if (GameUtils.HasJoystick())
			{
				UICamera.selectedObject=welcomeButtonSelected;
			}
			// Enables the scale tween on the garage button, which points the new player to the
			// garage.
			tutGarageButton.GetComponent<TweenScale>().enabled=true;
			foreach(GameObject tutObject in tutObjects)
			{
				tutObject.SetActive(false);
			}
		}
		else
			if (Tutorial.state== TutorialState.LevelSelect)
		{
			TransitionToLevelSelect();
			tutPlayButton.GetComponent<TweenScale>().enabled=true;

			foreach(GameObject tutObject in tutObjects)
			{
				tutObject.SetActive(false);
			}
			
			logo.SetActive(false);
            friendButton.SetActive(false);			
		}
		else
		{
			mainPanel.gameObject.SetActive(true);
		}

        if (!PlatformQualitySettings.mayConnect)
        {
            friendButton.SetActive(false);
        }

	    // Winter edition takes priority over tank mode when picking the logo; only the tank branch
	    // checks its references for null.
	    if (GameUtils.buildSettings.winterEdition)
	    {
	        cd2_logo.gameObject.SetActive(false);
	        cd2_christmas_logo.gameObject.SetActive(true);
	        christmasTransform.SetActive(true);
	    }
        else if (GameUtils.IsInTankMode())
	    {
            if(cd2_logo != null) cd2_logo.gameObject.SetActive(true);
	        if (cd2_tank_logo != null) cd2_tank_logo.gameObject.SetActive(true);
	        if(cd2_christmas_logo != null) cd2_christmas_logo.gameObject.SetActive(false);
            if(christmasTransform != null) christmasTransform.SetActive(false);
	    }
	    else
	    {
	        cd2_logo.gameObject.SetActive(true);
	        cd2_christmas_logo.gameObject.SetActive(false);
	        christmasTransform.SetActive(false);
	    }

        // Steam and web builds drop the shop buttons and move the cash indicator and free-cash
        // button to fill the gap. Web builds also grey out leaderboards, and achievements in tank
        // builds, and remove the quit button. All other platforms move the mobile branding
        // instead.
        if(GameUtils.IsSteam())
        {
            Destroy(shopButton);
            Destroy(shopButtonLevelSelect);
            cashIndicatorLevelSelect.localPosition=new Vector3(-232.0693f,cashIndicatorLevelSelect.localPosition.y,cashIndicatorLevelSelect.localPosition.z);
            freeCashButton.localPosition = new Vector3(-170.73f, -452.9697f, -187.1067f);
        }
		else
            if(GameUtils.IsWeb())
        {
            addToSite.SetActive(true);
            leaderBoardsButton.isEnabled = false;
            leaderBoardsButton.target.color = new Color(0.3f, 0.3f, 0.3f);
            leaderBoardsIcon.color = new Color(0.3f, 0.3f, 0.3f);
		    if (GameUtils.buildSettings.tankBattle)
		    {
		        achievementsButton.isEnabled = false;
		        achievementsButton.target.color = new Color(0.3f, 0.3f, 0.3f);
                achievementsIcon.color = new Color(0.3f, 0.3f, 0.3f);
		    }
		    Destroy(quitButton);
            Destroy(shopButton);
            Destroy(shopButtonLevelSelect);
            cashIndicatorLevelSelect.localPosition = new Vector3(-232.0693f, cashIndicatorLevelSelect.localPosition.y, cashIndicatorLevelSelect.localPosition.z);
            freeCashButton.localPosition = new Vector3(-170.73f, -452.9697f, -187.1067f);
		    getVanButton.transform.localPosition=new Vector3(-130.8377f,-270.1916f,-187.1179f);
		}
		else
		{
            mobileBranding.localPosition = new Vector3(-496f, -846f, 0f);
		}
			
		SetBoostStatus();
	}

	void SetBoostStatus()
	{
		// Builds one line per active boost; with no boost active the label is set to an empty
		// string.
		string boostStatus=String.Empty;
		if (M2HIAP.XPBoostHoursLeft()>0)
		{
			// Splits the remaining hours into days and hours, e.g. 50 hours gives 2 days and 2
			// hours.
			int hours=M2HIAP.XPBoostHoursLeft();
			int days=hours/24;
			hours=hours%24;
			boostStatus=boostStatus+Language.Get("XPBOOSTACTIVE", "MainMenu")+" "+days+" "+Language.Get("DAYS", "MainMenu")+" "+hours+" "+Language.Get("HOURS", "MainMenu")+"\n";
		}
		if (M2HIAP.CashBoostHoursLeft()>0)
		{
			int hours=M2HIAP.CashBoostHoursLeft();
			int days=hours/24;
			hours=hours%24;
			boostStatus=boostStatus+Language.Get("CASHBOOSTACTIVE", "MainMenu")+" "+days+" "+Language.Get("DAYS", "MainMenu")+" "+hours+" "+Language.Get("HOURS", "MainMenu")+"\n";
		}
		boostStatusLabel.text=boostStatus;
	}

    /// <summary>
    /// Subscribes to sign-in events while enabled. OnDisable removes exactly the same handlers, so
    /// a disabled or destroyed menu gets no callbacks.
    /// </summary>
    void OnEnable()
    {
        GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
        AGSPlayerClient.PlayerReceivedEvent += PlayerAliasReceived;
    }

    void OnDisable()
    {
        GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
        AGSPlayerClient.PlayerReceivedEvent -= PlayerAliasReceived;
    }

    /// <summary>
    /// On a successful Play Games sign-in, takes the signed-in player's name, but only while the
    /// player still has the default name, so a name they chose is kept.
    /// </summary>
    void authenticationSucceededEvent(string userId)
    {
        if (PlayerManager.SP.isUsingDefaultName)
        {
            PlayerManager.SP.playerName = PlayGameServices.getLocalPlayerInfo().name;
            welcomeNameInput.text = PlayerManager.SP.playerName;
        }
    }
    /// <summary>
    /// The same rule for the alias delivered by AGSPlayerClient.
    /// </summary>
    void PlayerAliasReceived(AGSPlayer profile)
    {
        if (PlayerManager.SP.isUsingDefaultName)
        {
            PlayerManager.SP.playerName = profile.alias;
            welcomeNameInput.text = PlayerManager.SP.playerName;
        }
    }

    /// <summary>
    /// Runs as a coroutine that checks once per frame until PlayerManager has loaded, because
    /// everything below reads saved player data.
    /// </summary>
    IEnumerator Start()
    {
        while (!PlayerManager.SP.hasLoadedInfo)
            yield return 0;

        if(GameUtils.IsSteam())
        {
	        // On Steam, mobile branding stays hidden until total playtime reaches 45*60 (2700).
	        if (PlayerManager.SP.totalPlaytime < 45*60)
			{
                mobileBranding.gameObject.SetActive(false);
			}
			else
			{
                mobileBranding.gameObject.SetActive(true);
                mobileBranding.localPosition = new Vector3(-496f, -846f, 0f);
			}
        }

		gameversionLabel.text = "V" + GameUtils.buildSettings.gameVersion;
        // The van button shows only when the car at index 29 cannot be bought yet, the player is
        // at least level 2, and the build is neither web nor Steam. This needs the cars list to
        // hold at least 30 entries.
        if (!PlayerManager.SP.cars [29].canBePurchased && PlayerManager.SP.GetPlayerLevel () >= 2 && !GameUtils.IsWeb() && !GameUtils.IsSteam()) {
            getVanButton.SetActive (true);
        } else {
            getVanButton.SetActive (false);
        }

        // Counts cars that carry both wasJustUnlocked and isNew. This count drives the garage
        // badge.
        int newCars=0;
        foreach(CarInfo inf in PlayerManager.SP.cars)
        {
			if (inf.wasJustUnlocked && inf.isNew)
            {
                newCars++;
            }
        }
		
		// tank mode has garage badge disabled, for now
		if(GameUtils.buildSettings.tankBattle)
		{
			newCars = 0;
		}

		// Toggles the badge's parent so that the badge and its background hide together when the
		// count is zero.
		garageBadge.transform.parent.gameObject.SetActive(newCars > 0);
		if(newCars>0)
		{
			garageBadge.text=""+newCars;
		}
        // Waits one second before trying to connect to Photon, and only when not already connected
        // and the platform allows it.
        yield return new WaitForSeconds(1f);
        if (!PhotonNetwork.connected && PlatformQualitySettings.mayConnect)
        {
            GameUtils.PUNConnect();
        }
        // Sets the welcome name field last, after any sign-in callbacks may have changed
        // playerName.
        welcomeNameInput.text = PlayerManager.SP.playerName;
    }

	void Update()
	{
		if (PlayerManager.SP.hasLoadedInfo)
		{
			// Cash goes to both the main panel and the level-select panel on every frame.
			cashText.text=PlayerManager.SP.GetCash().ToString("N0");
			cashText2.text=PlayerManager.SP.GetCash().ToString("N0");
			if (MainMenu.SP.spawnedVehicle!=null)
			{
				float carLevel=GameUtils.GetCarLevel();
				// The car level is scaled by 10. The integer part is the displayed level and the
				// fraction fills the bar. For example, 0.37 gives level 3, a bar at 0.7 and next
				// level 4. A value of exactly 1 would wrap the bar to 0, so it is forced full, and
				// the floor check below then shows MAX.
				float carLerpTime = ((carLevel*10f)%1f);
				if (carLevel==1f)
				{
					carLerpTime=1f;
				}
				carProgressBar.sliderValue = carLerpTime;
				Garage.CheckCanPlaySelectedCar();
				string vehicleName=GameUtils.GetVehicleName(PlayerManager.SP.selectedCar);
				carText.text=vehicleName+" - "+Language.Get("MAINMENU_LEVEL", "MainMenu")+" "+(int)(GameUtils.GetCarLevel()*10f);
				if (Mathf.FloorToInt(carLerpTime*10f)!=10)
				{
					nextCarLevel.text=((int)(GameUtils.GetCarLevel()*10f)+1)+"";
				}
				else
				{
					nextCarLevel.text=Language.Get("MAINMENU_MAX", "MainMenu");
				}
			}
			
			gameProgressBar.sliderValue=PlayerManager.SP.GetGameProgress();
			gameProgressLabel.text=(PlayerManager.SP.GetGameProgress()*100f).ToString("N0")+"%";


			//scroll through the player stats 
			if (lastStatUpdate==-1 || lastStatUpdate<Time.time-5f)
			{
				lastStatUpdate=(int)Time.time;
				int total= Achievements.SP.GetTotalAvailableAchievements();



	            // Argument {0} is a five-space gap placed after every label/value pair, so the
	            // pairs read as one long single-line ticker.
	            string stats=string.Format(
	                "{1}: {2}/{3}{0}"		
	                +"{4}: {5}/{6}{0}"
	                +"{7}: {8}{0}"	
	                +"{9}: {10}/{11}{0}"
	                +"{12}: {13}/{14}{0}"
	                +"{15}: {16}{0}"
	                +"{17}: {18}{0}"
	                +"{19}: {20}{0}"
	                +"{21}: {22}{0}"
	                +"{23}: {24}{0}"
	                +"{25}: {26}{0}"
	                +"{27}: {28}{0}"
	                +"{29}: {30}{0}"
	                +"{31}: {32}{0}",

					"     ",
					Language.Get("STAT_CARS", "MainMenu"),
					PlayerManager.SP.GetNumUnlockedCars(), PlayerManager.SP.GetNumAvailableCars(),
					Language.Get("STAT_ACHIEVEMENTS", "MainMenu"),
					Achievements.SP.GetUnlockedAchievments(), total,
					Language.Get("STAT_LEVEL", "MainMenu"),
					PlayerManager.SP.GetPlayerLevel(),
					Language.Get("STAT_MAXEDCARS", "MainMenu"),
					PlayerManager.SP.GetNumMaxedCars(), PlayerManager.SP.GetNumAvailableCars().ToString("N0"),
					Language.Get("STAT_GAPSFOUND", "MainMenu"),
					LevelManager.SP.GetNumGapsHit(), LevelManager.SP.GetTotalNumGaps().ToString("N0"),
					Language.Get("STAT_TOTALCASH", "MainMenu"),
					PlayerManager.SP.GetTotalCashEarned().ToString("N0"),
					Language.Get("STAT_TOTALWINS", "MainMenu"),
					PlayerManager.SP.GetLifetimeWins().ToString("N0"),
					Language.Get("STAT_TIMEPLAYED", "MainMenu"),
					PlayerManager.SP.GetPlayTime(),
					Language.Get("STAT_TOTALSCORE", "MainMenu"),
					PlayerManager.SP.GetTotalScore().ToString("N0"),
					Language.Get("STAT_TOTALKM", "MainMenu"),
					PlayerManager.SP.GetTotalDistance().ToString("N0"),
					Language.Get("STAT_HORNS", "MainMenu"),
					PlayerManager.SP.GetTotalHorns().ToString("N0"),
					Language.Get("STAT_CRASHES", "MainMenu"),
					PlayerManager.SP.GetTotalCrashes().ToString("N0"),
					Language.Get("STAT_TOTALMATCHES", "MainMenu"),
					PlayerManager.SP.GetTotalMatches().ToString("N0"),
					Language.Get("STAT_TOTALDRIFT", "MainMenu"),
					PlayerManager.SP.GetTotalDriftDistance().ToString("N0")
				);

				// Only visible labels are rewritten. The width below is measured from
				// playerStats1's text.
				if (playerStats1.isVisible)
				{
					playerStats1.text=stats;
				}
				if (playerStats2.isVisible)
				{
					playerStats2.text=stats;
				}
			}

			// Printed width of the ticker text in parent-local units. It is used both to place the
			// second copy and to wrap them.
			Vector2 labelSize = playerStats1.font.CalculatePrintedSize(playerStats1.text, true, UIFont.SymbolStyle.Uncolored)*playerStats1.transform.localScale.x;

			// Both copies move together. The second copy always sits one label width to the right
			// of the first, so its start follows straight after the first copy's end.
			playerStats1.transform.localPosition-= new Vector3(Time.deltaTime*textScrollingSpeed,0f,0f);
			if (firstUpdate)
			{
				firstUpdate=false;
				// Random start offset between 0 and one label width, so the ticker does not always
				// open on the same stat.
				playerStats1.transform.localPosition-= new Vector3(UnityEngine.Random.Range(0,labelSize.x),0f,0f);
			}
			playerStats2.transform.localPosition=playerStats1.transform.localPosition+new Vector3(labelSize.x,0f,0f);//previous pos plus label width
			//if label is outside the left border , move it over
			if (playerStats2.transform.localPosition.x<10f)
			{
				playerStats1.transform.localPosition+=new Vector3(labelSize.x,0f,0f);
				playerStats2.transform.localPosition+=new Vector3(labelSize.x,0f,0f);
			}	
		}

		// While the achievements or credits popup is open, the vertical input axis scrolls its
		// list, scaled by frame time.
		if (MainMenu.SP.popUpState==PopUpState.Achievements)
		{
			float yAxis=Input.GetAxisRaw("Vertical");

			if(yAxis!=0f)
			{
				AchievementsScrollview.Scroll(yAxis*Time.deltaTime);
			}
		}

		if (MainMenu.SP.popUpState==PopUpState.Credits)
		{
			float yAxis=Input.GetAxisRaw("Vertical");
			
			if(yAxis!=0f)
			{
				creditsScrollview.Scroll(yAxis*Time.deltaTime);
			}
		}

		// Holding Q and pressing R while the credits popup is open deletes every PlayerPrefs key,
		// including the playTime value read in Awake.
		if (MainMenu.SP.popUpState==PopUpState.Credits && Input.GetKey(KeyCode.Q) && Input.GetKeyDown(KeyCode.R))
		{
			PlayerPrefs.DeleteAll();
			Debug.Log("CHEAT Reset playerPrefs");
		}

	}

	public void TransitionToLevelSelect()
	{
		// Places level select 1.1 GUI widths to the right, off screen, then slides it to the
		// centre over 0.5 s while the main panel slides the same distance to the left. The stats
		// labels fade with their alpha tweens played forward.
		levelSelectPanel.transform.localPosition=new Vector3(GUIUtils.GetGUIWidth()*1.1f,0f,0f);
		TweenPosition tweenPos=TweenPosition.Begin(mainPanel.gameObject, 0.5f, new Vector3(-GUIUtils.GetGUIWidth()*1.1f,0f,0f));
		tweenPos.method=UITweener.Method.EaseInOut;
		
		TweenPosition tweenPos2=TweenPosition.Begin(levelSelectPanel.gameObject, 0.5f, new Vector3(0f,0f,0f));
		tweenPos2.method=UITweener.Method.EaseInOut;

		playerStats1.GetComponent<TweenAlpha>().Play(true);
		playerStats2.GetComponent<TweenAlpha>().Play(true);
	}

	public void TransitionBackToMain()
	{
		// The mirror of TransitionToLevelSelect: the panels swap back and the stats alpha tweens
		// play in reverse.
		TweenPosition tweenPos=TweenPosition.Begin(mainPanel.gameObject, 0.5f, new Vector3(0f,0f,0f));
		tweenPos.method=UITweener.Method.EaseInOut;

		TweenPosition tweenPos2=TweenPosition.Begin(levelSelectPanel.gameObject, 0.5f, new Vector3(GUIUtils.GetGUIWidth()*1.1f,0f,0f));
		tweenPos2.method=UITweener.Method.EaseInOut;

		playerStats1.GetComponent<TweenAlpha>().Play(false);
		playerStats2.GetComponent<TweenAlpha>().Play(false);
	}

	public void OpenLeaderboardsPopUp()
	{
		leaderboardsPanel.gameObject.SetActive(true);
	}

	public void OpenAchievementsPopUp()
	{
		achievementsPanel.gameObject.SetActive(true);

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=achievementSelectedButton;
		}
	}

	public void OpenCreditsPopUp()
	{
		
		creditsPanel.gameObject.SetActive(true);

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=creditsSelectedButton;
		}
	}

	/// <summary>
	/// Closing a popup returns joystick focus to the play button so that navigation does not land
	/// on a hidden object.
	/// </summary>
	public void CloseLeaderboardsPopUp()
	{
		leaderboardsPanel.gameObject.SetActive(false);

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=playButton;
		}
	}
	
	public void CloseAchievementsPopUp()
	{
		achievementsPanel.gameObject.SetActive(false);

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=playButton;
		}
	}

	public void CloseCreditsPopUp()
	{
		creditsPanel.gameObject.SetActive(false);

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=playButton;
		}
	}

	public void OpenFreeCredits()
	{
		freeCreditsPanel.gameObject.SetActive(true);
	}

	public void CloseFreeCredits()
	{
		freeCreditsPanel.gameObject.SetActive(false);

		Debug.Log(GameUtils.HasJoystick());

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=playButton;
		}
	}

	public void PlayFade()
	{
		// Fades only if LevelManager allows the selected level. The scene index is the one after
		// the current scene plus the level number, e.g. current scene 1 and level 2 give scene 4.
		if (LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel))
		{
			playFader.gameObject.SetActive(true);
			StartCoroutine(SetLevelProgress(playLoadingLabel,Application.loadedLevel+1+PlayerManager.SP.selectedLevel));
		}
	}

	public void GarageFade()
	{
		garageFader.gameObject.SetActive(true);
        // Tank mode always loads scene index 7. Other builds load the scene after the current one.
        if (GameUtils.IsInTankMode())
        {
            StartCoroutine(SetLevelProgress(garageLoadingLabel, 7));
        }
        else
        {
            StartCoroutine(SetLevelProgress(garageLoadingLabel, Application.loadedLevel + 1));
        }
	}


	/// <summary>
	/// Web builds only: each frame, appends the streaming percentage for the given scene to the
	/// label's text as it was at the start, so the percentages never stack up. It keeps going until
	/// the coroutine is stopped or its object is disabled or destroyed.
	/// </summary>
	IEnumerator SetLevelProgress(UILabel lab, int sceneNR)
	{
		if(!GameUtils.IsWeb())
		{
			yield break;
		}
		string orgText = lab.text;
        while(true)
        {
            lab.text = orgText+" "+(int)(Application.GetStreamProgressForLevel( sceneNR)* 100f)+"%";
            yield return 0;
        }
    }

	public void NextLevel()
	{
		levelFadeIn.gameObject.SetActive(true);//this will also fade out
		// Resets both alpha tweens before enabling them, so each call replays the fade from the
		// start instead of resuming a finished tween.
		levelFadeOutAlpha.Reset();
		levelFadeInAlpha.Reset();

		levelFadeInAlpha.enabled=true;
		levelFadeOutAlpha.enabled=true;

	}

	public void NextLevelFadeOut()
	{ 
		Debug.Log(" NextLevelFadeOut");
	}

	

	public void CloseWelcome()
	{
		// A typed name is kept only if it has at least 2 characters; shorter input leaves the
		// current playerName. The tutorial starts either way.
		if (welcomeScreenInputName.text.Length>=2)
		{
			PlayerManager.SP.playerName=welcomeScreenInputName.text;
		}		
        Tutorial.StartTut();
		mainPanel.gameObject.SetActive(true);
		welcomePanel.gameObject.SetActive(false);
	}

    
    //FRIEND Join - PUN - 
	public void OpenFriendJoin()
	{
        // Clears feedback from an earlier attempt before the panel shows.
        friendFeedback.SetActive(false);
		friendJoinPanel.gameObject.SetActive(true);
		
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=friendsjoinSelectedObject;
		}
	}

	public void CloseFriendJoin()
	{
		friendJoinPanel.gameObject.SetActive(false);

		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject=levelPlayButton;
		}
	}

    public void SetFriendNotFound(string name, bool roomFull,bool wrongLevel)
    {
        friendFeedback.SetActive(true);
        // Checks in a fixed order: wrong level wins over a full room, and a full room wins over
        // not found. Every message starts with the friend's name.
        if(wrongLevel)
        {
            friendFeedBackText.text=name+" "+Language.Get("MAINMENU_FRIENDWRONGLEVEL","MainMenu");    
        }
        else if (roomFull)
        {
            friendFeedBackText.text = name + " " + Language.Get("MAINMENU_FRIENDFULLROOM","MainMenu");
        }
        else
        {
            friendFeedBackText.text=name+" "+Language.Get("MAINMENU_FRIENDNOTFOUND","MainMenu");
        }
    }

	public void ShowPlayButton()
	{
        // Slides the play button to its local origin over 0.5 s.
        TweenPosition tweenPos=TweenPosition.Begin(playButton, 0.5f, new Vector3(0f,0f,0f));
		tweenPos.method=UITweener.Method.EaseInOut;
	}
	
	public void SelectLevel(int levelToSelect, bool goLeft)
	{
		// goLeft gives +1: old labels slide to 0.75 widths left, and the new one enters from one
		// width right. goLeft false mirrors both directions.
		int selectModifier=(goLeft==true)?1:-1;

		//tween out old level
		foreach(Transform level in levelNames)
		{
			if (level.gameObject.activeSelf==true)
			{
                TweenPosition tweenPos = TweenPosition.Begin(level.gameObject, 0.5f, new Vector3(selectModifier * -GUIUtils.GetGUIWidth() * 0.75f, level.localPosition.y, level.localPosition.z));
				tweenPos.method=UITweener.Method.EaseIn;
			
    	 		// Each label deactivates once its slide-out ends, so only the incoming label stays
    	 		// active.
    	 		tweenPos.onFinished= delegate(UITweener tweenInfo)
				{
					tweenInfo.gameObject.SetActive(false);
    	   		};
			
			}
		}

		//find the new level to show
		GameObject levelToShow=levelNames[levelToSelect].gameObject;
		levelToShow.SetActive(true);
		// levelToSelect must be a valid index into levelNames. The label is moved off screen
		// before it tweens to centre, keeping its y and z.
		levelToShow.transform.localPosition=new Vector3( (selectModifier)*GUIUtils.GetGUIWidth(),levelToShow.transform.localPosition.y,levelToShow.transform.localPosition.z);

		//tween it in
		TweenPosition tw=TweenPosition.Begin(levelToShow, 0.5f, new Vector3(0f,levelToShow.transform.localPosition.y,levelToShow.transform.localPosition.z));
		tw.method=UITweener.Method.EaseOut;

		// Begin can return the same tweener used when this label last slid out, with its
		// deactivate callback still set. Clearing the callback keeps the shown level active.
		tw.onFinished=null;

        LevelSelectGUI.SP.ShowLevel(levelToSelect);

	}

	public void SetPlayerLevel(float level)
	{
		// The integer part of level is the displayed level and the fraction fills the bar. For
		// example, 7.25 shows 7, a bar at 0.25, and 8 as next. Exactly 30 shows MAX.
		playerLevel.text=Language.Get("MAINMENU_YOURLEVEL", "MainMenu")+": "+(int)(level);
		playerProgressBar.sliderValue=level%1f;
		if (level!=30f)
		{
			nextPlayerLevel.text=((int)(level)+1).ToString();
		}
		else
		{
			nextPlayerLevel.text=Language.Get("MAINMENU_MAX", "MainMenu");
		}
	}

	public void SetAchievement(string title, string earned, string preearned, bool status, int number)
	{
		// Each call adds one row under achievementsAnchor. The rows are never removed here.
		GameObject go= (GameObject)Instantiate(achievementEntry);
		go.transform.parent=achievementsAnchor;
		// Scale is reset after parenting, because reparenting keeps the world scale and that would
		// leave the row scaled by the anchor.
		go.transform.localScale=new Vector3(1f,1f,1f);
		// Rows stack downward 162.38 units apart. For example, number 0 sits at y 107.46 and
		// number 2 at y -217.30.
		go.transform.localPosition=new Vector3(362.9366f,107.4579f+(-162.38f*number),49.46864f);

		UILabel titleLabel=go.transform.Find("title").GetComponent<UILabel>();
		titleLabel.text=title;
		UILabel descLabel=go.transform.Find("desc").GetComponent<UILabel>();
		// Earned rows get white text, the earned description and the gold cup in place of the
		// silver one. Unearned rows keep the prefab's look and show the pre-earned text.
		if (status)
		{
			descLabel.text=earned;
			descLabel.color=new Color(1f,1f,1f,1f);
			titleLabel.color=new Color(1f,1f,1f,1f);

			go.transform.Find("SilverCup").gameObject.SetActive(false);
			go.transform.Find("GoldCup").gameObject.SetActive(true);
		}
		else			
		{
			descLabel.text=preearned;
		}
	}

	public void SetAchievementTitle(int unlocked, int total)
	{
		achievementsTitle.text= Language.Get("MAINMENU_ACHIEVEMENTS", "MainMenu")+" "+unlocked+"/"+total;
	}

	//leaderboardsType can be: Local, Friends or World
	public void SetLeaderboards(string playerName, int number, string score, string leaderboardType)
	{
		GameObject go= (GameObject)Instantiate(leaderboardsEntry);
		// Any type other than "World" or "Friends" goes under the local anchor.
		if(leaderboardType=="World")
		{
			go.transform.parent=leaderboardsWorldAnchor;
		}
		else
		if(leaderboardType=="Friends")
		{
			go.transform.parent=leaderboardsFriendsAnchor;
		}
		else
		{
			go.transform.parent=leaderboardsLocalAnchor;
		}
		go.transform.localScale=new Vector3(1f,1f,1f);
		// Rows step down 0.9625687 units per rank number, starting at 0 for number 0.
		go.transform.localPosition=new Vector3(0f,0f-0.9625687f*number,0f);

		UILabel nameLabel = go.GetComponent<LeaderboardsGUIItem>().nameLabel;
		nameLabel.text=playerName;
		UILabel scoreLabel = go.GetComponent<LeaderboardsGUIItem>().scoreLabel;
		scoreLabel.text=score;
    }

	public void SwitchLeaderboards(string type)
	{
		// Exactly one anchor stays active. Any type other than "World" or "Friends" falls back to
		// the local list and title.
		if (type=="World")
		{
			leaderBoardsTitle.text=Language.Get("MAINMENU_LEADERBOARDS_WORLD", "MainMenu");
			leaderboardsWorldAnchor.gameObject.SetActive(true);
			leaderboardsFriendsAnchor.gameObject.SetActive(false);
			leaderboardsLocalAnchor.gameObject.SetActive(false);
		}
		else
		if (type=="Friends")
		{
			leaderBoardsTitle.text=Language.Get("MAINMENU_LEADERBOARDS_FRIENDS", "MainMenu");
			leaderboardsWorldAnchor.gameObject.SetActive(false);
			leaderboardsFriendsAnchor.gameObject.SetActive(true);
			leaderboardsLocalAnchor.gameObject.SetActive(false);
		}
		else
		{
			leaderBoardsTitle.text=Language.Get("MAINMENU_LEADERBOARDS_LOCAL", "MainMenu");
			leaderboardsWorldAnchor.gameObject.SetActive(false);
			leaderboardsFriendsAnchor.gameObject.SetActive(false);
			leaderboardsLocalAnchor.gameObject.SetActive(true);
		}
	}
}
