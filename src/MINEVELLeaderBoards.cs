using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-game highscore lists of the mobile builds. No leaderboard service answers here, so the
/// lists hold what this device knows: the local player's best posted score (pref "highscore" +
/// board id), in the world and the friends list alike.
/// </summary>
public class MINEVELLeaderBoards : MonoBehaviour
{
	public static MINEVELLeaderBoards SP;

	/// <summary>
	/// One row of a highscore list.
	/// </summary>
	public class Item
	{
		public string name = "";
		public string score = "";
	}

	public bool highscoresReady;
	/// <summary>
	/// Rows the popup shows at most (MainMenu.SetLeaderboards).
	/// </summary>
	public int numberOfItems = 10;
	public List<Item> worldItems = new List<Item>();
	public List<Item> friendsItems = new List<Item>();

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// Fills worldItems and friendsItems, then sets highscoresReady.
	/// </summary>
	public void RetrieveHighscores()
	{
		FillLists();
		highscoresReady = true;
	}

	/// <summary>
	/// Keeps the best score posted to the board and refreshes the lists.
	/// </summary>
	public void PostHighScore(string boardId, int score)
	{
		if (score > PlayerPrefs.GetInt("highscore" + boardId, -1))
		{
			PlayerPrefs.SetInt("highscore" + boardId, score);
		}
		FillLists();
	}

	/// <summary>
	/// The default board (id "") is the one MainMenu posts the player level to.
	/// </summary>
	void FillLists()
	{
		worldItems.Clear();
		friendsItems.Clear();
		int best = PlayerPrefs.GetInt("highscore", -1);
		if (best < 0)
		{
			return;
		}
		Item mine = new Item();
		mine.name = PlayerManager.SP.playerName;
		mine.score = best.ToString();
		worldItems.Add(mine);
		friendsItems.Add(mine);
	}
}
