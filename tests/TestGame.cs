using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as play does, with its own PlayerPrefs file, quietly.</summary>
public static class TestGame
{
	/// <summary>beforeScene0: a test's own set-up between the fresh start and scene 0 (e.g. starting the Steam stand-in's client).</summary>
	public static string Start(string flavour = "desktop", string prefs = null, Action beforeScene0 = null)
	{
		Host.Echo = false;
		prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid() + ".prefs");
		Boot.Start(flavour, prefs, beforeScene0);
		return prefs;
	}

	public static void Run(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c);
	}
}
