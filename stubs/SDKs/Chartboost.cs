// Stand-in for the Chartboost Unity plugin (interstitials, more apps): it records and prints each request; no ad is ever ready unless a test says so.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Chartboost
{
	public static event Action<string, string> didFinishInterstitialEvent;
	public static event Action<string, string> didFinishMoreAppsEvent;
	public static event Action<string, string> didFinishRewardedVideoEvent;

	/// <summary>What the game asked, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> requests = new List<string>();

	/// <summary>Test-only: ads are there to be shown.</summary>
	public static bool adsAvailable;

	static string interstitialShown, moreAppsShown; // locations on screen; null when none

	static void Record(string request, bool shown = false)
	{
		requests.Add(request);
		Debug.Log("Chartboost: " + request + (shown ? " (shown)" : ""));
	}

	public static void init(string appId, string appSignature, string iosAppId, string iosAppSignature, bool flag)
	{
		Record("init " + appId + " " + iosAppId);
	}

	public static void cacheInterstitial(string location) { Record("cacheInterstitial " + location); }
	public static void cacheMoreApps(string location) { Record("cacheMoreApps " + location); }

	public static void showInterstitial(string location)
	{
		Record("showInterstitial " + location, adsAvailable);
		if (adsAvailable) interstitialShown = location;
	}

	public static void showMoreApps(string location)
	{
		Record("showMoreApps " + location, adsAvailable);
		if (adsAvailable) moreAppsShown = location;
	}

	/// <summary>Test-only: the player closes the interstitial on screen (didFinishInterstitialEvent). False when none is shown.</summary>
	public static bool CloseInterstitial()
	{
		if (interstitialShown == null) return false;
		string location = interstitialShown;
		interstitialShown = null;
		if (didFinishInterstitialEvent != null) didFinishInterstitialEvent(location, "dismiss");
		return true;
	}

	/// <summary>Test-only: the player closes the more-apps page on screen (didFinishMoreAppsEvent). False when none is shown.</summary>
	public static bool CloseMoreApps()
	{
		if (moreAppsShown == null) return false;
		string location = moreAppsShown;
		moreAppsShown = null;
		if (didFinishMoreAppsEvent != null) didFinishMoreAppsEvent(location, "dismiss");
		return true;
	}
}
