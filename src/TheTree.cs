/*
 * Tracks a tree built from separately breakable parts. Damage disables the unbroken part nearest
 * the hit. Once every part is destroyed, Update hides DisableThe and, on the server or offline,
 * spawns SpawnTree at SpawnHere. After that, the object destroys itself once no player is within
 * 10 units.
 */
using UnityEngine;

public class TheTree : MonoBehaviour
{
	public TreeObject[] TObjects;
	public GameObject[] DisableThe;
	public Transform SpawnHere;
	public GameObject SpawnTree;

	private bool spawned;
	private GameObject[] Players;
	private float dst;
	private float sdst;
	private Vector3 myTransform;
	private LootSpawn lS;
	private bool InNetwork;


	private void Start()
	{
		lS = GameObject.FindWithTag ("System").GetComponent<LootSpawn> ();
		myTransform = transform.position;
		foreach(var T in TObjects)
		{
			// Each part's transform is cached for the distance checks in Damage.
			T.pos = T.AllHere.transform;
		}
		InNetwork = Virtual.InNetwork ();
	}

	private void Update()
	{
	    if(!spawned)
		{
			int cnt = 0;
			foreach(var T in TObjects)
			{
				if(T.Destroyed)
					cnt++;
			}
			// Example: with 3 parts, all 3 must be flagged Destroyed before the tree breaks.
			if(cnt == TObjects.Length && !spawned)
			{
				spawned = true;
				foreach(var DT in DisableThe)
				{
					DT.SetActive(false);
				}
				if(Network.isServer || !InNetwork)
				{
					Virtual.Instantiate(SpawnTree, SpawnHere.position, SpawnHere.rotation, Where.OnServer);
					// The player list is copied once at break time, and only where the tree is
					// spawned.
					Players = lS.Players;
				}
			}
		}
	    else if (!InNetwork)
	    {
	        myTransform = transform.position;
	        dst = (myTransform - Virtual.Player.transform.position).sqrMagnitude;
	        // A squared distance of 100 means 10 units.
	        if (dst > 100)
	        {
	            Virtual.Destroy(gameObject);
	        }
	    }
	    else if((Network.isServer && InNetwork) || !InNetwork)
		{
			dst = Mathf.Infinity;
			if(Players.Length > 0)
			{
				foreach(var P in Players)
				{
					sdst = (myTransform - P.transform.position).sqrMagnitude;
					Debug.Log(string.Empty+sdst);
					if(dst > sdst)
					{
						dst = sdst;
					}
				}
				if(dst > 100)
				{
					Virtual.Destroy(gameObject);
				}
			}
		}
	}



    public void ApplyDamage(Vector3 pos)
    {
       
        Damage(pos);
        
    }

    [RPC]
    public void Damage(Vector3 pos)
    {
		// Picks the unbroken part closest to pos by squared distance; if none is left, ID stays 0.
		float Dst = Mathf.Infinity;
		int ID = 0;
		TreeObject me = new TreeObject();
		for(int i = 0; i < TObjects.Length; i++)
		{
			me = TObjects[i];
			if(!me.Destroyed)
			{
				float partDst = (pos - TObjects[i].pos.position).sqrMagnitude;
				if(partDst < Dst)
				{
					Dst = partDst;
					ID = i;
				}
			}
		}
		TObjects[ID].AllHere.SetActive(false);
		TObjects[ID].Destroyed = true;

    }
		
}

[System.Serializable]
public class TreeObject
{
	public GameObject AllHere;
	public Transform pos;
	public bool Destroyed;
}
