// Stand-in for the publisher's web portal script (SpilGamesAPI: branding logo, game breaks, more games): no page is here, so it records what was asked.
using System.Collections.Generic;
using UnityEngine;

public class SpilGamesAPI : MonoBehaviour
{
	public static SpilGamesAPI SP;

	/// <summary>The portal's own logo for Branding; none unless a test sets one.</summary>
	public static bool _hasTexture;
	public static Texture2D _logo;

	/// <summary>What the game asked, one line a call: the member's name.</summary>
	public static readonly List<string> requests = new List<string>();

	void Awake()
	{
		SP = this;
	}

	public void ClickOnBranding() { Ask("ClickOnBranding"); }
	public void GameBreak() { Ask("GameBreak"); }
	public void ShowSpilMoreGames() { Ask("ShowSpilMoreGames"); }

	static void Ask(string call)
	{
		requests.Add(call);
		Debug.Log("SpilGamesAPI: " + call);
	}
}
