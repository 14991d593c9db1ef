/*
 * Shows the splash screen, then loads the next scene in build order once it has streamed in and
 * minWaitTime has passed. Awake adjusts the logo tweens, shortens the wait on desktop players and
 * runs the Steam file check. Update reports branding clicks on web and shows streaming progress in
 * the label.
 */
using UnityEngine;
using System.Collections;

public class Preloader : MonoBehaviour
{
    public float minWaitTime;
    public UILabel laodingLabel;
    public UISprite a10Tween;
    public UISprite minevelTween;
    
    string loadTxt;

    void Awake()
    {
        TweenAlpha[] tweens = minevelTween.GetComponents<TweenAlpha>();
        foreach( TweenAlpha t in tweens )
        {
            // Makes each fade tween on the logo start 2.1 s sooner.
            t.delay -= 2.1f;
        }
        a10Tween.gameObject.SetActive(false);
        if (UnityEngine.Application.platform == RuntimePlatform.OSXPlayer || UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // On desktop players, copies the logo sprite and scale onto the hidden sprite and cuts
            // the minimum wait to 1 s.
            a10Tween.spriteName = minevelTween.spriteName;
            a10Tween.transform.localScale = minevelTween.transform.localScale;
            minWaitTime = 1;
        }
        if (GameUtils.IsSteam())
        {
            PreHash.Check();
        }
        // Keeps the original label text, so Update can append the percentage without repeating it.
        loadTxt = laodingLabel.text;
    }

    IEnumerator Start()
    {        
        
		// Loops until both conditions hold: the next scene has streamed in and at least
		// minWaitTime seconds have passed.
		while(!Application.CanStreamedLevelBeLoaded(Application.loadedLevel+1) || Time.timeSinceLevelLoad < minWaitTime)
		{
			yield return 0;
		}
		
		GUIUtils.EnableLoadingWheel();
        Application.LoadLevel(Application.loadedLevel+1);
    }
    
    void Update()
    {
        // During the first 3 s on web, a click inside the screen width counts as a branding click.
        if( GameUtils.IsWeb() && Time.timeSinceLevelLoad < 3f )
        {
            if( Input.GetMouseButtonDown(0) )
            {
                if( Input.mousePosition.x >= 0 && Input.mousePosition.x < Screen.width )
                {
                    if( SpilGamesAPI.SP != null )
                    {
                        SpilGamesAPI.SP.ClickOnBranding();
                    }
                }
            }
        }
		if (Application.isWebPlayer)
		{
			// Stream progress runs from 0 to 1 and is truncated to a whole percent, so 0.426 shows
			// as 42%.
			int loadProgress =  (int) (Application.GetStreamProgressForLevel(Application.loadedLevel + 1) * 100);

			laodingLabel.text = loadTxt + " " + loadProgress + "%";
		}

    }
}
