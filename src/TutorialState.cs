/// <summary>
/// Tutorial.NextTut steps through MainMenu..Ingame in this order, then sets None.
/// </summary>
public enum TutorialState
{
	None = 0,
	MainMenu,
	Garage,
	GarageBought,
	LevelSelect,
	Ingame
}
