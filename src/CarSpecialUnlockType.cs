/// <summary>
/// None (0) is every normal car; the others are unlocked by sharing or by beating the shady dealer.
/// </summary>
public enum CarSpecialUnlockType
{
	None = 0,
	socialmedia,
	shadydealer
}
