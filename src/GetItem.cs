/*
 * Holds a pickup's name and reach; MaxDistance is squared in Start, so 3 becomes 9 and can be
 * compared with sqrMagnitude values.
 */
using UnityEngine;

public class GetItem : MonoBehaviour {
	
	Inventory3D inv;
	public string Name;
	public int howMuch;
	public float MaxDistance;  
	Transform myPlayer;
	Transform myTransform;
	Mobile mobile;
	
	float curDistance; //distance for Player
	Vector3 myPos;
	
	bool DeUpdating;

	Rigidbody rg;
	// Use this for initialization
	void Start () {
		if(Virtual.InNetwork() && Network.isClient){
			rg = GetComponent<Rigidbody>();
			if(rg){
				rg.isKinematic = true;
				rg.useGravity = false;
			}
		}
		MaxDistance = MaxDistance * MaxDistance;
	}

}
