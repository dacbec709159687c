// Part of the Unity engine stand-in: device parts (prefs, application, device id, Android billing bridge with a small
// table of store prices) and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Saved to prefs.json in the device folder on every Set.</summary>
	public static class PlayerPrefs
	{
		class Data { public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>(); public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>(); }
		static Data data;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }
		internal static void Unload() { data = null; }

		static Data D
		{
			get
			{
				if (data == null) data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : new Data();
				return data;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return D.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return D.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { D.strings.Remove(key); D.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { D.ints.Remove(key); D.strings[key] = value; Save(); }
		public static void DeleteKey(string key) { D.ints.Remove(key); D.strings.Remove(key); Save(); }

		public static void Save()
		{
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(D));
			File.Move(tmp, FilePath, true);
		}
	}

	public static class Application
	{
		public static string persistentDataPath { get { return EngineHost.DeviceDir; } }
		/// <summary>
		/// Only prints the address, while Unity opens it in the browser or in the app that handles
		/// it.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }
		/// <summary>Prints and sets EngineHost.QuitRequested; the host ends the run.</summary>
		public static void Quit() { Console.Out.WriteLine("[Quit]"); EngineHost.QuitRequested = true; }
	}

	public static class SystemInfo
	{
		static string id;
		internal static void Unload() { id = null; }

		/// <summary>A random id stored in the device folder on first use.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id != null) return id;
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return id = File.ReadAllText(file).Trim();
			}
		}
	}

	public class AndroidJavaObject
	{
		internal AndroidJavaObject() { }
		public void Call(string methodName, params object[] args) { Answer(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Answer(methodName, args) is T t ? t : default(T); }
		public T GetStatic<T>(string fieldName) { return Static(fieldName) is T t ? t : default(T); }
		internal virtual object Answer(string method, object[] args) { return null; }
		internal virtual object Static(string field) { return null; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		internal override object Static(string field)
		{
			// Only UnityPlayer.currentActivity is known here. Any other static field reads as
			// null, so GetStatic gives the type's default, while Unity reads the real Java field.
			// Each read makes a new BillingActivity; the purchase state lives in EngineHost, so it
			// carries over between them.
			return className == "com.unity3d.player.UnityPlayer" && field == "currentActivity" ? new BillingActivity() : null;
		}
	}

	/// <summary>The activity's in-app billing: store prices from the table below (as the store's console lists them),
	/// every purchase stays pending (state 1) unless a test sets a result with EngineHost.SetPurchaseResult. Other
	/// calls do nothing.</summary>
	class BillingActivity : AndroidJavaObject
	{
		static readonly Dictionary<string, string> StorePrices = new Dictionary<string, string> {
			{ "in_apps_tier_1", "$0.99" }, { "in_apps_tier_2", "$2.99" },
			{ "in_apps_tier_3", "$9.99" }, { "in_apps_tier_4", "$19.99" },
			{ "in_apps_tier_5", "$39.99" }, { "in_apps_tier_6", "$79.99" },
			{ "in_apps_vidas", "$2.99" }, { "in_apps_refill", "$0.99" } };

		/// <summary>The price of each sku asked for (a JSON array) that the store lists, as a JSON object.</summary>
		static string Prices(string skus)
		{
			Dictionary<string, string> prices = new Dictionary<string, string>();
			foreach (string sku in JsonSerializer.Deserialize<string[]>(skus))
				if (StorePrices.TryGetValue(sku.Substring(sku.LastIndexOf('.') + 1), out string price)) prices[sku] = price;
			return JsonSerializer.Serialize(prices);
		}

		internal override object Answer(string method, object[] args)
		{
			switch (method)
			{
				case "setProductsIAB": return Prices((string)args[0]);
				case "purchaseIAB":
					Console.Out.WriteLine("[billing] purchase " + args[0] + " pending");
					EngineHost.purchaseSku = (string)args[0];
					EngineHost.purchaseState = 1;
					return null;
				case "restorePurchasesIAB": Console.Out.WriteLine("[billing] restore: nothing to restore"); return null;
				case "getResponseStateIAB": return EngineHost.purchaseState;
				case "getSKU": return EngineHost.purchaseSku;
				case "unityMessageReadIAB": EngineHost.purchaseState = 1; return null;
				default: return null;
			}
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction { internal bool done; }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		internal Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		internal byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	/// <summary>Real HTTP through HttpClient. The frame that starts one waits for it at its end.</summary>
	public class WWW
	{
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(60) };
		readonly Task task;
		byte[] body = new byte[0];
		string err;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			task = Run(url, postData, headers);
			EngineHost.inflight.Add(this);
		}

		async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage resp = await http.SendAsync(req).ConfigureAwait(false))
				{
					body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e.Message; }
		}

		internal void Wait() { task.Wait(); }

		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { Wait(); return err; } }
		public string text { get { Wait(); return Encoding.UTF8.GetString(body); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				Wait();
				// A body that does not decode leaves the blank 2x2 texture made above, while Unity
				// returns its small question-mark image.
				t.LoadImage(body);
				return t;
			}
		}

		/// <summary>Percent-encoding with '+' for spaces, as Unity's did.</summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}
}
