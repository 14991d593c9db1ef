/*
 * Decides on Start whether the branding logo stays visible for the current platform, swaps in a
 * texture supplied by SpilGamesAPI when one is available, and forwards logo presses to
 * SpilGamesAPI. Its static helpers build an outbound link whose query string carries tracking
 * parameters.
 */
using UnityEngine;


public class Branding : MonoBehaviour {
	public bool alwaysShowOnMobile=false;
	public UITexture customBrandingTexture;
	public GameObject defaultBranding;
	
	void Start () {
		// Mobile hides the logo unless alwaysShowOnMobile is set, web keeps it only in scene index
		// 1, and standalone always hides it.
		if(GameUtils.IsMobile() && !alwaysShowOnMobile){
			gameObject.SetActive(false);
		}
		else if(GameUtils.IsWeb()){
			if(Application.loadedLevel!=1)
		    	gameObject.SetActive(false);
		}
		else if(!GameUtils.IsWeb() && !GameUtils.IsMobile()){//PC Standalone
			gameObject.SetActive(false);
		}
		// Still runs after deactivation, so the custom texture is already set if the object is
		// re-enabled.
		CheckCustomBranding();
	}
	
	public void CheckCustomBranding (){
		if(SpilGamesAPI._hasTexture)
			SetCustomBranding(SpilGamesAPI._logo);	
	}
	
	private void SetCustomBranding (Texture2D newTexture){
		customBrandingTexture.gameObject.SetActive(true);
		customBrandingTexture.mainTexture = newTexture;
		defaultBranding.SetActive(false);
	}
			
	public void On_Press_Branding(){
		if(SpilGamesAPI.SP != null)
			SpilGamesAPI.SP.ClickOnBranding();
	}
	
	public static bool IsA10Site()
    {
        // The comparison ignores case, but any scheme or path in webURL prevents a match.
        return WebCommunication.webURL.ToLower() == "a10.com".ToLower() || WebCommunication.webURL.ToLower() == "www.a10.com".ToLower();
    }
	
	public static string GetA10URL()
    {
		var src = GetA10Tracking();
		
		// On that site itself the tracking query is dropped, leaving only the bare root link.
		if (IsA10Site())
			src = string.Empty;
		
        return "http://www.a10.com/" + src;
    }
	
	public static string GetA10Tracking()
    {
        var src = Application.absoluteURL;
        // Removing srcValue from the page URL leaves only the hosting location as utm_source.
        if (Application.srcValue != string.Empty)
            src = src.Replace(Application.srcValue, string.Empty);

        var finalUtmCode = "?utm_medium=brandedgames_external&utm_campaign=crashdrive2&utm_source=" + src +
        "&utm_content=branding_logo";
		
		return finalUtmCode;
	}
}
