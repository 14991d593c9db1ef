/// <summary>
/// Contiguous from 0: MainMenu.SetAchievements casts 0..GetTotalAchievements()-1. Web builds hide
/// the eight car, level and shooting ones (MainMenu.SetAchievements).
/// </summary>
public enum Achievement
{
	COMPLETED_LEVEL_3 = 0,
	COMPLETED_LEVEL_4,
	COLLECT_20_CARS,
	COLLECT_30_CARS,
	FULLY_LEVEL_20_CARS,
	FULLY_LEVEL_30_CARS,
	GET_SPECIAL_CARS,
	SHOT_PLAYER,
	FIND_ALL_GAPS,
	LEFT_LEVEL,
	TAGGED_25_OBJECTS,
	WIN_RACE_AGAINST_3,
	MAX_COMBO_MULTIPLIER,
	WIN_25_EVENTS
}
