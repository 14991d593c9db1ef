/*
 * Drives the in-game HUD and pause menu on NGUI widgets. A single instance stores itself in the
 * static SP on Awake, and other code calls its public setters to feed nitro, fire cooldown,
 * multiplier, stunt and cash values. Each frame, Update reads PlayerManager to refresh cash and
 * level readouts. It detects level rises by comparing with the last stored level and announces
 * them through EventGUI, AudioManager and Photon player properties. Start waits for PlayerManager
 * to finish loading before counting newly unlocked cars, while the menu, options and shady dealer
 * popup toggle panels and keep the static showingMenu flag in step with the cursor.
 */
using System.Collections;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameGUI : MonoBehaviour 
{
    // Multiplier
    public UISprite[] multiplierTexts;
    /// <summary>
    /// Last seen level values. -1 means nothing has been read yet, so the first read in Update only
    /// stores the value and does not announce a level-up.
    /// </summary>
    private int prevPlayerLevel = -1;
    private int prevCarLevel = -1;
    private int prevBattleLevel = -1;
    public UISprite multiplierX;
    public UISprite multiplierBackground;
    public UIFilledSprite multiplierBar;
    public UISprite bulletIcon;

    // Nitro
    private float prevNitro;
    public UIFilledSprite nitroBar;
    public UISprite nitroFire;
 

    public UILabel stuntText;
    public UILabel stuntTextSmall;
    public UILabel stuntComboScore;
    public UILabel stuntSequenceScore;

    // HUD
    public UILabel carProgressText;
    public UILabel playerLevelText;
    public UISlider carProgressBar;
    public UISlider playerLevelProgressBar;

    // Cash
    public UILabel cashText;

    // Player Info
    public GameObject playerNamesContainer;

    // FadePanel
    public UIPanel FadePanel;
    public UISprite FadePlane;
    public UILabel IntroText;
    
    // Menu
    public GameObject resumeButton;
    public UIPanel ingamePanel;
    public UIPanel menu;
    public UIPanel menuBG;
    public UIPanel options;
    public UIPanel fadeOut;
    public UIPanel fadeOutGarage;
    public UILabel menuPingText;

    public UIPanel mobileButtons;
    
    public Transform multiplierObject;
    public Transform nitroObject;
    
    public UICheckbox sfxCheckbox;
    public UICheckbox musicCheckbox;
    public UIInput playerNameInput;



    public Transform cashAddedContainer;
    public Transform cashAddedPrefab;
    public Transform cashIndicator;

    public GameObject cashButton;

    // Shady dealer popup
    public UIPanel shadyDealerPanel;
    public UISprite shadyCarSprite;

    // Level completion
    public UILabel completionScore;
    public UILabel completionRingsFound;
    public UILabel completionEvents;
    public UILabel completeThis;
    public GameObject levelProgress;

    // Button keys
    public UIButtonKeys optionsKeys;
    public UIButtonKeys quitKeys;

    // Level done buttons
    public UIImageButton nextLevelButton;
    public UIImageButton garageButton;
    public UIImageButton garageButton_Menu;
    public UILabel garageNewCarsText;
    
    /// <summary>
    /// Kept out of Unity serialization, so it starts at zero each run; ShowGarageButton only ever
    /// raises it.
    /// </summary>
    [System.NonSerialized]
    public int garageNewCarsToUnlock;

    /// <summary>
    /// Static, so other code can check it without a reference. Awake resets it because static
    /// fields keep their value across scene loads.
    /// </summary>
    public static bool showingMenu = false;

    // Awake methods
    #region Awake
    public static GameGUI SP = null;

    /// <summary>
    /// Registers the instance and sets the starting HUD state: the fade plane fully opaque so
    /// FadeToGame can tween it out, the level-done buttons hidden, and the cursor hidden in
    /// fullscreen.
    /// </summary>
    void Awake()
    {
        SP = this;

        showingMenu = false;

        if (!GameUtils.IsMobile())
        {
            DisableMobileButtons();
        }

        FadePlane.alpha = 1.0f;

        garageButton.gameObject.SetActive(false);
        nextLevelButton.gameObject.SetActive(false);

        if (Screen.fullScreen) 
        {
            Screen.showCursor = false;
        }

        // Without a shop, the cash button is destroyed, and the cash indicator is moved and given
        // a different background sprite and size.
        if (!GameUtils.HasShop())
        {
            Destroy(cashButton);
            cashIndicator.localPosition = new Vector3(-78.45438f, cashIndicator.localPosition.y, cashIndicator.localPosition.z);
            cashIndicator.Find("Sprite (cashBackground)").GetComponent<UISprite>().spriteName = "cash_background";
            cashIndicator.Find("Sprite (cashBackground)").transform.localScale = new Vector3(507f, 130f, 1f);
        }

        // Picks the shady dealer car sprite from the loaded scene's build index. Indices 4, 5 and
        // 6 each get their own sprite, and any other scene falls back to tank.
        if (Application.loadedLevel == 4)
        {
            shadyCarSprite.spriteName = "jeep";
        }
        else if (Application.loadedLevel == 5)
        {
            shadyCarSprite.spriteName = "pimp";
        }
        else if (Application.loadedLevel == 6)
        {
            shadyCarSprite.spriteName = "snowplow";
        }
        else
        {
            shadyCarSprite.spriteName = "tank";
        }
    }

    /// <summary>
    /// Fills the menu's completion panel for the current level, showing rings, events and score as
    /// found/target. If the level is already complete or no level is set (-1), the panel is hidden
    /// instead.
    /// </summary>
    void SetLevelProgress()
    { 
        int levelNr = LevelManager.SP.currentLevel;
        float levelProgress = LevelManager.SP.GetLevelProgress(levelNr);

        if (levelProgress < 1f && levelNr != -1)
        {
            // Rings
            int target = 0;
            int found = 0;
            target = LevelManager.SP.totalGapsPerLevel[levelNr];
            found = LevelManager.SP.gapsHitPerLevel[levelNr];
            completionRingsFound.text = found + "/" + target;

            // The found/target ratio drives a red-to-green colour: up to 0.5, r is 255 and g
            // rises; above 0.5, g is 255 and r falls. Only ratios above 0.5 are applied, e.g. 3/4
            // gives f 0.75, r 127, g 255, while lower ratios keep the label's existing colour.
            float f = (float)found / target;
            int r = f <= 0.5f ? 255 : (int)(255f * (1f - f) * 2f);
            int g = f <= 0.5f ? (int)((f * 2f) * 255f) : 255;
            if (f > 0.5f)
            {
                completionRingsFound.color = new Color(r / 255f, g / 255f, 0, 1);
            }

            // Events
            target = LevelManager.SP.GetLevelTargetEventsWon(levelNr);
            found = LevelManager.SP.eventsWon[levelNr];
            completionEvents.text = found + "/" + target;

            f = (float)found / target;
            r = f <= 0.5f ? 255 : (int)(255f * (1f - f) * 2f);
            g = f <= 0.5f ? (int)((f * 2f) * 255f) : 255;
            if (f > 0.5f)
            {
                completionEvents.color = new Color(r / 255f, g / 255f, 0, 1);
            }

            // Score

            target = LevelManager.SP.GetLevelTargetScore(levelNr);
            found = LevelManager.SP.totalScore[levelNr];
            completionScore.text = found.ToString("N0") + "/" + target.ToString("N0");

            f = (float)found / target;
            r = f <= 0.5f ? 255 : (int)(255f * (1f - f) * 2f);
            g = f <= 0.5f ? (int)((f * 2f) * 255f) : 255;
            if (f > 0.5f)
            {
                completionScore.color = new Color(r / 255f, g / 255f, 0, 1);
            }

            // Only level indices 0 to 2 show the completion hint; later levels get an empty
            // string.
            if (levelNr + 1 < 4)
            {
                completeThis.text = Language.Get("LEVEL_COMPLETETHIS", "MainMenu");
            }
            else
            {
                completeThis.text = string.Empty;
            }
        }
        else
        {
            this.levelProgress.SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine that yields one frame at a time until PlayerManager has loaded. It then counts
    /// cars flagged both just unlocked and new and, if any, shows the garage button with that
    /// count.
    /// </summary>
    IEnumerator Start()
    {
        while (!PlayerManager.SP.hasLoadedInfo)
        {
            yield return 0;
        }

        int newCars = 0;
        foreach (CarInfo inf in PlayerManager.SP.cars)
        {
            if (inf.wasJustUnlocked && inf.isNew)
            {
                ++newCars;
            }
        }
        if (newCars > 0)
        {
            ShowGarageButton(newCars);
        }
    }
    #endregion 

    // Update is called once per frame
    #region Update
    void Update()
    {
        // Nothing refreshes until PlayerManager has loaded, which also keeps the level sentinels
        // at -1 until real values exist.
        if (PlayerManager.SP.hasLoadedInfo)
        {
            cashText.text = PlayerManager.SP.GetCash().ToString("N0");

            if (!GameUtils.IsInTankMode())
            {
                // Player Progress
                int playerLevel = PlayerManager.SP.GetPlayerLevel();
                // A rise is announced only after the first read. The sound's pitch rises 0.005 per
                // level, so level 20 plays at 1.1.
                if (playerLevel > prevPlayerLevel && prevPlayerLevel != -1)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_UP", "Game") + " " + (playerLevel), new Color(1f, 0.9f, 0f), 5f);
                    AudioManager.SP.PlaySound("lvl-up", Camera.main.transform, false, 1, true, 1.0f + playerLevel * 0.005f);
                    // The new level is published as the "plevel" custom player property, but only
                    // while in a room and connected.
                    if (PhotonNetwork.room != null)
                    {
                        Hashtable playerProperties = new Hashtable();
                        playerProperties["plevel"] = PlayerManager.SP.GetPlayerLevel();
                        if (PhotonNetwork.connected)
                        {
                            PhotonNetwork.SetPlayerCustomProperties(playerProperties);
                        }
                    }

                    // Unlock and purchase checks run only on a level rise, not every frame.
                    PlayerManager.SP.CheckIfWeUnlockedNewCars();
                    PlayerManager.SP.CheckIfWeCanBuyNewCars();
                }
                prevPlayerLevel = playerLevel;

                // Car progress
                int carLevel = (int)(GameUtils.GetCarLevel() * 10);
                if (carLevel > prevCarLevel && prevCarLevel != -1)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_UP_CAR", "Game") + " " + (carLevel), new Color(1f, 0.9f, 0f), 5f);
                    // A car level of exactly 1 counts as maxed and plays its own sound instead of
                    // the pitched level-up.
                    if (GameUtils.GetCarLevel() == 1)
                    {
                        EventGUI.SP.ShowFeedback(Language.Get("CAR_MAXED", "Game"), Color.white, 5f);
                        AudioManager.SP.PlaySound("lvl-max");
                    }
                    else
                    {
                        AudioManager.SP.PlaySound("lvl-up", Camera.main.transform, false, 1, true, 1.0f + carLevel * 0.005f);
                    }
                }
                prevCarLevel = carLevel;

                // Level texts
                playerLevelText.text = Language.Get("PLAYER_LEVEL", "Game") + ": " + PlayerManager.SP.GetPlayerLevel();
                carProgressText.text = Language.Get("CAR_PROGRESS", "Game") + ": " + carLevel;

                if (GameManager.SP.GetPlayer())
                {
                    // The bar shows progress within the current car level, e.g. 0.37 * 10 % 1
                    // gives 0.7. At level 10 the remainder is 0, so it is forced to full.
                    float carProgressValue = (GameUtils.GetCarLevel() * 10f % 1f);

                    if (carLevel == 10)
                    {
                        carProgressValue = 1f;
                    }

                    carProgressBar.sliderValue = carProgressValue;
                }
                // The player bar shows the fractional part of the float level, e.g. 7.4 minus 7
                // gives 0.4.
                playerLevelProgressBar.sliderValue = PlayerManager.SP.GetPlayerLevelFloat() - PlayerManager.SP.GetPlayerLevel();
            }
            else
            {
                // Battle Level
                int tankBattleLevel = PlayerManager.SP.GetPlayerBattleLevel();
                // Same rise detection as the player level, published as the "blevel" property.
                if (tankBattleLevel > prevBattleLevel && prevBattleLevel != -1)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_LEVEL_UP", "TankBattle") + " " + (tankBattleLevel), new Color(1f, 0.9f, 0f), 5f);
                    AudioManager.SP.PlaySound("lvl-up", Camera.main.transform, false, 1, true, 1.0f + tankBattleLevel * 0.005f);
                    if (PhotonNetwork.room != null)
                    {
                        Hashtable playerProperties = new Hashtable();
                        playerProperties["blevel"] = tankBattleLevel;
                        if (PhotonNetwork.connected)
                        {
                            PhotonNetwork.SetPlayerCustomProperties(playerProperties);
                        }
                    }
                }
                prevBattleLevel = tankBattleLevel;

                // In tank mode both bars are reset to zero each frame and filled only while an
                // enabled tank battle event is current.
                playerLevelText.text = Language.Get("TANKBATTLE_WINPROGRESS_NO1", "TankBattle");
                playerLevelProgressBar.sliderValue = 0f;

                carProgressText.text = Language.Get("TANKBATTLE_WINPROGRESS", "TankBattle");
                carProgressBar.sliderValue = 0f;
                // An exact type match is required, so a subclass of Event_TankBattle does not pass
                // this check.
                if (EventManager.SP.currentEvent && EventManager.SP.currentEvent.GetType() == typeof(Event_TankBattle) && EventManager.SP.currentEvent.enabled)
                {
                    Event_TankBattle tankEvent = (Event_TankBattle)EventManager.SP.currentEvent;

                    float target = tankEvent.scoreToWin;
                    float playerScore = tankEvent.currentScore;

                    float opponentScore = 0;
                    // The top ranked player's "score" property fills the upper bar and stays 0 if
                    // the property is missing. Both bars are score over scoreToWin, e.g. 30 of 50
                    // gives 0.6.
                    if (EventManager.SP.rankedPlayers[0].customProperties["score"] != null)
                    {
                        opponentScore = (float)EventManager.SP.rankedPlayers[0].customProperties["score"];
                    }

                    playerLevelProgressBar.sliderValue = opponentScore / target;
                    carProgressBar.sliderValue = playerScore / target;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Turns off the mobile controls and hides their panel, then moves the multiplier and nitro
    /// widgets to their non-touch positions.
    /// </summary>
    public void DisableMobileButtons()
    {
        if (MobileGUI.SP != null)
        {
            MobileGUI.SP.OnDisable();
        }

        mobileButtons.gameObject.SetActive(false);
        multiplierObject.transform.localPosition = new Vector3(multiplierObject.transform.localPosition.x, 175.3572f, multiplierObject.transform.localPosition.z);
        nitroObject.transform.localPosition = new Vector3(-85, 54, nitroObject.transform.localPosition.z);
    }

    public void SetIntroText(string text_key)
    {
        IntroText.text = Language.Get(text_key, "Game");
    }

    /// <summary>
    /// Coroutine: waits 2 seconds, then tweens the fade panel's alpha to 0 over 3 seconds and
    /// passes it to GUIUtils.Deactivate with 2.1. Then it starts the tank tutorial if that is not
    /// done, or in normal mode ends a running tutorial.
    /// </summary>
    public IEnumerator FadeToGame() 
    {
        yield return new WaitForSeconds(2.0f);
        TweenAlpha.Begin(FadePanel.gameObject, 3.0f, 0f).method = UITweener.Method.EaseInOut;
        GUIUtils.SP.Deactivate(this.FadePanel.gameObject, 2.1f);
        if (GameUtils.IsInTankMode())
        {
            if (!Tutorial.DoneTankTutorial())
            {
                TutorialGUI.SP.InvokeTankTutorial();
            }
        }
        else if (Tutorial.DoingTutorial())
        {
            TutorialGUI.SP.InvokeEnd();
        }
    }

    public void StartFadeOut()
    {
        this.fadeOut.gameObject.SetActive(true);
    }

    // SET METHODS
    public void SetBoostBar(float amount)
    {
        // The fire alpha eases 30% per call toward 1 while the amount is falling, and toward 0
        // otherwise. For example, falling from alpha 0 gives 0.3, then 0.51.
        if (amount < prevNitro)
        {
            this.nitroFire.alpha -= (this.nitroFire.alpha - 1.0f) * 0.3f;
        }
        else
        {
            this.nitroFire.alpha -= (this.nitroFire.alpha) * 0.3f;
        }

        // MAKE BAR REACT TO BEING ZERO!
        this.nitroBar.fillAmount = amount + 0.01f;

        // Places the fire at the fill's top edge: the bar's y plus (fill - 0.5) times the bar's y
        // scale, plus a fixed 100 offset.
        Vector3 pos = nitroBar.transform.localPosition;
        Vector3 scale = nitroBar.transform.localScale;
        float val = pos.y + (nitroBar.fillAmount - 0.5f) * scale.y + 100;

        Vector3 firePos = nitroFire.transform.localPosition;
        firePos.y = val;
        nitroFire.transform.localPosition = firePos;

        // Stored so the next call can tell whether the amount dropped.
        prevNitro = amount;
    }

    /// <summary>
    /// Reuses the multiplier bar as a fire cooldown gauge. A negative value means ready and shows a
    /// full bar with the bullet icon; otherwise the fill is 1 - value, e.g. 0.25 gives 0.75.
    /// rapidFire shows or hides the multiplier background and X sprites.
    /// </summary>
    public void SetFirecooldown(float value, bool rapidFire)
    {
        this.multiplierBar.enabled = true;
        float val = 1f - value;

        if (value < 0)
        {
            this.multiplierBar.fillAmount = 1f;
            this.bulletIcon.enabled = true;
        }
        else
        {
            this.multiplierBar.fillAmount = val;
            this.bulletIcon.enabled = false;
        }

        if (rapidFire)
        {
            this.multiplierBackground.enabled = true;
            this.multiplierX.enabled = true;
        }
        else
        {
            this.multiplierBackground.enabled = false;
            this.multiplierX.enabled = false;
        }
    }

    /// <summary>
    /// Returns at once in tank mode, where SetFirecooldown drives the same widgets.
    /// </summary>
    public void SetMultiplier(float multiplier)
    {
        if (GameUtils.IsInTankMode())
        {
            return;
        }

        // Below 2, the widgets fade out only while the background is fully opaque, so a fade
        // already under way is not restarted on later calls.
        if (multiplier < 2f)
        {
            if (multiplierBackground.alpha == 1f)
            {
                multiplierBar.fillAmount = 0;
                GUIUtils.AlphaTween(this.multiplierBar, 0f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(this.multiplierX, 0f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(this.multiplierBackground, 0f, 0.5f, UITweener.Method.EaseOut);
                for (int i = 0; i < this.multiplierTexts.Length; ++i)
                {
                    GUIUtils.AlphaTween(this.multiplierTexts[i], 0f, 0.5f, UITweener.Method.EaseOut);
                }
            }
        }
        else
        {
            // The fade-in starts only while the background sprite is disabled; the enable calls
            // below stop it from repeating on the next call.
            if (!this.multiplierBackground.enabled)
            {
                GUIUtils.AlphaTween(this.multiplierBar, 1f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(this.multiplierX, 1f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(this.multiplierBackground, 1f, 0.5f, UITweener.Method.EaseOut);
                for (int i = 0; i < this.multiplierTexts.Length; ++i)
                {
                    GUIUtils.AlphaTween(this.multiplierTexts[i], 1f, 0.5f, UITweener.Method.EaseOut);
                }
            }
            this.multiplierX.enabled = true;
            this.multiplierBackground.enabled = true;
            this.multiplierBar.enabled = true;
            // The integer part picks which digit sprite shows: text index i stands for multiplier
            // i+1, so 3.6 enables only multiplierTexts[2]. Values below 1 match none.
            int rounded = (int)multiplier;
            for (int i = 0; i < this.multiplierTexts.Length; ++i)
            {
                this.multiplierTexts[i].enabled = false;
                if (i + 1 == rounded)
                {
                    this.multiplierTexts[i].enabled = true;
                }
            }

            // The bar eases 25% toward the fractional part each call, e.g. from 0.2 toward 0.6 it
            // becomes 0.3. At multiplier 5 it eases toward full instead.
            float residue = multiplier - rounded;
            if (rounded != 5)
            {
                this.multiplierBar.fillAmount -= (this.multiplierBar.fillAmount - residue) * 0.25f;
            }
            else
            {
                this.multiplierBar.fillAmount -= (this.multiplierBar.fillAmount - 1f) * 0.25f;
            }
        }
    }

    /// <summary>
    /// Zero scores show as empty labels rather than "0"; other scores use thousands grouping.
    /// </summary>
    public void UpdateStuntText(int comboScore, int sequenceScore, string firstLine, string otherLines)
    {
        stuntComboScore.text = comboScore == 0 ? string.Empty : comboScore.ToString("N0");
        stuntSequenceScore.text = sequenceScore == 0 ? string.Empty : sequenceScore.ToString("N0");
        stuntText.text = firstLine;
        stuntTextSmall.text = otherLines;
    }

    /// <summary>
    /// Resets and replays the stunt label's TweenScale, so every call restarts the pop from its
    /// start.
    /// </summary>
    public void PopStuntText()
    {
        stuntText.GetComponent<TweenScale>().Reset();
        stuntText.GetComponent<TweenScale>().Play(true);
    }

   
    /// <summary>
    /// Swaps the HUD and mobile buttons for the menu, fills the completion panel, and shows the
    /// cursor on non-mobile platforms.
    /// </summary>
    public void OpenMenu()
    {
        showingMenu = true;
        ingamePanel.gameObject.SetActive(false);
        MobileGUI.SP.OnDisable();
        mobileButtons.gameObject.SetActive(false);
        menuBG.gameObject.SetActive(true);
        menu.gameObject.SetActive(true);

        SetLevelProgress();

        if (!GameUtils.IsMobile())
        {
            Screen.showCursor = true;
        }

        // In tank mode the garage button is hidden, and the options and quit keys are linked to
        // each other so navigation passes straight between them.
        if (GameUtils.IsInTankMode())
        {
            garageButton_Menu.gameObject.SetActive(false);
            optionsKeys.selectOnDown = quitKeys;
            quitKeys.selectOnUp = optionsKeys;
        }

        // The first matching case wins: online shows the ping, then blocked, then not allowed
        // (empty in tank battle builds), otherwise disconnected.
        if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
        {
            menuPingText.text = Language.Get("MENU_CONNECT_CON", "Game") + " " + PhotonNetwork.GetPing();
        }
        else if (PlatformQualitySettings.connectBlocked)
        {
            menuPingText.text = Language.Get("MENU_CONNECT_BLOCK", "Game");
        }
        else if (!PlatformQualitySettings.mayConnect)
        {
            if (GameUtils.buildSettings.tankBattle)
            {
                menuPingText.text = string.Empty;
            }
            else
            {
                menuPingText.text = Language.Get("MENU_CONNECT_NOT", "Game");
            }
        }
        else
        {
            menuPingText.text = Language.Get("MENU_CONNECT_DISC", "Game");
        }

        // With a joystick, the resume button is preselected so navigation has a starting point.
        if (GameUtils.HasJoystick())
        {
            UICamera.selectedObject = resumeButton;
        }
    }

    /// <summary>
    /// On desktop, the cursor and showingMenu stay on if the shady dealer popup is still active, so
    /// closing the menu leaves the popup usable.
    /// </summary>
    public void CloseMenu()
    {
        menuBG.gameObject.SetActive(false);
        menu.gameObject.SetActive(false);
        ingamePanel.gameObject.SetActive(true);
        if (GameUtils.IsMobile())
        {
            mobileButtons.gameObject.SetActive(true);
            showingMenu = false;
        }
        else
        {
            DisableMobileButtons();
            Screen.showCursor = shadyDealerPanel.gameObject.activeInHierarchy; 
            showingMenu = Screen.showCursor;
        }
    }

    /// <summary>
    /// Returns to the menu and saves player info, then pushes the stored player name to Photon only
    /// when it differs.
    /// </summary>
    public void CloseOptions()
    {
        menu.gameObject.SetActive(true);
        options.gameObject.SetActive(false);

        PlayerManager.SP.SaveInfo();
        if (PhotonNetwork.playerName != PlayerManager.SP.playerName)
        {
            PhotonNetwork.playerName = PlayerManager.SP.playerName;
        }

        if (GameUtils.HasJoystick())
        {
            UICamera.selectedObject = resumeButton;
        }
    }

    /// <summary>
    /// Each call spawns a new "+amount" label under the container at its origin, scaled by 50.
    /// </summary>
    public void AddCashFeedback(int amount)
    {
        Transform t = (Transform)Instantiate(cashAddedPrefab);
        t.parent = cashAddedContainer;
        t.transform.localPosition = Vector3.zero;
        t.transform.localRotation = Quaternion.identity;
        t.transform.localScale = Vector3.one * 50f;

        t.GetComponent<UILabel>().text = "+" + amount.ToString("N0");
    }

    public void ShowNextLevelButton()
    {
        Screen.showCursor = true;
        nextLevelButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing in tank mode. The shown count is the largest one ever passed, so 3 then 1 still
    /// shows 3.
    /// </summary>
    public void ShowGarageButton(int numNewCars)
    {
        if (GameUtils.IsInTankMode())
        {
            return;
        }
        Screen.showCursor = true;
        garageButton.gameObject.SetActive(true);
        garageNewCarsToUnlock = numNewCars > garageNewCarsToUnlock ? numNewCars : garageNewCarsToUnlock;
        garageNewCarsText.text = garageNewCarsToUnlock.ToString();
    }

    /// <summary>
    /// Swaps the HUD for the popup or back again. On desktop, showingMenu follows the cursor; on
    /// mobile, the cursor stays hidden and showingMenu follows active.
    /// </summary>
    public void SetShadyDealerPopup(bool active)
    {
        Debug.Log("OPEN POPUP");
        shadyDealerPanel.gameObject.SetActive(active);
        ingamePanel.gameObject.SetActive(!active);

        if (GameUtils.IsMobile())
        {
            mobileButtons.gameObject.SetActive(!active);
        }

        if (!active) 
        {
            MobileGUI.SP.OnDisable();
        }

        if (!GameUtils.IsMobile())
        {
            Screen.showCursor = active;
            showingMenu = Screen.showCursor;
        }
        else
        {
            showingMenu = active;
            Screen.showCursor = false;
        }
    }

    void ShadyNoPressed()
    {
        SetShadyDealerPopup(false);
    }

    /// <summary>
    /// Closes the popup first. Then it either starts the race directly when shouldWinShadyDealer is
    /// set, or opens a yes/no popup whose answer goes to ShadyButtonClicked.
    /// </summary>
    void ShadyYesPressed()
    {
        SetShadyDealerPopup(false);
        if (ShadyDealerStart.shouldWinShadyDealer)
        {
            ShadyDealerStart.SP.StartRace();
        }
        else
        {
            GUIUtils.SP.ShowPopupYesNo(Language.Get("SHADY_EVENT_TEXT", "Game"), Language.Get("SHADY_IAP", "Game"), Language.Get("SHADY_YES", "Game"), Language.Get("SHADY_NO", "Game"), ShadyDealerStart.SP.ShadyButtonClicked);
        }
    }
}
