using UnityEngine;
using System.Collections.Generic;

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
	public int numberOfItems;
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
		throw new System.NotImplementedException(); // SKELETON
	}

	public void PostHighScore(string boardId, int score)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
