// Stand-in for prime31's social networking plugin (TwitterCombo/TwitterManager, FacebookCombo/FacebookManager): no one logs in and no share completes unless a test says so.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FacebookCombo
{
	/// <summary>What the game asked of Facebook, one line a call: the member's name, then its arguments (k=v,k=v).</summary>
	public static readonly List<string> requests = new List<string>();

	internal static bool dialogOpen;

	public static void showFacebookShareDialog(Dictionary<string, object> parameters)
	{
		requests.Add("showFacebookShareDialog " + string.Join(",", parameters.Select(kv => kv.Key + "=" + kv.Value)));
		dialogOpen = true;
		Debug.Log("Facebook: share dialog shown");
	}
}

public static class FacebookManager
{
	public static event Action<string> dialogCompletedWithUrlEvent;

	/// <summary>Test-only: the open share dialog completes and redirects to url (dialogCompletedWithUrlEvent).
	/// False when no dialog is open.</summary>
	public static bool CompleteDialog(string url)
	{
		if (!FacebookCombo.dialogOpen) return false;
		FacebookCombo.dialogOpen = false;
		if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url);
		return true;
	}
}

public static class TwitterCombo
{
	/// <summary>What the game asked of Twitter, one line a call: the member's name, then its arguments.</summary>
	public static readonly List<string> requests = new List<string>();

	internal static string user;          // the logged-in user; null when no one
	internal static bool loginDialogOpen;
	internal static readonly List<string> unsentPosts = new List<string>();

	public static void init(string consumerKey, string consumerSecret) { requests.Add("init " + consumerKey); }

	public static bool isLoggedIn() { return user != null; }

	public static void showLoginDialog()
	{
		requests.Add("showLoginDialog");
		loginDialogOpen = true;
		Debug.Log("Twitter: login dialog shown");
	}

	public static void postStatusUpdate(string status)
	{
		requests.Add("postStatusUpdate " + status);
		if (user != null) unsentPosts.Add(status);
	}
}

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<bool> tweetSheetCompletedEvent;

	/// <summary>Test-only: the player logs in through the open login dialog (loginSucceededEvent).
	/// False when no login dialog is open.</summary>
	public static bool CompleteLogin(string username)
	{
		if (!TwitterCombo.loginDialogOpen) return false;
		TwitterCombo.loginDialogOpen = false;
		TwitterCombo.user = username;
		if (loginSucceededEvent != null) loginSucceededEvent(username);
		return true;
	}

	/// <summary>Test-only: the oldest status update a logged-in user posted goes through; requestDidFinishEvent
	/// brings the posted status as the result. False when there is none.</summary>
	public static bool CompletePost()
	{
		if (TwitterCombo.unsentPosts.Count == 0) return false;
		Dictionary<string, object> result = new Dictionary<string, object>();
		result["text"] = TwitterCombo.unsentPosts[0];
		TwitterCombo.unsentPosts.RemoveAt(0);
		if (requestDidFinishEvent != null) requestDidFinishEvent(result);
		return true;
	}
}
