using UnityEngine;

/// <summary>
/// Stunt: the stunt points the local player scores during the event (VehicleStunting's realtime
/// score, counted from the start of the event). Most points when the time is up wins.
/// </summary>
public class Event_Stunt : BaseEvent
{
    private VehicleStunting playerStunting;
    private int startScore;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_STUNT", "Game"));

        timeLeft = 120;
        playerStunting = GameManager.SP.GetPlayer().GetComponent<VehicleStunting>();
        startScore = playerStunting.GetRealtimeScore();
        SetupSingleplayer(5000, 1000, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));
    }

    public override void EventUpdate()
    {
        UpdateScore();

        if (IsSingleplayer())
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_STUNT_SP1", "Game") + " " + singlePlayerGoal.ToString("N0") +
                                     "  " + Language.Get("EVENTINFO_STUNT_SP2", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ",
                                     (int)timeLeft);
        }
        else
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_STUNT", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);
        }
    }

    /// <summary>
    /// The realtime score includes the sequence still running, at its current multiplier.
    /// </summary>
    void UpdateScore()
    {
        if (playerStunting != null)
        {
            currentScore = Mathf.Max(0, playerStunting.GetRealtimeScore() - startScore);
        }
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        if (!enabled)
        {
            return;
        }
        enabled = false;

        UpdateScore();
        EndWithFinalScore();
    }

    /// <summary>
    /// Each full 5000 points earns 1000.
    /// </summary>
    public override int GetPlayerReward()
    {
        return (int)currentScore / 5000 * 1000;
    }
}
