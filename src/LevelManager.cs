/*
 * Tracks per-level progress (gaps hit, events won, total score, the shady dealer flag and play
 * statistics), keeps it in PlayerPrefs, and turns it into a 0-to-1 progress value that decides
 * which levels can be played. Awake sets the static SP, fills every array with LoadStuff, then
 * runs the scene-load handler, which maps the loaded scene index to currentLevel or sets -1
 * outside regular levels. Gameplay calls such as HitGap, AddScore, CompleteShadyDealer and
 * AddEventWon update the entry for currentLevel and then call CheckLevelProgress, which reports to
 * Achievements and shows on-screen feedback. Gap counts are written to PlayerPrefs as soon as they
 * change; everything else is written only when SaveStuff runs.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds static data about the progress player has made in individual levels.
/// </summary>
public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Sizes every per-level array. An index equal to numLevels is treated as the extra tank or
    /// hard mode level by GetLevelProgress and CanPlayLevel.
    /// </summary>
    public const int numLevels = 4;
    public const int numTankLevels = 5;

    /// <summary>
    /// Static instance set in Awake; CheckGaps and other callers reach this component through it,
    /// and the most recent Awake replaces it.
    /// </summary>
    public static LevelManager SP;

    /// <summary>
    /// Inspector-set gap count for each level, used as the progress denominator and summed for the
    /// all-gaps achievement, so it needs numLevels entries.
    /// </summary>
    public int[] totalGapsPerLevel;

    /// <summary>
    /// NonSerialized keeps these arrays out of Unity serialization, so their contents come only
    /// from LoadStuff and PlayerPrefs.
    /// </summary>
    [NonSerialized]
    public int[] gapsHitPerLevel;
    [NonSerialized]
    public bool[] shadyDealerCompleted;
    [NonSerialized]
    public int[] eventsWon;
    [NonSerialized]
    public int[] totalScore;
    [NonSerialized]
    public int[] statsStartedLevel, statsRacersMet, statsEventsDone, statsCashEarned, statsHighestCombo, statsCrates;
    [NonSerialized]
    public float[] statsDistanceDriven;
    
    [NonSerialized]
    public int currentLevel = -1;

    public Color gapTodoColor = Color.green;
    public Color gapDoneColor = Color.white;
    public Color gapAsTargetColor = Color.blue;

    /// <summary>
    /// The progress value last announced. CheckLevelProgress shows a percentage message only when a
    /// new 10% step is passed beyond it, and a level load reseeds it.
    /// </summary>
    float prevProgress;

    void Awake()
    {
        SP = this;
        LoadStuff();
        // Runs the scene-load handling for the scene that is already loaded, so currentLevel is
        // set from the start.
        OnLevelWasLoaded(Application.loadedLevel);
    }

    /// <summary>
    /// Frame of the last handled load; a second call in the same frame unloads assets and then
    /// returns early.
    /// </summary>
    private int lastFrame = -1;
    
    /// <summary>
    /// Counts the scene's GapTrigger objects whose saved flag is set. When that count exceeds the
    /// stored count, the stored count is raised and the achievement and progress checks run again.
    /// The count is never lowered: stored 3 with 5 flagged gives 5, but stored 5 with 3 flagged
    /// stays 5.
    /// </summary>
    void CheckGaps()
    {
        if (currentLevel < 0)
            return;

        int result = 0;
        var gaps = FindObjectsOfType<GapTrigger>();
        foreach (var gap in gaps)
        {
            if (SP.IsGapHit(gap))
                result++;
        }

        if (result > gapsHitPerLevel[currentLevel])
        {
            Debug.LogError("CORRECTED GAP COUNT");
            gapsHitPerLevel[currentLevel] = result;
            PlayerPrefs.SetInt("gapsHitInLevel" + currentLevel, gapsHitPerLevel[currentLevel]);

            //also correct achievements/progress
            Achievements.SP.CheckAchievement(Achievement.FIND_ALL_GAPS, GetNumGapsHit() == GetTotalNumGaps());
            CheckLevelProgress();
        }
    }
    
    void OnLevelWasLoaded(int lvl)
    {
        // Runs before the frame guard, so it also happens on a repeated call.
        Resources.UnloadUnusedAssets();//FIXING MEMORY LEAK

        if (lastFrame == Time.frameCount)
        {
            return;
        }

        lastFrame = Time.frameCount;
        
        if (GameUtils.IsInTankMode())
        {
            currentLevel = -1;
        }
        else if (Application.loadedLevel >= 3)
        {
            // Scenes 0 to 2 are not tracked levels; scene 3 maps to level 0 and scene 6 to level
            // 3.
            currentLevel = Application.loadedLevel - 3;

            // CheckLevelProgress reads this flag for the next level to decide whether to announce
            // it as unlocked.
            PlayerPrefs.SetInt("PlayedLevel" + currentLevel, 1);
            
            var gaps = (GapTrigger[])FindObjectsOfType(typeof(GapTrigger));
            // A mismatch is only logged; progress still divides by the inspector total.
            if (totalGapsPerLevel[currentLevel] != gaps.Length)
            {
                Debug.LogError("Total number of gaps in LevelManager is not the same as the actual amount of gaps in the level! (is " + totalGapsPerLevel[currentLevel] + " and should be " + gaps.Length + ") App.loadedLevel=" + Application.loadedLevel);
            }

            AddStatStartedLevel();
            // Seeding with the current value stops the progress steps already reached from being
            // announced again on entry.
            prevProgress = GetLevelProgress();
            CheckLevelProgress();
        }
        else
        {
            currentLevel = -1;
        }

        // for some reason it checks all the gaps hit during one gui frame 
        // and since OnLevelWasLoaded is called just before the DrawGUI the 
        // count would be all wrong, so delay it a bit
        Invoke("CheckGaps", 0.5f);
    }

    /// <summary>
    /// Allocates new arrays and reads each value from PlayerPrefs, defaulting to 0 (false for the
    /// dealer flag). Calling it again discards in-memory changes that SaveStuff has not written.
    /// </summary>
    public void LoadStuff()
    {
        gapsHitPerLevel = new int[numLevels];
        shadyDealerCompleted = new bool[numLevels];
        eventsWon = new int[numLevels];
        totalScore = new int[numLevels];

        statsStartedLevel = new int[numLevels];
        statsRacersMet = new int[numLevels];
        statsDistanceDriven = new float[numLevels];
        statsEventsDone = new int[numLevels];
        statsCashEarned = new int[numLevels];
        statsHighestCombo = new int[numLevels];
        statsCrates = new int[numLevels];
        
        for (int i = 0; i < numLevels; i++)
        {
            gapsHitPerLevel[i] = PlayerPrefs.GetInt("gapsHitInLevel" + i, 0);
            shadyDealerCompleted[i] = PlayerPrefs.GetInt("shadyDealerDoneInLevel" + i, 0) == 1;
            eventsWon[i] = PlayerPrefs.GetInt("eventsWonInLevel" + i, 0);
            totalScore[i] = PlayerPrefs.GetInt("totalScoreInLevel" + i, 0);

            statsStartedLevel[i] = PlayerPrefs.GetInt("statsStartedLevel" + i, 0);
            statsRacersMet[i] = PlayerPrefs.GetInt("statsRacersMet" + i, 0);
            statsDistanceDriven[i] = PlayerPrefs.GetFloat("statsDistanceDriven" + i, 0);
            statsEventsDone[i] = PlayerPrefs.GetInt("statsEventsDone" + i, 0);
            statsCashEarned[i] = PlayerPrefs.GetInt("statsCashEarned" + i, 0);
            statsHighestCombo[i] = PlayerPrefs.GetInt("statsHighestCombo" + i, 0);
            statsCrates[i] = PlayerPrefs.GetInt("statsCrates" + i, 0);
        }
    }
 
    /// <summary>
    /// Writes the arrays back under the same keys LoadStuff reads. Until it runs, changes to these
    /// values exist only in memory.
    /// </summary>
    public void SaveStuff()
    {
        for (int i = 0; i < numLevels; i++)
        {
            PlayerPrefs.SetInt("shadyDealerDoneInLevel" + i, shadyDealerCompleted[i] ? 1 : 0);
            PlayerPrefs.SetInt("eventsWonInLevel" + i, eventsWon[i]);
            PlayerPrefs.SetInt("totalScoreInLevel" + i, totalScore[i]);

            PlayerPrefs.SetInt("statsStartedLevel" + i, statsStartedLevel[i]);
            PlayerPrefs.SetInt("statsRacersMet" + i, statsRacersMet[i]);
            PlayerPrefs.SetFloat("statsDistanceDriven" + i, statsDistanceDriven[i]);
            PlayerPrefs.SetInt("statsEventsDone" + i, statsEventsDone[i]);
            PlayerPrefs.SetInt("statsCashEarned" + i, statsCashEarned[i]);
            PlayerPrefs.SetInt("statsHighestCombo" + i, statsHighestCombo[i]);
            PlayerPrefs.SetInt("statsCrates" + i, statsCrates[i]);
        }

        //don't save gaps, do that immidiately
    }

    //should be called after gaps are loaded
    public void HitGap(GapTrigger trigger)
    {
        // The saved flag keyed by the trigger's gapName prevents double counting, so a gap counts
        // once across sessions, and triggers sharing a gapName count once. currentLevel must be a
        // valid index here; -1 would index outside the array.
        if (!IsGapHit(trigger))
        {
            PlayerPrefs.SetInt(trigger.gapName, 1);
            gapsHitPerLevel[currentLevel]++;
            PlayerPrefs.SetInt("gapsHitInLevel" + currentLevel, gapsHitPerLevel[currentLevel]);

            trigger.SetGapColor(Color.white);

            Achievements.SP.CheckAchievement(Achievement.FIND_ALL_GAPS, GetNumGapsHit() == GetTotalNumGaps());
            CheckLevelProgress();
        }
    }

    /// <summary>
    /// A null trigger is logged and counts as not hit.
    /// </summary>
    public bool IsGapHit(GapTrigger trigger)
    {
        if (trigger == null)
        {
            Debug.LogError(Application.loadedLevelName + " has a null GapTrigger");
            return false;
        }
        return (PlayerPrefs.GetInt(trigger.gapName, 0) == 1);
    }

    /// <summary>
    /// Sums across all levels, so the FIND_ALL_GAPS check compares whole-game totals.
    /// </summary>
    public int GetNumGapsHit()
    {
        int result = 0;
        for (int i = 0; i < numLevels; i++)
            result += gapsHitPerLevel[i];
        return result;
    }

    public int GetTotalNumGaps()
    {
        int result = 0;
        for (int i = 0; i < numLevels; i++)
            result += totalGapsPerLevel[i];
        return result;
    }

    /// <summary>
    /// Each score is also a candidate for statsHighestCombo, and a single score above the stored
    /// best replaces it.
    /// </summary>
    public void AddScore(int score)
    {
         if(currentLevel != -1)
        {
            if (statsHighestCombo[currentLevel] < score)
                statsHighestCombo[currentLevel] = score;

            totalScore[currentLevel] += score;
            CheckLevelProgress();
        }
    }

    public void CompleteShadyDealer()
    {
        if(currentLevel != -1)
        {
            shadyDealerCompleted[currentLevel] = true;
            CheckLevelProgress();
        }
    }

    public void AddEventWon()
    {
        if(currentLevel != -1)
        {
            eventsWon[currentLevel]++;
            CheckLevelProgress();
        }
    }

    /// <summary>
    /// Always reports the current progress to Achievements. Percentage, completion and unlock
    /// messages appear only while GameUtils.AreWeInGame() is true.
    /// </summary>
    public void CheckLevelProgress()
    {
        float currentProgress = GetLevelProgress();

        Achievements.SP.CheckLevelComplete(currentLevel, currentProgress);

        if (GameUtils.AreWeInGame())
        {
            //check for progress messages
            if (currentProgress > prevProgress)
            {
                // Example: prevProgress 0.25 and current 0.42 give prog 4, which beats floor 2, so
                // "40%" shows and prevProgress becomes 0.42. A current value of 0.28 gives 2, so
                // no message appears and prevProgress stays 0.25.
                int prog = Mathf.FloorToInt(currentProgress * 10);
                if (prog > Mathf.FloorToInt(prevProgress * 10))
                {
                    prevProgress = currentProgress;
                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_PROGRESS", "Game") + " " + (prog * 10) +  "%", Color.white, 3f);
                }

                //level completed
                if (currentProgress == 1)
                {
                    // The completion message shows every time, but the analytics event is sent
                    // only while the saved CompletedLevel flag for this level is unset.
                    bool prev = (PlayerPrefs.GetInt("CompletedLevel" + currentLevel, 0) != 0);

                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_COMPLETED", "Game"), Color.white, 4f);

                    if (!prev)
                    {
                        MINEVELAnalyticsLayer.TrackEvent("game.level.finished", "levelnumber", Application.loadedLevel + string.Empty);
                    }
                }
            }
            // show "unlocked new level" feedback only if we're currently playing one without message for next level, but the next level has never been played
            if (currentProgress >= 1)
            {
                // At full progress this runs on every call, so the unlock message repeats until
                // the next level has been played. It is not shown for the last regular level.
                bool nextLevelPlayed = PlayerPrefs.GetInt("PlayedLevel" + (currentLevel + 1), 0) == 1;
                if (!nextLevelPlayed && currentLevel + 1 != numLevels)
                {
                    // Web builds on scene 4 or later return here, before the unlock message and
                    // button.
                    if (GameUtils.IsWeb() && Application.loadedLevel >= 4)
                        return;
                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_UNLOCKED", "Game"), Color.white, 4f);
                    GameGUI.SP.ShowNextLevelButton();
                }
            }
        }
    }

    public float GetLevelProgress()
    {
        return GetLevelProgress(currentLevel);
    }

    /// <summary>
    /// Weights gaps 0.3, events won 0.4 and score 0.3, with each part clamped to 0..1. Example for
    /// level 1: 6 of 12 gaps gives 0.5, 2 of 3 events gives 0.667, and 150000 of 100000 score gives
    /// 1, so the result is 0.15 + 0.267 + 0.3 = 0.717.
    /// </summary>
    public float GetLevelProgress(int level)
    {
        // Tank mode always reports full progress.
        if (level == numLevels)// tank mode
            return 1;
        
        if (level < 0 || level >= numLevels)
        {
            //the player is playing a level whos not listed here
            Debug.LogWarning("I dont know anything about level " + level + " :(");
            return 0;
        }

        //arbitrarily chosen stuff

        float weightGaps = 0.3f;
        float weightEventsWon = 0.4f;
        float weightScore = 0.3f;

        // Mathf.Min caps events and score at their targets, so a surplus in one part cannot make
        // up for another.
        float progGaps = Mathf.Clamp((float)gapsHitPerLevel[level] / totalGapsPerLevel[level], 0, 1);
        float progEventsWon = Mathf.Clamp(Mathf.InverseLerp(0, GetLevelTargetEventsWon(level), Mathf.Min(GetLevelTargetEventsWon(level), eventsWon[level])), 0, 1);
        float progScore = Mathf.Clamp(Mathf.InverseLerp(0, GetLevelTargetScore(level), Mathf.Min(GetLevelTargetScore(level), totalScore[level])), 0, 1);
        float result = weightGaps * progGaps + weightEventsWon * progEventsWon + weightScore * progScore;
        
        return result;
    }

    /// <summary>
    /// On web tank-battle builds only level numLevels is open. On web winter builds only level 3 is
    /// open. Other web builds lock level 2 and up. Elsewhere nothing is locked.
    /// </summary>
    public bool IsLevelLockedForPlatform(int lvl)
    {
        if (GameUtils.IsWeb() && GameUtils.buildSettings.tankBattle)
        {
            return lvl != numLevels;
        }
        
        if (Application.isWebPlayer && GameUtils.buildSettings.winterEdition)
            return (lvl != 3);
        if(Application.isWebPlayer && lvl >= 2)
            return true;
        
        return false;
    }
    
    /// <summary>
    /// Level 0 is always playable, except on web winter builds, where that check comes first and
    /// allows only level 3. Level numLevels needs full progress in level 0. Other levels need full
    /// progress in the previous level and must not be platform-locked.
    /// </summary>
    public bool CanPlayLevel(int lvl)
    {
        if (Application.isWebPlayer && GameUtils.buildSettings.winterEdition)
            return (lvl == 3);
		if(lvl < 1) //you can always play tutorial
            return true;

        if (lvl == numLevels) //hard mode
            return GetLevelProgress(0) >= 1.0f;
        
        if (IsLevelLockedForPlatform(lvl))
            return false;
        return GetLevelProgress(lvl - 1) >= 1.0f;
    }

    /// <summary>
    /// Score needed for full score progress. Levels above 3 get 0, so the default branch is reached
    /// only for negative levels.
    /// </summary>
    public int GetLevelTargetScore(int lvl)
    {
        if(lvl > 3)
            return 0;

        switch(lvl)
        {
            case 0:
                return 50000;
            case 1:
                return 100000;
            case 2:
                return 250000;
            case 3:
                return 500000;
            default:
                Debug.LogError("GetLevelTargetScore unknown lvl: " + lvl);
                return 1000000;
        }
    }

    /// <summary>
    /// Events won needed for full event progress, following the same level rules as
    /// GetLevelTargetScore.
    /// </summary>
    public int GetLevelTargetEventsWon(int lvl)
    {
        if(lvl > 3)
            return 0;

        switch(lvl)
        {
            case 0:
                return 1;
            case 1:
                return 3;
            case 2:
                return 6;
            case 3:
                return 10;
            default:
                Debug.LogError("GetLevelTargetEventsWon unknown lvl: " + lvl);
                return 50;
        }
    }

    /// <summary>
    /// The stat adders ignore calls outside a tracked level, so they cannot index past the arrays.
    /// </summary>
    public void AddStatStartedLevel()
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsStartedLevel[currentLevel]++;
    }
    
    public void AddStatRacerMet()
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsRacersMet[currentLevel]++;
    }
    
    public void AddStatDistanceDriven(float dist)
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsDistanceDriven[currentLevel] += dist;
    }
    
    public void AddStatEventsDone()
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsEventsDone[currentLevel]++;
    }
    
    public void AddStatCashEarned(int cash)
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsCashEarned[currentLevel] += cash;
    }
    
    /// <summary>
    /// Keeps the larger of the stored and new value.
    /// </summary>
    public void AddStatHighestCombo(int score)
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsHighestCombo[currentLevel] = Mathf.Max(statsHighestCombo[currentLevel], score);
    }
    
    public void AddStatCratePickup()
    {
        if(currentLevel != -1 && currentLevel < numLevels)
            statsCrates[currentLevel]++;
    }
}
