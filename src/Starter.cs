/*
 * Keeps Virtual.PreSpawn set to PreObject in Awake, Start and whenever Update finds it null.
 * Outside network sessions, Awake also spawns the Player prefab at a random point, registers its
 * ToPlayer target as Virtual.Player and hides LoadCam.
 */
using System;
using UnityEngine;

public class Starter : MonoBehaviour
{
	public GameObject Player;
	public Transform[] Points;
	public GameObject PreObject;
	public GameObject LoadCam;

	private void Awake ()
	{
		Virtual.PreSpawn = this.PreObject;
		if (!Virtual.InNetwork ()) {
			// The integer Range excludes its maximum, so any entry in Points can be chosen.
			int point = UnityEngine.Random.Range (0, this.Points.Length);
			GameObject spawned = (GameObject)UnityEngine.Object.Instantiate (this.Player, this.Points [point].position, this.Points [point].rotation);
			Virtual.Player = spawned.GetComponent<ToPlayer> ().Player;
			this.LoadCam.SetActive (false);
		}
	}
	private void Start ()
	{
		Virtual.PreSpawn = this.PreObject;
	}
	private void Update ()
	{
		if (!Virtual.PreSpawn) {
			Virtual.PreSpawn = this.PreObject;
		}
	}
}
