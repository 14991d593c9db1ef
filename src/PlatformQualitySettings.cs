using UnityEngine;

public static class PlatformQualitySettings
{
	/// <summary>
	/// Multiplayer allowed on this device; else the game plays offline.
	/// </summary>
	public static bool mayConnect;

	/// <summary>
	/// Connecting is blocked for a while (pref connectBlock).
	/// </summary>
	public static bool connectBlocked;

	/// <summary>
	/// Restores the mobile shaders (after Event_Tag's recolouring).
	/// </summary>
	public static void SetMobileShader()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Gives the renderers cheap materials (low-end devices, Android).
	/// </summary>
	public static void SetDiffuseRenderer(Renderer[] renderers)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}
