/*
 * Passes a hit on one collider to its AIMain, either directly offline or as a buffered RPC to all
 * peers online, together with the head flag.
 */
using UnityEngine;

public class DamageRegion : MonoBehaviour
{

	public AIMain healthManager;
	public bool head;
	public void ApplyDamage(float amount) 
	{
		if(!Virtual.InNetwork())
		{
			healthManager.ApplyDamage(amount,head);
		}
		else
		{
			healthManager.GetComponent<NetworkView>().RPC("ApplyDamage",RPCMode.AllBuffered,amount,head);
		}
	}

}
