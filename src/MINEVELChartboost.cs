/*
 * Keeps a single persistent Chartboost component that sets up interstitial and more-apps ads. It
 * mutes the game while an ad is shown and restores sound when any ad finishes. Awake removes
 * duplicates, survives scene loads, and turns itself off for two build targets. Otherwise it
 * initializes with store-specific ids and caches more-apps ads at once and an interstitial after
 * 10 seconds. ShowChartBoost shows an interstitial at a location, mutes through the shared static
 * helpers in MINEVELAdcolony, and schedules another cache.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Used for interstitial ads.
/// </summary>
public class MINEVELChartboost : MonoBehaviour
{
	public static MINEVELChartboost SP = null;
	
	public static bool disabledChartboost = false;
		
	void Awake()
	{
        // A later instance destroys its whole GameObject, and SP keeps the first one.
        if (SP != null && SP != this)
        {
			Debug.Log("Kill MINEVELChartboost");
		    Destroy(this.gameObject);
		    return;
        }
        SP = this;

        DontDestroyOnLoad(this);

        if(GameUtils.buildSettings.IsOuya() || GameUtils.buildSettings.IsGameStick())
        {
            // With the flag set, init and event hooks are skipped, and DelayCacheAds and CacheAll
            // do nothing.
            disabledChartboost = true;
            return;
        }

        if (GameUtils.buildSettings.IsAmazon())
        {
            Chartboost.init("YOUR_CHARTBOOST_AMAZON_APP_ID", 
                "YOUR_CHARTBOOST_AMAZON_APP_SIGNATURE", 
                "YOUR_CHARTBOOST_IOS_APP_ID",
                "YOUR_CHARTBOOST_IOS_APP_SIGNATURE",
                true);
        }
        else
        {
            Chartboost.init("YOUR_CHARTBOOST_APP_ID",
			"YOUR_CHARTBOOST_APP_SIGNATURE",
			"YOUR_CHARTBOOST_IOS_APP_ID",
			"YOUR_CHARTBOOST_IOS_APP_SIGNATURE",
                true);

        }

        // The first interstitial cache waits 10 seconds.
        StartCoroutine(DelayCacheAds());

        Chartboost.cacheMoreApps("more");
		
		Chartboost.didFinishRewardedVideoEvent += DidFinishRewardedVideoEvent;
		Chartboost.didFinishInterstitialEvent += DidFinishInterstitialEvent;
        Chartboost.didFinishMoreAppsEvent += DidFinishMoreAppsEvent;
	}
    
    /// <summary>
    /// All three finish handlers only restore the volume saved by StopSound.
    /// </summary>
    void DidFinishRewardedVideoEvent(string loc, string action)
    {
        MINEVELAdcolony.ResumeSound();
    }
    
    void DidFinishInterstitialEvent(string loc, string reason)
    {
        MINEVELAdcolony.ResumeSound();
    }

    void DidFinishMoreAppsEvent(string loc, string reason)
    {
        MINEVELAdcolony.ResumeSound();
    }
    

    void StartedVideo()
    {
        MINEVELAdcolony.StopSound();
    }
    
    public static void ShowMoreGames()
    {
        Chartboost.showMoreApps("more");
    }
    
    public void ShowChartBoost(string location)
    {
		Chartboost.showInterstitial(location);
        StartedVideo();
        
        StartCoroutine(DelayCacheAds());
    }
    
    /// <summary>
    /// Each call starts its own coroutine, so several shows within 10 seconds each request another
    /// cache.
    /// </summary>
    public IEnumerator DelayCacheAds()
    {
        if(disabledChartboost) yield break;

        yield return new WaitForSeconds(10.0f);
        CacheAll();
    }
    
    public void CacheAll()
    {
        if(disabledChartboost) return;
        Chartboost.cacheInterstitial("default");
    }
}
