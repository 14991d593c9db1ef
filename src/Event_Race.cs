using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Race: one lap of the selected track (EventManager.selectedRaceTrack; negative is driven
/// backwards), through every checkpoint in order and back through the first one. The score is the
/// number of checkpoints passed; a finisher also gets the seconds left, so whoever finished first
/// ranks first. The race ends when the time is up or every racer has finished.
/// </summary>
public class Event_Race : BaseEvent
{
    private float raceTimeLimit = 180;

    private RaceCheckpoint firstCheckpoint;
    private RaceCheckpoint targetCheckpoint;
    private bool reverse;
    private int numCheckpoints;
    private int checkpointsPassed;
    private bool finished;
    private float raceTime;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_RACE", "Game"));

        timeLeft = raceTimeLimit;
        // The goal is a lap time in seconds: lower is better.
        SetupSingleplayer(120, -5, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));

        reverse = EventManager.SP.selectedRaceTrack < 0;
        firstCheckpoint = EventManager.SP.GetRaceFirstCheckpoint();

        RaceCheckpoint checkpoint = firstCheckpoint;
        do
        {
            numCheckpoints++;
            checkpoint = NextCheckpoint(checkpoint);
        } while (checkpoint != null && checkpoint != firstCheckpoint && numCheckpoints < 1000);

        firstCheckpoint.SetAllColors(0);
        targetCheckpoint = NextCheckpoint(firstCheckpoint);
        targetCheckpoint.SetColor(1);
    }

    RaceCheckpoint NextCheckpoint(RaceCheckpoint checkpoint)
    {
        return reverse ? checkpoint.prevCheckpoint : checkpoint.nextCheckpoint;
    }

    public override void EventUpdate()
    {
        string timeLeftText = "  " + Language.Get("TIME_LEFT", "Game") + ": ";
        if (finished)
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_RACE_FINISHED", "Game") + " " + GameUtils.MinSecFormat(Mathf.CeilToInt(raceTime)) + timeLeftText, (int)timeLeft);

            if (AllRacersFinished())
            {
                EventEnd(null);
            }
        }
        else if (IsSingleplayer())
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_RACE_SP1", "Game") + " " + GameUtils.MinSecFormat(singlePlayerGoal) + " " +
                                     checkpointsPassed + "/" + numCheckpoints + timeLeftText, (int)timeLeft);
        }
        else
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_RACE", "Game") + " " + checkpointsPassed + "/" + numCheckpoints + timeLeftText, (int)timeLeft);
        }
    }

    /// <summary>
    /// Only the checkpoint we are heading for counts; the first one again ends the lap.
    /// </summary>
    public void CheckpointEnter(RaceCheckpoint checkpoint)
    {
        if (!enabled || finished || checkpoint != targetCheckpoint)
        {
            return;
        }

        checkpointsPassed++;
        currentScore = checkpointsPassed;

        if (checkpoint == firstCheckpoint)
        {
            Finish();
            return;
        }

        checkpoint.SetColor(-1);
        targetCheckpoint = NextCheckpoint(checkpoint);
        targetCheckpoint.SetColor(1);
    }

    void Finish()
    {
        finished = true;
        raceTime = raceTimeLimit - timeLeft;
        currentScore = numCheckpoints + timeLeft;
        SendScore();

        firstCheckpoint.SetAllColors(-1);
        EventManager.SP.StopEventMusic();
        EventGUI.SP.ShowSpecialMessage(Language.Get("EVENT_RACE_FINISHED", "Game"), GameUtils.MinSecFormat(Mathf.CeilToInt(raceTime)), 3);
    }

    /// <summary>
    /// Everyone still in the event has a finisher's score.
    /// </summary>
    bool AllRacersFinished()
    {
        foreach (PhotonPlayer pl in PhotonNetwork.playerList)
        {
            if (pl.customProperties["inEvent"] == null)
                continue;
            if (pl.customProperties["score"] == null || (float)pl.customProperties["score"] < numCheckpoints)
                return false;
        }
        return true;
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        if (!enabled)
        {
            return;
        }
        enabled = false;

        // Not finishing loses the singleplayer goal.
        CheckSPWin(finished ? Mathf.CeilToInt(raceTime) : int.MaxValue);
        SendScore();

        if (firstCheckpoint != null)
        {
            firstCheckpoint.SetAllColors(-1);
        }

        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
        if (finished)
            EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINALSCORE", "Game") + ": " + GameUtils.MinSecFormat(Mathf.CeilToInt(raceTime)));
        else
            EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_RACE_NOTFINISHED", "Game"));

        if (EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()))
        {
            AudioManager.SP.PlaySound("eventwon");
        }
        else
        {
            AudioManager.SP.PlaySound("event-done");
        }
    }

    //The last change may be under SyncScore's quarter second, and Update stops with the event
    void SendScore()
    {
        Hashtable propertiesToSet = new Hashtable();
        propertiesToSet["score"] = currentScore;
        PhotonNetwork.SetPlayerCustomProperties(propertiesToSet);
    }

    public override Vector3 GetIndicatorTarget()
    {
        if (finished || !enabled || targetCheckpoint == null)
        {
            return Vector3.zero;
        }
        return targetCheckpoint.transform.position;
    }

    /// <summary>
    /// Racers show their checkpoints, finishers their lap time (read back from the seconds left).
    /// </summary>
    public override string FormatScore(float score)
    {
        if (numCheckpoints > 0 && score >= numCheckpoints)
        {
            return GameUtils.MinSecFormat(Mathf.CeilToInt(raceTimeLimit - (score - numCheckpoints)));
        }
        return score.ToString("N0") + "/" + numCheckpoints;
    }

    public override int GetPlayerReward()
    {
        return finished ? 1000 : 0;
    }
}
