using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Talks to the game server from the God object, each request a coroutine. Every request carries
/// the player's session as the field "cookie" (POST form field, or GET query parameter) holding
/// God.Perfil.Cookie. A request that fails on the way (no answer, HTTP error) is sent again up to
/// retries more times; then the callback gets the last text with success false.
/// </summary>
public class Connection : MonoBehaviour
{
	public delegate void GeneralCallback(string text, bool success);
	public delegate void ImageCallback(Texture2D texture, bool success);

	/// <summary>
	/// Base address of the server's pages, ending in '/'. Setting GAME_SERVER_URL.
	/// </summary>
	public static string precioUrl = serverUrl();

	private const string COOKIE_FIELD = "cookie";

	static string serverUrl()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url)) {
			url = "http://127.0.0.1:8085/";
		}
		return url.EndsWith("/") ? url : url + "/";
	}

	/// <summary>
	/// args and callback may be null.
	/// </summary>
	public void postUrl(string url, Dictionary<string, string> args, GeneralCallback callback, int retries = 3)
	{
		StartCoroutine(request(url, args, true, callback, retries));
	}

	public void getUrl(string url, Dictionary<string, string> args, GeneralCallback callback, int retries = 3)
	{
		StartCoroutine(request(url, args, false, callback, retries));
	}

	private IEnumerator request(string url, Dictionary<string, string> args, bool post, GeneralCallback callback, int retries)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		if (args != null) {
			foreach (KeyValuePair<string, string> arg in args) {
				fields[arg.Key] = arg.Value ?? string.Empty;
			}
		}
		fields[COOKIE_FIELD] = (God.Perfil != null && God.Perfil.Cookie != null) ? God.Perfil.Cookie : string.Empty;

		for (int attempt = 0; ; attempt++) {
			WWW www;
			if (post) {
				WWWForm form = new WWWForm();
				foreach (KeyValuePair<string, string> field in fields) {
					form.AddField(field.Key, field.Value);
				}
				www = new WWW(url, form);
			}
			else {
				StringBuilder query = new StringBuilder(url);
				string separator = url.Contains("?") ? "&" : "?";
				foreach (KeyValuePair<string, string> field in fields) {
					query.Append(separator).Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value));
					separator = "&";
				}
				www = new WWW(query.ToString());
			}
			yield return www;

			if (string.IsNullOrEmpty(www.error)) {
				if (callback != null) {
					callback(www.text, true);
				}
				yield break;
			}
			Debug.Log("Connection " + url + " failed (" + www.error + "), attempt " + (attempt + 1));
			if (attempt >= retries) {
				if (callback != null) {
					callback(www.text, false);
				}
				yield break;
			}
		}
	}

	/// <summary>
	/// Sends a JSON body to an outside service (push notifications): GET sends no body, any other
	/// action posts the JSON. No cookie and no retries.
	/// </summary>
	public void rawJsonUrl(string endpoint, string json, string httpAction, GeneralCallback callback)
	{
		StartCoroutine(rawJson(endpoint, json, httpAction, callback));
	}

	private IEnumerator rawJson(string endpoint, string json, string httpAction, GeneralCallback callback)
	{
		WWW www;
		if (httpAction == "GET") {
			www = new WWW(endpoint);
		}
		else {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			www = new WWW(endpoint, Encoding.UTF8.GetBytes(json ?? string.Empty), headers);
		}
		yield return www;

		bool success = string.IsNullOrEmpty(www.error);
		if (!success) {
			Debug.Log("Connection " + endpoint + " failed (" + www.error + ")");
		}
		if (callback != null) {
			callback(www.text, success);
		}
	}

	/// <summary>
	/// Shows the picture at url in target once it arrives; on failure target keeps its sprite.
	/// </summary>
	public void loadImage(string url, Image target)
	{
		fetchImageGeneric(url, false, (texture, success) => {
			if (texture != null && target != null) {
				target.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0), 128);
			}
		});
	}

	/// <summary>
	/// A profile picture: on failure the callback gets the default avatar (success false).
	/// </summary>
	public void fetchImage(string url, ImageCallback callback)
	{
		fetchImageGeneric(url, true, callback);
	}

	/// <summary>
	/// Downloads and decodes a picture. On failure the callback gets the default avatar when
	/// defaultOnFail is set, else null, with success false. No url fails at once.
	/// </summary>
	public void fetchImageGeneric(string url, bool defaultOnFail, ImageCallback callback)
	{
		if (string.IsNullOrEmpty(url)) {
			if (callback != null) {
				callback(defaultOnFail ? God.images.get("FacebookDefault") : null, false);
			}
			return;
		}
		StartCoroutine(fetch(url, defaultOnFail, callback));
	}

	private IEnumerator fetch(string url, bool defaultOnFail, ImageCallback callback)
	{
		WWW www = new WWW(url);
		yield return www;

		Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
		if (callback != null) {
			if (texture != null) {
				callback(texture, true);
			}
			else {
				Debug.Log("Connection image " + url + " failed (" + www.error + ")");
				callback(defaultOnFail ? God.images.get("FacebookDefault") : null, false);
			}
		}
	}

	/// <summary>
	/// A value decoded from JSON (a number or numeric text) as the named type: "int", "float",
	/// else its text.
	/// </summary>
	public static object parseShitData(object value, string type)
	{
		switch (type) {
		case "int":
			return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture);
		case "float":
			return (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
		default:
			return value == null ? null : value.ToString();
		}
	}
}
