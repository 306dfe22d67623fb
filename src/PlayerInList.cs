/*
 * Holds one scanned player's data; the shallow Clone lets PlayerList refill a single instance and
 * store copies of it.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerInList : ICloneable
{
	public string Name;
	public NetworkPlayer Player;
	public GameObject player;
	public bool isMine;

	public object Clone ()
	{
		return base.MemberwiseClone ();
	}
}
