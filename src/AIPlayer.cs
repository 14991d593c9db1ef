using UnityEngine;

/// <summary>
/// A single-player tank bot (added by Event_TankBattle) with its battle score.
/// </summary>
public class AIPlayer : MonoBehaviour
{
	/// <summary>
	/// The bot's stand-in player (name, score for the ranking).
	/// </summary>
	public PhotonPlayer player;
	public float score;
	public int kills;
	public int deaths;
	public int killStreak;
	public int deathStreak;
	public int multiKill;
	public float lastKillTime;
	public GameObject lastKilledBy;

	/// <summary>
	/// Called on respawn (GameManager).
	/// </summary>
	public void Reset()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
