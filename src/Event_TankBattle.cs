/*
 * Runs a timed tank battle in which every kill is turned into points. VehicleDeath reads the dead
 * tank's last hit, and AwardPointsTo adds the base kill and its bonuses either to a bot's AIPlayer
 * or to the local player's score. In singleplayer EventStart spawns the bots, and the battle ends
 * early when any tank reaches scoreToWin. In multiplayer a local death is broadcast through the
 * PlayerDied RPC so the killer's own client credits itself, and the win check reads each player's
 * "score" property. EventStart resets the kill and death properties that WeDied and WeKilled later
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Event_TankBattle : BaseEvent
{
    /// <summary>
    /// The local player's kills since its last death; it is also sent in PlayerDied so the killer
    /// can earn the streak-ender bonus.
    /// </summary>
    public int killStreak;
    public float lastKillTime;
    public int multiKill;
    public bool firstKillHappened;
    /// <summary>
    /// Tank that last killed the local player, used to detect revenge kills.
    /// </summary>
    public GameObject lastKilledBy;
    /// <summary>
    /// Local deaths since the last kill; three or more turn the next kill into a comeback bonus.
    /// </summary>
    public int deathStreak;
    private List<GameObject> aiCars = new List<GameObject>();
    public int scoreToWin = 1500;
    /// <summary>
    /// Bots spawned in singleplayer; low-end devices lower it to 3.
    /// </summary>
    private int numAIsToSpawn = 5;
    
    //Stats for this battle
    public int statsKillstreaks, statsMultikills, statsStreakenders, statsRevenges;
    public int statsComebacks, statsInAirKills, statsLongshots, statsSuicides;
    public int statsCashBegin;
    /// <summary>
    /// Bonus for the players beaten, added in EventEnd and paid out together with the score.
    /// </summary>
    int endReward;

    void Awake()
    {
        base.Awake();
        EventGUI.SP.EnableTankBattleScoreboard(false);
    }

    public override void EventStart()
    {
        EventGUI.SP.EnableTankBattleScoreboard(false);
        endReward = 0;
        ResetStats();
        SetLocalColorProps();
        timeLeft = 180;
        SetupSingleplayer(1000, 500, Language.Get("EVENT_LOST_SINGLEPLAYER"));
        EventGUI.SP.startLevel = PlayerManager.SP.GetPlayerBattleLevelFloat();
        Debug.Log("start "+EventGUI.SP.startLevel);
        if (IsSingleplayer())
        {
            // The spawning flag is raised only while the bots are created, and the players array
            // is rebuilt once all of them exist.
            GameManager.SP.isSpawningAI = true;
            aiCars.Clear();
            if (GameUtils.IsLowEndDevice()) numAIsToSpawn = 3;
            for (int i = 0; i < numAIsToSpawn; i++)
            {
                // Fallback placement, used only when the level has no spawn points.
                Vector3 pos = new Vector3(500, 10, 500);
                Quaternion rot = Quaternion.identity;
                
                if (GameManager.SP.spawnPoints.Length > 0)
                {
                    SpawnPoint point = GameManager.SP.GetSpawnPoint();
                    pos = point.transform.position;
                    rot = point.transform.rotation;
                }

                // Random.Range with int bounds excludes the upper one, so one of the tank ids 0 to
                // 4 is picked.
                int tankId = UnityEngine.Random.Range(0, 5);
                GameObject tankObject = (GameObject)Resources.Load(PlayerManager.SP.GetTankResource(tankId), typeof(GameObject));
                GameObject newCar = (GameObject)Instantiate(tankObject, pos, rot);
                // Bots get view ids -2, -3, -4 and so on, one per bot, so no two share an id.
                GameManager.SP.AssignNewCarViewID(newCar, -2-i);
                aiCars.Add(newCar);
                newCar.AddComponent<AIPlayer>();
            }
            GameManager.SP.isSpawningAI = false;
            GameManager.SP.RebuildAllPlayersArray();
        }

        // kills and deaths must exist before WeDied and WeKilled, which cast them to int.
        Hashtable hashtable = new Hashtable();
        hashtable["kills"] = 0;
        hashtable["deaths"] = 0;
        // Tank mode keeps "score" between battles (RemoveNetworkProperties): the last winner's would end this one at once.
        hashtable["score"] = 0f;
        PhotonNetwork.SetPlayerCustomProperties(hashtable);

        GameManager.SP.Rerespawnvehicle(null);
    }

    void ResetStats()
    {
        statsKillstreaks = 0;
        statsSuicides = 0;
        statsMultikills = 0;
        statsStreakenders = 0;
        statsRevenges = 0;
        statsComebacks = 0;
        statsInAirKills = 0;
        statsLongshots = 0;
        statsCashBegin = PlayerManager.SP.GetCash();
    }

    void OnJoinedRoom()
    {
        SetLocalColorProps();
    }

    /// <summary>
    /// Publishes the local tank colours and camo as player properties; it runs at start and again
    /// on joining a room, so the room receives them.
    /// </summary>
    void SetLocalColorProps()
    {
        Hashtable hasht = new Hashtable();
        hasht["col1"] = PlayerManager.SP.color1;
        hasht["col2"] = PlayerManager.SP.color2;
        hasht["camo"] = PlayerManager.SP.camo;
        PhotonNetwork.SetPlayerCustomProperties(hasht);
    }

    void OnDisable()
    {
        // At the battle's end (EventEnd) the bots stay ranked until the rewards; removing the event removes them.
        if (EventManager.SP.eventState != GameEventState.InEvent)
        {
            foreach (GameObject ai in aiCars)
            {
                Destroy(ai);
            }
        }
        EventGUI.SP.EnableTankBattleScoreboard(false);
    }

    void OnDestroy()
    {
        // On destruction the bots are removed whatever the event state is.
        foreach (GameObject ai in aiCars)
        {
            Destroy(ai);
        }
        EventGUI.SP.EnableTankBattleScoreboard(false);
    }

    public override void EventFixedUpdate()
    {

    }

    public override void EventUpdate()
    {
        // A singleplayer battle stops as soon as anyone else is in the room.
        if (IsSingleplayer() && PhotonNetwork.playerList.Length > 1)
        {
            EventEnd(null);
            return;
        }

        EventGUI.SP.SetEventText(Language.Get("TIME_LEFT")+": ", (int)timeLeft);

        if (IsSingleplayer())
        {
            // The local score and every bot's score are checked, so a bot reaching 1500 ends the
            // battle too.
            bool someonewon = false;
            if (currentScore >= scoreToWin)
            {
                someonewon = true;
            }
            foreach (GameObject ai in aiCars)
            {
                if (ai.GetComponent<AIPlayer>().score >= scoreToWin)
                {
                    someonewon = true;
                }
            }
            if (someonewon)
            {
                EventEnd(null);
            }
        }
        else
        {
            bool someonewon = false;
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                // Players whose score property is not set yet are skipped; the value is read as a
                // float, the type EventStart writes.
                if (p.customProperties["score"] != null && (float)p.customProperties["score"] >= scoreToWin)
                {
                    someonewon = true;
                }
            }
            if (someonewon)
            {
                EventEnd(null);
            }
        }
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        // Disabling first makes VehicleDeath ignore any later deaths.
        enabled = false;

        EventGUI.SP.endLevel = PlayerManager.SP.GetPlayerBattleLevelFloat();
        Debug.Log("end "+EventGUI.SP.endLevel);
        
        int playersBeaten = 0;
        // One player is beaten per rank worse than ours: with ranks 1, 2, 3, 4 and our rank 2, two
        // are beaten and 200 is added.
        foreach (int rank in EventManager.SP.playerRanks)
        {
            if (rank > EventManager.SP.ranking) playersBeaten++;
        }
        endReward += (int)(playersBeaten * 100f);

        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE"));
        EventGUI.SP.EnableTankBattleScoreboard(true);

        if (EventManager.SP.ranking == 1)
        {
            AudioManager.SP.PlaySound("eventwon");
        }
        else
        {
            AudioManager.SP.PlaySound("event-done");
        }
    }

    public void VehicleDeath(GameObject player)
    {
        if (!enabled)
            return;

        //By who tf got killed? If null, the player suicides, by mine or gas
        PhotonView playerView = player.GetComponent<PhotonView>();
        GameObject killedBy = player.GetComponent<VehicleGraphics>().lastHitBy;
        bool longShot = player.GetComponent<VehicleGraphics>().lastHitLongShot;
        bool airShot = player.GetComponent<VehicleGraphics>().lastHitAirShot;

        // No killer means a suicide: the dead tank loses 25, and since only a 50-point award
        // counts as a kill, no one is credited with one.
        if (killedBy == null)
        {
            //suicide
            if (GameUtils.IsLocalPlayer(playerView, false))
            {
                AudioManager.SP.PlaySound("multiplierdecrease");
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_SUICIDE", "TankBattle") + PointString(-25), Color.red);
                statsSuicides++;
            }
            AwardPointsTo(player, -25);
        }
        else if (GameUtils.IsLocalPlayer(playerView, false))
        {
            // The local player was killed by someone: its death is counted, the killer is
            // remembered for revenge, and the streak is cleared after scoring.
            WeDied();
            lastKilledBy = killedBy;
            print("You got killed by " + killedBy);

            // In singleplayer this client scores the killer directly: 50, plus 10 for a long shot,
            // 15 for an air shot and 10 for ending a streak of three or more.
            if (IsSingleplayer())
            {
                //I got killed by the AI carai
                AwardPointsTo(killedBy, 50);
                if (longShot)
                {
                    AwardPointsTo(killedBy, 10);
                }
                if (airShot)
                {
                    AwardPointsTo(killedBy, 15);
                }
                // killStreak here is the local player's own streak, so the bonus rewards the
                // killer for ending it.
                if (killStreak >= 3)
                {
                    AwardPointsTo(killedBy, 10);
                }

                if (killedBy.GetComponent<AIPlayer>())
                {
                    AudioManager.SP.PlaySound("multiplierdecrease");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_KILLEDBY", "TankBattle") + " " + GameManager.SP.GetName(killedBy.GetComponent<AIPlayer>().player), Color.red);
                    //check revenge
                    if (killedBy.GetComponent<AIPlayer>().lastKilledBy == player)
                    {
                        AwardPointsTo(killedBy, 10);
                        killedBy.GetComponent<AIPlayer>().lastKilledBy = null;
                    }
                }
            }
            else
            {
                //killed by a human
                PhotonPlayer playerKillerPlayer = null;
                if (killedBy != null)
                {
                    AudioManager.SP.PlaySound("multiplierdecrease");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_KILLEDBY", "TankBattle") + " " + GameManager.SP.GetName(killedBy.GetPhotonView().owner), Color.red); 
                    print("killed by "+killedBy.GetPhotonView().owner.name);
                    playerKillerPlayer = killedBy.GetPhotonView().owner;
                }
                // Sent to every client including this one, and PlayerDied calls AwardPointsTo on
                // each of them; a human killer's points are added only on that killer's own
                // client.
                photonView.RPC("PlayerDied", PhotonTargets.All, playerKillerPlayer, killStreak, longShot, airShot);
            }
            // Cleared after the award above, so the streak that was ended is the one that counts.
            killStreak = 0;
        }
        else if (GameUtils.IsLocalPlayer(playerView, true))
        {
            //Another AI died
            AIPlayer aip = player.GetComponent<AIPlayer>();
            aip.deathStreak++;
            aip.deaths++;
            aip.lastKilledBy = killedBy;
            if (GameUtils.IsLocalPlayer(killedBy.GetPhotonView(), false))
            {
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_YOUKILLED", "TankBattle") + " " + GameManager.SP.GetName(aip.player) + PointString(50), Color.green);
                AudioManager.SP.PlaySound("multiplier");
            }
            AwardPointsTo(killedBy, 50);
            // The dead bot's own streak decides the streak-ender bonus.
            if (aip.killStreak >= 3)
            {
                //Kill enemy with streak
                if (GameUtils.IsLocalPlayer(killedBy.GetPhotonView(), false))
                {
                    AudioManager.SP.PlaySound("multiplier");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_KILLENEMYWITHSTREAK", "TankBattle") + PointString(10), Color.green);
                    statsStreakenders++;
                }
                AwardPointsTo(killedBy, 10);
            }
            if (longShot)
            {
                //Long shot
                if (GameUtils.IsLocalPlayer(killedBy.GetPhotonView(), false))
                {
                    AudioManager.SP.PlaySound("multiplier");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_LONGSHOT", "TankBattle") + PointString(10), Color.green);
                    statsLongshots++;
                }
                AwardPointsTo(killedBy, 10);
            }
            if (airShot)
            {
                if (GameUtils.IsLocalPlayer(killedBy.GetPhotonView(), false))
                {
                    AudioManager.SP.PlaySound("multiplier");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_AIRSHOT", "TankBattle") + PointString(15), Color.green);
                    statsInAirKills++;
                }
                AwardPointsTo(killedBy, 15);
            }
            if (killedBy.GetComponent<AIPlayer>())
            {
                //In case I got killed by an AI. This logic is only run if this AI is mine, so
                //the check will always be done if it is needed
                if (killedBy.GetComponent<AIPlayer>().lastKilledBy == player)
                {
                    AwardPointsTo(killedBy, 10);
                    killedBy.GetComponent<AIPlayer>().lastKilledBy = null;
                }
            }
            else
            { //human revenge, this is interesting because everybody must check if the enemy killed my
                //remote player on some client. this logic will only be run from the player who
                //got killed, so no need to check for who killed
                if (lastKilledBy == player)
                {
                    AwardPointsTo(killedBy, 10);
                    lastKilledBy = null;
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_REVENGE", "TankBattle") + PointString(10), Color.green);
                    statsRevenges++;
                    AudioManager.SP.PlaySound("multiplier");
                }
            }

            aip.killStreak = 0;
        }
        // Set after any handled death, suicides included, so only the first kill of the battle can
        // earn the 25-point bonus.
        firstKillHappened = true;
    }
    void AwardPointsTo(GameObject player, float points=50)
    {
        if (player == null)
        {
            return;
        }
        //Add the score and count the kills
        bool isAward = points==50;
        AIPlayer aip = player.GetComponent<AIPlayer>();
        if (aip)
        {
            aip.score += points;
            if (isAward)
            {
                aip.kills++;
                aip.killStreak++;
                //Comback points if i have a deathstreak
                if (aip.deathStreak >= 3)
                {
                    // The comeback bonus grows with the death streak: after 4 deaths it is (4 - 2)
                    // × 10 = 20.
                    int comebackBonus = (aip.deathStreak-2) * 10;
                    aip.score += comebackBonus;
                }
                aip.deathStreak = 0;

                //Killstreak, 5x your killstreak
                int killstreakscore = aip.killStreak * 5;
                // Pays from the third kill in a row: a streak of 3 adds 15, and a streak of 4 adds
                // 20.
                if (killstreakscore >= 15)
                {
                    aip.score += killstreakscore;
                }
                float timeSinceLastKill = Time.time - aip.lastKillTime;
                // A kill within 5 seconds of the previous one raises the multikill count and pays
                // 25 per step: the second quick kill adds 25, the third adds 50.
                if (timeSinceLastKill > 5)
                {
                    aip.multiKill = 0;
                }
                else
                {
                    aip.multiKill++;
                    int multikillscore = aip.multiKill * 25;
                    aip.score += multikillscore;
                }
                aip.lastKillTime = Time.time;
                
                if (!firstKillHappened)
                {
                    aip.score += 25;
                }
            }
        }
        else if (GameUtils.IsLocalPlayer(player.GetPhotonView(), false))
        {
            AddScore(points);
            if (isAward)
            {
                // WeKilled raises killStreak before the streak bonus below is computed.
                WeKilled();
                if (deathStreak >= 3)
                {
                    int comebackBonus = (deathStreak - 2) * 10;
                    AddScore(comebackBonus);
                    AudioManager.SP.PlaySound("multiplier");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_COMEBACK", "TankBattle") + PointString(comebackBonus), Color.green);
                    statsComebacks++;
                }
                deathStreak = 0;
                
                float timeSinceLastKill = Time.time - lastKillTime;
                if (timeSinceLastKill > 5)
                {
                    multiKill = 0;
                }
                else
                {
                    multiKill++;
                    int multikillscore = multiKill * 25;
                    AddScore(multikillscore);
                    AudioManager.SP.PlaySound("multiplier");
                    // multiKill counts only the extra kills, so one quick follow-up shows as 2x.
                    EventGUI.SP.ShowFeedback((multiKill + 1) + "x " + Language.Get("TANKBATTLE_MULTIKILL", "TankBattle") + PointString(multikillscore), Color.green);
                    statsMultikills++;
                }
                lastKillTime = Time.time;
                //Killstreak, 5x your killstreak
                int killstreakscore = killStreak * 5;
                if (killstreakscore >= 15)
                {
                    AddScore(killstreakscore);
                    AudioManager.SP.PlaySound("multiplier");
                    EventGUI.SP.ShowFeedback(killStreak + "x " + Language.Get("TANKBATTLE_KILLSTREAK", "TankBattle") + PointString(killstreakscore), Color.green);
                    statsKillstreaks++;
                }
                
                if (!firstKillHappened)
                {
                    AddScore(25);
                    AudioManager.SP.PlaySound("multiplier");
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_FIRSTKILL", "TankBattle") + PointString(25), Color.green);
                }
            }
        }
    }
    [RPC]
    void PlayerDied(PhotonPlayer playerWhoGetsScore, int killStreak, bool longShot, bool airShot, PhotonMessageInfo info)
    {
        // Runs on every client for each broadcast death; the killer's tank is looked up locally
        // from the PhotonPlayer that was sent.
        GameObject playerWhoKilled = GameUtils.GetPlayerFromPhotonPlayer(playerWhoGetsScore);
        if (playerWhoKilled != null)
        {
            if (GameUtils.IsLocalPlayer(playerWhoKilled.GetPhotonView(), false))
            {
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_YOUKILLED", "TankBattle") + " " + GameManager.SP.GetName(info.sender) + PointString(50), Color.green); 
            }
            AwardPointsTo(playerWhoKilled, 50);
            // Bonuses are given only on the killer's client, so each is counted once; killStreak
            // here is the victim's streak.
            if (GameUtils.IsLocalPlayer(playerWhoKilled.GetPhotonView(), false))
            {
                if (killStreak >= 3)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_KILLENEMYWITHSTREAK", "TankBattle") + PointString(10), Color.green); 
                    statsStreakenders++;
                    AwardPointsTo(playerWhoKilled, 10);
                }
                if (longShot)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_LONGSHOT", "TankBattle") + PointString(10), Color.green); 
                    statsLongshots++;
                    AwardPointsTo(playerWhoKilled, 10);
                }
                if (airShot)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_AIRSHOT", "TankBattle") + PointString(15), Color.green); 
                    statsInAirKills++;
                    AwardPointsTo(playerWhoKilled, 15);
                }
                //Someone who killed me got killed by this player
                if (lastKilledBy == GameUtils.GetPlayerFromPhotonPlayer(info.sender))
                {
                    AwardPointsTo(playerWhoKilled, 10);
                    lastKilledBy = null;
                    statsRevenges++;
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_REVENGE", "TankBattle") + PointString(10), Color.green); 
                }
            }

            // Set on every client that found the killer, so later kills no longer earn the
            // first-kill bonus.
            firstKillHappened = true;
        }
    }

    public void AddScore(float score)
    {
        currentScore += score;
        // Battle XP follows every change, truncated to whole points, so a suicide's -25 also
        // removes XP.
        PlayerManager.SP.battleXP += (int)score;
    }

    public override int GetPlayerReward()
    {
        // The reward is endReward plus the score, truncated: 200 + 1234.5 gives 1434.
        return (int)(endReward+currentScore);
    }

    public void WeDied()
    {
        deathStreak++;
        // Reads and then rewrites the shared deaths property, which relies on EventStart having
        // set it.
        int tempDeaths = (int)PhotonNetwork.player.customProperties["deaths"];
        // Lifetime stats are kept both per selected tank and in total.
        PlayerManager.SP.tankDeaths[PlayerManager.SP.selectedTank]++;
        PlayerManager.SP.totalDeaths++;
        Hashtable hashtab = new Hashtable();
        hashtab["deaths"] = tempDeaths + 1;
        PhotonNetwork.SetPlayerCustomProperties(hashtab);
    }

    public void WeKilled()
    {
        killStreak++;
        int tempKills = (int)PhotonNetwork.player.customProperties["kills"];
        PlayerManager.SP.tankKills[PlayerManager.SP.selectedTank]++;
        PlayerManager.SP.totalKills++;
        // Keeps the best kill streak ever reached.
        if (killStreak > PlayerManager.SP.highestKillStreak)
        {
            PlayerManager.SP.highestKillStreak = killStreak;
        }
        Hashtable hashtab = new Hashtable();
        hashtab["kills"] = tempKills + 1;
        PhotonNetwork.SetPlayerCustomProperties(hashtab);
    }

    string PointString(int points)
    {
        // Adds the sign for display: -25 gives " (-25)", 10 gives " (+10)", and 0 gives " (+0)".
        if (points < 0)
        {
            return " (" + points + ")";
        }
        else
        {
            return " (+" + points + ")";
        }
    }
}
