using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as play does, with its own PlayerPrefs file, quietly.</summary>
public static class TestGame
{
	public static string Start(string flavour = "desktop", string prefs = null)
	{
		Host.Echo = false;
		prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid() + ".prefs");
		Boot.Start(flavour, prefs);
		return prefs;
	}

	public static void Run(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c);
	}
}
