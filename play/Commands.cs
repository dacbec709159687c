/*
 * Reads one command line, acts on the scene and lets the game settle: tap calls a public component
 * method by reflection, click fires a button, type fills an InputField or Text held in a component
 * field, and push, key and wait go to the push service and the engine host. After any of these,
 * Run runs the engine until idle and reports whether the game asked to quit. Targets are found by
 * component type name, preferring an active one, or by a slash path to an object. Lookup failures
 * throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's commands, one a line: tap, click, type, key, push, wait, show, quit. After each one
/// the game runs until it is idle.
/// </summary>
public static class Commands
{
	/// <summary>Runs one command line; false once the run should end.</summary>
	public static bool Run(string line, TextWriter output)
	{
		string command = line.Trim().Split(' ')[0];
		// Splitting a blank line still gives one empty word, so blank lines and '#' comments are
		// skipped here.
		if (command == "" || command.StartsWith("#")) return true;
		string rest = line.Trim().Substring(command.Length).Trim();
		switch (command)
		{
			case "tap":
				// The limit of 3 keeps spaces inside the argument, e.g. "tap Wheel Spin 2 b" gives
				// Wheel, Spin and "2 b".
				string[] tap = rest.Split(' ', 3);
				Tap(tap[0], tap[1], tap.Length > 2 ? tap[2] : null);
				break;
			case "click": Find(rest).GetComponent<Button>().onClick.Invoke(); break;
			case "type":
				string[] target = rest.Split(' ', 2);
				string[] names = target[0].Split('.');
				// "Owner.field text" reads the public field named after the dot from the component
				// named before it; the field must hold an InputField or a Text.
				object box = Component(names[0]).GetType().GetField(names[1]).GetValue(Component(names[0]));
				string typed = target.Length > 1 ? target[1] : "";
				if (box is InputField field)
				{
					field.text = typed;
					// Raising onEndEdit lets listeners react as if the player had finished typing.
					field.onEndEdit.Invoke(typed);
				}
				else ((Text)box).text = typed;
				break;
			case "push": OneSignal.Deliver(rest); break;
			case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); break;
			case "wait": EngineHost.RunSeconds(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
			// show and quit return early, so they do not advance the game.
			case "show": Show(output); return true;
			case "quit": return false;
			default: output.WriteLine("unknown command: " + command); return true;
		}
		EngineHost.RunUntilIdle();
		return !EngineHost.QuitRequested;
	}

	/// <summary>Calls a public method on a scene component, as a button's On Click entry does.</summary>
	static void Tap(string who, string name, string arg)
	{
		// With a slash the object at that path is searched for its first MonoBehaviour with a
		// matching method; otherwise the target is found by type name.
		Component target = who.Contains("/") ? Behaviours(Find(who)).Find(c => Method(c, name, arg) != null) : Component(who);
		MethodInfo method = target == null ? null : Method(target, name, arg);
		if (method == null) throw new ArgumentException(who + " has no public method " + name + (arg == null ? "()" : "(arg)"));
		ParameterInfo[] parameters = method.GetParameters();
		object[] args = new object[parameters.Length];
		// Only the first parameter gets the given argument; every other one gets its declared
		// default, e.g. Foo(int n, bool b = true) with "3" is called with 3 and true.
		for (int i = 0; i < args.Length; i++) args[i] = i == 0 && arg != null ? Arg(arg, parameters[i].ParameterType) : parameters[i].DefaultValue;
		method.Invoke(target, args);
	}

	/// <summary>The public method of that name that takes the argument given (or none), the rest optional.</summary>
	static MethodInfo Method(Component target, string name, string arg)
	{
		int given = arg == null ? 0 : 1;
		// Given one argument, Foo(int) and Foo(int, bool b = true) match but Foo() does not; the
		// first match in GetMethods order wins.
		return Array.Find(target.GetType().GetMethods(), m => m.Name == name && m.GetParameters().Length >= given
			&& Array.TrueForAll(m.GetParameters(), p => p.Position < given || p.IsOptional));
	}

	static object Arg(string text, Type type)
	{
		if (type == typeof(GameObject)) return Find(text);
		if (type == typeof(string)) return text;
		// The invariant culture makes "0.5" parse the same on any locale.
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
		// An object counts as active only if it and every ancestor have activeSelf set.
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
		// A popup that is set but hidden in the hierarchy prints as none.
		output.WriteLine("popup: " + (popup != null && Active(popup.gameObject) ? popup.GetType().Name : "none"));
		if (popup != null && Active(popup.gameObject)) Texts(popup.gameObject, output);
	}

	static void Texts(GameObject root, TextWriter output)
	{
		string prefix = EngineHost.PathOf(root);
		foreach (Text text in EngineHost.FindAll<Text>())
		{
			string path = EngineHost.PathOf(text.gameObject);
			// Requiring the prefix plus "/" keeps a sibling such as "Home2" out when the root is
			// "Home"; newlines become " | " so each Text stays on one output line.
			if ((path == prefix || path.StartsWith(prefix + "/")) && Active(text.gameObject) && !string.IsNullOrEmpty(text.text))
				output.WriteLine("  " + path + " = " + text.text.Replace("\n", " | "));
		}
	}
}
