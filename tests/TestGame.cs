using System;
using System.Globalization;
using System.IO;
using System.Linq;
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

	/// <summary>
	/// Writes prefs (key, value pairs: int, float or string) as PlayerPrefs keeps them ("key TAB i|f|s TAB value"), after
	/// what the file holds, so a later line overrides an earlier one; with no file, to a new one. Returns the file.
	/// </summary>
	public static string Prefs(string path, params object[] keys)
	{
		path = path ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid() + ".prefs");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.AppendAllLines(path, Enumerable.Range(0, keys.Length / 2).Select(i => keys[2 * i] + "\t"
			+ (keys[2 * i + 1] is int ? "i" : keys[2 * i + 1] is float ? "f" : "s") + "\t" + Convert.ToString(keys[2 * i + 1], CultureInfo.InvariantCulture)));
		return path;
	}

	public static void Run(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c);
	}
}
