using System;
using System.Linq;
using UnityEngine;

/// <summary>The build flavours the start takes: what building for that target would set.</summary>
public static class Flavour
{
	public static readonly string[] Names = { "desktop", "steam", "web", "android", "iphone", "amazon", "tank", "winter" };

	public static bool IsKnown(string flavour) { return flavour.Split('+').All(f => Names.Contains(f)); }

	public static void Apply(string flavour)
	{
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.isWebPlayer = false;
		foreach (string f in flavour.Split('+'))
		{
			switch (f)
			{
				case "web": Application.platform = RuntimePlatform.WindowsWebPlayer; Application.isWebPlayer = true; break;
				case "android": case "amazon": Application.platform = RuntimePlatform.Android; break;
				case "iphone": Application.platform = RuntimePlatform.IPhonePlayer; break;
			}
		}
	}
}
