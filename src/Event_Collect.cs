/*
 * Runs the Collect event: each fixed step prunes destroyed coins and, at most every spawnInterval
 * seconds and while fewer than maxCoins are live, spawns one random-colour coin above a ring
 * around the player. GrabCoin adds the coin's points to currentScore until EventEnd disables the
 * event. Ending or destroying the event removes every coin still listed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collect: coins rain down around the local player; yellow, blue and red coins are worth 1, 2
/// and 5 points. Most points when the time is up wins.
/// </summary>
public class Event_Collect : BaseEvent
{
    /// <summary>
    /// A coin destroyed elsewhere compares equal to null here and is pruned in EventFixedUpdate.
    /// </summary>
    private List<GameObject> coins = new List<GameObject>();
    /// <summary>
    /// At one coin per 0.5 s, the cap of 20 is reached after about 10 s if none are taken.
    /// </summary>
    private int maxCoins = 20;
    private float spawnInterval = 0.5f;
    private float nextSpawnTime;
    private float minSpawnDistance = 15;
    private float maxSpawnDistance = 75;
    private float spawnHeight = 40;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_COINS", "Game"));

        timeLeft = 120;
        SetupSingleplayer(30, 5, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));
    }

    public override void EventFixedUpdate()
    {
        // Counting down keeps RemoveAt from skipping the entry that shifts into the freed index.
        for (int i = coins.Count - 1; i >= 0; i--)
        {
            if (coins[i] == null)
                coins.RemoveAt(i);
        }

        // Pruning first frees room under the cap; nextSpawnTime starts at 0, so the first step
        // spawns a coin.
        if (Time.time >= nextSpawnTime && coins.Count < maxCoins)
        {
            nextSpawnTime = Time.time + spawnInterval;
            SpawnCoin();
        }
    }

    void SpawnCoin()
    {
        GameObject player = GameManager.SP.GetPlayer();
        if (player == null)
            return;

        float angle = Random.Range(0f, 2 * Mathf.PI);
        float distance = Random.Range(minSpawnDistance, maxSpawnDistance);
        // Horizontal offset on a circle of the chosen radius, e.g. angle 0 and distance 15 gives
        // (0, 40, 15) from the player.
        Vector3 position = player.transform.position + new Vector3(Mathf.Sin(angle) * distance, spawnHeight, Mathf.Cos(angle) * distance);

        GameObject coin = (GameObject)Instantiate(Resources.Load("Coin"), position, Quaternion.identity);
        coin.GetComponent<Coin>().SetCoinType(CoinType.Random);
        coins.Add(coin);
    }

    public override void EventUpdate()
    {
        if (IsSingleplayer())
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_COLLECT_SP1", "Game") + " " + singlePlayerGoal +
                                     "  " + Language.Get("EVENTINFO_COLLECT_SP2", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ",
                                     (int)timeLeft);
        }
        else
        {
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_COLLECT", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);
        }
    }

    /// <summary>
    /// Called by a coin the local player drove into.
    /// </summary>
    public void GrabCoin(CoinType type)
    {
        // Once EventEnd has run, coins grabbed late score nothing.
        if (!enabled)
        {
            return;
        }

        if (type == CoinType.Red)
            currentScore += 5;
        else if (type == CoinType.Blue)
            currentScore += 2;
        else
            currentScore += 1;
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        if (!enabled)
        {
            return;
        }
        // Disabling first makes a repeated EventEnd call return at once.
        enabled = false;

        RemoveCoins();
        EndWithFinalScore();
    }

    void OnDestroy()
    {
        // Clears the coins when the event object goes without EventEnd having run.
        RemoveCoins();
    }

    void RemoveCoins()
    {
        foreach (GameObject coin in coins)
        {
            if (coin != null)
                Destroy(coin);
        }
        coins.Clear();
    }

    /// <summary>
    /// The arrow points at the nearest coin.
    /// </summary>
    public override Vector3 GetIndicatorTarget()
    {
        GameObject player = GameManager.SP.GetPlayer();
        if (!enabled || player == null)
            return Vector3.zero;

        GameObject coin = GameUtils.NearestObject(player, coins);
        return coin == null ? Vector3.zero : coin.transform.position;
    }

    public override int GetPlayerReward()
    {
        // The score is truncated before scaling: 13 points gives a reward of 650.
        return (int)currentScore * 50;
    }
}
