/*
 * Shows the connected players as UI rows during network sessions and lets the server kick them.
 * AutoUpdate runs every 3 s: it destroys the previous rows and rescans objects tagged Player into
 * Players. For each player it writes PlayerName, PH and KickButton and then instantiates
 * ReadyPlayerInfo under ChildHandle. CheckPlayers runs every 2 s and reports to the chat system
 * any entry whose object has gone, and Kick closes a connection by its index in Players.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerList : MonoBehaviour
{
	public GameObject ReadyPlayerInfo;
	public GameObject KickButton;
	public Text PlayerName;
	public Transform ChildHandle;
	private NetworkManager NM;
	public PlayerHere PH;
	public PlayerInList[] Players;
	public List<GameObject> DestroyThe;
	private bool Server;
	private Vector3 One = new Vector3 (1f, 1f, 1f);

	private void Start ()
	{
		if (!Virtual.InNetwork ()) {
			this.enabled = false;
			return;
		}
		this.AutoUpdate ();
		this.CheckPlayers ();
		this.Server = Network.isServer;
		this.NM = Virtual.NetworkManager;
	}

	private void AutoUpdate ()
	{
		foreach (GameObject ob in this.DestroyThe) {
			Object.Destroy (ob);
		}
		this.DestroyThe.Clear ();
		List<PlayerInList> list = new List<PlayerInList> (0);
		// One instance is refilled and cloned for each player; every field is reassigned before
		// each clone.
		PlayerInList temp = new PlayerInList ();

		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
			// Every object tagged Player needs both a NetworkView and an Inventory3D here.
			temp.Player = player.GetComponent<NetworkView> ().owner;
			temp.Name = player.GetComponent<Inventory3D> ().Name;
			temp.player = player;
			temp.isMine = player.GetComponent<NetworkView> ().isMine;
			list.Add ((PlayerInList)temp.Clone ());
		}
		Vector2 vector = new Vector2 (0f, 0f);
		this.KickButton.SetActive (false);
		int i = 0;
		// Rows are built from the fresh scan, so a row's index is its entry in Players until the
		// next refresh.
		this.Players = list.ToArray ();
		while (i < this.Players.Length) {
			temp = this.Players [i];
			if (this.Server) {
				// On the server, the kick button is shown for every row except this peer's own
				// player.
				this.KickButton.SetActive (!temp.isMine);
			}
			this.PlayerName.text = temp.Name;
			this.PH.MyId = i;
			this.PH.MyPlayer = temp.Player;
			GameObject row = Object.Instantiate<GameObject> (this.ReadyPlayerInfo);
			Transform rowTransform = row.transform;
			rowTransform.SetParent (this.ChildHandle);
			rowTransform.localScale = this.One;
			rowTransform.rotation = this.ChildHandle.rotation;
			vector = rowTransform.rectTransform ().anchoredPosition;
			vector.x = 406f;
			// Row i sits at y = -66 × (i + 1), so rows 0 and 2 land at -66 and -198.
			vector.y = -66 * (i + 1);
			rowTransform.rectTransform ().anchoredPosition = vector;
			this.DestroyThe.Add (row);
			i++;
		}
		Vector2 sizeDelta = this.ChildHandle.rectTransform ().sizeDelta;
		// The container is 68 units tall per row, so three rows give 204.
		sizeDelta.y = 68 * this.Players.Length;
		this.ChildHandle.rectTransform ().sizeDelta = sizeDelta;
		base.Invoke ("AutoUpdate", 3f);
	}

	private void CheckPlayers ()
	{
		for (int i = 0; i < this.Players.Length; i++) {
			PlayerInList entry = this.Players [i];
			// A destroyed player object tests false, so the name is reported again every 2 s until
			// the next scan drops the entry.
			if (!entry.player) {
				this.NM.chatSys.Disconect (entry.Name);
			}
		}
		base.Invoke ("CheckPlayers", 2f);
	}

	public void Kick (int id)
	{
		// id must index the current Players array, which is replaced on every refresh.
		Network.CloseConnection (this.Players [id].Player, true);
		this.NM.chatSys.Disconect (this.Players [id].Name);
	}
}
