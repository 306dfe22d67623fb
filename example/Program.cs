// The start program: does the engine's part. Loads scene 0, then reads one command a line from
// standard input, runs frames, and prints the log and every on-screen text that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();

	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Frame();
		PrintTexts();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line);
			try { Run(words); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidCastException) { Console.WriteLine("? " + e.Message); }
			PrintTexts();
		}
	}

	public static void Run(string[] words)
	{
		switch (words[0])
		{
			case "hold":
				KeyCode key = Key(words[1]);
				Engine.Press(key);
				Engine.Run(Number(words[2]));
				Engine.Release(key);
				Engine.Frame();
				break;
			case "look":
				Engine.MoveMouse(Number(words[1]), Number(words[2]));
				Engine.Frame();
				break;
			case "wait":
				Engine.Run(Number(words[1]));
				break;
			case "click":
				Click(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
				Engine.Frame();
				break;
			default:
				Engine.Tap(Key(words[0]));
				Engine.Run(0.1f);
				break;
		}
	}

	static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);
	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>Calls a public method of a component on the named object, as a UI button or field would.</summary>
	public static void Click(string objectName, string method, string arg)
	{
		GameObject target = GameObject.Find(objectName) ?? throw new ArgumentException("no object " + objectName);
		foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (m == null) continue;
			object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
			m.Invoke(b, args);
			return;
		}
		throw new ArgumentException("no method " + method + " on " + objectName);
	}

	/// <summary>Prints the texts that appeared, changed or went away since the last print.</summary>
	static void PrintTexts()
	{
		var now = Object.FindObjectsOfType<Text>().Select(t => ((Component)t, t.text))
			.Concat(Object.FindObjectsOfType<TextMesh>().Select(t => ((Component)t, t.text))).ToDictionary(p => p.Item1, p => p.Item2);
		foreach (var pair in now.Where(p => shown.TryGetValue(p.Key, out string was) ? was != p.Value : p.Value != ""))
			Console.WriteLine(pair.Key.name + ": " + pair.Value);
		foreach (var gone in shown.Keys.Where(k => !now.ContainsKey(k) && k && shown[k] != "").ToList())
			Console.WriteLine(gone.name + " hidden");
		shown.Clear();
		foreach (var pair in now) shown[pair.Key] = pair.Value;
	}
}
