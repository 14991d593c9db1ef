/*
 * Sets the engine's platform flags and a fresh BuildSettings from a flavour string of names joined
 * with '+'. IsKnown checks every part against Names before Apply runs.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>The build flavours the start takes: what building for that target would set.</summary>
public static class Flavour
{
	public static readonly string[] Names = { "desktop", "steam", "web", "android", "iphone", "amazon", "tank", "winter" };

	/// <summary>
	/// "web+winter" passes because both parts are in Names, while "web+" fails because its empty
	/// second part matches nothing.
	/// </summary>
	public static bool IsKnown(string flavour) { return flavour.Split('+').All(f => Names.Contains(f)); }

	public static void Apply(string flavour)
	{
		// Resets to desktop defaults before each part is applied, so a later platform part
		// overrides an earlier one.
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.isWebPlayer = false;
		BuildSettings b = GameUtils.buildSettings = new BuildSettings();
		foreach (string f in flavour.Split('+'))
		{
			// "desktop" matches no case and keeps the defaults.
			switch (f)
			{
				case "steam": b.store = BuildSettings.Store.Steam; break;
				case "web": Application.platform = RuntimePlatform.WindowsWebPlayer; Application.isWebPlayer = true; break;
				case "android": Application.platform = RuntimePlatform.Android; b.store = BuildSettings.Store.GooglePlay; break;
				case "amazon": Application.platform = RuntimePlatform.Android; b.store = BuildSettings.Store.Amazon; break;
				case "iphone": Application.platform = RuntimePlatform.IPhonePlayer; break;
				case "tank": b.tankBattle = true; break;
				case "winter": b.winterEdition = true; break;
			}
		}
	}
}
