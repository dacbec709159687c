using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Texts by key in the player's language. Each language offered has Resources/literals_LANG.txt,
/// one "key=value" a line ("\n" in a value is a line break, "{name}" a placeholder that
/// getLiteral(key, name, value) fills). A language without a file reads the English one; an
/// unknown key gives the key itself.
/// </summary>
public static class LocaleManager {
	private const string LANGUAGE_KEY = "language";

	private static string loadedLanguage;
	private static Dictionary<string, string> literals;

	/// <summary>
	/// The chosen language, else the device's, else "en". Setting it saves the choice.
	/// </summary>
	public static string currentLanguage {
		get {
			string lang = PlayerPrefs.GetString(LANGUAGE_KEY, string.Empty);
			if (string.IsNullOrEmpty(lang)) {
				CultureInfo culture = CultureInfo.CurrentUICulture;
				lang = string.IsNullOrEmpty(culture.Name) ? "en" : culture.TwoLetterISOLanguageName;
			}
			return lang;
		}
		set {
			PlayerPrefs.SetString(LANGUAGE_KEY, value);
			PlayerPrefs.Save();
		}
	}

	public static string getLiteral(string key) {
		string lang = currentLanguage;
		if (lang != loadedLanguage) {
			string text = GameStates.GetTextFile("literals_" + lang);
			if (string.IsNullOrEmpty(text)) {
				text = GameStates.GetTextFile("literals_en");
			}
			literals = new Dictionary<string, string>();
			foreach (string line in text.Split('\n')) {
				int eq = line.IndexOf('=');
				if (eq > 0) {
					literals[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}
			loadedLanguage = lang;
		}
		string value;
		return literals.TryGetValue(key, out value) ? value : key;
	}

	public static string getLiteral(string key, string name, string value) {
		return getLiteral(key).Replace("{" + name + "}", value);
	}
}
