/*
 * Unlocks the social-media car once the player shares the game. Share requests go out through
 * DoFacebookShare and DoTwitterShare, and the Facebook, Twitter and share-sheet callbacks call
 * UnlockNewsVan when they report success. Handlers are attached in OnEnable and detached in
 * OnDisable, and a Twitter login success retries the share after two seconds. A stored attempt
 * counter also unlocks the van after enough share attempts, whatever the callbacks report.
 */
using UnityEngine;
using System;


public class SocialManager : MonoBehaviour
{
	
	public static SocialManager SP;
	
	void Awake(){
		// Twitter is initialised in Awake, before any share can be requested.
		SP = this;

		TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
	}
	
	/// <summary>
	/// Marks the first social-media car that is not yet purchasable, saves at once and respawns the
	/// garage car. The break limits this to one car per call, so repeated successes do nothing
	/// more.
	/// </summary>
	void UnlockNewsVan(){
		foreach(CarInfo ci in PlayerManager.SP.cars){
			// A van already unlocked is left as it is.
			if(ci.specialUnlockType == CarSpecialUnlockType.socialmedia && !ci.canBePurchased){
				MINEVELAnalyticsLayer.TrackEvent("game.socialmedia", "newsvanunlocked", "newsvanunlocked");
				ci.canBePurchased = true;
				ci.wasJustUnlocked = true;
				PlayerManager.SP.SaveInfo();
				//there might be still cars to be bought
				if (Garage.SP != null)
					Garage.SP.SpawnCar (); 
				break;
			}
		}
	}
	
	void OnEnable()
	{
		TwitterManager.loginSucceededEvent += twitterLoginSucceeded;
		FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedWithUrlEvent;
		TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
		TwitterManager.tweetSheetCompletedEvent += tweetSheetCompletedEvent;
	}
	
	
	/// <summary>
	/// Mirrors OnEnable, so a disabled object gets no callbacks and enabling it again does not add
	/// a second handler.
	/// </summary>
	void OnDisable()
	{
		// Remove all event handlers
		TwitterManager.loginSucceededEvent -= twitterLoginSucceeded;
		FacebookManager.dialogCompletedWithUrlEvent -= dialogCompletedWithUrlEvent;
		TwitterManager.requestDidFinishEvent -= requestDidFinishEvent;
		TwitterManager.tweetSheetCompletedEvent -= tweetSheetCompletedEvent;
	}
	
	
	// FACEBOOK: unlock when the dialog redirects with a post id rather than at the actual post (the post itself might still fail)
	void dialogCompletedWithUrlEvent( string url)
	{
		Debug.Log( "dialogCompletedWithUrlEvent " + url);
			
		//added "post_id" in the swf for marking its a correct one
		if(url.Contains("post_id")){
			UnlockNewsVan();
		}
		
	}
	

	// TWITTER
	void twitterLoginSucceeded( string username )
	{
		Debug.Log( "twitterLoginSucceeded" );
		
		
		// After the delay, DoTwitterShare finds the session logged in and posts; it also counts as
		// another attempt.
		Invoke("DoTwitterShare", 2f);
	}
	
	void requestDidFinishEvent( object result )
	{
		Debug.Log( "requestDidFinishEvent " + result);
		
		// Any non-null result counts as a successful post.
		if(result != null)
		{
			UnlockNewsVan();
		}
	}
	

	void tweetSheetCompletedEvent( bool didSucceed )
	{
		Debug.Log( "tweetSheetCompletedEvent " + didSucceed);
		
		if(didSucceed)
		{
			UnlockNewsVan();
		}
	}
	
	
	public static string GetLinkToThisPlatformDownload() {
		
		// The store link depends on the build flavour, with the general site as the fallback.
		if(GameUtils.buildSettings.IsGooglePlay() ) 
		{
			return "https://play.google.com/store/apps/details?id=com.example.google.crashdrive2"; 

		}else if(GameUtils.buildSettings.IsAmazon()) 
		{
			return "http://www.amazon.com/gp/mas/dl/android?p=com.example.amazon.crashdrive2"; 
		}

		return "http://crashdrive2.example"; 

	}
	
	
	//FOR FACEBOOK
	public void DoFacebookShare(){
		
		// The attempt is counted before the dialog opens, so shares that are abandoned still
		// count.
		GetNewsVanAttempt();
		
		Debug.Log("DoFacebookShare");
		
		var properties = new System.Collections.Generic.Dictionary<string, object>();

		properties.Add ("link", GetLinkToThisPlatformDownload());
		properties.Add ("name", Language.Get("SOCIAL_SHARE_TITLE", "MainMenu"));
		properties.Add ("picture", "http://crashdrive2.example/socialShareImage.jpg");
		properties.Add ("caption", Language.Get("SOCIAL_SHARE_TEXT", "MainMenu"));
		properties.Add ("description", Language.Get("SOCIAL_SHARE_WINDOWDESCR", "MainMenu"));

		FacebookCombo.showFacebookShareDialog( properties );
	}
	
	//FOR TWITTER
	public void DoTwitterShare(){
		
		GetNewsVanAttempt();
		
		Debug.Log("DoTwitterShare");
		
		// When not logged in, only the login dialog opens; the post follows from
		// twitterLoginSucceeded.
		if(!TwitterCombo.isLoggedIn())
		{
			TwitterCombo.showLoginDialog();
		}else{
			TwitterCombo.postStatusUpdate(Language.Get("SOCIAL_SHARE_TITLE", "MainMenu") 
		                                     + " " + GetLinkToThisPlatformDownload() );
		}
	}
	
	
	//SOCIAL KIT EVENTS
	
	void didShareItemsEvent()
	{
		Debug.Log("didShareItemsEvent");

		UnlockNewsVan();

	}
	
	void DidShareSocialOn(string activityType){
		
		Debug.Log("DidShareSocialOn " + activityType);
		
		//https://developer.apple.com/library/IOs/documentation/UIKit/Reference/UIActivity_Class/Reference/Reference.html#//apple_ref/doc/constant_group/Built_in_Activity_Types
		if(activityType.Contains("PostToFacebook")||activityType.Contains("PostToTwitter")){
			UnlockNewsVan();
		}
	}
	
	void GetNewsVanAttempt(){
		int attempt = PlayerPrefs.GetInt("newsVanAttempt", 0); 
		// The stored count is checked before it is incremented: calls that find 0, 1 or 2 do
		// nothing, and the fourth and later calls unlock.
		if(PlayerPrefs.GetInt("newsVanAttempt", 0) >= 3){
			UnlockNewsVan();
		}
		
		attempt++;
		PlayerPrefs.SetInt("newsVanAttempt", attempt); 
	}
}
