// Stand-in for the engine: the legacy peer-to-peer networking and master server, in process.
// No sockets: remote peers are played by the host's part, and no address is ever called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }
	public enum NetworkConnectionError { NoError, ConnectionFailed, AlreadyConnectedToServer, InvalidPassword, TooManyConnectedPlayers, CreateSocketOrThreadFailure }
	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

	public struct NetworkPlayer
	{
		internal int id;
		public string ipAddress => "peer" + id;
		public int port => 25000 + id;
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.id == b.id;
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.id != b.id;
		public override bool Equals(object o) => o is NetworkPlayer p && p.id == id;
		public override int GetHashCode() => id;
		public override string ToString() => id.ToString();
	}

	public struct NetworkViewID
	{
		internal int id;
		public static bool operator ==(NetworkViewID a, NetworkViewID b) => a.id == b.id;
		public static bool operator !=(NetworkViewID a, NetworkViewID b) => a.id != b.id;
		public override bool Equals(object o) => o is NetworkViewID v && v.id == id;
		public override int GetHashCode() => id;
		public override string ToString() => "ViewID " + id;
	}

	public class HostData
	{
		public string gameType = "", gameName = "", comment = "";
		public int connectedPlayers, playerLimit, port;
		public bool passwordProtected;
		public string[] ip = new string[0];
		internal string password = "";
		internal bool down;
	}

	/// <summary>An RPC call meant for other peers, as the host's part reads it.</summary>
	public class SentRPC
	{
		public NetworkView View;
		public string Name;
		public RPCMode Mode;
		public object[] Args;
	}

	public class Ping
	{
		public Ping(string address) { time = Network.PingTimes.TryGetValue(address, out int ms) ? ms : 0; }
		public bool isDone => true;
		public int time { get; }
	}

	public class NetworkView : Behaviour
	{
		static int lastId;
		int id;
		internal NetworkPlayer ownerPlayer;
		internal bool othersCopy;
		public NetworkViewID viewID { get { if (id == 0) id = ++lastId; return new NetworkViewID { id = id }; } set => id = value.id; }
		public NetworkPlayer owner => ownerPlayer;
		/// <summary>Out of a session every view is this peer's, except a copy that another player owned.</summary>
		public bool isMine => Virtual() ? ownerPlayer == Network.player : !othersCopy;
		static bool Virtual() => Network.isServer || Network.isClient;

		public static NetworkView Find(NetworkViewID viewID) => Object.FindObjectsOfType<NetworkView>().FirstOrDefault(v => v.viewID == viewID);

		/// <summary>Calls the [RPC] method here for All, AllBuffered and a server's Server calls; the rest goes to the remote peers.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			bool remote = mode != RPCMode.Server || !Network.isServer;
			if (remote) Network.Sent.Add(new SentRPC { View = this, Name = name, Mode = mode, Args = args });
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
				Network.Buffered.Add((this, Network.player, name, args));
			if (local) Invoke(name, args);
		}

		/// <summary>Calls the [RPC] method by name on this view's object, as an arriving call does.</summary>
		internal void Invoke(string name, object[] args)
		{
			bool found = false;
			foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = Engine.Methods(b.GetType(), name).FirstOrDefault(x => x.IsDefined(typeof(UnityEngine.RPC)) && x.GetParameters().Length == args.Length);
				if (m == null) continue;
				found = true;
				try { m.Invoke(b, args); }
				catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
				catch (ArgumentException e) { Debug.LogError(e.Message); }
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + gameObject.name + "'");
		}
	}

	public static class Network
	{
		static bool server, client;
		static int maxConnections, listenPort, nextPlayer = 1, connectFrame;
		static HostData connecting, joined;
		static string connectingPassword;
		internal static readonly List<NetworkPlayer> clients = new List<NetworkPlayer>();
		internal static readonly List<SentRPC> Sent = new List<SentRPC>();
		internal static readonly List<(NetworkView View, NetworkPlayer From, string Name, object[] Args)> Buffered = new List<(NetworkView, NetworkPlayer, string, object[])>();
		internal static readonly Dictionary<string, int> PingTimes = new Dictionary<string, int>();
		/// <summary>Ports another program on this machine listens on.</summary>
		internal static readonly HashSet<int> BusyPorts = new HashSet<int>();
		static readonly bool[] sending = Enumerable.Repeat(true, 32).ToArray();

		public static bool isServer => server;
		public static bool isClient => client;
		public static NetworkPlayer player { get; private set; }
		public static NetworkPlayer[] connections => server ? clients.ToArray() : client ? new[] { new NetworkPlayer() } : new NetworkPlayer[0];
		public static string incomingPassword = "";
		public static bool isMessageQueueRunning = true;
		internal static int MaxConnections => maxConnections;
		internal static int ListenPort => listenPort;

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (server || client) return NetworkConnectionError.AlreadyConnectedToServer;
			if (BusyPorts.Contains(listenPort)) return NetworkConnectionError.CreateSocketOrThreadFailure;
			server = true;
			maxConnections = connections;
			Network.listenPort = listenPort;
			player = new NetworkPlayer();
			Engine.Broadcast("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData host) => Connect(host, "");
		/// <summary>A listed host answers on the next frame; one that is not listed, or is down, never does.</summary>
		public static NetworkConnectionError Connect(HostData host, string password)
		{
			if (MasterServer.Known(host) && !host.down) { connecting = host; connectingPassword = password ?? ""; connectFrame = Engine.Frames; }
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (!server && !client) return;
			Reset();
			Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) => Engine.InstantiateFor(player, prefab, position, rotation);

		public static void Destroy(GameObject gameObject)
		{
			if (!gameObject) return;
			foreach (NetworkView v in gameObject.GetComponentsInChildren<NetworkView>()) RemoveRPCs(v.viewID);
			Object.Destroy(gameObject);
		}
		public static void Destroy(NetworkViewID viewID) { NetworkView v = NetworkView.Find(viewID); if (v) Destroy(v.gameObject); }

		/// <summary>Ends a remote client's connection; the server gets OnPlayerDisconnected.</summary>
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (server && clients.Remove(target)) Engine.Broadcast("OnPlayerDisconnected", target);
		}
		public static void RemoveRPCs(NetworkPlayer playerID) => Buffered.RemoveAll(b => b.From == playerID || b.View.owner == playerID);
		public static void RemoveRPCs(NetworkViewID viewID) => Buffered.RemoveAll(b => b.View.viewID == viewID);
		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView v in Object.FindObjectsOfType<NetworkView>().Where(v => v.owner == playerID)) Destroy(v.gameObject);
		}
		public static void SetSendingEnabled(int group, bool enabled) => sending[group] = enabled;
		public static void SetLevelPrefix(int prefix) { }

		/// <summary>Answers from the previous frame: the connection attempt and the master server's host list.</summary>
		internal static void Deliver()
		{
			if (connecting != null && Engine.Frames > connectFrame)
			{
				HostData host = connecting;
				connecting = null;
				if (host.passwordProtected && host.password != connectingPassword)
					Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.InvalidPassword);
				else if (host.connectedPlayers >= host.playerLimit)
					Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.TooManyConnectedPlayers);
				else
				{
					client = true;
					player = new NetworkPlayer { id = nextPlayer++ };
					(joined = host).connectedPlayers++;
					Engine.Broadcast("OnConnectedToServer");
				}
			}
			MasterServer.Deliver();
		}

		/// <summary>Ends the session; a game this peer listed leaves the master server with it, and one it joined counts one player fewer.</summary>
		internal static void Reset()
		{
			MasterServer.Unregister();
			if (joined != null) joined.connectedPlayers--;
			joined = null;
			server = client = false;
			connecting = null;
			clients.Clear(); Buffered.Clear();
			incomingPassword = "";
			isMessageQueueRunning = true;
			player = new NetworkPlayer();
		}
		internal static void ResetAll() { Reset(); Sent.Clear(); PingTimes.Clear(); BusyPorts.Clear(); nextPlayer = 1; MasterServer.Reset(); }
		internal static NetworkPlayer NewClient() { var p = new NetworkPlayer { id = nextPlayer++ }; clients.Add(p); return p; }
	}

	public static class MasterServer
	{
		static readonly List<HostData> hosts = new List<HostData>();
		static HostData[] answer = new HostData[0];
		static HostData own;
		static string requested;
		static int requestFrame;

		internal static bool Known(HostData h) => hosts.Contains(h);
		internal static void Add(HostData h) => hosts.Add(h);
		internal static void Remove(HostData h) => hosts.Remove(h);
		internal static void Unregister() { hosts.Remove(own); own = null; }

		/// <summary>Lists this peer's server, with its incoming password and port, until its session ends; a peer that is no server is not listed.</summary>
		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			Unregister();
			if (!Network.isServer) return;
			hosts.Add(own = new HostData
			{
				gameType = gameTypeName, gameName = gameName, comment = comment, connectedPlayers = 1 + Network.clients.Count,
				playerLimit = Network.MaxConnections + 1, passwordProtected = Network.incomingPassword != "", password = Network.incomingPassword,
				ip = new[] { "local" }, port = Network.ListenPort
			});
		}
		public static void ClearHostList() => answer = new HostData[0];
		public static void RequestHostList(string gameTypeName) { requested = gameTypeName; requestFrame = Engine.Frames; }
		public static HostData[] PollHostList() => answer;

		internal static void Deliver()
		{
			if (requested == null || Engine.Frames <= requestFrame) return;
			answer = hosts.Where(h => h.gameType == requested).ToArray();
			requested = null;
			Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}
		internal static void Reset() { hosts.Clear(); answer = new HostData[0]; requested = null; own = null; }
	}

	public static partial class Engine
	{
		/// <summary>Calls meant for other peers, in the order they were made.</summary>
		public static IReadOnlyList<SentRPC> SentRPCs => Network.Sent;

		/// <summary>Lists another game on the master server, with the password it asks for; one that is down never answers.</summary>
		public static HostData AddHost(string gameType, string gameName, string comment, int connectedPlayers, int playerLimit, string password, bool down = false)
		{
			var h = new HostData
			{
				down = down,
				gameType = gameType, gameName = gameName, comment = comment, connectedPlayers = connectedPlayers, playerLimit = playerLimit,
				passwordProtected = password != "", password = password, ip = new[] { "remote" }, port = 25001
			};
			MasterServer.Add(h);
			return h;
		}

		/// <summary>Takes the game off the master server, as when it ends.</summary>
		public static void RemoveHost(HostData host) => MasterServer.Remove(host);

		/// <summary>Lets another program on this machine listen on the port, so a server cannot start there.</summary>
		public static void UsePort(int port) => Network.BusyPorts.Add(port);

		/// <summary>Delivers an RPC from a remote peer to this peer's copy of the view.</summary>
		public static void Receive(NetworkView view, string name, params object[] args) => view.Invoke(name, args);

		/// <summary>Connects a remote client to this server; the server gets OnPlayerConnected.</summary>
		public static NetworkPlayer ConnectClient(int pingMs = 0)
		{
			NetworkPlayer p = Network.NewClient();
			Network.PingTimes[p.ipAddress] = pingMs;
			Broadcast("OnPlayerConnected", p);
			return p;
		}

		/// <summary>Instantiates as Network.Instantiate does, with new view ids owned by the given peer.</summary>
		public static Object InstantiateFor(NetworkPlayer owner, Object prefab, Vector3 position, Quaternion rotation)
		{
			Suspend++;
			Object copy;
			try { copy = Object.Instantiate(prefab, position, rotation); }
			finally { Suspend--; }
			GameObject root = copy as GameObject ?? ((Component)copy).gameObject;
			foreach (NetworkView v in root.Tree(true).SelectMany(g => g.components.OfType<NetworkView>()))
			{
				v.viewID = new NetworkViewID();
				v.ownerPlayer = owner;
				v.othersCopy = owner != Network.player;
			}
			if (root.activeInHierarchy) AwakeTree(root);
			return copy;
		}
	}
}
