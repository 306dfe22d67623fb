// The start program: does the engine's part. Loads scene 0, then reads one command a line from
// standard input, runs frames, and prints the scenes that load, the log, the sounds that start and
// every on-screen text that changed. It also plays the other peers through the host's part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps, across commands, the texts last printed, the peers and listed games by their given names,
/// the last scene announced and how far the sent RPCs have been printed.
/// </summary>
public static class Program
{
	/// <summary>
	/// Text of each Text or TextMesh as of the last print; PrintTexts compares against it so that
	/// only changes are printed, then rebuilds it from the new snapshot.
	/// </summary>
	static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();
	/// <summary>
	/// The NetworkView of each peer's player copy, keyed by the name given to the client command,
	/// for later move commands to target; a repeated name replaces the earlier entry.
	/// </summary>
	static readonly Dictionary<string, NetworkView> clients = new Dictionary<string, NetworkView>();
	/// <summary>
	/// Host entries added by the game command, keyed by their name so that end can remove the same
	/// entry; a repeated name overwrites the earlier one, which end can then no longer reach.
	/// </summary>
	static readonly Dictionary<string, HostData> games = new Dictionary<string, HostData>();
	/// <summary>
	/// scene starts at -1 so that the first Loaded call announces scene 0; sentRead counts the
	/// entries of Engine.SentRPCs already printed by sent.
	/// </summary>
	static int scene = -1, sentRead;

