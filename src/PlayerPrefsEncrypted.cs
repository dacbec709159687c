using UnityEngine;

/// <summary>
/// PlayerPrefs whose values are stored encrypted (EncDec), for the values a player could edit to
/// cheat: coins, lives, XP, question cache. A value that does not decrypt reads as the default.
/// </summary>
public static class PlayerPrefsEncrypted
{
	private const string KEY = "PlayerPrefsEncrypted";

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		string text = GetString(key, null);
		return text != null && int.TryParse(text, out value) ? value : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString());
	}

	public static string GetString(string key, string defaultValue = "")
	{
		string stored = PlayerPrefs.GetString(key, string.Empty);
		if (string.IsNullOrEmpty(stored)) {
			return defaultValue;
		}
		string text = EncDec.Decrypt(stored, KEY);
		return text != null ? text : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, EncDec.Encrypt(value, KEY));
		PlayerPrefs.Save();
	}
}
