/*
 * Every two seconds, once a player exists, the coroutine copies the positions and GetItem
 * components of all objects tagged "Item" into parallel lists and hands them to CountDistances,
 * which runs on a thread-pool thread. That worker reports the chosen index through the static
 * Counted callback, which sets the shared static id and CountIT flag. The coroutine polls the flag
 * at each end of frame, then CounteD shows the pickup prompt and, on the E key, adds the item to
 * the inventory and destroys it, locally or through an RPC when networked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class AllGetItem : MonoBehaviour {
	
	GameObject[] Items;
	Transform Player;
	WaitForSeconds wait = new WaitForSeconds(2f);
	WaitForEndOfFrame waitend = new WaitForEndOfFrame();
	
	List<Vector3> itemsPos = new List<Vector3>(0);
	List<GetItem> gItem = new List<GetItem>(0);
	
	public float GetDistance = 5f; //максимальное расстояние до предмета
	static bool CountIT;
	
	//more Fast, not distance but distance * distance!
	public Inventory3D inv;
	public Mobile mobile;
	// Use this for initialization
	void Start () {	
		// Squared once, so 5 becomes 25.
		GetDistance = GetDistance * GetDistance;
		StartCoroutine("AutoUpdate");
	}

	IEnumerator AutoUpdate(){
		while(true){
			if(Player){
				itemsPos.Clear();
				gItem.Clear();
				Items = GameObject.FindGameObjectsWithTag("Item");

				foreach(GameObject item in Items){
					itemsPos.Add (item.transform.position);
					gItem.Add (item.GetComponent<GetItem>());
				}
			
				// Index i in both arrays refers to the same item, so the index reported back can
				// be used directly on gItem.
				CountDistances CD = new CountDistances(itemsPos.ToArray(), Player.position, Counted, gItem.ToArray(), inv);
			
				ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object s){
					CD.CountIT ();  
    			}));
			
				// Yields one frame at a time until Counted sets the flag.
				while(!CountIT){
					yield return waitend;
				}
				// An id of -1 means no item qualified, and CounteD does nothing.
				CounteD(id);			
				// Cleared so the next cycle waits for a fresh result.
				CountIT = false;
			}else if(Virtual.Player){
				Player = Virtual.Player.transform;
				inv = Player.GetComponent<Inventory3D>();
				mobile = Player.GetComponent<Mobile>();
			}
			yield return wait;
		}
	}
	
	
	static int id = 0;
	/// <summary>
	/// Passed as the AllDist callback and run on the worker thread; id is written before the flag
	/// is raised.
	/// </summary>
	static void Counted(int Id){
		id = Id;
		CountIT = true;
	}
	
	void CounteD(int id){
	
		if(id > -1){		
			string Name = gItem[id].Name;
			inv.ShowGetItem(Name, 1);
			mobile.ShowUse();
			// Ekey is reset after use, so one press picks up one item.
			if(mobile.Ekey){
				if(!Virtual.InNetwork()){
					inv.AddItem(Name, 1);
					Destroy(gItem[id].gameObject);
				}else{
					inv.View.RPC ("AddItem", RPCMode.AllBuffered, Name, 1);
					Network.Destroy(gItem[id].gameObject);
				}
				mobile.Ekey = false;
			}
		}
	}
}

[System.Serializable]
public class CountDistances
{
	Vector3[] objects;
	Vector3 Player;
	AllDist callme;
	GetItem[] GItems;
	Inventory3D inv;
	public CountDistances(Vector3[] objects, Vector3 Player, AllDist callme, GetItem[] GItems, Inventory3D inv){
		this.objects = objects;
		this.Player = Player;
		this.callme = callme;
		this.GItems = GItems;
		this.inv = inv;
	}
	
	/// <summary>
	/// Example: squared distances 9, 4, 16 with item 1 already at its maximum count pick index 0;
	/// if item 0's squared MaxDistance is 4, then 9 &gt; 4 and -1 is reported.
	/// </summary>
	public void CountIT(){
		List<float> MaxDist = new List<float>(0);
		foreach(Vector3 vec in objects){
			MaxDist.Add((Player - vec).sqrMagnitude);
		}
	
		// Starting at infinity lets the first eligible item win.
		float min = Mathf.Infinity;
		
		float distance = 0;
		int ret = -1;
		for(int i = 0; i < MaxDist.Count; i++){		
			distance = MaxDist[i];
			string Name = GItems[i].Name;
			if(distance < min && inv.CountItem(Name) < inv.MaxItem(Name)){
				min = distance; 
				ret = i;
			}
		}
	
		// Both sides are squared, because GetItem squares MaxDistance in its Start.
		if(ret > -1 && MaxDist[ret] > GItems[ret].MaxDistance){ //distance * distance
			ret = -1;	
		}
		callme(ret);
	}
}
