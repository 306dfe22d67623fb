/*
 * Runs the multiplayer session on an object that survives scene loads, hosting or joining games
 * through the legacy Unity networking and master server, then loading the game scene with network
 * traffic paused. While the Menu scene is loaded, timed Invoke loops refresh the server list and
 * clear the error text. Each refresh builds one button per host from the list the master server
 * returned to the previous request. Joining runs through a retrying coroutine that stops once the
 * client connects, after five attempts, or when a failed-connection callback stops it. Hosting and
 * joining both end in loadLevel, which spawns the local player unless the server is dedicated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkManager : MonoBehaviour
{
    private string shouldEnableNatMessage = string.Empty;
    /// <summary>
    /// Passed to InitializeServer as its NAT flag.
    /// </summary>
    private bool useNat = true;

    /// <summary>
    /// Values typed into the menu fields; StartServer validates them, and TryConnect reads the
    /// username and password from here.
    /// </summary>
    [SerializeField] public ServerSettings advancedSettings = new ServerSettings();

    /// <summary>
    /// Set only by OnMasterServerEvent when a host list arrives, so it lags one request behind
    /// RefreshHostList.
    /// </summary>
    private HostData[] hostList;
    // The list the server buttons were built from; a button's number indexes this one.
    private HostData[] buttonHosts;

    /// <summary>
    /// SpawnPlayer picks one of these at random, so at least one entry is needed.
    /// </summary>
    [SerializeField] private Transform[] spawnZones;
    [SerializeField] private GameObject playerObject;
    [SerializeField] private Button buttonPrefab;
    [SerializeField] private Transform buttonListHolder;
    public Text errorText;
    public ChatSystem chatSys;

    [System.Serializable]
    public class ServerSettings
    {
        /// <summary>
        /// Hosts register under this name and RefreshHostList requests it, so only servers using
        /// the same value are listed.
        /// </summary>
        public string gameName = "SUNKExample";
        public string serverName = "Example name";
        public bool passwordProtected, privateServer, dedicated, showAdminMenu;
        public string serverPort = "25000";
        public string username = string.Empty, password = string.Empty;
        /// <summary>
        /// Kept as text from the menu field; StartServer parses it and needs a value above zero.
        /// </summary>
        public string maxPlayers = "4";
    }

    public string Level;

    private int lastLevelPrefix;
    private bool probingPublicIP;
    /// <summary>
    /// Sent as the host comment and compared with each listed host's version in
    /// ServerButtonHandler; a join goes ahead only when the two are equal.
    /// </summary>
    public int MultiplayerVersion = 9;
    public GameObject Menu;
    public MenuMain MenuMain;

    //Different SciptTrans
    public Translator WrongName;
    public Translator WrongPass;
    public Translator WrongPort;
    public Translator WrongMaxPlayers;
    public Translator WrongServerName;
    public Translator WrongServerVersion;
    public Translator WrongYouVersion;
    public Translator password;
    public Translator PlayersOnServer;
    public Translator Version;
    public Translator WrongMyServer;
    public Translator VersionShow;
    public Translator CantConnect;
    public Translator ErrorTxt;

    private void Awake()
    {
        Virtual.NetworkManager = this;
        PlayerPrefs.SetInt("Version", MultiplayerVersion);
        ClearError();
        AutoRefresh();
        DontDestroyOnLoad(gameObject);
        chatSys = GetComponent<ChatSystem>();
        MasterServer.ClearHostList();
        // When another GameManager-tagged object exists, the first one found that is not this
        // object is destroyed, so this instance is kept; the loop stops after one destruction.
        var obj = GameObject.FindGameObjectsWithTag("GameManager");
        if (obj.Length > 1)
        {
            foreach (var oj in obj)
                if (oj != gameObject)
                {
                    Destroy(oj);
                    break;
                }
        }
    }

    /// <summary>
    /// Clears the error text and reschedules itself every five seconds; once a scene other than
    /// Menu is loaded it neither clears nor reschedules, so the loop ends.
    /// </summary>
    private void ClearError()
    {
        if (Application.loadedLevelName == "Menu")
        {
            errorText.text = string.Empty;
            Invoke("ClearError", 5);
        }
    }

    private void Update()
    {
        // Outside a session the username follows the saved Name every frame, and Username() keeps
        // that value up to date.
        if (!Virtual.InNetwork())
        {
            advancedSettings.username = PlayerPrefs.GetString("Name");
        }
    }

    private bool TryingConnect;
    public int curTryConnect;
    bool DoTryConnect;
    public int dots;

    /// <summary>
    /// Repeats every 40 seconds while the Menu scene is loaded and TryingConnect is false, and
    /// appends the version to the label, giving for example the label text followed by 9.
    /// </summary>
    private void AutoRefresh()
    {
        if (Application.loadedLevelName == "Menu" && !TryingConnect)
        {
            RefreshHostList();
            VersionShow.GetComponent<Text>().text = VersionShow.LastText + " " + MultiplayerVersion;
            Invoke("AutoRefresh", 40);
        }
    }

    //start server
    public void StartServer()
    {
        // Checks run in order and only the first failure is shown: the port must parse within 1 to
        // 65535, max players above zero, the server name non-empty, the username neither empty nor
        // Player, a password when protection is on, and a server name other than My Server.
        if (!int.TryParse(advancedSettings.serverPort, out int port) || port <= 0 || port > 65535)
        {
            errorText.text = WrongPort.LastText;
        }
        else

        if (!int.TryParse(advancedSettings.maxPlayers, out int max) || max <= 0)
        {
            errorText.text = WrongMaxPlayers.LastText;
        }
        else

        if (advancedSettings.serverName == string.Empty)
        {
            errorText.text = WrongServerName.LastText;
        }
        else

        if (advancedSettings.username == string.Empty || advancedSettings.username == "Player")
        {
            errorText.text = WrongName.LastText;
        }
        else if (advancedSettings.passwordProtected && advancedSettings.password == string.Empty)
            errorText.text = WrongPass.LastText;
        else if (advancedSettings.serverName == "My Server")
        {
            errorText.text = WrongMyServer.LastText;
        }
        else
        {
            // maxPlayers includes the host, so one fewer connection is opened: "4" allows 3
            // clients. The version is sent as the host comment, and ServerButtonHandler parses it
            // back. A server that fails to start shows the error and loads nothing.
            NetworkConnectionError error = NetworkConnectionError.NoError;
            // Both branches start and register the server the same way; only a protected server
            // with a non-empty password also sets the incoming password.
            if (advancedSettings.password != string.Empty && advancedSettings.passwordProtected)
            {
                //Require this password from clients who try to connect
                Network.incomingPassword = advancedSettings.password;
                //Initialize the Server
                error = Network.InitializeServer(max - 1, port, useNat);
                //Register the server at the Master server so other player know it exists.
                MasterServer.RegisterHost(advancedSettings.gameName, advancedSettings.serverName, string.Empty + MultiplayerVersion);
            }
            else if (advancedSettings.password == string.Empty || !advancedSettings.passwordProtected)
            {
                //Initialize the Server
                error = Network.InitializeServer(max - 1, port, useNat);
                //Register the server at the Master server so other player know it exists.
                MasterServer.RegisterHost(advancedSettings.gameName, advancedSettings.serverName, string.Empty + MultiplayerVersion);
            }

            if (error != NetworkConnectionError.NoError)
            {
                errorText.text = ErrorTxt.LastText + " " + error;
                return;
            }

            // The host loads the level itself; clients do the same from OnConnectedToServer.
            LoadLevel(Level, lastLevelPrefix++);

            chatSys.username = advancedSettings.username;
        }
    }

    private void OnServerInitialized()
    {
        // A dedicated host flags the admin menu, and loadLevel also skips spawning a player for
        // it.
        if (advancedSettings.dedicated)
        {
            advancedSettings.showAdminMenu = true;
        }
    }

    /// <summary>
    /// Resets the counter so the next join gets a full five attempts; stopping by name works
    /// because JoinServer starts the coroutine by the same name.
    /// </summary>
    public void StopTryConnect()
    {
        DoTryConnect = false;
        MenuMain.curMenu = MainMenu.Multiplayer;
        curTryConnect = 0;
        StopCoroutine("TryConnect");
    }

   public void JoinServer(int serverNumber)
    {
        // Starting by name lets StopTryConnect stop it; each retry starts a fresh coroutine
        // through here.
        StartCoroutine("TryConnect", serverNumber);
    }

    IEnumerator TryConnect(int serverNumber)
    {
        DoTryConnect = true;

        MenuMain.curMenu = MainMenu.TryConnect;

        // curTryConnect counts attempts across the chained coroutines: calls 1 to 5 try to connect
        // and the sixth gives up, so five 7-second waits without connecting end in CantConnect
        // after about 35 seconds.
        curTryConnect++;
        if (curTryConnect < 6 && DoTryConnect)
        {
            //check username
            if (advancedSettings.username != string.Empty)
            {
                //check if password protected
                if (buttonHosts[serverNumber].passwordProtected)
                {
                    //Connect using a password, you should already know the servers ip & port.
                    Network.Connect(buttonHosts[serverNumber], advancedSettings.password);
                }
                else
                {
                    //Connect to the server using the information received from the masterserver.
                    Network.Connect(buttonHosts[serverNumber]);
                }

                chatSys.username = advancedSettings.username;
            }
            else
                errorText.text = WrongName.LastText;

            // Runs after an attempt and after a missing-name error alike: seven one-second waits
            // advance dots for the waiting screen, then, if this peer is still not a client,
            // another attempt is chained.
            dots = 0;
            for (int l = 0; l < 7; l++)
            {
                yield return new WaitForSeconds(1f);
                dots++;
            }
            if (!Network.isClient)
                JoinServer(serverNumber);
        }
        else
        {
            // On the sixth call give up, report the failure and return to the server list with the
            // counter cleared.
            errorText.text = CantConnect.LastText;
            MenuMain.curMenu = MainMenu.Multiplayer;
            curTryConnect = 0;
        }
    }

    //function called when successfully connected to server
    private void OnConnectedToServer()
    {
        Debug.Log("Server Joined");
        // The client loads its Level scene, taking the next value of its own prefix counter.
        LoadLevel(Level, lastLevelPrefix++);
    }

    public GameObject LoadObject;

    /// <summary>
    /// Marked as an RPC so it can also be called remotely; it only starts loadLevel.
    /// </summary>
    [RPC]
    private void LoadLevel(string level, int levelPrefix)
    {
        StartCoroutine(loadLevel(level, levelPrefix));
    }

    private IEnumerator loadLevel(string level, int levelPrefix)
    {
        // Records the prefix this load uses.
        lastLevelPrefix = levelPrefix;

        // Sending on groups 0 to 12 and the incoming message queue stay paused across the scene
        // change, so no network messages are sent or handled while old objects are torn down and
        // new ones created.
        Network.SetSendingEnabled(0, false);
        Network.SetSendingEnabled(1, false);
        Network.SetSendingEnabled(2, false);
        Network.SetSendingEnabled(3, false);
        Network.SetSendingEnabled(4, false);
        Network.SetSendingEnabled(5, false);
        Network.SetSendingEnabled(6, false);
        Network.SetSendingEnabled(7, false);
        Network.SetSendingEnabled(8, false);
        Network.SetSendingEnabled(9, false);
        Network.SetSendingEnabled(10, false);
        Network.SetSendingEnabled(11, false);
        Network.SetSendingEnabled(12, false);

        Network.isMessageQueueRunning = false;
        // The prefix tags later network messages, so messages sent under a different prefix are
        // dropped.
        Network.SetLevelPrefix(levelPrefix);

        // The loading object is shown and one frame rendered before the blocking LoadLevel call.
        LoadObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        Application.LoadLevel(level);
        // Two end-of-frame waits give the new scene time to finish loading before the menu is
        // destroyed and traffic resumes.
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        Destroy(Menu.gameObject);

        // Allow receiving data again
        Network.isMessageQueueRunning = true;

        Network.SetSendingEnabled(0, true);

        Network.SetSendingEnabled(0, true);
        Network.SetSendingEnabled(1, true);
        Network.SetSendingEnabled(2, true);
        Network.SetSendingEnabled(3, true);
        Network.SetSendingEnabled(4, true);
        Network.SetSendingEnabled(5, true);
        Network.SetSendingEnabled(6, true);
        Network.SetSendingEnabled(7, true);
        Network.SetSendingEnabled(8, true);
        Network.SetSendingEnabled(9, true);
        Network.SetSendingEnabled(10, true);
        Network.SetSendingEnabled(11, true);
        Network.SetSendingEnabled(12, true);

        // Every GameObject receives OnNetworkLoadedLevel; objects without that method are passed
        // over without error.
        GameObject[] gameObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in gameObjects)
            go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);

        // Only non-dedicated instances get a player.
        if (!advancedSettings.dedicated)
            SpawnPlayer();

        chatSys.Connected(advancedSettings.username);
    }

    public void SpawnPlayer()
    {
        // The int overload of Random.Range excludes the upper bound: three zones give index 0, 1
        // or 2.
        var spawnIndex = Random.Range(0, spawnZones.Length);
        // Network.Instantiate in group 0 creates the player on this peer and the connected ones,
        // and this copy becomes Virtual.MainPlayer.
        var networkObject = Network.Instantiate(playerObject, spawnZones[spawnIndex].transform.position, Quaternion.identity, 0) as GameObject;

        Virtual.MainPlayer = networkObject;
        Virtual.Player = networkObject.GetComponent<ToPlayer>().Player;

        // Once the player exists, the loading camera is turned off if the scene has one.
        var objLoadCam = GameObject.FindWithTag("LoadingCamera");
        if (objLoadCam)
        {
            objLoadCam.SetActive(false);
        }
    }

    public void RefreshHostList()
    {
        // The request is asynchronous, so the buttons below come from hostList as set by the
        // previous answer; a fresh result appears on the next refresh, and nothing is built while
        // hostList is still null.
        MasterServer.ClearHostList();

        MasterServer.RequestHostList(advancedSettings.gameName);
        if (hostList != null)
        {
            DestroyCurrentButtons();
            buttonHosts = hostList;
            for (int i = 0; i < hostList.Length; i++)
            {
                var button = Instantiate(buttonPrefab);

                button.transform.SetParent(buttonListHolder);
                button.GetComponent<ServerButtonHandler>().SetInfo(hostList[i], i);

                // Buttons stack 30 units apart from y -5: index 0 sits at -5 and index 2 at -65.
                button.transform.localPosition = new Vector3(-137, -5 - 30 * i, 0);
                button.transform.rotation = buttonListHolder.rotation;
                button.transform.localScale = new Vector3(1, 1, 1);
            }

            var newlistHolderSize = buttonListHolder.rectTransform().sizeDelta;
            // The holder grows 35 per host, so 3 hosts give a height of 105, a little more than
            // the 30-unit spacing.
            newlistHolderSize.y = 35 * (hostList.Length);
            buttonListHolder.rectTransform().sizeDelta = newlistHolderSize;
        }
    }

    private void DestroyCurrentButtons()
    {
        // Removes every ServerButtonHandler object in the scene, not only those under
        // buttonListHolder.
        var btnList = FindObjectsOfType<ServerButtonHandler>();
        foreach (var btn in btnList)
        {
            Destroy(btn.gameObject);
        }
    }

    private void OnMasterServerEvent(MasterServerEvent msEvent)
    {
        // Other master server events are ignored.
        if (msEvent == MasterServerEvent.HostListReceived)
            hostList = MasterServer.PollHostList();
    }

    private void OnFailedToConnect(NetworkConnectionError error)
    {
        // Skipped when errorText is unassigned or destroyed; both cases stop retrying, and only an
        // invalid password gets its own message.
        if (errorText)
        {
            var theError = error.ToString();
            switch (theError)
            {
                case "InvalidPassword":
                    StopTryConnect();
                    errorText.text = WrongPass.LastText;
                    break;

                default:
                    StopTryConnect();
                    errorText.text = ErrorTxt.LastText + " " + theError;
                    break;
            }
        }
    }

    private void OnPlayerDisconnected(NetworkPlayer player)
    {
        //cleanup after the player disconnects
        Debug.Log("Cleaning up after player " + player);
        // Removes the leaving player's buffered RPCs and network-instantiated objects so they are
        // not replayed to later joiners.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }

    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        // Any disconnect returns to the Menu scene; this object persists across that load.
        Application.LoadLevel("Menu");
    }

    public void Disconnect()
    {
        Network.Disconnect();
    }

    #region Multiplayer Textfields

    /// <summary>
    /// The name is saved as Name in PlayerPrefs, which Update copies back while offline.
    /// </summary>
    public void Username(string sUser)
    { advancedSettings.username = sUser; PlayerPrefs.SetString("Name", sUser); }

    public void Password(string sPass)
    { advancedSettings.password = sPass; }

    public void ServerName(string sName)
    { advancedSettings.serverName = sName; }

    public void ServerPort(string sPort)
    { advancedSettings.serverPort = sPort; }

    public void Dedicated(bool sDedi)
    { advancedSettings.dedicated = sDedi; }

    public void PasswordProtected(bool sPassProt)
    { advancedSettings.passwordProtected = sPassProt; }

    public void MaxPlayers(string sMax)
    { advancedSettings.maxPlayers = sMax; }

    #endregion Multiplayer Textfields
}
