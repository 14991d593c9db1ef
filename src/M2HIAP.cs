/// <summary>
/// The game's in-app purchase state.
/// </summary>
public static class M2HIAP
{
	public static bool hasBoughtAdRemove;

	/// <summary>
	/// Asks the store for a pack (13 = winning the shady dealer race).
	/// </summary>
	public static void BuyPack(int pack)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static int XPBoostHoursLeft()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static int CashBoostHoursLeft()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// A cash boost doubles cash gains (PlayerManager.GiveCash).
	/// </summary>
	public static bool IsCashBoostActive()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
