using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests : Play
{
	[Fact]
	public void OnAServerVirtualInstantiateSpawnsTheNamedObjectThroughPreSpawn()
	{
		Host();
		var at = new Vector3(4, 0.25f, 4);
		// On a server, Virtual.Instantiate returns a PreSpawn placeholder. One frame later the
		// placeholder is gone, a Wood owned by this peer stands at x 4, and a Spawn RPC carrying
		// the name Wood has gone out.
		var pre = (GameObject)Virtual.Instantiate(Scenes.P.Wood, at, Quaternion.identity, Where.OnServer);
		Assert.Equal("PreSpawn(Clone)", pre.name);
		Engine.Frame();
		Assert.False(pre);
		GameObject wood = Object.FindObjectsOfType<GetItem>().Select(i => i.gameObject).Single(g => g.name == "Wood(Clone)" && g.transform.position.x == 4);
		Assert.True(wood.GetComponent<NetworkView>().isMine);
		Assert.Contains(Engine.SentRPCs, r => r.Name == "Spawn" && (string)r.Args[0] == "Wood");

		// An object with no entry in the list spawns nothing and only logs an error naming it.
		Virtual.Instantiate(new GameObject("Nothing"), at, Quaternion.identity, Where.OnServer);
		Engine.Frame();
		Assert.Contains("Error: Не был найден в списке Nothing", Engine.Log);
	}
}

public class MultiplayerTests : Play
{
	/// <summary>
	/// Reads the menu's error label, where every failed check below shows up.
	/// </summary>
	static string Error => Manager.errorText.text;

	[Fact]
	public void StartServerShowsTheFirstFailingCheckAndThenHostsTheGame()
	{
		// The checks run in a fixed order and only the first failure shows. With the port empty
		// and the player count 0, the port message wins.
		ToMenu();
		Manager.Username("Ann");
		Manager.ServerPort("");
		Manager.MaxPlayers("0");
		Manager.StartServer();
		Assert.Equal("Port must be 1 to 65535", Error);
		// 70000 is past the highest port, 65535.
		Manager.ServerPort("70000");
		Manager.StartServer();
		Assert.Equal("Port must be 1 to 65535", Error);
		Manager.ServerPort("26000");
		Manager.StartServer();
		Assert.Equal("Set the number of players", Error);
		Manager.MaxPlayers("4");
		Manager.ServerName("");
		Manager.StartServer();
		Assert.Equal("Name the server", Error);
		Manager.ServerName("My Server");
		// The user name Player counts as not chosen.
		Manager.Username("Player");
		Manager.StartServer();
		Assert.Equal("Choose a user name", Error);
		Manager.Username("Ann");
		// Turning password protection on with no password set fails as a wrong password.
		Manager.PasswordProtected(true);
		Manager.StartServer();
		Assert.Equal("Wrong password", Error);
		Manager.Password("secret");
		Manager.StartServer();
		// My Server is refused as a server name, just like an empty one.
		Assert.Equal("Give the server your own name", Error);
		Assert.False(Network.isServer);

		Manager.ServerName("Woods");
		Manager.ServerPort("25999");
		// Engine.UsePort takes port 25999 first, so starting a server there fails with the socket
		// error and the menu scene stays loaded.
		Engine.UsePort(25999);
		Manager.StartServer();
		Assert.Equal("Error: CreateSocketOrThreadFailure", Error);
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Manager.ServerPort("26000");
		Manager.StartServer();
		Assert.True(Network.isServer);
		Assert.Equal("secret", Network.incomingPassword);
		MasterServer.RequestHostList("SUNKExample");
		Engine.Frame();
		HostData listed = MasterServer.PollHostList().Single();
		// The listing carries the server name, the comment 9, the 4-player limit, the password
		// flag and the port.
		Assert.Equal(("Woods", "9", 4, true, 26000), (listed.gameName, listed.comment, listed.playerLimit, listed.passwordProtected, listed.port));
		Assert.True(Until(() => Virtual.Player, 1));
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(Virtual.Player.GetComponent<NetworkView>().isMine);
		Assert.Equal(Network.player, Virtual.Player.GetComponent<NetworkView>().owner);
		// The chat greets the host by user name once its player has spawned.
		Assert.Equal("Ann connected", Find<Text>("ChatText").text);
		// The scene's objects started before the player spawned: they find it once it exists.
		Engine.Run(2.1f);
		Assert.Empty(Errors);
		Assert.True(Find<Sleep>("Bed").enabled);
	}

