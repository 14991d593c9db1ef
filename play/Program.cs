using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does Unity's part. Loads scene 0, then reads commands from standard input, one a line.
/// Usage: play [FLAVOUR] [--prefs FILE]   (FLAVOUR: see Flavour.Names; default desktop)
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string flavour = "desktop", prefs = "PlayerPrefs.txt";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else flavour = args[i];
		}
		if (!Flavour.IsKnown(flavour))
		{
			Console.Error.WriteLine("Unknown flavour '" + flavour + "'. Flavours: " + string.Join(", ", Flavour.Names) + " (join editions with +, e.g. web+winter)");
			return 2;
		}
		Boot.Start(flavour, prefs);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			Commands.Run(line);
		}
		Host.Shutdown();
		return 0;
	}
}

/// <summary>Starts a fresh run of the game: the scene table, the build flavour, the prefs file, then scene 0.</summary>
public static class Boot
{
	public static void Start(string flavour, string prefsPath, Action beforeScene0 = null)
	{
		Host.Reset();
		SceneTable.Register();
		Flavour.Apply(flavour);
		PlayerPrefs.path = prefsPath;
		if (beforeScene0 != null) beforeScene0();
		Host.Start();
	}
}

/// <summary>The typed commands of DESIGN.md, shared by play and the tests.</summary>
public static class Commands
{
	public static void Run(string line)
	{
		string[] p = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0 || p[0].StartsWith("#")) return;
		Host.Print("> " + line.Trim());
		switch (p[0])
		{
			case "frames": Host.RunFrames(int.Parse(p[1])); break;
			case "seconds": Host.RunSeconds(float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)); break;
			case "send":
				if (p.Length < 3) { Host.Print("usage: send OBJECT METHOD [ARG]"); break; }
				Host.Send(p[1], p[2], p.Length > 3 ? string.Join(" ", p.Skip(3)) : null);
				break;
			case "type":
				if (p.Length < 3) { Host.Print("usage: type OBJECT TEXT"); break; }
				Type(p[1], string.Join(" ", p.Skip(2)));
				break;
			case "key":
				if (p.Length < 3 || (p[2] != "down" && p[2] != "up")) { Host.Print("usage: key NAME down|up"); break; }
				Host.SetKey(p[1], p[2] == "down");
				break;
			case "axis":
				if (p.Length < 3) { Host.Print("usage: axis NAME VALUE"); break; }
				Host.SetAxis(p[1], float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "touch":
				// The screen positions X,Y held from now on; none lifts every finger.
				Host.SetTouches(p.Skip(1).Select(t => t.Split(',')).Select(xy => new Touch { position = new Vector2(
					float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture)) }).ToArray());
				break;
			case "screen":
				foreach (string s in ScreenText()) Host.Print("  " + s);
				break;
			case "load":
				Application.LoadLevel(int.Parse(p[1]));
				Host.FlushLoad();
				break;
			default: Host.Print("Unknown command: " + p[0] + " (frames, seconds, send, type, key, axis, touch, screen, load, quit)"); break;
		}
	}

	/// <summary>Types text into the UIInput on the object, or picks it in its UIPopupList, as a player would.</summary>
	public static void Type(string objectName, string text)
	{
		GameObject go = GameObject.Find(objectName);
		UIPopupList popup = go == null ? null : go.GetComponent<UIPopupList>();
		UIInput input = go == null ? null : go.GetComponent<UIInput>();
		if (popup != null) popup.selection = text;
		else if (input != null) input.text = text;
		else Host.Print("No input or popup list named " + objectName);
	}

	/// <summary>What a player would read: the text of every active label, NGUI colour codes removed.</summary>
	public static List<string> ScreenText()
	{
		List<string> lines = new List<string>();
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
		{
			string t = System.Text.RegularExpressions.Regex.Replace(l.text ?? "", @"\[([0-9A-Fa-f]{6}|-)\]", "").Trim();
			if (t.Length == 0 || !l.isVisible) continue;
			lines.Add(l.name + ": " + t.Replace("\n", " | "));
		}
		return lines;
	}
}
