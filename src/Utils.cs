using System;
using System.Globalization;
using UnityEngine;

using Newtonsoft.Json;

/// <summary>
/// Number, time and JSON helpers used across the screens.
/// </summary>
public static class Utils
{
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// The clock the game counts days and message ages with (UTC, like the Unix dates from the
	/// server).
	/// </summary>
	public static DateTime getNow()
	{
		return DateTime.UtcNow;
	}

	/// <summary>
	/// Whole amounts (coins, points) without decimals, e.g. 1500 gives "1,500"; prices with two,
	/// e.g. 19.9 gives "19.90".
	/// </summary>
	public static string formatNumber(double number)
	{
		if (number == Math.Floor(number)) {
			return number.ToString("#,0", CultureInfo.InvariantCulture);
		}
		return number.ToString("#,0.00", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A Unix date in seconds from the server as a UTC DateTime.
	/// </summary>
	public static DateTime formatTime(int unix)
	{
		return UnixEpoch.AddSeconds(unix);
	}

	/// <summary>
	/// A countdown: "09:59" under an hour, "23:59:59" from an hour up. Negative counts as 0.
	/// </summary>
	public static string formatTimeCounter(int seconds)
	{
		TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
		if (t.TotalHours >= 1) {
			return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
		}
		return string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
	}

	/// <summary>
	/// The age of something, e.g. 90 seconds gives the time_minutes_ago literal with n = 1.
	/// </summary>
	public static string formatPastTime(int seconds)
	{
		seconds = Math.Max(0, seconds);
		if (seconds < 60) {
			return LocaleManager.getLiteral("time_seconds_ago", "n", seconds.ToString());
		}
		if (seconds < 3600) {
			return LocaleManager.getLiteral("time_minutes_ago", "n", (seconds / 60).ToString());
		}
		if (seconds < 86400) {
			return LocaleManager.getLiteral("time_hours_ago", "n", (seconds / 3600).ToString());
		}
		return LocaleManager.getLiteral("time_days_ago", "n", (seconds / 86400).ToString());
	}

	public static string DecodeHtmlChars(string text)
	{
		return SocialUtil.DecodeHtmlChars(text);
	}

	public static string Md5Sum(string text)
	{
		return SocialUtil.Md5Sum(text);
	}

	/// <summary>
	/// Null (default) when the text is empty or does not parse as a T.
	/// </summary>
	public static T GetFromJson<T>(string json)
	{
		if (string.IsNullOrEmpty(json)) {
			return default(T);
		}
		try {
			return JsonConvert.DeserializeObject<T>(json);
		}
		catch (Exception e) {
			Debug.Log("GetFromJson<" + typeof(T).Name + ">: " + e.Message);
			return default(T);
		}
	}

	public static string GetJsonFromClass(object value)
	{
		return JsonConvert.SerializeObject(value);
	}

	/// <summary>
	/// A stable positive int for a text id (a Facebook id in a Camigo): the same text always
	/// gives the same number.
	/// </summary>
	public static int GenerateIntFromString(this string text)
	{
		byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty));
		return BitConverter.ToInt32(hash, 0) & 0x7fffffff;
	}
}
