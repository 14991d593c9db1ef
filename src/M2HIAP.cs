using UnityEngine;

/// <summary>
/// The game's in-app purchase state, kept in PlayerPrefs: the packs bought as bID0, bID1, ...
/// (OptionsGUI reads bID0) and each boost as the time it ends (xpBoostEnd, cashBoostEnd: seconds
/// of the local clock since year 1, like connectBlock). The stores are asked through StoreBilling.
/// </summary>
public static class M2HIAP
{
	/// <summary>
	/// Pack 13 wins the shady dealer race of the current level (ShadyDealerStart).
	/// </summary>
	const int PackWinShadyDealer = 13;

	/// <summary>
	/// Any purchase removes the ads (the shop's ad text says so until one is made).
	/// </summary>
	public static bool hasBoughtAdRemove
	{
		get { return PlayerPrefs.GetString("bID" + 0, "-1") != "-1"; }
	}

	/// <summary>
	/// Asks the store for a pack (13 = winning the shady dealer race).
	/// </summary>
	public static void BuyPack(int pack)
	{
		StoreBilling.Purchase(pack, OnPurchaseAnswer);
	}

	static void OnPurchaseAnswer(int pack, bool paid)
	{
		if (!paid)
		{
			Debug.Log("M2HIAP: pack " + pack + " not bought");
			return;
		}
		int bought = 0;
		while (PlayerPrefs.GetString("bID" + bought, "-1") != "-1")
		{
			bought++;
		}
		PlayerPrefs.SetString("bID" + bought, pack.ToString());

		if (pack == PackWinShadyDealer)
		{
			ShadyDealerStart.shouldWinShadyDealer = true;
		}
		PlayerPrefs.Save();
	}

	public static int XPBoostHoursLeft()
	{
		return HoursLeft("xpBoostEnd");
	}

	public static int CashBoostHoursLeft()
	{
		return HoursLeft("cashBoostEnd");
	}

	/// <summary>
	/// A cash boost doubles cash gains (PlayerManager.GiveCash).
	/// </summary>
	public static bool IsCashBoostActive()
	{
		return CashBoostHoursLeft() > 0;
	}

	/// <summary>
	/// Whole hours until the stored end, a started hour counting as one; 0 when over or never bought.
	/// </summary>
	static int HoursLeft(string endKey)
	{
		long end;
		if (!long.TryParse(PlayerPrefs.GetString(endKey, "0"), out end))
		{
			return 0;
		}
		long secondsLeft = end - System.DateTime.Now.Ticks / 10000000;
		return secondsLeft > 0 ? (int)((secondsLeft + 3599) / 3600) : 0;
	}
}
