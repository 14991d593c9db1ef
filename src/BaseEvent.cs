/*
 * Base for timed, networked game events. Unity's Update and FixedUpdate forward to the virtual
 * EventUpdate and EventFixedUpdate hooks that subclasses override, and Update also counts down
 * timeLeft and calls EventEnd(null) when it runs out. Awake grants player control and then calls
 * EventStart. currentScore is published to the player's Photon custom properties under "score",
 * throttled by SyncScore and sent at once by EndWithFinalScore. A per-event singleplayer goal,
 * kept in PlayerPrefs under the event class name, is read by SetupSingleplayer and moved up or
 * down by CheckSPWin after the event.
 */
using UnityEngine;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class BaseEvent : Photon.MonoBehaviour
{
    /// <summary>
    /// Subclasses change this; SyncScore and EndWithFinalScore publish it.
    /// </summary>
    public float currentScore = 0;
    /// <summary>
    /// Time.time of the last throttled send; SyncScore waits more than 0.25 s after it.
    /// </summary>
    float lastUpdateSent = 0;

    public bool useTimeLimit = true;
    public float timeLeft = 120;

    /// <summary>
    /// Last value sent by SyncScore; it starts at -1, so a first score of 0 or more counts as a
    /// change.
    /// </summary>
    float prevScore = -1f;

	//Info for Singleplayer playing:
	public int singlePlayerGoal = -1;
	int singlePlayerScore = -1;
	/// <summary>
	/// Signed step applied to the stored goal after a win; its sign also decides whether a score
	/// must reach the goal or stay at or under it.
	/// </summary>
	int goalSPincrease = -1;
	public string singlePfailedText = string.Empty;

    /// <summary>
    /// Players the master client has already answered, so CheckSendStartRequest returns true at
    /// most once per player.
    /// </summary>
    List<PhotonPlayer> peopleWeSentStartRequestsTo = new List<PhotonPlayer>();

    #region virtual
    public virtual void EventUpdate()
    {
    }

    public virtual void EventFixedUpdate()
    {
    }

    public virtual void EventStart()
    {
    }

    public virtual void EventEnd(PhotonPlayer winner)
    {
    }
    #endregion

    #region special events
    /// <summary>
    /// EventStart runs here, before the first Update tick, after control is given to the local
    /// player's PlayerController.
    /// </summary>
    public void Awake()
    {
        GameManager.SP.GetPlayer().GetComponent<PlayerController>().AllowControl();
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_SCORE", "Game"));
        EventStart();
    }

	#region Singleplayer handling
	/// <summary>
	/// Takes effect only in a room with at most one player; otherwise singlePlayerGoal stays -1 and
	/// IsSingleplayer is false. The stored goal is clamped so it is never easier than
	/// defaultTarget: with targetChange 5 and default 100, a stored 80 becomes 100; with
	/// targetChange -5 and default 60, a stored 70 becomes 60.
	/// </summary>
	public void SetupSingleplayer(int defaultTarget, int targetChange, string failedText)
	{
		bool aloneInRoom = PhotonNetwork.room != null && !(PhotonNetwork.room.playerCount > 1);
		if(aloneInRoom)
		{
			singlePfailedText = failedText;
			singlePlayerGoal = PlayerPrefs.GetInt("eventSP" + this.GetEventName(), defaultTarget);
			if(targetChange > 0)
			{ 
				if(singlePlayerGoal < defaultTarget)
					singlePlayerGoal = defaultTarget;
			}
			else
			{
				if(singlePlayerGoal > defaultTarget)
					singlePlayerGoal = defaultTarget;	
			}
			
			goalSPincrease = targetChange;
		}
	}
	
	public bool IsSingleplayer()
	{
		// Any goal of 0 or less reads as not singleplayer.
		return singlePlayerGoal > 0;
	}
	
	public bool WonSingleplayer()
	{
		// With a positive step the score must reach the goal; with a zero or negative step it must
		// be at or below it.
		if(goalSPincrease > 0)
			return singlePlayerScore >= singlePlayerGoal;
		else
			return singlePlayerScore <= singlePlayerGoal;
	}
	
	/// <summary>
	/// call when finished, e.g. EventEnd()
	/// </summary>
	public void CheckSPWin(int score)
	{
		// The score is stored even outside singleplayer. A win moves the stored goal one step in
		// its harder direction and a loss moves it back three steps: goal 100, step 10, score 105
		// stores 110; score 90 stores 70.
		singlePlayerScore = score;
		if (!IsSingleplayer()) { return; }
		
		if(WonSingleplayer())
		{
			//INCREASE PLAYERPREFS
			PlayerPrefs.SetInt("eventSP" + this.GetEventName(), singlePlayerGoal + goalSPincrease);
		}
		else
		{
			//DECREASE PLAYERPREFS
			PlayerPrefs.SetInt("eventSP" + this.GetEventName(), singlePlayerGoal - goalSPincrease * 3);
		}
	}
	#endregion

    /// <summary>
    /// This is the name of the event class.
    /// </summary>
    /// <returns>Wanted name.</returns>
    public string GetEventName()
    {
        // Uses the runtime type, so each subclass gets its own PlayerPrefs key.
        return this.GetType().ToString();
    }

    /// <summary>
    /// Sets the requestStartRPC flag that CheckSendStartRequest looks for on the master client;
    /// nothing is sent while offline.
    /// </summary>
    public void TriggerStartRequestFlag()
    {
        Hashtable propertiesToSet = new Hashtable();
        propertiesToSet["requestStartRPC"] = true;
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.SetPlayerCustomProperties(propertiesToSet);
        }
    }

    public void RemoveStartRequestFlag()
    {
        Hashtable propertiesToSet = new Hashtable();
        // Photon treats a null value as removing the property.
        propertiesToSet["requestStartRPC"] = null;
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.SetPlayerCustomProperties(propertiesToSet);
        }
    }

    public bool CheckSendStartRequest(PhotonPlayer player)
    {
        // True only on the master client, only while the player's flag is set and only the first
        // time; the list is not cleared here, so a later request from the same player returns
        // false.
        if (PhotonNetwork.isMasterClient && peopleWeSentStartRequestsTo.Contains(player) == false && player.customProperties["requestStartRPC"] != null)
        {
            peopleWeSentStartRequestsTo.Add(player);
            return true;
        }
        return false;
    }
    #endregion

    #region events calling events
    void Update()
    {
        EventUpdate();
        if (useTimeLimit)
        {
    		timeLeft -= Time.deltaTime;
    		// On timeout the end hook fires with no winner and the component disables itself,
    		// which stops further Update calls and so further EventEnd calls.
    		if (timeLeft <= 0)
            {
    			timeLeft = 0;
    			EventEnd(null);
    			this.enabled = false;
    		}
        }
        SyncScore();
    }

    void FixedUpdate()
    {
        EventFixedUpdate();
    }
    #endregion

    #region networking

    public void SyncScore()
    {
        // Sends only when the score changed and more than 0.25 s passed, at most about four sends
        // a second; a change inside the window goes out on a later Update.
        if (prevScore != currentScore && (Time.time - lastUpdateSent > 0.25f))
        {
            prevScore = currentScore;
            lastUpdateSent = Time.time;
            Hashtable propertiesToSet = new Hashtable();
            propertiesToSet["score"] = currentScore;
            PhotonNetwork.SetPlayerCustomProperties(propertiesToSet);
        }
    }

    /// <summary>
    /// Ends an event scored by currentScore: the final score is sent at once, the singleplayer goal
    /// checked, and the result shown and sounded.
    /// </summary>
    protected void EndWithFinalScore()
    {
        // Bypasses the SyncScore throttle so the final value is not held back.
        Hashtable propertiesToSet = new Hashtable();
        propertiesToSet["score"] = currentScore;
        PhotonNetwork.SetPlayerCustomProperties(propertiesToSet);

        // Fractional scores are truncated for the singleplayer check, e.g. 12.7 counts as 12.
        CheckSPWin((int)currentScore);

        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
        EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINALSCORE", "Game") + ": " + FormatScore(currentScore));
        // The win sound needs rank 1 and, in singleplayer, the goal met as well.
        AudioManager.SP.PlaySound(EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()) ? "eventwon" : "event-done");
    }
    #endregion

    #region getters and formatters

    public virtual Vector3 GetIndicatorTarget()
    {
        return Vector3.zero;
    }

    public virtual string FormatScore(float score)
    {
        // Whole numbers show no decimals and others two, e.g. 3 as "3" and 3.456 as "3.46"; the N
        // format also adds group separators for the current culture.
        if (score != Mathf.Floor(score))
        {
            return score.ToString("N2");
        }
        return score.ToString("N0");
    }

    public virtual int GetPlayerReward()
    {
        return 0;
    }

    #endregion
}
