/*
 * Spawns mobs near players on repeating timers and destroys the ones no player is near. Start
 * squares MaxDistanceToPlayer and then starts three loops that each reschedule themselves with
 * Invoke. RescanPlayers refreshes Players every 5 s. AutoUpdate runs every 3 s, takes the next
 * Mobe group in turn and asks FindNearPoint for a spawn point for each player. DeleteOld runs
 * every 8 s and removes mobs that are far from every player. Spawned transforms are tracked per
 * group in Mobe.Spawned and across all groups in mobs, and FindNearPoint prunes destroyed entries
 * from both lists.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class MSpawn : MonoBehaviour
{
	[Header("Мобы")]
	public Mobe[] Mobs;
	/// <summary>
	/// Start squares this value, so it is later compared with sqrMagnitude directly; for example
	/// 150 becomes 22500.
	/// </summary>
	public float MaxDistanceToPlayer = 150f;
	private Thread CountallNear;
	private int count;
	private Transform point;
	private GameObject[] Players;
	private NetworkView View;
	/// <summary>
	/// This is the index of the group used by the last AutoUpdate; it advances before each use.
	/// </summary>
	private int curMob;
	/// <summary>
	/// Holds mobs from every group; FindNearPoint counts these to enforce each group's MaxNear.
	/// </summary>
	public List<Transform> mobs;
	private bool InNetwork;

	private void Start ()
	{
		this.InNetwork = Virtual.InNetwork ();
		this.MaxDistanceToPlayer *= this.MaxDistanceToPlayer;
		this.View = base.GetComponent<NetworkView> ();
		// In a network session only the owner spawns; in single player it always runs. A disabled
		// component still runs Invoke, so nothing is started here on the other peers.
		if (!this.View.isMine && this.InNetwork) {
			this.enabled = false;
			return;
		}
		// RescanPlayers has to run first, because AutoUpdate and DeleteOld read Players.
		this.RescanPlayers ();
		this.AutoUpdate ();
		this.DeleteOld ();
	}

	private void DeleteOld ()
	{
		for (int i = 0; i < this.Mobs.Length; i++) {
			Mobe mobe = this.Mobs [i];
			foreach (Transform mob in mobe.Spawned) {
				bool nearPlayer = false;
				if (mob) {
					for (int j = 0; j < this.Players.Length; j++) {
						GameObject player = this.Players [j];
						// The fixed 22500 is 150 squared; it does not follow MaxDistanceToPlayer. A
						// player who left since the last rescan is skipped.
						if (player && (player.transform.position - mob.position).sqrMagnitude < 22500f) {
							nearPlayer = true;
							break;
						}
					}
				}
				// Unity's bool test is false for destroyed objects, so entries already destroyed
				// are skipped; they stay in Spawned until FindNearPoint prunes them.
				if (!nearPlayer && mob) {
					Virtual.Destroy (mob.gameObject);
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
			// The counter advances before use, so with three groups the order is 1, 2, 0, 1, and
			// with one group it wraps straight back to 0.
			this.curMob++;
			if (this.curMob == this.Mobs.Length) {
				this.curMob = 0;
			}
			Mobe mobe = this.Mobs [this.curMob];
			for (int i = 0; i < this.Players.Length; i++) {
				GameObject player = this.Players [i];
				Transform point = this.FindNearPoint (player, mobe);
				if (point) {
					GameObject mob = null;
					if (!this.InNetwork) {
						// The integer Range excludes its maximum, so any prefab in Mob can be
						// picked.
						mob = (GameObject)UnityEngine.Object.Instantiate (mobe.Mob [UnityEngine.Random.Range (0, mobe.Mob.Length)], point.position, point.rotation);
					} else {
						mob = (GameObject)Network.Instantiate (mobe.Mob [UnityEngine.Random.Range (0, mobe.Mob.Length)], point.position, point.rotation, 5);
					}
					// The mob is recorded in both lists so the per-group and cross-group caps in
					// FindNearPoint see it.
					mobe.Spawned.Add (mob.transform);
					this.mobs.Add (mob.transform);
				}
			}
		}
		base.Invoke ("AutoUpdate", 3f);
	}

	/// <summary>
	/// Returns the group's spawn point nearest the player, or null when that point is out of range
	/// or a cap is reached; an empty SpawnPoints leaves nearest null and nearestDist infinite, so
	/// it returns null.
	/// </summary>
	private Transform FindNearPoint (GameObject player, Mobe mobe)
	{
		Transform nearest = null;
		if (player) {
			Vector3 position = player.transform.position;
			float nearestDist = float.PositiveInfinity;
			float dist = 0f;
			// Destroyed mobs are pruned from mobs before they are counted below.
			this.ClearMobs ();
			for (int i = 0; i < mobe.SpawnPoints.Length; i++) {
				Transform spawnPoint = mobe.SpawnPoints [i];
				dist = (spawnPoint.position - position).sqrMagnitude;
				// The comparison is strict, so on equal distances the earlier point in the array
				// is kept.
				if (dist < nearestDist) {
					nearest = spawnPoint;
					nearestDist = dist;
				}
			}
			bool belowMax = true;
			List<Transform> alive = new List<Transform> (0);
			foreach (Transform spawned in mobe.Spawned) {
				if (spawned) {
					alive.Add (spawned);
				}
			}
			int nearMobs = 0;
			// This counts mobs from all groups within MaxDistanceToPlayer of the chosen point, not
			// of the player.
			foreach (Transform mob in this.mobs) {
				if (nearest && mob) {
					if ((mob.position - nearest.position).sqrMagnitude < this.MaxDistanceToPlayer) {
						nearMobs++;
					}
				}
			}
			mobe.Spawned = alive;
			// The test is strict, so a group holding exactly MaxMob live mobs still passes and can
			// reach MaxMob + 1.
			if (mobe.Spawned.Count > mobe.MaxMob) {
				belowMax = false;
			}
			// Example: with the squared range 22500 and a point 100 units away (10000), the point
			// is returned if both caps pass.
			if (this.MaxDistanceToPlayer > nearestDist && belowMax && nearMobs < mobe.MaxNear) {
				return nearest;
			}
			return null;
		}
		return null;
	}

	private void ClearMobs ()
	{
		List<Transform> alive = new List<Transform> (0);
		foreach (Transform mob in this.mobs) {
			if (mob) {
				alive.Add (mob);
			}
		}
		this.mobs = alive;
		base.Invoke ("ClearMobs", 60f);
	}
}
