/// <summary>
/// Sent over RPC as int and named in "EVENT_" + name keys. GetRandomEvent picks 1..6 (6 needs two
/// players); TankBattle is only picked in tank mode; None is the reset value.
/// </summary>
public enum GameEventType
{
	None = 0,
	Race = 1,
	Stunt = 2,
	Collect = 3,
	FindTheGap = 4,
	Tag = 5,
	PassTheBomb = 6,
	TankBattle = 7
}
