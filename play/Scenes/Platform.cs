using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// The platform and SDK glue objects each scene holds. Scene 0 holds the persistent ones (its
	/// "WebCommunication" is the splash's): "SDKs" (MINEVELChartboost's DontDestroyOnLoad keeps the
	/// whole object, so the ad layer, the analytics (whose Start tracks the first scene by hand), the
	/// video ads and the social shares live once, for the whole run) and, on Steam, "Steamworks"
	/// (SteamManager keeps it, so MINEVELSteamworks reaches scene 1's OnLevelWasLoaded). The web
	/// portal scripts are in every scene.
	/// </summary>
	static void PlatformObjects(int scene)
	{
		if (scene == 0)
		{
			GameObject sdk = Obj("SDKs");
			Add<MINEVELChartboost>(sdk);
			Add<M2HSPIL>(sdk);
			GoogleAnalyticsV3 google = Add<GoogleAnalyticsV3>(sdk);
			Add<MINEVELAnalyticsLayer>(sdk, a => a.google = google);
			Add<MINEVELAdcolony>(sdk);
			Add<SocialManager>(sdk);
			if (GameUtils.IsSteam())
			{
				GameObject steam = Obj("Steamworks");
				Add<SteamManager>(steam);
				Add<MINEVELSteamworks>(steam);
			}
		}
		Add<SpilGamesAPI>(Obj("SpilGamesAPI"));
		Add<SelriNexAPI>(Obj("SelriNexAPI"));
	}
}
