/*
 * Drives one player-list row: it pings its player's address about once a second and shows the
 * result, and its kick action forwards the row index to PlayerList.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHere : MonoBehaviour
{
	public Text Ping;
	public Translator kick;
	public Text KickText;
	public NetworkPlayer MyPlayer;
	public int MyId;
	public PlayerList PL;
	private Ping ping;

	private void Start ()
	{
		StartCoroutine ("UpdatePing");
	}

	public void Kick ()
	{
		// MyId is the row's index into PL.Players at the time the row was built.
		PL.Kick (this.MyId);
	}

	private IEnumerator UpdatePing ()
	{
		this.ping = new Ping (this.MyPlayer.ipAddress);
		this.KickText.text = this.kick.LastText;
		while (!this.ping.isDone) {
			yield return new WaitForEndOfFrame ();
		}
		Ping.text = string.Empty + this.ping.time + "ms";
		yield return new WaitForSeconds (1f);
		// Calling Start begins a fresh coroutine with a new Ping, and this one then ends.
		this.Start ();
	}
}
