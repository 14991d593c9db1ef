using UnityEngine;

public class Achievements : MonoBehaviour
{
	public static Achievements SP;

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// Unlocks the achievement when condition is true.
	/// </summary>
	public void CheckAchievement(Achievement achievement, bool condition)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void CheckCombo(Combo combo, int multiplier)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void CheckEventsWon(int lifetimeWins)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// level may be -1 (no level).
	/// </summary>
	public void CheckLevelComplete(int level, float progress)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void CheckMaxedOutCars()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void CheckUnlockedCars()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Localized text of the achievement; suffix is "_TITLE", "_EARNED" or "".
	/// </summary>
	public string GetAchievTitle(Achievement achievement, string suffix)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Number of Achievement values.
	/// </summary>
	public int GetTotalAchievements()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public int GetTotalAvailableAchievements()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public int GetUnlockedAchievments()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool GotAchievement(Achievement achievement)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
