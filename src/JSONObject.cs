using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A node of a server reply, read through JsonParser. Text that does not parse, or no text, gives
/// an empty node: no list, no fields, getI 0 and getS null. The server sends numbers either as
/// numbers or as strings ("error" : "1"), and the getters take both.
/// </summary>
public class JSONObject
{
	/// <summary>
	/// Children of an array or object, in order; null for a plain value.
	/// </summary>
	public List<JSONObject> list;

	/// <summary>
	/// Text of a string node; null for any other node.
	/// </summary>
	public string str;

	private object value;
	private Dictionary<string, JSONObject> fields;

	public JSONObject()
	{
	}

	public JSONObject(string text)
	{
		bool success = false;
		object decoded = JsonParser.JsonDecode(text, ref success);
		if (success) {
			Set(decoded);
		}
	}

	/// <summary>
	/// The depth and flag arguments are accepted for the callers' sake; the whole text is read.
	/// </summary>
	public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict) : this(text)
	{
	}

	private JSONObject(object decoded)
	{
		Set(decoded);
	}

	private void Set(object decoded)
	{
		value = decoded;
		if (decoded is Dictionary<string, object>) {
			list = new List<JSONObject>();
			fields = new Dictionary<string, JSONObject>();
			foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)decoded) {
				JSONObject child = new JSONObject(entry.Value);
				fields[entry.Key] = child;
				list.Add(child);
			}
		}
		else if (decoded is ArrayList) {
			list = new List<JSONObject>();
			foreach (object item in (ArrayList)decoded) {
				list.Add(new JSONObject(item));
			}
		}
		else if (decoded is string) {
			str = (string)decoded;
		}
	}

	/// <summary>
	/// Null when the field is absent or this is not an object.
	/// </summary>
	public JSONObject GetField(string name)
	{
		JSONObject child;
		if (fields != null && fields.TryGetValue(name, out child)) {
			return child;
		}
		return null;
	}

	public bool HasField(string name)
	{
		return fields != null && fields.ContainsKey(name);
	}

	public int getI(string name)
	{
		JSONObject child = GetField(name);
		return child == null ? 0 : child.getI();
	}

	/// <summary>
	/// This node as an int: a number (decimals cut), a numeric string, or a bool as 1/0; else 0.
	/// </summary>
	public int getI()
	{
		return (int)number();
	}

	public float getF(string name)
	{
		JSONObject child = GetField(name);
		return child == null ? 0f : (float)child.number();
	}

	/// <summary>
	/// The field as text: a string as it is, a number or bool as written, an array or object as
	/// its JSON (so it can be parsed again); null when absent or null.
	/// </summary>
	public string getS(string name)
	{
		JSONObject child = GetField(name);
		if (child == null || child.value == null) {
			return null;
		}
		if (child.str != null) {
			return child.str;
		}
		return JsonParser.JsonEncode(child.value);
	}

	private double number()
	{
		if (value is double || value is long) {
			return System.Convert.ToDouble(value);
		}
		if (value is bool) {
			return (bool)value ? 1 : 0;
		}
		double parsed;
		if (str != null && double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed)) {
			return parsed;
		}
		return 0;
	}
}
