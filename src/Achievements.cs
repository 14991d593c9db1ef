using UnityEngine;

/// <summary>
/// Unlocked achievements are kept in PlayerPrefs ("achievement" + name) and, on Steam, sent to
/// Steam's achievements (MINEVELSteamworks.UnlockAchievement, id = the name).
/// </summary>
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
		if (!condition || GotAchievement(achievement))
		{
			return;
		}
		PlayerPrefs.SetInt("achievement" + achievement, 1);
		PlayerPrefs.Save();
		Debug.Log("Achievement unlocked: " + achievement);
		if (GameUtils.IsSteam())
		{
			MINEVELSteamworks.UnlockAchievement(achievement.ToString());
		}
	}

	/// <summary>
	/// After every combo: MAX_COMBO_MULTIPLIER once the multiplier reaches its top (5).
	/// </summary>
	public void CheckCombo(Combo combo, int multiplier)
	{
		CheckAchievement(Achievement.MAX_COMBO_MULTIPLIER, multiplier >= 5);
	}

	/// <summary>
	/// After every won event, with the lifetime wins.
	/// </summary>
	public void CheckEventsWon(int lifetimeWins)
	{
		CheckAchievement(Achievement.WIN_25_EVENTS, lifetimeWins >= 25);
	}

	/// <summary>
	/// level may be -1 (no level). The names count levels from 1: level 2 completes
	/// COMPLETED_LEVEL_3 (the web build, which locks levels 2 and 3, hides both). The
	/// "CompletedLevel" pref is not written here: LevelManager reads it after this call to send
	/// its analytics event once.
	/// </summary>
	public void CheckLevelComplete(int level, float progress)
	{
		if (level == 2)
		{
			CheckAchievement(Achievement.COMPLETED_LEVEL_3, progress >= 1f);
		}
		else if (level == 3)
		{
			CheckAchievement(Achievement.COMPLETED_LEVEL_4, progress >= 1f);
		}
	}

	public void CheckMaxedOutCars()
	{
		int maxed = PlayerManager.SP.GetNumMaxedCars();
		CheckAchievement(Achievement.FULLY_LEVEL_20_CARS, maxed >= 20);
		CheckAchievement(Achievement.FULLY_LEVEL_30_CARS, maxed >= 30);
	}

	/// <summary>
	/// GET_SPECIAL_CARS: every car with a special unlock (news van, shady dealer cars) is bought.
	/// </summary>
	public void CheckUnlockedCars()
	{
		int unlocked = PlayerManager.SP.GetNumUnlockedCars();
		CheckAchievement(Achievement.COLLECT_20_CARS, unlocked >= 20);
		CheckAchievement(Achievement.COLLECT_30_CARS, unlocked >= 30);

		int specialCars = 0;
		int specialUnlocked = 0;
		foreach (CarInfo car in PlayerManager.SP.cars)
		{
			if (car.specialUnlockType != CarSpecialUnlockType.None)
			{
				specialCars++;
				if (car.unlocked)
				{
					specialUnlocked++;
				}
			}
		}
		CheckAchievement(Achievement.GET_SPECIAL_CARS, specialCars > 0 && specialUnlocked == specialCars);
	}

	/// <summary>
	/// Localized text of the achievement; suffix is "_TITLE" (its name), "_EARNED" (text once
	/// earned) or "" (what to do).
	/// </summary>
	public string GetAchievTitle(Achievement achievement, string suffix)
	{
		return Language.Get(achievement + suffix, "Achievements");
	}

	/// <summary>
	/// Number of Achievement values.
	/// </summary>
	public int GetTotalAchievements()
	{
		return System.Enum.GetValues(typeof(Achievement)).Length;
	}

	/// <summary>
	/// The achievements this build offers: the web build hides eight (MainMenu.SetAchievements).
	/// </summary>
	public int GetTotalAvailableAchievements()
	{
		int total = 0;
		for (int i = 0; i < GetTotalAchievements(); i++)
		{
			if (IsAvailable((Achievement)i))
			{
				total++;
			}
		}
		return total;
	}

	/// <summary>
	/// Unlocked achievements among those this build offers.
	/// </summary>
	public int GetUnlockedAchievments()
	{
		int unlocked = 0;
		for (int i = 0; i < GetTotalAchievements(); i++)
		{
			if (IsAvailable((Achievement)i) && GotAchievement((Achievement)i))
			{
				unlocked++;
			}
		}
		return unlocked;
	}

	public static bool GotAchievement(Achievement achievement)
	{
		return PlayerPrefs.GetInt("achievement" + achievement, 0) == 1;
	}

	static bool IsAvailable(Achievement a)
	{
		return !GameUtils.IsWeb() || !(a == Achievement.COMPLETED_LEVEL_3 || a == Achievement.COMPLETED_LEVEL_4 || a == Achievement.COLLECT_30_CARS || a == Achievement.FULLY_LEVEL_30_CARS || a == Achievement.FULLY_LEVEL_20_CARS || a == Achievement.COLLECT_20_CARS || a == Achievement.GET_SPECIAL_CARS || a == Achievement.SHOT_PLAYER);
	}
}
