using UnityEngine;

public class BluePrint : MonoBehaviour {

	[Header("Имя для сохранений")]
	public string Name; // for save in inventory

	public float MaxDistance;
	
	float curDistance; //distance for Player
	bool AutoUpdated;
	
	Transform myPlayer;
	Transform myTransform;
	Inventory3D inv;
	
	public Renderer Render;
	
	Vector3 CenterPos; // this object Position
	
	[Header("Не более 4 инемов")]
	public string[] ItemToCraft = new string[4]; 
	public int[] ItemNeed = new int[4];
	public int[] howMuch = new int[4];
	[Header( "Включаемые объекты 4шт" )]
	public BuildItem[] BuildObjects = new BuildItem[4];
	// Normal and Gray items
	
	public GameObject MainGray; //gray object for show if nato
	public GameObject MainNormal; //normal object for show if all right 
	public MonoBehaviour[] Scripts; // scripts for Disable, if work is not complete
	
	public GameObject EnableObject; // if craft is complete EnableObject set True
	
	
	Mobile mobile;
	
	NetworkView View;
	void Start () {
		if(EnableObject)
		EnableObject.SetActive(false);
		
		// Squared to match sqrMagnitude, e.g. 5 becomes 25.
		MaxDistance = MaxDistance * MaxDistance;
	
		CenterPos = transform.position;
		View = GetComponent<NetworkView>();
	
		// Starts far so nothing is shown before AutoUpdate measures the real distance.
		curDistance = 1000f;
	}

	void Update(){
		// In a network game the player spawns after this Start, so it is looked up once it exists.
		if(!myPlayer){
			if(!Virtual.Player)
				return;
			myPlayer = Virtual.Player.transform;
			inv = myPlayer.GetComponent<Inventory3D>();
			mobile = inv.GetComponent<Mobile>();
		}
		
		// The use prompt needs at least one unit of any of the four materials.
		if(curDistance < MaxDistance)
		if(inv.CountItem(ItemToCraft[0]) > 0 || inv.CountItem(ItemToCraft[1]) > 0 || inv.CountItem(ItemToCraft[2]) > 0 || inv.CountItem(ItemToCraft[3]) > 0){
			mobile.ShowUse();
		}

		// AutoUpdate reschedules itself every 2 seconds while in range; once out of range the flag
		// clears and this restarts it next frame.
		if(!AutoUpdated)
			AutoUpdate();
		
		// Slot i shows howMuch[i] pieces normal and the rest gray, e.g. 2 of 5 gives 2 normal and
		// 3 gray.
		for(int i = 0; i < BuildObjects.Length; i++){ // Start Hide the normal models and show grey models
			BuildItem BI = BuildObjects[i];
			for(int o = 0; o < BI.Normal.Length; o++){
				if(howMuch[i] > o){
					BI.Gray[o].SetActive(false);
					BI.Normal[o].SetActive(true);
				}else{
					BI.Gray[o].SetActive(true);
					BI.Normal[o].SetActive(false);
				}
			}
		}
		
		// A slot with ItemNeed 0 counts as done while howMuch stays 0.
		int ItemAll = 0;
		for(int i = 0; i < ItemNeed.Length; i++){ //Are you had everyThing stuff]?
			if(ItemNeed[i] == howMuch[i])
				ItemAll += 1;
		}
		// Disabling the component makes completion happen once and stops further Update and
		// AutoUpdate work.
		if(ItemAll == ItemNeed.Length && enabled){ 
			MainGray.SetActive(false);
			MainNormal.SetActive(true);
			foreach(MonoBehaviour MB in Scripts){ // Enable all scripts
				MB.enabled = true;
			}
			if(EnableObject)
			EnableObject.SetActive(true);
			enabled = false;
		}

		if(curDistance < MaxDistance)
		if(mobile.Ekey){ // simple add stuffToCraft
			// One press feeds one unit into the first slot, in order 0 to 3, that still needs it
			// and is held.
			mobile.Ekey = false;
			if(ItemNeed[0] > howMuch[0] && inv.CountItem(ItemToCraft[0]) > 0 ){
				inv.MinusItem(ItemToCraft[0], 1, false);
				if(!Virtual.InNetwork())
					Add(0);
				else
				if(Virtual.InNetwork())
					View.RPC ("Add",RPCMode.AllBuffered, 0);
			}else if(ItemNeed[1] > howMuch[1] && inv.CountItem(ItemToCraft[1]) > 0){
				inv.MinusItem(ItemToCraft[1], 1, false);
				
				if(!Virtual.InNetwork())
					Add(1);
				else
				if(Virtual.InNetwork())
					View.RPC ("Add",RPCMode.AllBuffered, 1);
				
			}else if(ItemNeed[2] > howMuch[2] && inv.CountItem(ItemToCraft[2]) > 0){
				inv.MinusItem(ItemToCraft[2], 1, false);
				if(!Virtual.InNetwork())
					Add(2);
				else
				if(Virtual.InNetwork())
					View.RPC ("Add",RPCMode.AllBuffered, 2);
				
			}else if(ItemNeed[3] > howMuch[3] && inv.CountItem(ItemToCraft[3]) > 0){
				inv.MinusItem(ItemToCraft[3], 1, false);
				if(!Virtual.InNetwork())
					Add(3);
				else
				if(Virtual.InNetwork())
					View.RPC ("Add",RPCMode.AllBuffered, 3);
				
			}
		}
		if(curDistance < MaxDistance)
			inv.ShowBuilding(ItemToCraft, ItemNeed, howMuch); // show stuffToCraft
	}

	void AutoUpdate(){
		if(enabled){
			curDistance = (myPlayer.position - CenterPos).sqrMagnitude;
			if(curDistance < MaxDistance){
				if(curDistance < MaxDistance)
				inv.ShowBuilding(ItemToCraft, ItemNeed, howMuch);
				AutoUpdated = true;		
				Invoke("AutoUpdate", 2f);
			}else
			AutoUpdated = false;
		}
	}	
	
	void OnDrawGizmos(){
		Gizmos.DrawWireSphere(transform.position, MaxDistance);
		if(myPlayer)
		Gizmos.DrawLine(myPlayer.position, transform.position);
	}
	
	[RPC]
	void Add(int id){
		if(id < 0 || id >= howMuch.Length)
			return;
		if(Virtual.InNetwork() && Network.isServer){ // Start Network
			View.RPC("add", RPCMode.AllBuffered, id);
		}else if(!Virtual.InNetwork()){ // End Network
			howMuch[id] += 1;
		}		
	}
	[RPC]
	void add(int id){ //for server
		if(id < 0 || id >= howMuch.Length)
			return;
		howMuch[id] += 1;
	}	
	
}

[System.Serializable]
public class BuildItem{
	public GameObject[] Normal;
	public GameObject[] Gray;
}
