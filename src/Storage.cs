/*
 * Lets the local player put wood into or take wood from a storage pile with the E key within
 * MaxDist, showing one Woods model per stored unit. Distance is measured only by AutoUpdate, which
 * starts once the pile is visible. It repeats every three seconds while the pile stays visible or
 * near. Online, the inventory change and the WoodIn change go out as buffered RPCs, and DoThe
 * applies the stored amount on every peer.
 */
using UnityEngine;
using Prototype.NetworkLobby;

public class Storage : MonoBehaviour
{
	Mobile mobile;
	Inventory3D inv;

	bool See;
	public int WoodIn;
	public GameObject[] Woods = new GameObject[4];
	bool AutoUpdating;
	// Far until AutoUpdate measures it, so nothing is used from here before then.
	float curDist = float.PositiveInfinity;
	public float MaxDist;
	public Renderer rend;
	Vector3 Pos;
	Transform player;
	NetworkView View;

	void Start()
	{
		Pos = rend.bounds.center;
		// In a network game the player may spawn after this Start; Update looks it up then.
		if (Virtual.Player)
		{
			player = Virtual.Player.transform;
			mobile = player.GetComponent<Mobile>();
			inv = mobile.GetComponent<Inventory3D>();
		}
		View = GetComponent<NetworkView>();
	}

	void Update()
	{
		if (!mobile && Virtual.Player)
		{
			player = Virtual.Player.transform;
			mobile = player.GetComponent<Mobile>();
			inv = mobile.GetComponent<Inventory3D>();
		}
		if (!mobile)
			return;

		if (See && curDist < MaxDist)
		{
			mobile.ShowUse();
		}

		if (See && !AutoUpdating)
		{
			AutoUpdating = true;
			StartCoroutine("AutoUpdate");
		}

		if (curDist < MaxDist && mobile.Ekey)
		{
			mobile.Ekey = false;
			// Taking is allowed only while the player holds fewer than 2 wood.
			if (inv.CountItem("Wood") > 0 && mobile.Get == GetorNo.Put)
			{
				if (!Virtual.InNetwork())
				{
					inv.MinusItem("Wood", 1, false);
					WoodIn++;
				}
				else
				{
					inv.View.RPC("MinusItem", RPCMode.AllBuffered, "Wood", 1, false);
					View.RPC("DoThe", RPCMode.AllBuffered, 1);
				}
			}
			else if (WoodIn > 0 && inv.CountItem("Wood") < 2 && mobile.Get == GetorNo.Take)
			{
				if (!Virtual.InNetwork())
				{
					inv.AddItem("Wood", 1);
					WoodIn--;
				}
				else
				{
					inv.View.RPC("AddItem", RPCMode.AllBuffered, "Wood", 1);
					View.RPC("DoThe", RPCMode.AllBuffered, -1);
				}
			}
		}

		if (See)
		{
			if (curDist < MaxDist)
			{
				mobile.ShowGetNo();
			}

			// Example: WoodIn 2 shows Woods 0 and 1 and hides the rest.
			for (int i = 0; i < Woods.Length;i++)
			{
				if (WoodIn > i)
				{
					Woods[i].SetActive(true);
				}
				else
				{
					Woods[i].SetActive(false);
				}
			}
		}
	}

	void AutoUpdate()
	{

		curDist = Vector3.Distance(Pos, player.position);

		if (curDist < MaxDist || See)
		{
			AutoUpdating = true;
			Invoke("AutoUpdate", 3f);
		}
		else
		{
			AutoUpdating = false;
		}
	}

	[RPC]
	void DoThe(int the)
	{
		// The count is kept at 0 or above.
		WoodIn += the;
		if (WoodIn < 0)
			WoodIn = 0;
	}

	void OnBecameVisible()
	{
		See = true;
	}

	void OnBecameInvisible()
	{
		See = false;
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(rend.bounds.center, MaxDist);
	}
}
