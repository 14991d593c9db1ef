// Stand-in for PUN classic's PingCloudRegions script and CloudServerRegion: the chosen Photon cloud region.
using System;
using UnityEngine;

public enum CloudServerRegion { EU, US, Asia, Japan }

/// <summary>
/// The region to connect to. There are no servers to ping here, so the region is only what was chosen:
/// OverrideRegion saves it, ConnectToBestRegion reads the saved one back and connects.
/// </summary>
public static class PingCloudRegions
{
	const string PlayerPrefsKey = "PUNCloudBestRegion";
	public static CloudServerRegion closestRegion = CloudServerRegion.US;

	public static void OverrideRegion(CloudServerRegion region)
	{
		PlayerPrefs.SetString(PlayerPrefsKey, region.ToString());
	}

	public static void ConnectToBestRegion(string gameVersion)
	{
		CloudServerRegion saved;
		if (Enum.TryParse(PlayerPrefs.GetString(PlayerPrefsKey, ""), out saved)) closestRegion = saved;
		PhotonNetwork.ConnectUsingSettings(gameVersion);
	}
}
