using UnityEngine;

/// <summary>
/// Saved game state: each value kept as JSON in PlayerPrefs under "state-" + its key, and the
/// text files that ship in Resources.
/// </summary>
public class GameStates
{
	private const string PREFIX = "state-";

	/// <summary>
	/// The saved value, or T's default (null, 0, false) when nothing is saved under the key.
	/// </summary>
	public T LoadState<T>(string key)
	{
		string json = PlayerPrefs.GetString(PREFIX + key, string.Empty);
		if (string.IsNullOrEmpty(json)) {
			return default(T);
		}
		return LoadStateFromJson<T>(json);
	}

	public void SaveState(string key, object value)
	{
		PlayerPrefs.SetString(PREFIX + key, Utils.GetJsonFromClass(value));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// JSON to T (Newtonsoft): a JSON date comes back as DateTime, a number as long, an object as
	/// JObject when T is object; "null" or text that does not parse gives null.
	/// </summary>
	public T LoadStateFromJson<T>(string json)
	{
		return Utils.GetFromJson<T>(json);
	}

	/// <summary>
	/// The text of Resources/&lt;name&gt;.txt, or "" when there is none.
	/// </summary>
	public static string GetTextFile(string name)
	{
		TextAsset asset = Resources.Load<TextAsset>(name);
		if (asset == null || asset.text == null) {
			return string.Empty;
		}
		return asset.text;
	}
}
