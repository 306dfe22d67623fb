/*
 * Forwards damage from a tree's collider to its TheTree: a direct call offline, or a buffered
 * Damage RPC online. Damage and ApplyDamage behave the same.
 */
using UnityEngine;

public class ToTree : MonoBehaviour
{
	public TheTree tree;
	private NetworkView View;
	// Use this for initialization
	void Start ()
	{
		View = tree.GetComponent<NetworkView>();
	}

	
	void Damage (Vector3 pos)
	{
		if(!Virtual.InNetwork())
		{
			tree.Damage(pos);
		}
		else
		{
			View.RPC("Damage", RPCMode.AllBuffered, pos);
		}
	}

    void ApplyDamage(Vector3 pos)
    {
        if (!Virtual.InNetwork())
        {
            tree.Damage(pos);
        }
        else
        {
            View.RPC("Damage", RPCMode.AllBuffered, pos);
        }
    }


}
