using UnityEngine;

/// <summary>
/// The player's health and condition; scripts send "ApplyDamage" to the player.
/// </summary>
public class Health : MonoBehaviour
{
	public float health = 100;
	public float Food = 100;
	public float force = 100;
	public float MaxForce = 100;
	public bool bloodGoOut;
	public bool fracture;
	public float goOut;

	[RPC]
	public void ApplyDamage(float dmg)
	{
		health -= dmg;
	}
}
