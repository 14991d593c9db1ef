// Stand-in for the AdColony Unity plugin (V4VC rewarded video): no video is ever ready unless a test says so.
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool adShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	/// <summary>What the game asked, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> requests = new List<string>();

	/// <summary>Test-only: a video is ready to play, what it pays and the name of what it pays.</summary>
	public static bool videoAvailable;
	public static int rewardAmount;
	public static string currencyName = "Credits";

	static string playingZone; // the zone of the video on screen; null when none plays

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		requests.Add("Configure " + appVersion + " " + appId + " " + string.Join(" ", zoneIds));
	}

	public static bool IsV4VCAvailable(string zoneId) { return videoAvailable; }
	public static int GetV4VCAmount() { return rewardAmount; }
	public static int GetV4VCAmount(string zoneId) { return rewardAmount; }

	public static void OfferV4VC(bool postPopup, string zoneId) { Play("OfferV4VC", postPopup, zoneId); }
	public static void ShowV4VC(bool postPopup, string zoneId) { Play("ShowV4VC", postPopup, zoneId); }

	static void Play(string call, bool postPopup, string zoneId)
	{
		requests.Add(call + " " + postPopup + " " + zoneId);
		if (!videoAvailable) return;
		playingZone = zoneId;
		Debug.Log("AdColony: video playing (" + zoneId + ")");
	}

	/// <summary>Test-only: the video on screen ends, through the game's OnVideoFinished and OnV4VCResult;
	/// watched pays rewardAmount. False when no video was playing.</summary>
	public static bool FinishVideo(bool watched)
	{
		if (playingZone == null) return false;
		playingZone = null;
		if (OnVideoFinished != null) OnVideoFinished(true);
		if (OnV4VCResult != null) OnV4VCResult(watched, currencyName, watched ? rewardAmount : 0);
		return true;
	}
}
