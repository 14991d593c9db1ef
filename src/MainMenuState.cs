/// <summary>
/// Two menu states: Main is 0 and so the default value, LevelSelect 1.
/// </summary>
public enum MainMenuState
{
	Main,
	LevelSelect
}
