using UnityEngine;

public static class GameUtils
{
	public static BuildSettings buildSettings = new BuildSettings();

	/// <summary>
	/// -1 unknown, 0 normal, 1 low-end (set by MainMenu.CheckFPS, pref IsLowEnd).
	/// </summary>
	public static int isLowEnd = -1;

	/// <summary>
	/// The scene the garage returns to.
	/// </summary>
	public static int lastLevelLoaded;

	public static bool IsWeb()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool IsMobile()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool IsSteam()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool IsStandalone()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool IsLowEndDevice()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool HasJoystick()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool HasKeyboard()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool HasShop()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool IsInTankMode()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static bool AreWeInGame()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// True for the local human vehicle; with includeLocalAI also for AI vehicles this client owns.
	/// </summary>
	public static bool IsLocalPlayer(PhotonView pv, bool includeLocalAI = false)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// The selected car's level on a 0.1..1 scale (1 = maxed).
	/// </summary>
	public static float GetCarLevel()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static float GetCarLevel(CarInfo car)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Stat level 1..10 from an XP counter.
	/// </summary>
	public static int GetLevelFromCounter(float xpCounter, float xpPerLevel, float xpMultiplyPerLevel)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// The XP counter value of stat level 10.
	/// </summary>
	public static float GetXPForMaxLevel()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Instantiates car or tank index (PlayerManager.GetCarOrTankResource) at the transform.
	/// </summary>
	public static GameObject SpawnVehicle(int vehicle, Transform at)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static string GetVehicleName(int car)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static string GetTankName(int tank)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// NGUI-coloured money text.
	/// </summary>
	public static string GetColoredMoneyString(int amount)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// "m:ss".
	/// </summary>
	public static string MinSecFormat(int seconds)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static GameObject GetPlayerFromPhotonPlayer(PhotonPlayer player)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static void OpenURL(string url)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static void PUNConnect()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public static void AskForReview()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