	[Fact]
	public void TheServerListShowsARowPerListedHostScrollsLongOnesAndEachRowJoinsTheGameItShows()
	{
		Engine.AddHost("SUNKExample", "Camp[Password]", "9", 2, 8, "pw");
		HostData town = Engine.AddHost("SUNKExample", "Town", "", 1, 4, "");
		Engine.AddHost("OtherGame", "Elsewhere", "9", 1, 4, "");
		ToMenu();
		Menu.OpenScreen((int)MainMenu.Multiplayer);
		Manager.RefreshHostList();
		Engine.Frame();
		ServerButtonHandler[] rows = Object.FindObjectsOfType<ServerButtonHandler>();
		// Only hosts of the SUNKExample game type are listed. Town's empty comment shows as v8 and
		// gives serverVersion 8.
		Assert.Equal(new[] { "Camp 2/8 players [password] v9", "Town 1/4 players v8" }, rows.Select(r => r.GetComponentInChildren<Text>().text));
		Assert.Equal((9, 8), (rows[0].serverVersion, rows[1].serverVersion));
		Assert.Equal(new Vector3(-137, -35, 0), rows[1].transform.localPosition);

		HostData forest = Engine.AddHost("SUNKExample", "The Very Long Named Northern Forest", "9", 1, 4, "");
		Manager.RefreshHostList();
		Engine.Frame();
		Manager.RefreshHostList();
		Text longRow = Object.FindObjectsOfType<ServerButtonHandler>().Last().GetComponentInChildren<Text>();
		// The full text is 50 characters. After 0.2 s the row has dropped the first character; it
		// then scrolls until it shows only the last 40, and then returns to the full text.
		string full = "The Very Long Named Northern Forest 1/4 players v9";
		Assert.Equal(full, longRow.text);
		Engine.Run(0.2f);
		Assert.Equal(full.Substring(1), longRow.text);
		Assert.True(Until(() => longRow.text == full.Substring(full.Length - 40), 3));
		Assert.True(Until(() => longRow.text == full, 3));

		// Town ends: the rows still show it until the next refresh, and the last row joins the forest.
		Engine.RemoveHost(town);
		Manager.RefreshHostList();
		Engine.Frame();
		Manager.Username("Bob");
		// The last row is the forest, and joining it raises its player count from 1 to 2.
		Object.FindObjectsOfType<ServerButtonHandler>().Last().JoinServer();
		Assert.True(Until(() => Network.isClient, 1));
		Assert.Equal(2, forest.connectedPlayers);
	}

	[Fact]
	public void JoiningChecksTheVersionThenConnectsFailsOnAWrongPasswordAndRetriesASilentHost()
	{
		HostData camp = Engine.AddHost("SUNKExample", "Camp", "9", 1, 4, "pw");
		Engine.AddHost("SUNKExample", "Old", "8", 1, 4, "");
		Engine.AddHost("SUNKExample", "New", "10", 1, 4, "");
		Engine.AddHost("SUNKExample", "Down", "9", 1, 4, "", down: true);
		Engine.AddHost("SUNKExample", "Full", "9", 4, 4, "");
		ToMenu();
		Manager.Username("Bob");
		Menu.OpenScreen((int)MainMenu.Multiplayer);
		Manager.RefreshHostList();
		Engine.Frame();
		ServerButtonHandler Row(string name) => Object.FindObjectsOfType<ServerButtonHandler>().Last(r => r.GetComponentInChildren<Text>().text.StartsWith(name));
		// Against version 9, a host commenting 8 is older and one commenting 10 is newer, and the
		// join stops at that message.
		Row("Old").JoinServer();
		Assert.Equal("The server is older", Error);
		Row("New").JoinServer();
		Assert.Equal("The server is newer", Error);

		Manager.Password("nope");
		// With the wrong password, the menu shows TryConnect at once. Two frames later it is back
		// on Multiplayer with the error.
		Row("Camp").JoinServer();
		Assert.Equal(MainMenu.TryConnect, Menu.curMenu);
		Engine.Frame();
		Engine.Frame();
		Assert.Equal("Wrong password", Error);
		Assert.Equal(MainMenu.Multiplayer, Menu.curMenu);
		Assert.False(Network.isClient);

		Row("Full").JoinServer();
		Engine.Frame();
		Engine.Frame();
		Assert.Equal("Error: TooManyConnectedPlayers", Error);
		Assert.False(Network.isClient);

		// A host marked down is retried, and after 20 s the try count is 3. StopTryConnect resets
		// both the count and the menu, and 10 s later no further try has started.
		Row("Down").JoinServer();
		Engine.Run(20);
		Assert.Equal(3, Manager.curTryConnect);
		Manager.StopTryConnect();
		Assert.Equal((MainMenu.Multiplayer, 0), (Menu.curMenu, Manager.curTryConnect));
		Engine.Run(10);
		Assert.Equal(0, Manager.curTryConnect);
		Row("Down").JoinServer();
		float start = Time.time;
		// Left alone, the attempts to a down host end with Can't connect about 35 s after joining
		// (between 34.9 and 35.5 s).
		Assert.True(Until(() => Error == "Can't connect", 36));
		Assert.InRange(Time.time - start, 34.9f, 35.5f);
		Assert.Equal(MainMenu.Multiplayer, Menu.curMenu);

		// With the right password, one second is enough to load Game and spawn the client's own
		// player.
		Manager.Password("pw");
		Engine.Frame();
		Row("Camp").JoinServer();
		Assert.True(Until(() => Virtual.Player, 1));
		Assert.True(Network.isClient);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(Virtual.Player.GetComponent<NetworkView>().isMine);
		Assert.Contains("Server Joined", Engine.Log);
		// Mobs are the host's: a client spawns none, also once its player is found.
		Engine.Run(6.5f);
		Assert.Empty(Object.FindObjectsOfType<AIMain>());
		// After the client leaves, the host counts 1 player again.
		Inv.LoadMenu();
		Assert.Equal(1, camp.connectedPlayers);
	}
}

