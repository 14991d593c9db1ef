/// <summary>
/// Event phases numbered from zero: Waiting 0, Warmup 1, InEvent 2, WaitingForOthers 3.
/// </summary>
public enum GameEventState
{
	Waiting = 0,
	Warmup,
	InEvent,
	WaitingForOthers
}
