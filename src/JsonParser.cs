using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Plain JSON reader and writer over Newtonsoft. Objects decode to Dictionary&lt;string, object&gt;,
/// arrays to ArrayList, whole numbers to long and other numbers to double, and strings, bools and null as themselves. Text that is
/// not one whole JSON value gives null with success false.
/// </summary>
public static class JsonParser
{
	public static object JsonDecode(string json)
	{
		bool success = true;
		return JsonDecode(json, ref success);
	}

	public static object JsonDecode(string json, ref bool success)
	{
		success = false;
		if (json == null) {
			return null;
		}
		JToken token;
		try {
			JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json));
			reader.DateParseHandling = DateParseHandling.None;
			token = JToken.ReadFrom(reader);
			if (reader.Read()) {
				return null;
			}
		}
		catch (JsonException) {
			return null;
		}
		success = true;
		return ToPlain(token);
	}

	/// <summary>
	/// Writes what JsonDecode gives back (dictionaries, lists, strings, numbers, bools, null).
	/// </summary>
	public static string JsonEncode(object value)
	{
		return JsonConvert.SerializeObject(value);
	}

	static object ToPlain(JToken token)
	{
		switch (token.Type) {
		case JTokenType.Object:
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (JProperty p in ((JObject)token).Properties()) {
				dict[p.Name] = ToPlain(p.Value);
			}
			return dict;
		case JTokenType.Array:
			ArrayList list = new ArrayList();
			foreach (JToken item in (JArray)token) {
				list.Add(ToPlain(item));
			}
			return list;
		case JTokenType.Integer:
			return token.Value<long>();
		case JTokenType.Float:
			return token.Value<double>();
		case JTokenType.Null:
			return null;
		default:
			return ((JValue)token).Value;
		}
	}
}