	public static void Main()
	{
		// The scenes must be registered before any load, because loading runs their builders and
		// they read the prefabs made here.
		Scenes.Register();
		Engine.LoadScene(0);
		// Loaded runs before the first frame, so the first scene's name is printed ahead of
		// anything that frame prints.
		Loaded();
		Frame();
		PrintTexts();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// RemoveEmptyEntries ignores repeated spaces; a blank line yields no words and is
			// skipped without an echo.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line);
			// A method that Click reaches by reflection throws wrapped in
			// TargetInvocationException, so the inner exception is logged. Bad input such as an
			// unparsable number, an unknown key or a missing object prints "? message" and the
			// loop goes on. Any other exception ends the program.
			try { Run(words); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidCastException) { Console.WriteLine("? " + e.Message); }
			// Sounds and texts are printed after every command, including one that failed partway.
			PrintSounds();
			PrintTexts();
		}
	}

	public static void Run(string[] words)
	{
		// The first word picks the command; a word that is not a command is tapped as a key name.
		switch (words[0])
		{
			case "hold":
				// Every word between the command and the last word is a key, and the last word is
				// the duration. For example, "hold W LeftShift 2" presses both keys, runs 2
				// seconds of frames, releases them, and then runs one more frame so the release is
				// seen.
				KeyCode[] keys = words.Skip(1).SkipLast(1).Select(Key).ToArray();
				foreach (KeyCode key in keys) Engine.Press(key);
				Wait(Number(words[^1]));
				foreach (KeyCode key in keys) Engine.Release(key);
				Frame();
				break;
			case "look":
				Engine.MoveMouse(Number(words[1]), Number(words[2]));
				Frame();
				break;
			case "wait":
				Wait(Number(words[1]));
				break;
			case "click":
				// Everything after the object and method names is joined with single spaces into
				// one argument. The literal "" stands for an empty string, and no argument at all
				// selects a parameterless method.
				string arg = words.Length > 3 ? string.Join(" ", words.Skip(3)) : null;
				Click(words[1], words[2], arg == "\"\"" ? "" : arg);
				Frame();
				break;
			case "show":
				Show(Find(words[1]));
				break;
			case "slider":
				Engine.SliderValue = Number(words[1]);
				Frame();
				break;
			case "game":
				bool down = words[^1] == "down";
				// The password is words[5] only when the line is longer than the form without it.
				// With "down" that form has six words, without it five. So "game A 2 9 Room down"
				// has no password, while "game A 2 9 Room pw down" has "pw".
				string password = words.Length > (down ? 6 : 5) ? words[5] : "";
				games[words[1]] = Engine.AddHost(Virtual.NetworkManager.advancedSettings.gameName, words[1], words[4], int.Parse(words[2]), int.Parse(words[3]), password, down);
				break;
			case "end":
				Engine.RemoveHost(games.GetValueOrDefault(words[1]) ?? throw new ArgumentException("no game " + words[1]));
				break;
			case "port":
				Engine.UsePort(int.Parse(words[1]));
				break;
			case "client":
				// Hosting is required because the peer's copy is made and driven on this side.
				if (!Network.isServer) throw new ArgumentException("no game is hosted here");
				NetworkPlayer peer = Engine.ConnectClient(int.Parse(words[3]));
				var copy = (GameObject)Engine.InstantiateFor(peer, Scenes.P.Player, new Vector3(2, 0, 2), Quaternion.identity);
				NetworkView view = clients[words[1]] = copy.GetComponent<NetworkView>();
				// After the Player prefab is instantiated for the peer at (2, 0, 2), the join RPCs
				// are delivered as if from that peer: the version from words[2], then the name on
				// the player's view and on its name label's view.
				Engine.Receive(view, "SyncVersion", int.Parse(words[2]));
				Engine.Receive(view, "SyncName", words[1], "");
				Engine.Receive(copy.GetComponent<Inventory3D>().PlayerText, "SyncName", words[1]);
				Frame();
				break;
			case "move":
				// Delivers UpdateMovement to that client's view with position (X, 0, Z) and
				// identity rotation; an unknown name throws and is printed as "?".
				Engine.Receive(clients.GetValueOrDefault(words[1]) ?? throw new ArgumentException("no client " + words[1]), "UpdateMovement", new Vector3(Number(words[2]), 0, Number(words[3])), Quaternion.identity);
				Frame();
				break;
			case "sent":
				// Only RPCs after sentRead are grouped, by name, mode and the view's object name,
				// and printed with counts in the order in which each group first appears.
				foreach (var group in Engine.SentRPCs.Skip(sentRead).GroupBy(r => r.Name + " " + r.Mode + " " + r.View.name))
					Console.WriteLine(group.Key + " x" + group.Count());
				sentRead = Engine.SentRPCs.Count;
				break;
			default:
				// A tap presses the key, runs one frame, releases it, then runs 0.1 s of frames.
				Engine.Press(Key(words[0]));
				Frame();
				Engine.Release(Key(words[0]));
				Wait(0.1f);
				break;
		}
	}

	/// <summary>
	/// Matching ignores case, so "space" and "Space" give the same key; an unknown name throws
	/// ArgumentException.
	/// </summary>
	static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);
	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Frame()
	{
		// Every frame run through here is followed by a check for a scene change, so a load is
		// announced right after the frame in which it happened.
		Engine.Frame();
		Loaded();
	}

	/// <summary>Tells which scene loaded since the last call.</summary>
	static void Loaded()
	{
		// Only a change of index is announced; reloading the scene that is already loaded prints
		// nothing.
		if (Application.loadedLevel == scene) return;
		scene = Application.loadedLevel;
		Console.WriteLine("Scene: " + Application.loadedLevelName);
	}

	static void Wait(float seconds)
	{
		// Seconds become fixed steps, rounded to the nearest whole number. With a step of 0.02 s,
		// 0.1 s gives 5 frames, while 0.01 s gives a ratio of 0.5, which Math.Round takes to 0.
		// Zero or negative seconds run no frames.
		for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--) Frame();
	}

	/// <summary>The object of that name, or with NAME#N the Nth of them; active ones come first.</summary>
	static GameObject Find(string name)
	{
		// "Crate#2" splits into the name "Crate" and n = 2; without '#', n is 1.
		string[] parts = name.Split('#');
		int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		// OrderBy is stable, so active objects come first and each group keeps the engine's order.
		// An n of 0 or past the count yields null and throws; a non-number after '#' throws
		// FormatException.
		return Engine.Objects.Where(g => g.name == parts[0]).OrderBy(g => !g.activeInHierarchy).ElementAtOrDefault(n - 1)
			?? throw new ArgumentException("no object " + name);
	}

	/// <summary>Calls a public method of a component on the named object, as a UI button or field would.</summary>
	public static void Click(string objectName, string method, string arg)
	{
		GameObject target = Find(objectName);
		// Components are tried in order, and the first one with a public method of that name and
		// of zero or one parameter, as the argument requires, is called; inherited public methods
		// count too.
		foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (m == null) continue;
			// The argument text is converted to the parameter's type in the invariant culture; a
			// failed conversion throws and is printed as "?".
			object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
			m.Invoke(b, args);
			return;
		}
		throw new ArgumentException("no method " + method + " on " + objectName);
	}

	/// <summary>Prints the object's pose and, as the inspector shows them, its components' plain values.</summary>
	static void Show(GameObject g)
	{
		Console.WriteLine($"{g.name}: position {g.transform.position}, rotation {g.transform.eulerAngles}, active {g.activeInHierarchy}");
		foreach (Component c in g.GetComponents<Component>())
		{
			// Public instance fields and properties are collected, leaving out those declared by
			// Object and Component, isActiveAndEnabled and indexers. Only primitive, enum and
			// string values are kept. Floats print with at most three decimals, so 1.23456 shows
			// as 1.235 and 2 as 2.
			var values = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => (f.Name, f.FieldType, Get: (Func<object>)(() => f.GetValue(c))))
				.Concat(c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.DeclaringType != typeof(Object) && p.DeclaringType != typeof(Component) && p.Name != "isActiveAndEnabled" && p.GetIndexParameters().Length == 0)
					.Select(p => (p.Name, p.PropertyType, Get: (Func<object>)(() => p.GetValue(c)))))
				.Where(v => v.Item2.IsPrimitive || v.Item2.IsEnum || v.Item2 == typeof(string))
				.Select(v => v.Name + " " + (v.Get() is float f ? f.ToString("0.###", CultureInfo.InvariantCulture) : Convert.ToString(v.Get(), CultureInfo.InvariantCulture)));
			// A component with no such members still prints its type name followed by an empty
			// list.
			Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
		}
	}

	/// <summary>Prints each sound that started since the last print, by object and clip.</summary>
	static void PrintSounds()
	{
		// Sounds are grouped by the root object's name and the clip name with a count; clearing
		// the list afterwards leaves only later sounds for the next print.
		foreach (var group in Engine.Sounds.GroupBy(s => s.Source.transform.root.name + " plays " + s.Clip.name))
			Console.WriteLine(group.Key + " x" + group.Count());
		Engine.Sounds.Clear();
	}

	/// <summary>Prints the texts that appeared, changed or went away since the last print.</summary>
	static void PrintTexts()
	{
		// FindObjectsOfType returns only objects that are active, so a text whose object is
		// deactivated drops out of the snapshot and is reported as hidden.
		var now = Object.FindObjectsOfType<Text>().Select(t => ((Component)t, t.text))
			.Concat(Object.FindObjectsOfType<TextMesh>().Select(t => ((Component)t, t.text))).ToDictionary(p => p.Item1, p => p.Item2);
		// A known text prints when it differs from its last value; a text seen for the first time
		// prints only if it is not empty.
		foreach (var pair in now.Where(p => shown.TryGetValue(p.Key, out string was) ? was != p.Value : p.Value != ""))
			Console.WriteLine(pair.Key.name + ": " + pair.Value);
		// The check on k uses Unity's destroyed-object test, so destroyed components are skipped.
		// Only texts that were not empty are reported as hidden.
		foreach (var gone in shown.Keys.Where(k => !now.ContainsKey(k) && k && shown[k] != "").ToList())
			Console.WriteLine(gone.name + " hidden");
		// The snapshot replaces the old one entirely, so a hidden text is forgotten and prints
		// again if it comes back.
		shown.Clear();
		foreach (var pair in now) shown[pair.Key] = pair.Value;
	}
}
