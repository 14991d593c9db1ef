/*
 * Sends each game event to Flurry, Adjust and Google Analytics through static helpers, and each
 * helper returns at once while M2HSPIL.SP is null. Adjust event names get dots replaced with
 * underscores. The component starts the Flurry session in Awake, choosing the key by store, and
 * the Google session in Start. It reports pause, resume, quit and every scene load as events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used for sending analytics to various backends 
/// - Flurry
/// - GoogleAnalytics
/// - Adjust
/// </summary>
public class MINEVELAnalyticsLayer : MonoBehaviour
{
    public GoogleAnalyticsV3 google;


    public static void TrackEvent(string eventName)
    {
        if (M2HSPIL.SP == null)
            return;

        FlurryAndroid.logEvent(eventName);

        // For example, "game.paused" is sent to Adjust as "game_paused".
        Adjust.trackEvent(eventName.Replace(".", "_"), null);

        if(GoogleAnalyticsV3.getInstance() != null)
            GoogleAnalyticsV3.getInstance().LogEvent(eventName, eventName, eventName, 0);
    }

    /// <summary>
    /// Flurry starts timing the event, while Adjust receives a plain event and Google receives
    /// nothing. EndTimedEvent closes the timing in Flurry only.
    /// </summary>
    public static void TrackTimedEvent(string eventName)
    {
        if (M2HSPIL.SP == null)
            return;

        FlurryAndroid.logEvent(eventName, true);

        Adjust.trackEvent(eventName.Replace(".", "_"), null);
    }

    public static void EndTimedEvent(string eventName)
    {
        if (M2HSPIL.SP == null)
            return;

        FlurryAndroid.endTimedEvent(eventName);
    }

    /// <summary>
    /// This overload skips Google Analytics.
    /// </summary>
    public static void TrackEvent(string eventName, Dictionary<string, string> param)
    {
        if (M2HSPIL.SP == null)
            return;

        Adjust.trackEvent(eventName.Replace(".", "_"), param);

        FlurryAndroid.logEvent(eventName, param);
    }

    /// <summary>
    /// Adjust and Flurry receive a one-entry dictionary of action and value as given. For Google
    /// only, an empty action becomes the event name and an empty value becomes the action:
    /// ("game.scene", "scene", "") logs the label "scene".
    /// </summary>
    public static void TrackEvent(string eventName, string action, string value)
    {
        if (M2HSPIL.SP == null)
            return;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(action, value);

        Adjust.trackEvent(eventName.Replace(".", "_"), dict);

        if(GoogleAnalyticsV3.getInstance() != null)
        {
            if (action == string.Empty)
                action = eventName;

            if (value == string.Empty)
                value = action;
            
            GoogleAnalyticsV3.getInstance().LogEvent(eventName, action, value, 0);
        }
        
        FlurryAndroid.logEvent(eventName, dict);
    }


    void Awake()
    {
        if (GameUtils.buildSettings.IsAmazon())
            FlurryAndroid.onStartSession("YOUR_FLURRY_AMAZON_API_KEY", false, false);
        else
            FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
    }
    
    void Start()
    {
        google.StartSession();
        // Start runs the scene handler for the first scene, so it is reported like later loads.
        OnLevelWasLoaded(Application.loadedLevel);
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
            TrackEvent("game.paused");
        else
            TrackEvent("game.resumed");
    }

    void OnApplicationQuit()
    {
        TrackEvent("game.quit");
    }

    void OnLevelWasLoaded(int level)
    {
        TrackEvent("game.scene", "scene", Application.loadedLevelName);

        if(GoogleAnalyticsV3.getInstance() != null)
            GoogleAnalyticsV3.getInstance().LogScreen(Application.loadedLevelName);

    }
}
