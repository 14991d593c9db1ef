using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Find the gap: one named gap of the level is the target (coloured LevelManager.gapAsTargetColor,
/// with the arrow pointing at it). Driving into it scores a point and picks the next target.
/// Most gaps found when the time is up wins.
/// </summary>
public class Event_FindTheGap : BaseEvent
{
    private List<GapTrigger> gaps = new List<GapTrigger>();
    private GapTrigger targetGap;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_GAPS", "Game"));

        timeLeft = 180;
        SetupSingleplayer(3, 1, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));

        // Unnamed triggers are only starting points of other gaps.
        foreach (GapTrigger gap in FindObjectsOfType(typeof(GapTrigger)))
        {
            if (gap.gapName != "")
                gaps.Add(gap);
        }
        NewTarget();
    }

    void NewTarget()
    {
        GapTrigger previous = targetGap;
        ClearTarget();

        if (gaps.Count == 0)
            return;

        targetGap = gaps[Random.Range(0, gaps.Count)];
        if (targetGap == previous && gaps.Count > 1)
        {
            targetGap = gaps[(gaps.IndexOf(targetGap) + Random.Range(1, gaps.Count)) % gaps.Count];
        }
        targetGap.SetGapColor(LevelManager.SP.gapAsTargetColor);
    }

    void ClearTarget()
    {
        if (targetGap != null && LevelManager.SP != null)
        {
            targetGap.SetGapColor(LevelManager.SP.IsGapHit(targetGap) ? LevelManager.SP.gapDoneColor : LevelManager.SP.gapTodoColor);
        }
        targetGap = null;
    }

    public override void EventUpdate()
    {
        if (IsSingleplayer())
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_GAP_SP1", "Game") + " " + singlePlayerGoal +
                                     "  " + Language.Get("EVENTINFO_GAP_SP2", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ",
                                     (int)timeLeft);
        }
        else
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_GAP", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);
        }
    }

    /// <summary>
    /// Called when the local player enters a gap trigger; only the target counts.
    /// </summary>
    public void GapHit(GapTrigger gap)
    {
        if (!enabled || gap != targetGap)
        {
            return;
        }

        currentScore++;
        EventGUI.SP.ShowFeedback(Language.Get("EVENT_GAPFOUND", "Game") + " " + gap.gapName, new Color(0.5f, 1, 0), 2);
        NewTarget();
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        if (!enabled)
        {
            return;
        }
        enabled = false;

        ClearTarget();
        EndWithFinalScore();
    }

    void OnDestroy()
    {
        ClearTarget();
    }

    public override Vector3 GetIndicatorTarget()
    {
        if (!enabled || targetGap == null)
        {
            return Vector3.zero;
        }
        return targetGap.transform.position;
    }

    public override int GetPlayerReward()
    {
        return (int)currentScore * 500;
    }
}
