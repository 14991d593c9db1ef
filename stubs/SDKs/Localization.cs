// Stand-in for M2H's Localization package (Language, LanguageCode): no language sheets are here, so Get answers the key.
using System;
using UnityEngine;

/// <summary>The languages the code names and the options list offers; EN first, the default.</summary>
public enum LanguageCode { EN, AR, DE, ES, FR, ID, IT, JA, NL, PL, PT, PT_BR, RU, SV, TR, UK, ZH }

public static class Language
{
	/// <summary>The PlayerPrefs key the chosen language is kept under, so it outlives a scene reload and a restart.</summary>
	public const string PrefKey = "language";

	static bool loaded;
	static LanguageCode current;

	public static LanguageCode CurrentLanguage()
	{
		if (!loaded)
		{
			loaded = true;
			string code = PlayerPrefs.GetString(PrefKey, "EN");
			current = Array.IndexOf(GetLanguages(), code) >= 0 ? (LanguageCode)Enum.Parse(typeof(LanguageCode), code) : LanguageCode.EN;
		}
		return current;
	}

	public static string Get(string key) { return key; }
	public static string Get(string key, string sheet) { return key; }

	public static string[] GetLanguages() { return Enum.GetNames(typeof(LanguageCode)); }

	/// <summary>Makes code (a LanguageCode name) the current language and keeps it in PlayerPrefs; an unknown code changes nothing.</summary>
	public static void SwitchLanguage(string code)
	{
		if (Array.IndexOf(GetLanguages(), code) < 0) return;
		current = (LanguageCode)Enum.Parse(typeof(LanguageCode), code);
		loaded = true;
		PlayerPrefs.SetString(PrefKey, code);
	}
}
