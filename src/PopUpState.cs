/// <summary>
/// None is 0, the default value; the six popups take 1 through 6.
/// </summary>
public enum PopUpState
{
	None = 0,
	Options,
	Leaderboards,
	Achievements,
	Credits,
	FreeCredits,
	FriendJoin
}
