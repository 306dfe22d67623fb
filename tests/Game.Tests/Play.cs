using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The shared fixture: a fresh start of the program for each test, from scene 0 as the start
/// program does, with helpers to reach the menu and a new game.
/// </summary>
public abstract class Play : IDisposable
{
	protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		Scenes.Register();
		Scenes.Reset();
		// The scripts' worker-thread flags are private statics; a fresh process starts with them cleared.
		foreach (var (type, flag) in new[] { (typeof(AllGetItem), "CountIT"), (typeof(Harvest), "Counted"), (typeof(ItemPoser), "End") })
			type.GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Application.dataPath = Path.Combine(Folder, "Data");
		Application.persistentDataPath = Path.Combine(Folder, "Persistent");
		Engine.LoadScene(0);
	}

	public void Dispose()
	{
		Scenes.Reset();
		if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
	}

	protected static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	protected static NetworkManager Manager => Virtual.NetworkManager;
	protected static MenuMain Menu => Manager.MenuMain;
	protected static bool Until(Func<bool> condition, float seconds = 30) => Engine.RunUntil(condition, seconds);
	protected static string[] Errors => Engine.Log.Where(l => l.StartsWith("Error")).ToArray();

	protected static void ToMenu(string language = "English")
	{
		Check(Until(() => Application.loadedLevelName == "Menu"), "the menu loads");
		Menu.ChooseLanguage(language);
		Engine.Run(3.5f);
	}

	/// <summary>From the start to a new single-player game with the player spawned.</summary>
	protected static GameObject NewGame()
	{
		ToMenu();
		Menu.NewGame();
		Check(Until(() => Virtual.Player), "the player spawns");
		Engine.Frame();
		return Virtual.Player;
	}

	/// <summary>A new game with no mobs spawning and the player at the origin.</summary>
	protected static GameObject QuietGame()
	{
		GameObject player = NewGame();
		Hide("MobSpawner");
		player.transform.position = Vector3.zero;
		Engine.Frame();
		return player;
	}

	/// <summary>From the start to a hosted game with the host's player spawned.</summary>
	protected static GameObject Host(string name = "Tester", string server = "Woods")
	{
		ToMenu();
		Manager.Username(name);
		Manager.ServerName(server);
		Engine.Frame();
		Manager.StartServer();
		Check(Until(() => Virtual.Player), "the host's player spawns");
		Engine.Frame();
		return Virtual.Player;
	}

	protected static void Check(bool condition, string what)
	{
		if (!condition) throw new Xunit.Sdk.XunitException(what + "\n" + string.Join("\n", Engine.Log.TakeLast(20)));
	}

	protected static Inventory3D Inv => Virtual.Player.GetComponent<Inventory3D>();
	protected static bool Holding(string weapon) => Virtual.Player.GetComponent<Weapons>().weapons.Single(w => w.Name == weapon).AllHere.activeInHierarchy;

	/// <summary>Gives the player one of the item and switches to it, as the inventory does.</summary>
	protected static void Equip(string item)
	{
		Inv.AddItem(item, 1);
		Virtual.Player.SendMessage("NewWeapon", item);
		Engine.Run(0.5f);
	}
	protected static void Hide(string name) => GameObject.Find(name).SetActive(false);

	/// <summary>A remote client's player arrives on this server with its version and name.</summary>
	protected static GameObject Join(NetworkPlayer client, string name, int version)
	{
		var copy = (GameObject)Engine.InstantiateFor(client, Scenes.P.Player, new Vector3(3, 0, 3), Quaternion.identity);
		Engine.Receive(copy.GetComponent<NetworkView>(), "SyncVersion", version);
		Engine.Receive(copy.GetComponent<NetworkView>(), "SyncName", name, "");
		return copy;
	}
}
