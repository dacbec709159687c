using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's commands, one a line: tap, click, type, key, wait, show, quit. After each one the
/// game runs until it is idle.
/// </summary>
public static class Commands
{
	/// <summary>Runs one command line; false once the run should end.</summary>
	public static bool Run(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "tap": Tap(words[1], words[2 < words.Length ? 2 : 1].Split(' ', 2)); break;
			case "click": Find(rest).GetComponent<Button>().onClick.Invoke(); break;
			case "type":
				string[] target = rest.Split(' ', 2);
				string[] names = target[0].Split('.');
				InputField field = (InputField)Component(names[0]).GetType().GetField(names[1]).GetValue(Component(names[0]));
				field.text = target.Length > 1 ? target[1] : "";
				field.onEndEdit.Invoke(field.text);
				break;
			case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); break;
			case "wait": EngineHost.RunSeconds(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "show": Show(output); return true;
			case "quit": return false;
			default: output.WriteLine("unknown command: " + words[0]); return true;
		}
		EngineHost.RunUntilIdle();
		return !EngineHost.QuitRequested;
	}

	/// <summary>Calls a public method on a scene component, as a button's On Click entry does.</summary>
	static void Tap(string who, string[] methodAndArg)
	{
		if (methodAndArg.Length == 0 || methodAndArg[0] == who) throw new ArgumentException("tap <Component or path> <method> [arg]");
		Component target = who.Contains("/") ? Behaviours(Find(who)).Find(c => c.GetType().GetMethod(methodAndArg[0]) != null) : Component(who);
		MethodInfo method = null;
		foreach (MethodInfo m in target.GetType().GetMethods())
			if (m.Name == methodAndArg[0] && m.GetParameters().Length <= methodAndArg.Length && (method == null || m.GetParameters().Length > method.GetParameters().Length)) method = m;
		if (method == null) throw new ArgumentException(target.GetType().Name + " has no public method " + methodAndArg[0]);
		ParameterInfo[] parameters = method.GetParameters();
		object[] args = new object[parameters.Length];
		for (int i = 0; i < args.Length; i++) args[i] = Arg(methodAndArg[1], parameters[i].ParameterType);
		method.Invoke(target, args);
	}

	static object Arg(string text, Type type)
	{
		if (type == typeof(GameObject)) return Find(text);
		if (type == typeof(string)) return text;
		return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	static Component Component(string typeName)
	{
		List<Component> found = EngineHost.FindAll<Component>().FindAll(c => c.GetType().Name == typeName);
		if (found.Count == 0) throw new ArgumentException("no component " + typeName + " in the scene");
		return found.Find(c => Active(c.gameObject)) ?? found[0];
	}

	static GameObject Find(string path)
	{
		GameObject g = EngineHost.FindPath(path);
		if (g == null) throw new ArgumentException("nothing at " + path);
		return g;
	}

	static List<Component> Behaviours(GameObject g)
	{
		return EngineHost.FindAll<Component>().FindAll(c => c.gameObject == g && c is MonoBehaviour);
	}

	static bool Active(GameObject g)
	{
		for (Transform t = g.transform; t != null; t = t.parent) if (!t.gameObject.activeSelf) return false;
		return true;
	}

	/// <summary>Prints the current screen, the open popup and every active Text under them.</summary>
	public static void Show(TextWriter output)
	{
		UIBase screen = God.ui.uiActual;
		PopupBase popup = God.popups.popupActual;
		output.WriteLine("screen: " + (screen != null ? screen.GetType().Name : "none"));
		if (screen != null) Texts(screen.gameObject, output);
		output.WriteLine("popup: " + (popup != null && Active(popup.gameObject) ? popup.GetType().Name : "none"));
		if (popup != null && Active(popup.gameObject)) Texts(popup.gameObject, output);
	}

	static void Texts(GameObject root, TextWriter output)
	{
		string prefix = EngineHost.PathOf(root);
		foreach (Text text in EngineHost.FindAll<Text>())
		{
			string path = EngineHost.PathOf(text.gameObject);
			if ((path == prefix || path.StartsWith(prefix + "/")) && Active(text.gameObject) && !string.IsNullOrEmpty(text.text))
				output.WriteLine("  " + path + " = " + text.text.Replace("\n", " | "));
		}
	}
}
