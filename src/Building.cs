using UnityEngine;

public class Building : MonoBehaviour {
	public Transform DownCast; //from this spawning object
	//			+
	//			|
	// _________|__________ <- please tag for not allow spawn this on the objects
	// you need a gameobject <- that you to see
	// a gameobject <- Collised detector
	// but Collisd Detector spawn on the ground !!!!
	
	
	public BuildType[] Buildings;
	public CraftBook CBook;
	
	BuildType CurBuild;
	int curBuild;
	bool building;
	
	Vector3 down;
	
	public LayerMask Mask;
	Vector3 rotation;
	Vector3 axis;
	
	public Mobile mobile;
	
	float rotate;
	
	NetworkView View;
	bool InNetwork;
	// Use this for initialization
	void Start () {
		InNetwork = Virtual.InNetwork();
		View = GetComponent<NetworkView>();
		// Only the owner's copy runs placement.
		if(InNetwork && !View.isMine){
			enabled = false;
		}
		down = Vector3.down;
	}
	
	// Update is called once per frame
	void Update () {	
	
		if(building){
			mobile.ShowUse(); // if mobile or "E" to create
			mobile.ShowRotateBut(); // if mobile or "T" to rotate
			
			// Colission
			
			if(CurBuild.TryCollision.Collised){ // if some collises on the transform
				CurBuild.Red.SetActive(true); // Active red model(Transparent)
				CurBuild.Green.SetActive(false);
			}else{ 
				CurBuild.Red.SetActive(false);
				CurBuild.Green.SetActive(true);
			}

			RaycastHit hit;	
			// Casts down up to 15 units from DownCast against Mask; with no hit the preview stays
			// where it was.
			if (Physics.Raycast (DownCast.position, down, out hit, 15f, Mask)) {
				Vector3 cast = hit.point;
				Quaternion rot = Quaternion.FromToRotation (Vector3.up, hit.normal);
				CurBuild.PositionObject.position = cast;
				CurBuild.PositionObject.rotation = rot;
				CurBuild.RotateObject.rotation = rot;
				
			}

			// Yaw is applied as local angles after the ground tilt, so it turns around the tilted
			// up axis.
			CurBuild.RotateObject.localEulerAngles = new Vector3(0,rotate,0);
			if(mobile.Tkey){
				// Holding T turns 10 degrees per second.
				rotate += Time.deltaTime * 10;
			}
			if(!CurBuild.TryCollision.Collised && mobile.Ekey){ // spawn object on the place
				Virtual.Instantiate(CurBuild.SpawnObject, CurBuild.SpawnPos.position, CurBuild.SpawnPos.rotation, Where.OnServer);
				mobile.Ekey = false;
				
				StopBuilding();
			}
		}
		
	}
	
	/// <summary>
	/// Called by CraftBook through SendMessage with the page index, so Buildings must follow the
	/// order of Pages.
	/// </summary>
	void StartCreate(int the){
		foreach(BuildType item in Buildings){
			item.AllHere.SetActive(false);
		}
		curBuild = the;
		CurBuild = Buildings[the]; //the is a page 
		building = true;
		CurBuild.AllHere.SetActive(true); // a button
	}	
	
	/// <summary>
	/// CurBuild must already have been set by StartCreate.
	/// </summary>
	public void StopBuilding(){
		foreach(BuildType item in Buildings){
			item.AllHere.SetActive(false);
		}
		building = false;
		CurBuild.AllHere.SetActive(false);
	}
}

[System.Serializable]
public class BuildType{
	public string Name;
	public GameObject SpawnObject;
	public GameObject AllHere;
	public GameObject Red;
	public GameObject Green;
	public Transform SpawnPos;
	public Transform RotateObject;
	public Transform PositionObject;
	public CollisionTry TryCollision;
}
