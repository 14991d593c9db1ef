// Stand-in for the publisher's web portal script (SelriNexAPI: store links through the page): no page is here, so it records what was asked.
using System.Collections.Generic;
using UnityEngine;

public class SelriNexAPI : MonoBehaviour
{
	public static SelriNexAPI SP;

	/// <summary>What the game asked, one line a call: the member's name.</summary>
	public static readonly List<string> requests = new List<string>();

	/// <summary>Test-only: the page opens the Amazon link itself (OpenAmazonLink answers true); no page does by default.</summary>
	public static bool pageOpensAmazonLink;

	void Awake()
	{
		SP = this;
	}

	public bool OpenAmazonLink()
	{
		Ask("OpenAmazonLink");
		return pageOpensAmazonLink;
	}

	public void OpenAppStoreLink() { Ask("OpenAppStoreLink"); }
	public void OpenGooglePlayLink() { Ask("OpenGooglePlayLink"); }

	static void Ask(string call)
	{
		requests.Add(call);
		Debug.Log("SelriNexAPI: " + call);
	}
}
