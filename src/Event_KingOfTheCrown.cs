using UnityEngine;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Pass the bomb (GameEventType.PassTheBomb, for two or more players): one player holds the bomb
/// (marked on the scoreboard) and passes it by driving into another car. Every second without the
/// bomb scores a point; falling out of the level hands you the bomb, and whoever holds it when the
/// time is up loses the score.
/// </summary>
public class Event_KingOfTheCrown : BaseEvent
{
    private PhotonPlayer bombHolder;
    private float lastPassTime = -10;
    private float passDelay = 2;
    private bool waitingForStart;

    /// <summary>
    /// The master client tells each player who holds the bomb once that player's event has started
    /// (the start request flag).
    /// </summary>
    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_BOMB", "Game"));

        timeLeft = 120;
        waitingForStart = true;
        TriggerStartRequestFlag();
    }

    public override void EventUpdate()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (bombHolder == null || !IsInRoom(bombHolder))
            {
                PhotonPlayer newHolder = PickBombHolder();
                if (newHolder != null)
                    photonView.RPC("SetBombHolder", PhotonTargets.All, newHolder);
            }
            foreach (PhotonPlayer pl in PhotonNetwork.playerList)
            {
                if (CheckSendStartRequest(pl))
                    photonView.RPC("SetBombHolder", pl, bombHolder);
            }
        }

        string timeLeftText = "  " + Language.Get("TIME_LEFT", "Game") + ": ";
        if (bombHolder == null)
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_BOMB", "Game") + timeLeftText, (int)timeLeft);
        }
        else if (bombHolder.isLocal)
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_BOMB_YOU", "Game") + timeLeftText, (int)timeLeft);
        }
        else
        {
            currentScore += Time.deltaTime;
            EventGUI.SP.SetEventText(GameManager.SP.GetName(bombHolder) + " " + Language.Get("EVENTINFO_BOMB_HOLDER", "Game") + timeLeftText, (int)timeLeft);
        }
    }

    bool IsInRoom(PhotonPlayer player)
    {
        foreach (PhotonPlayer pl in PhotonNetwork.playerList)
        {
            if (pl == player)
                return true;
        }
        return false;
    }

    //A random player of the event
    PhotonPlayer PickBombHolder()
    {
        List<PhotonPlayer> inEvent = new List<PhotonPlayer>();
        foreach (PhotonPlayer pl in PhotonNetwork.playerList)
        {
            if (pl.customProperties["inEvent"] != null)
                inEvent.Add(pl);
        }
        if (inEvent.Count == 0)
            return PhotonNetwork.player;
        return inEvent[Random.Range(0, inEvent.Count)];
    }

    [RPC]
    void SetBombHolder(PhotonPlayer newHolder)
    {
        if (waitingForStart)
        {
            waitingForStart = false;
            RemoveStartRequestFlag();
        }
        if (newHolder == null || newHolder == bombHolder)
        {
            return;
        }

        bombHolder = newHolder;
        EventManager.SP.markPlayerAsYellow = newHolder;
        lastPassTime = Time.time;

        if (!enabled)
        {
            return;
        }
        if (newHolder.isLocal)
        {
            EventGUI.SP.ShowSpecialMessage(Language.Get("EVENT_BOMB_YOUHAVE", "Game"), Language.Get("EVENT_BOMB_PASSIT", "Game"), 2);
            AudioManager.SP.PlaySound("multiplierdecrease");
        }
        else
        {
            EventGUI.SP.ShowFeedback(GameManager.SP.GetName(newHolder) + " " + Language.Get("EVENT_BOMB_HASIT", "Game"), new Color(1, 0.27f, 0), 2);
        }
    }

    /// <summary>
    /// Sent to the GameManager object when the local player's car hits another car: the holder
    /// passes the bomb on, unless it was only just received.
    /// </summary>
    void VehicleCollision(GameObject otherVehicle)
    {
        if (!enabled || bombHolder == null || !bombHolder.isLocal || Time.time < lastPassTime + passDelay)
        {
            return;
        }

        PhotonView otherView = otherVehicle.GetPhotonView();
        if (otherView == null || otherView.owner == null || otherView.owner.isLocal)
        {
            return;
        }

        lastPassTime = Time.time;
        photonView.RPC("SetBombHolder", PhotonTargets.All, otherView.owner);
    }

    /// <summary>
    /// The local player fell out of the level (DeathZone) and takes the bomb.
    /// </summary>
    public void WeGotRespawned()
    {
        if (!enabled || bombHolder == null || bombHolder.isLocal)
        {
            return;
        }
        photonView.RPC("SetBombHolder", PhotonTargets.All, PhotonNetwork.player);
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        if (!enabled)
        {
            return;
        }
        enabled = false;

        bool exploded = bombHolder != null && bombHolder.isLocal;
        if (exploded)
        {
            currentScore = 0;
            GameObject car = GameManager.SP.GetPlayer();
            if (car != null)
            {
                EffectsManager.SP.SpawnEffect("BombExplosion", car.transform.position);
                AudioManager.SP.PlaySound("bomb-explode");
            }
        }

        Hashtable propertiesToSet = new Hashtable();
        propertiesToSet["score"] = currentScore;
        PhotonNetwork.SetPlayerCustomProperties(propertiesToSet);

        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
        if (exploded)
            EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_BOMB_EXPLODED", "Game"));
        else
            EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINALSCORE", "Game") + ": " + FormatScore(currentScore));

        if (EventManager.SP.ranking == 1 && !exploded)
        {
            AudioManager.SP.PlaySound("eventwon");
        }
        else
        {
            AudioManager.SP.PlaySound("event-done");
        }
    }

    /// <summary>
    /// The holder's arrow points at the nearest other car.
    /// </summary>
    public override Vector3 GetIndicatorTarget()
    {
        GameObject car = GameManager.SP.GetPlayer();
        GameObject[] vehicles = GameManager.SP.GetAllPlayers();
        if (!enabled || bombHolder == null || !bombHolder.isLocal || car == null || vehicles == null)
        {
            return Vector3.zero;
        }

        GameObject nearest = GameUtils.NearestObject(car, vehicles);
        return nearest == null ? Vector3.zero : nearest.transform.position;
    }

    /// <summary>
    /// 10 per second without the bomb.
    /// </summary>
    public override int GetPlayerReward()
    {
        return (int)currentScore * 10;
    }
}
