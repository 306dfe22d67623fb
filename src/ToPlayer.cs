/*
 * Holds references to a player's object, inventory and weapons for other components to read, with
 * no behaviour of its own.
 */
using UnityEngine;

public class ToPlayer : MonoBehaviour {
	public Inventory3D inv;
	public GameObject Player;
	public Weapons Weapons;
}
