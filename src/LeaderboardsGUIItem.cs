using UnityEngine;

/// <summary>
/// One leaderboard row's labels.
/// </summary>
public class LeaderboardsGUIItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel scoreLabel;
}
