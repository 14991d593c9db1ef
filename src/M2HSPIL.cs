using UnityEngine;
using System;

/// <summary>
/// This script acts as a layer between the game and SPIL/ChartBoost/etc...
/// We can enable disable/add our own ad networks through here.
/// </summary>
public class M2HSPIL : MonoBehaviour {
	// Grants easy call for M2HSPIL.SP.
	public static M2HSPIL SP;
	
	bool adsStarted; //set at the end of the intro / splash, so ads are being displayed in a screen that has already been seen by the user.

	void Awake() {
		SP = this;
	}

    void Start()
    {
        // On Steam, AdDidStart is never called, so the game start event is not tracked there.
        if (GameUtils.IsSteam())
        {
            return;
        }

        AdDidStart();
    }


	public static void ShowChartboost()
	{
		MINEVELChartboost.SP.ShowChartBoost("default");
	}

	public static void ShowMoreGames()
	{
		MINEVELChartboost.ShowMoreGames();
	}

	public static void WebMoreGames()
	{
        if (SpilGamesAPI.SP != null)
        {
            SpilGamesAPI.SP.ShowSpilMoreGames();
        }
        else
        {
            GameUtils.OpenURL(Branding.GetA10URL());
        }
	}

	// returns true if showed
	public bool CheckShowInterstitialAd(int minMinutesSinceLastAd)
	{
		// This start check applies only on iPhone; other platforms can show ads before AdDidStart
		// runs.
		if (!adsStarted && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Debug.Log("No CB because ads didnt start");
			return false;
		}

		if (Tutorial.DoingTutorial())
		{
			Debug.Log("No CB because tutorial didnt start");
			return false;
		}

        if (M2HIAP.hasBoughtAdRemove)
        {
            Debug.Log("No PollChartboost because we bought adremove");
            return false;
        }


		// Whole seconds since year 1: a tick is 100 ns, so 10,000,000 ticks make one second. Local
		// time is used, so a clock change can shorten or lengthen the wait.
		long nowSeconds = DateTime.Now.Ticks / 10000000;
		long lastAdSeconds = long.Parse(PlayerPrefs.GetString("lastChartBoost","0"));

		// On the first call no ad is shown; the current time is stored, so the minimum wait starts
		// counting from now.
		if (lastAdSeconds == 0)
		{
			Debug.Log("No CB because first time");
			PlayerPrefs.SetString("lastChartBoost",nowSeconds.ToString());
			return false;
		}

		// The stored time must be older than the given minutes. Example: with 5 minutes, the last
		// ad must be more than 300 seconds ago.
		if (lastAdSeconds < (nowSeconds - (minMinutesSinceLastAd*60)))
		{
			if (GameUtils.IsSteam())
            {
                return false;
            }
			else if (GameUtils.IsMobile())
            {
                ShowChartboost();
			}
            else if (GameUtils.IsWeb() && SpilGamesAPI.SP != null)
            {
                Debug.Log("Request SPIL GameBreak");
                SpilGamesAPI.SP.GameBreak();
            }
            else
			{
				Debug.Log("No AdsNextInterstitial on this platform");
                return false;
			}

			// The timestamp is only updated when an ad was requested, so skipped calls never
			// restart the wait.
			PlayerPrefs.SetString("lastChartBoost",nowSeconds.ToString());
			Debug.Log("MINEVEL: AdsNextInterstitial called");

			return true;
		}
		else
		{
			Debug.Log("No CB YET ");
		}

		return false;
	}

	// actually the app did start, which means the ads are started too
	public void AdDidStart()
	{
		Debug.Log("started adds");
		adsStarted = true;
		MINEVELAnalyticsLayer.TrackEvent("game.started");
	}
}
