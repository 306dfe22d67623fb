/*
 * Fells terrain-painted trees that the axe strikes. CheckHit accepts only terrain hits above the
 * sampled ground and within harvestTreeDistance. HarvestWood then passes the terrain's tree
 * instances to a FindTheTree worker thread and polls until the static CallDist callback stores the
 * result. The found instance is removed through DeleteTree, and the Trees prefab at index IDX is
 * spawned at its position. The static fields are the handoff between thread and coroutine and are
 * shared by every Harvest instance.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class Harvest : MonoBehaviour
{
    public int harvestTreeDistance;
		public bool rotatePlayer = true;

		public float FinderDist = 10;
    Transform myTransform;
    Terrain terrain;
		public MainTree[] Trees;
		public MainTree[] CurTree;
		public NetworkView View;
		private RaycastHit hit;
		string lastTerrain;
		public Thread FindTree;
		/// <summary>
		/// Written by the worker thread and read by the coroutine on the main thread, hence
		/// volatile.
		/// </summary>
		static volatile bool Counted;
		static float Distance;
		static Vector3 treePos;
		int cnt;
		static int Cnt;
		static int IDX;
		


    void Start()
    {
        terrain = GameObject.FindWithTag("MainTerrain").GetComponent<Terrain>();
		// View is this object's own NetworkView, so non-owners are disabled.
	    View = GetComponent<NetworkView>();
		if(!View.isMine)
		    enabled = false;

		// A zero or negative Inspector value falls back to 6 units.
		if (harvestTreeDistance <= 0) {
			Debug.Log("harvestTreeDistance unset in Inspector, using value: 6");
			harvestTreeDistance = 6;
		}
        myTransform = transform;
		lastTerrain = null;
    }

	public void CheckHit( RaycastHit Hit )
	{
		hit = Hit;
		if( hit.collider.gameObject.GetComponent<Terrain>() == null ) {
			return;
		}
			
		// The Terrain component is looked up again only when a terrain with a different name is
		// hit.
		if(lastTerrain == null || lastTerrain != hit.collider.name) {
			terrain = hit.collider.gameObject.GetComponent<Terrain>();
			lastTerrain = terrain.name;
		}
		float groundHeight = terrain.SampleHeight( hit.point );
		
		    // The hit must be over 0.2 units above the ground: with ground at 10, a hit at 10.1 is
		    // ignored and one at 10.5 qualifies.
		    if ( hit.point.y - 0.2f > groundHeight && CheckProximity() ) {
			StartCoroutine( "HarvestWood" );
		}
	}

    /// <summary>
    /// True when the hit point is within harvestTreeDistance of this object; with the default 6, a
    /// hit 7 units away fails.
    /// </summary>
    private bool CheckProximity()
    {
        bool inRange = true;
		float dist = Vector3.Distance(  myTransform.position, hit.point );
        if (dist > harvestTreeDistance ) {
            Debug.Log("Out of Range");
            inRange = false;
        }
        return inRange;
    }

		

		    
		
    /////////////////////////////
    // delet the tree
    private IEnumerator HarvestWood()
    {
		Vector3 hitpos = hit.point;
        // get instance number
		FindTheTree FTT = new FindTheTree(terrain.terrainData.treeInstances, terrain.terrainData.size, terrain.transform.position, hitpos, new distance ( CallDist));
		FindTree = new Thread(FTT.CountTheDist);
		FindTree.Priority = System.Threading.ThreadPriority.Highest;
		FindTree.Start();
		// Polls about once a frame until CallDist reports.
		while(!Counted)
		    yield return new WaitForSeconds(Time.deltaTime);
		Thread th = FindTree;
		FindTree = null;
		th.Interrupt();
		// Counted is reset so the next harvest waits for a fresh result.
		Counted = false;
		// An IDX of -1 from the worker ends the harvest with nothing deleted or spawned.
		if(IDX == -1)
		{
			Debug.Log("Out of Range");
			yield break;
		}
		if (!Virtual.InNetwork())
		    SendMessage("DeleteTree", Cnt);
		else
		    DeleteTree(Cnt);
		// The spawn RPC is buffered for late joiners, and SpawnOnS only instantiates on the server
		// or offline.
		if(!Virtual.InNetwork())
			SpawnOnS(IDX, treePos);
		else
		View.RPC("SpawnOnS", RPCMode.AllBuffered, IDX, treePos);
    }

		[RPC]
		private void SpawnOnS(int id, Vector3 pos)
		{
			// Ignores ids outside Trees.
			if(Trees == null || id < 0 || id >= Trees.Length)
				return;
			if(Network.isServer || !Virtual.InNetwork())
				Virtual.Instantiate(Trees[id].ObjectToSpawn, pos, Quaternion.identity, Where.OnServer);
		}
	
		[RPC]
		private void DeleteTree(int id)
		{
		// When networked, the harvesting peer alone sends the deletion as a buffered RPC on the
		// System object, so every peer and late joiner removes the same instance once.
		if(!Virtual.InNetwork())
			GameObject.FindWithTag("System").GetComponent<SaveLoad>().DeleteTree(id);
		else
			GameObject.FindWithTag("System").GetComponent<NetworkView>().RPC("DeleteTree", RPCMode.AllBuffered, id);
		}

		/// <summary>
		/// Worker callback: the result is stored first and Counted is set last, so the polling
		/// coroutine reads a complete result.
		/// </summary>
		public static void CallDist(float dist, Vector3 pos, int id, int idx)
		{
			Distance = dist;
			treePos = pos;
			Cnt = id;
			IDX = idx;
			Counted = true;
		}
}
	
	
/// <summary>
/// One Trees entry; IDX from the worker selects which ObjectToSpawn replaces the felled instance.
/// </summary>
[System.Serializable]
public class MainTree
{
	public string Name;
	public GameObject ObjectToSpawn;
	public bool CanHarvest = true;
}
