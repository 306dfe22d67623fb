/*
 * A static hub with global references (players, the system object, the network manager and the
 * PreSpawn prefab) and with instantiate and destroy wrappers that work offline and online. Online,
 * an OnServer spawn network-instantiates PreSpawn and sends it a buffered Spawn or Spawn2 RPC
 * carrying the prefab name, which SpawnThe handles. The caller gets the placeholder back, not the
 * final object.
 */
using UnityEngine;

public static class Virtual
{
	static GameObject MyPlayer;
	static GameObject MyMainPlayer;
	static GameObject MySystem;
	static NetworkManager GM;
	[SerializeField]
	public static GameObject MainPlayer
	{
		set{
			MyMainPlayer = value;
		}
		get{
			return MyMainPlayer;
		}
	}
	[SerializeField]
	public static GameObject Player
	{
		set{
			MyPlayer = value;
		}
		get{
			return MyPlayer;
		}
	}
	[SerializeField]
	public static GameObject System
	{
		set{
			MySystem = value;
		}
		get{
			return MySystem;
		}
	}
	
	public static GameObject PreSpawn;

	public static object Instantiate(GameObject go, Vector3 pos, Quaternion rot, Where wh, Transform TheParent)
	{
		
		object rt =null;
		// Read as (offline) or (wh is Local): either case spawns a local copy, and a networked
		// call with a wh that is neither Local nor OnServer returns null.
		if(!Network.isClient && !Network.isServer || wh == Where.Local)
		{
			rt =  GameObject.Instantiate(go, pos, rot);
		}
		else if(wh == Where.OnServer)
		{
			
			
			// Random.Range over ints gives a group from 0 to 7.
			GameObject preSp = (GameObject)Network.Instantiate(PreSpawn, pos, rot,Random.Range(0,8));
			if(TheParent.GetComponent<NetworkView>())
			{
				preSp.GetComponent<NetworkView>().RPC("Spawn2",RPCMode.AllBuffered,go.name,TheParent.GetComponent<NetworkView>().viewID);
				
			}
			else
			{
				preSp.GetComponent<NetworkView>().RPC("Spawn",RPCMode.AllBuffered,go.name);
			}
			rt = preSp; 
			
		}
		
		
		
		
		
		return rt;
	}
	
	public static object Instantiate(GameObject go, Vector3 pos, Quaternion rot, Where wh)
	{
		object rt =null;
		if(!Network.isClient && !Network.isServer || wh == Where.Local)
		{
			rt =  GameObject.Instantiate(go, pos, rot);
		}
		else if(wh == Where.OnServer)
		{
			GameObject preSp = (GameObject)Network.Instantiate(PreSpawn, pos, rot, Random.Range(0,8));
			preSp.GetComponent<NetworkView>().RPC("Spawn",RPCMode.AllBuffered,go.name);
			rt = preSp;
		}
		return rt;
	}
	
	
	/// <summary>
	/// True when this peer is either server or client.
	/// </summary>
	public static bool InNetwork()
	{
		bool isNetwork = true;
		if((!Network.isServer && !Network.isClient))
		{
			isNetwork = false;
		}
		return isNetwork;
	}
	
	
	/// <summary>
	/// Network.Destroy online, so the object is removed on all peers.
	/// </summary>
	public static void Destroy(GameObject go)
	{
		
		if(!InNetwork())
		{
			GameObject.Destroy(go);
		}
		else
		{
			Network.Destroy(go);
		}
	}
	public static void Destroy(NetworkViewID id)
	{
		Network.Destroy(id);
	}
	
	[SerializeField]
	public static NetworkManager NetworkManager
	{
		set{
			GM = value;
		}
		get{
			return GM;
		}
	}
}
