/*
 * Holds the inspector data for one MSpawn mob group: prefabs, spawn points, caps and the live
 * spawned list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Mobe
{
	[Header("Название для удобства")]
	public string Name;

	/// <summary>
	/// MSpawn picks one of these prefabs at random for each spawn.
	/// </summary>
	public GameObject[] Mob;

	public Transform[] SpawnPoints;

	public int MaxMob;

	public float AddTimer;

	[Header("Время до след спавна не менять")]
	public float NawTimer;

	/// <summary>
	/// MSpawn appends to this list and replaces it with its live entries.
	/// </summary>
	public List<Transform> Spawned = new List<Transform> (0);

	public int MaxNear = 5;
}