public class SessionTests : Play
{
	[Fact]
	public void ThePlayerListShowsPlayersAndPingsAndTheHostKicksAndVersionKicks()
	{
		Host("Ann");
		// The second client connects with a ping of 42 and joins as version 9, the host's own
		// version.
		NetworkPlayer bob = Engine.ConnectClient(42);
		GameObject bobsPlayer = Join(bob, "Bob", 9);
		Inv.OpenPlayerList();
		Engine.Run(3.1f);
		PlayerHere[] rows = Object.FindObjectsOfType<PlayerHere>().Where(r => r.transform.parent.name == "Rows").ToArray();
		Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r.transform.Find("Name").GetComponent<Text>().text));
		// Only the client's row has a Kick button; the host's own row does not.
		Assert.Equal(new[] { false, true }, rows.Select(r => r.transform.Find("Kick").gameObject.activeSelf));
		Assert.True(Until(() => rows[1].Ping.text == "42ms", 1.1f));
		Assert.Equal("Kick", rows[1].KickText.text);

		// Kicking closes the connection and removes that player object within a frame.
		rows[1].Kick();
		Engine.Frame();
		Assert.Empty(Network.connections);
		Assert.False(bobsPlayer);
		Assert.Contains("Bob disconnected", Find<Text>("ChatText").text);
		Engine.Run(2);
		Assert.Equal(2, Find<Text>("ChatText").text.Split('\n').Count(l => l == "Bob disconnected"));
		Engine.Run(1.1f);
		// About 3 s after the kick, the list has rebuilt with only the host in it.
		Assert.Equal(new[] { "Ann" }, Object.FindObjectsOfType<PlayerHere>().Where(r => r.transform.parent.name == "Rows").Select(r => r.transform.Find("Name").GetComponent<Text>().text));

		// Carl's player object arrives after the check that saw his connection.
		NetworkPlayer carl = Engine.ConnectClient();
		Engine.Run(2.1f);
		// This client joins as version 8 against the host's 9. Within 2.1 s the disconnect is
		// logged; the player object then stays about 5 more seconds before it goes, and the
		// connection is dropped.
		GameObject carlsPlayer = Join(carl, "Carl", 8);
		Assert.True(Until(() => Engine.Log.Contains("Disconnect Carl"), 2.1f));
		Engine.Run(4.9f);
		Assert.True(carlsPlayer);
		Assert.True(Until(() => !carlsPlayer, 0.2f));
		Assert.DoesNotContain(carl, Network.connections);
	}

	[Fact]
	public void LeavingTheGameEndsTheSessionAndTheNewMenuManagerReplacesTheOld()
	{
		Host();
		Join(Engine.ConnectClient(), "Bob", 9);
		Engine.Frame();
		NetworkManager old = Manager;
		// Leaving as host stops the server and loads Menu within 1 s. A frame later the old
		// NetworkManager is destroyed and a new one is in use, exactly one GameManager-tagged
		// object remains, and the host is no longer listed.
		Inv.LoadMenu();
		Assert.False(Network.isServer);
		Assert.True(Until(() => Application.loadedLevelName == "Menu", 1));
		Assert.Empty(Errors);
		Engine.Frame();
		Assert.False(old);
		Assert.NotSame(old, Manager);
		Assert.Single(GameObject.FindGameObjectsWithTag("GameManager"));
		MasterServer.RequestHostList("SUNKExample");
		Engine.Frame();
		Assert.Empty(MasterServer.PollHostList());
	}

	[Fact]
	public void TheOwnerSendsItsPoseNameAndVersionAndRemoteCopiesFollowWhatTheyReceive()
	{
		GameObject mine = Host("Ann");
		// On spawning, the owner sends version 9 and its name, the name buffered for others, and
		// its own name label shows that name.
		Assert.Contains(Engine.SentRPCs, r => r.Name == "SyncVersion" && (int)r.Args[0] == 9);
		Assert.Contains(Engine.SentRPCs, r => r.Name == "SyncName" && r.Mode == RPCMode.OthersBuffered && (string)r.Args[0] == "Ann");
		Assert.Equal("Ann", Inv.PlayerText.GetComponent<TextMesh>().text);
		// After a move of 1 in z, the next frame's UpdateMovement carries the new position.
		mine.transform.position += new Vector3(0, 0, 1);
		Engine.Frame();
		Assert.Contains(Engine.SentRPCs, r => r.Name == "UpdateMovement" && (Vector3)r.Args[0] == mine.transform.position);
		var loot = (GameObject)Virtual.Instantiate(Scenes.P.Apple, new Vector3(2, 0.25f, 2), Quaternion.identity, Where.Local);
		Engine.Run(0.1f);
		Assert.Contains(Engine.SentRPCs, r => r.Name == "SyncPosRot" && r.View.gameObject == loot);
		var tree = (GameObject)Virtual.Instantiate(Scenes.P.FallingTree, new Vector3(20, 2, 20), Quaternion.identity, Where.Local);
		Engine.Frame();
		// A new falling tree sends SyncTPos on its first frame, and over the next 0.1 s it sends
		// only one buffered RPC.
		Assert.Contains(Engine.SentRPCs, r => r.Name == "SyncTPos" && r.View.gameObject == tree && (Vector3)r.Args[0] == tree.transform.position);
		Engine.Run(0.1f);
		Assert.Single(Engine.SentRPCs, r => r.View.gameObject == tree && r.Mode == RPCMode.OthersBuffered);

		NetworkPlayer bob = Engine.ConnectClient();
		// InstantiateFor gives the copy to the client, so this peer only mirrors it.
		var copy = (GameObject)Engine.InstantiateFor(bob, Scenes.P.Player, new Vector3(5, 0, 5), Quaternion.identity);
		Engine.Receive(copy.GetComponent<NetworkView>(), "UpdateMovement", new Vector3(9, 0, 5), Quaternion.identity);
		Engine.MoveMouse(0, 20);
		// Mouse movement does not tilt the copy's camera. One frame after the update the copy is
		// at x 7, halfway from 5 to 9, and 0.3 s later it is at 9.
		Engine.Frame();
		Assert.Equal(0, copy.transform.Find("Camera").localEulerAngles.x);
		SkinnedMeshRenderer body = copy.GetComponentInChildren<SkinnedMeshRenderer>();
		Assert.Equal("Skin", body.materials[0].mainTexture.name);
		Assert.True(copy.transform.Find("Body/Hair").gameObject.activeSelf);
		Assert.Equal(7, copy.transform.position.x, 3);
		Engine.Run(0.3f);
		Assert.Equal(9, copy.transform.position.x, 2);
		NetworkView label = copy.GetComponent<Inventory3D>().PlayerText;
		Engine.Receive(label, "SyncName", "Bob");
		// SyncName sets both the label's text and its object name.
		Assert.Equal(("Bob", "Bob"), (label.GetComponent<TextMesh>().text, label.name));

		var theirs = (GameObject)Engine.InstantiateFor(bob, Scenes.P.FallingTree, new Vector3(30, 2, 30), Quaternion.identity);
		Engine.Frame();
		Engine.Receive(theirs.GetComponent<NetworkView>(), "StartSync", new Vector3(30, 2, 30), Quaternion.identity);
		Engine.Receive(theirs.GetComponent<NetworkView>(), "SyncTPos", new Vector3(32, 2, 30));
		// After StartSync at x 30 and SyncTPos to x 32, half a second moves the other peer's tree
		// to at least 30.5 without passing 32.
		Engine.Run(0.5f);
		Assert.InRange(theirs.transform.position.x, 30.5f, 32);
	}
}
