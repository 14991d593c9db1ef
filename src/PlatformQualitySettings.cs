using UnityEngine;

public static class PlatformQualitySettings
{
	/// <summary>
	/// Multiplayer allowed on this device; else the game plays offline. Not in the tank-battle
	/// edition (it battles AIs: GameGUI and Tutorial say nothing of it there), not on a low-end
	/// device (Tutorial's low-end popup) and not without a network. A server block is separate
	/// (connectBlocked).
	/// </summary>
	public static bool mayConnect
	{
		get
		{
			return !GameUtils.buildSettings.tankBattle && !GameUtils.IsLowEndDevice() && Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	/// <summary>
	/// Connecting is blocked for a while: pref connectBlock holds the end of the server's block, in
	/// seconds of the local clock since year 1 (GameManager.OnCustomAuthenticationFailed).
	/// </summary>
	public static bool connectBlocked
	{
		get
		{
			long blockEnd;
			return long.TryParse(PlayerPrefs.GetString("connectBlock", "0"), out blockEnd) && blockEnd > System.DateTime.Now.Ticks / 10000000;
		}
	}

	/// <summary>
	/// Restores the mobile shaders (after Event_Tag's recolouring): every material of the scene
	/// left on "Diffuse" goes back to "Mobile/Diffuse".
	/// </summary>
	public static void SetMobileShader()
	{
		Shader mobile = Shader.Find("Mobile/Diffuse");
		foreach (Renderer renderer in Object.FindObjectsOfType(typeof(Renderer)))
		{
			foreach (Material mat in renderer.sharedMaterials)
			{
				if (mat != null && mat.shader != null && mat.shader.name == "Diffuse")
				{
					mat.shader = mobile;
				}
			}
		}
	}

	/// <summary>
	/// Gives the renderers cheap materials (low-end devices, Android): their own copies on
	/// "Mobile/Diffuse". Tank paint ("Custom/Tank", recoloured by VehicleColor) is kept.
	/// </summary>
	public static void SetDiffuseRenderer(Renderer[] renderers)
	{
		Shader cheap = Shader.Find("Mobile/Diffuse");
		foreach (Renderer renderer in renderers)
		{
			foreach (Material mat in renderer.materials)
			{
				if (mat != null && (mat.shader == null || mat.shader.name != "Custom/Tank"))
				{
					mat.shader = cheap;
				}
			}
		}
	}
}
