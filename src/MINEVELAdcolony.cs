/*
 * Plays rewarded AdColony videos and pays out their reward as cash. Awake sets SP, hooks the
 * finish and reward callbacks, and configures the zone used by every later call. StartVideo mutes
 * audio through StopSound and then plays the ad. Sound comes back through ResumeSound when the
 * video finishes, or at once when no ad is available and an alert is shown. The static sound
 * helpers are shared with the interstitial ad code.
 */
using UnityEngine;

/// <summary>
/// Used for video ads.
/// </summary>
public class MINEVELAdcolony : MonoBehaviour
{
    private string zoneID = string.Empty;
    
    public static MINEVELAdcolony SP;
	public void Awake()
	{
        SP = this;
		AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnV4VCResult = OnV4VCResult;
        
        zoneID = "YOUR_ADCOLONY_ZONE_ID";

        AdColony.Configure(
            "version:1.0,store:google",
			"YOUR_ADCOLONY_APP_ID",
            zoneID
        );
	}
    
    /// <summary>
    /// Volume saved by StopSound. It is saved only while the volume is above 0, so a second
    /// StopSound does not overwrite it with the muted 0: 0.8 is saved and muted, the next call
    /// keeps 0.8, and ResumeSound restores 0.8.
    /// </summary>
    static float orgVolume = 1;
    
    public bool HaveVideo()
    {
        return AdColony.IsV4VCAvailable(zoneID);
    }

    public static void StopSound()
    {
        if (AudioListener.volume > 0)
        {
            orgVolume = AudioListener.volume;
            AudioListener.volume = 0;
        }
    }

    public static void ResumeSound()
    {
        AudioListener.volume = orgVolume;
    }

    public void StartVideo()
    {
        StopSound();
        PlayV4VCAd(zoneID, false, false);
    }

    public int GetRewardAmount()
    {
        Debug.Log(AdColony.GetV4VCAmount() + " and REWAAAA " + AdColony.GetV4VCAmount(zoneID));
        return AdColony.GetV4VCAmount(zoneID);
    }
    
    
    /// <summary>
    /// prePopup chooses between the offer dialog and showing the ad directly. StartVideo passes
    /// false for both flags. The zoneID parameter shadows the field.
    /// </summary>
    private void PlayV4VCAd(string zoneID, bool prePopup, bool postPopup)
    {
        if( AdColony.IsV4VCAvailable(zoneID) ) {
            Debug.Log("Play AdColony V4VC Ad");
            if( prePopup )
             {
                AdColony.OfferV4VC(postPopup, zoneID);
            } else {
                AdColony.ShowV4VC(postPopup, zoneID);
            }
        } else {
            string title = Language.Get("ADCOLONY_TITLE", "Shop");
            string message = Language.Get("ADCOLONY_MSG", "Shop");
            string okButton = Language.Get("CONTINUE", "Game");
            // StartVideo already muted the game, so sound must be restored here because no finish
            // callback will follow.
            ResumeSound();
            EtceteraAndroid.showAlert(title, message, okButton);
            Debug.Log("V4VC Ad Not Available");
        }
    }
    
    void OnVideoFinished(bool adShown)
    {
        ResumeSound();
        Debug.Log("On Video Finished");
    }
    
    /// <summary>
    /// Only a successful result pays out, and the cash is saved straight away.
    /// </summary>
    private void OnV4VCResult(bool success, string name, int amount)
    {
        if (success){
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
            PlayerManager.SP.GiveCash(amount);
            PlayerManager.SP.SaveInfo();
        }
        else
        {
            Debug.LogWarning("V4VC FAILED!");
        }
    }
}
