using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Plain JSON reader and writer. Objects decode to Dictionary&lt;string, object&gt;, arrays to
/// ArrayList, numbers to double, and strings, bools and null as themselves. Text that is not one
/// whole JSON value gives null with success false.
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
		int index = 0;
		bool ok = true;
		object value = ParseValue(json, ref index, ref ok);
		SkipWhite(json, ref index);
		if (!ok || index != json.Length) {
			return null;
		}
		success = true;
		return value;
	}

	/// <summary>
	/// Writes what JsonDecode gives back (dictionaries, lists, strings, numbers, bools, null).
	/// </summary>
	public static string JsonEncode(object value)
	{
		StringBuilder sb = new StringBuilder();
		Encode(value, sb);
		return sb.ToString();
	}

	static void SkipWhite(string json, ref int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index])) {
			index++;
		}
	}

	static object ParseValue(string json, ref int index, ref bool ok)
	{
		SkipWhite(json, ref index);
		if (index >= json.Length) {
			ok = false;
			return null;
		}
		char c = json[index];
		if (c == '{') return ParseObject(json, ref index, ref ok);
		if (c == '[') return ParseArray(json, ref index, ref ok);
		if (c == '"') return ParseString(json, ref index, ref ok);
		if (c == '-' || char.IsDigit(c)) return ParseNumber(json, ref index, ref ok);
		if (string.CompareOrdinal(json, index, "true", 0, 4) == 0) { index += 4; return true; }
		if (string.CompareOrdinal(json, index, "false", 0, 5) == 0) { index += 5; return false; }
		if (string.CompareOrdinal(json, index, "null", 0, 4) == 0) { index += 4; return null; }
		ok = false;
		return null;
	}

	static Dictionary<string, object> ParseObject(string json, ref int index, ref bool ok)
	{
		Dictionary<string, object> table = new Dictionary<string, object>();
		index++;
		SkipWhite(json, ref index);
		if (index < json.Length && json[index] == '}') {
			index++;
			return table;
		}
		while (ok) {
			SkipWhite(json, ref index);
			if (index >= json.Length || json[index] != '"') {
				break;
			}
			string key = ParseString(json, ref index, ref ok);
			SkipWhite(json, ref index);
			if (!ok || index >= json.Length || json[index] != ':') {
				break;
			}
			index++;
			object value = ParseValue(json, ref index, ref ok);
			if (!ok) {
				break;
			}
			table[key] = value;
			SkipWhite(json, ref index);
			if (index < json.Length && json[index] == ',') {
				index++;
			}
			else if (index < json.Length && json[index] == '}') {
				index++;
				return table;
			}
			else {
				break;
			}
		}
		ok = false;
		return null;
	}

	static ArrayList ParseArray(string json, ref int index, ref bool ok)
	{
		ArrayList array = new ArrayList();
		index++;
		SkipWhite(json, ref index);
		if (index < json.Length && json[index] == ']') {
			index++;
			return array;
		}
		while (ok) {
			object value = ParseValue(json, ref index, ref ok);
			if (!ok) {
				break;
			}
			array.Add(value);
			SkipWhite(json, ref index);
			if (index < json.Length && json[index] == ',') {
				index++;
			}
			else if (index < json.Length && json[index] == ']') {
				index++;
				return array;
			}
			else {
				break;
			}
		}
		ok = false;
		return null;
	}

	static string ParseString(string json, ref int index, ref bool ok)
	{
		StringBuilder sb = new StringBuilder();
		index++;
		while (index < json.Length) {
			char c = json[index++];
			if (c == '"') {
				return sb.ToString();
			}
			if (c != '\\') {
				sb.Append(c);
				continue;
			}
			if (index >= json.Length) {
				break;
			}
			c = json[index++];
			switch (c) {
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'u':
				int code;
				if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
					ok = false;
					return null;
				}
				sb.Append((char)code);
				index += 4;
				break;
			default: sb.Append(c); break;
			}
		}
		ok = false;
		return null;
	}

	static object ParseNumber(string json, ref int index, ref bool ok)
	{
		int start = index;
		while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) >= 0) {
			index++;
		}
		double number;
		if (!double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
			ok = false;
		}
		return number;
	}

	static void Encode(object value, StringBuilder sb)
	{
		if (value == null) {
			sb.Append("null");
		}
		else if (value is string) {
			sb.Append('"');
			foreach (char c in (string)value) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') sb.Append("\\u" + ((int)c).ToString("x4"));
					else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}
		else if (value is bool) {
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary) {
			string comma = "";
			sb.Append('{');
			foreach (DictionaryEntry entry in (IDictionary)value) {
				sb.Append(comma);
				Encode(entry.Key.ToString(), sb);
				sb.Append(':');
				Encode(entry.Value, sb);
				comma = ",";
			}
			sb.Append('}');
		}
		else if (value is IEnumerable) {
			string comma = "";
			sb.Append('[');
			foreach (object item in (IEnumerable)value) {
				sb.Append(comma);
				Encode(item, sb);
				comma = ",";
			}
			sb.Append(']');
		}
		else {
			sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
		}
	}
}
