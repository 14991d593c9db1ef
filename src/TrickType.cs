/// <summary>
/// Eight trick kinds numbered 0 to 7, from Spin to Gap; each Trick.trickType holds one.
/// </summary>
public enum TrickType
{
	Spin,
	Drift,
	Airtime,
	Frontflip,
	Backflip,
	Cleanlanding,
	Reverse,
	Gap
}
