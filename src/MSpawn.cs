using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Spawns creatures at spawn points near players and removes ones that are far from every player.
/// </summary>
public class MSpawn : MonoBehaviour
{
	[Header("Мобы")]
	public Mobe[] Mobs;
	public float MaxDistanceToPlayer = 150f;
	private Thread CountallNear;
	private int count;
	private Transform point;
	private GameObject[] Players;
	private NetworkView View;
	private int curMob;
	public List<Transform> mobs;
	private bool InNetwork;

	private void Start ()
	{
		this.InNetwork = Virtual.InNetwork ();
		// Squared here so it can be compared with sqrMagnitude; 150 becomes 22500.
		this.MaxDistanceToPlayer *= this.MaxDistanceToPlayer;
		this.View = base.GetComponent<NetworkView> ();
		// In a network session only the owner spawns; in single player it always runs. A disabled
		// component still runs Invoke, so nothing is started here on the other peers.
		if (!this.View.isMine && this.InNetwork) {
			this.enabled = false;
			return;
		}
		// Players are scanned before AutoUpdate because AutoUpdate reads the Players array.
		this.RescanPlayers ();
		this.AutoUpdate ();
		this.DeleteOld ();
	}

	private void DeleteOld ()
	{
		Mobe[] mobs = this.Mobs;
		for (int i = 0; i < mobs.Length; i++) {
			Mobe mobe = mobs [i];
			foreach (Transform current in mobe.Spawned) {
				bool flag = false;
				if (current) {
					GameObject[] players = this.Players;
					for (int j = 0; j < players.Length; j++) {
						GameObject gameObject = players [j];
						// The fixed 22500 is 150 squared; it does not follow MaxDistanceToPlayer. A
						// player who left since the last rescan is skipped.
						if (gameObject && (gameObject.transform.position - current.position).sqrMagnitude < 22500f) {
							flag = true;
							break;
						}
					}
				}
				if (!flag && current) {
					Virtual.Destroy (current.gameObject);
				}
			}
		}
		base.Invoke ("DeleteOld", 8f);
	}

	private void RescanPlayers ()
	{
		this.Players = GameObject.FindGameObjectsWithTag ("Player");
		base.Invoke ("RescanPlayers", 5f);
	}

	private void AutoUpdate ()
	{
		if (this.Players.Length > 0) {
			// Each three-second pass handles one creature type, cycling through Mobs.
			this.curMob++;
			if (this.curMob == this.Mobs.Length) {
				this.curMob = 0;
			}
			Mobe mobe = this.Mobs [this.curMob];
			GameObject[] players = this.Players;
			for (int i = 0; i < players.Length; i++) {
				GameObject player = players [i];
				Transform transform = this.FindNearPoint (player, mobe);
				if (transform) {
					GameObject gameObject = null;
					if (!this.InNetwork) {
						gameObject = (GameObject)UnityEngine.Object.Instantiate (mobe.Mob [UnityEngine.Random.Range (0, mobe.Mob.Length)], transform.position, transform.rotation);
					} else {
						// Network.Instantiate uses group 5.
						gameObject = (GameObject)Network.Instantiate (mobe.Mob [UnityEngine.Random.Range (0, mobe.Mob.Length)], transform.position, transform.rotation, 5);
					}
					mobe.Spawned.Add (gameObject.transform);
					this.mobs.Add (gameObject.transform);
				}
			}
		}
		base.Invoke ("AutoUpdate", 3f);
	}

	private Transform FindNearPoint (GameObject player, Mobe curMob)
	{
		Transform transform = null;
		if (player) {
			Vector3 position = player.transform.position;
			float num = float.PositiveInfinity;
			float num2 = 0f;
			// ClearMobs schedules another call of itself every time it runs, so each search adds
			// one more pending 60-second cleanup.
			this.ClearMobs ();
			Transform[] spawnPoints = curMob.SpawnPoints;
			for (int i = 0; i < spawnPoints.Length; i++) {
				Transform transform2 = spawnPoints [i];
				num2 = (transform2.position - position).sqrMagnitude;
				if (num2 < num) {
					transform = transform2;
					num = num2;
				}
			}
			bool flag = true;
			List<Transform> list = new List<Transform> (0);
			// Destroyed entries are removed from Spawned before it is counted against MaxMob.
			foreach (Transform current in curMob.Spawned) {
				if (current) {
					list.Add (current);
				}
			}
			int num3 = 0;
			foreach (Transform current2 in this.mobs) {
				if (transform && current2) {
					if ((current2.position - transform.position).sqrMagnitude < this.MaxDistanceToPlayer) {
						num3++;
					}
				}
			}
			curMob.Spawned = list;
			// Spawning still happens when the count equals MaxMob; only going above it stops
			// spawning.
			if (curMob.Spawned.Count > curMob.MaxMob) {
				flag = false;
			}
			// Spawns only if the nearest point is inside the radius and fewer than MaxNear
			// creatures are near that point.
			if (this.MaxDistanceToPlayer > num && flag && num3 < curMob.MaxNear) {
				return transform;
			}
			return null;
		}
		return null;
	}

	private void ClearMobs ()
	{
		List<Transform> list = new List<Transform> (0);
		foreach (Transform current in this.mobs) {
			if (current) {
				list.Add (current);
			}
		}
		this.mobs = list;
		base.Invoke ("ClearMobs", 60f);
	}
}
