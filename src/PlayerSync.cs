/*
 * Keeps a networked object's pose in step across peers: the owner sends its position and rotation
 * by buffered RPC when either has changed enough, and every other peer eases its copy toward the
 * last pose received.
 */
using UnityEngine;

public class PlayerSync : MonoBehaviour {

	Vector3 lastPosition;
	Quaternion lastRotation;
	Transform myTransform;
	Vector3 targetPosition;
	Quaternion targetRotation;

	[SerializeField] private float posThreshold = 0.1f;
	[SerializeField] private float rotThreshold = 5f;
	
	// Use this for initialization
	void Start () {
		if (GetComponent<NetworkView>().isMine) {
			myTransform = transform;
			
			// The owner announces its starting pose, buffered for later joiners; a server-owned
			// object skips this.
			if (!Network.isServer)
				GetComponent<NetworkView>().RPC
					("UpdateMovement", RPCMode.OthersBuffered, myTransform.position, myTransform.rotation);
		}
	}

	[RPC]
	void SetUsername(string name)
	{
		gameObject.name = name;
	}
	
	// Update is called once per frame
	void Update () {

		if (GetComponent<NetworkView>().isMine)
			SendMovement();
		else
			ApplyMovement();
	}

	void SendMovement () {
		// Moves of 0.1 units or more and turns of 5 degrees or more each send an update, so a
		// frame with both sends two.
		if (Vector3.Distance(myTransform.position, lastPosition) >= posThreshold) {
		lastPosition = transform.position;
			GetComponent<NetworkView>().RPC
				("UpdateMovement", RPCMode.OthersBuffered, myTransform.position, myTransform.rotation);
		}
		if (Quaternion.Angle(myTransform.rotation, lastRotation) >= rotThreshold) {
		lastRotation = transform.rotation;
			GetComponent<NetworkView>().RPC
				("UpdateMovement", RPCMode.OthersBuffered, myTransform.position, myTransform.rotation);
		}
	}

	void ApplyMovement () {
		// Halves the remaining gap each frame, so a 1-unit gap becomes 0.5, then 0.25; how fast it
		// closes depends on the frame rate.
		transform.position = Vector3.Lerp(transform.position, targetPosition, 0.5f);
		transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 0.5f);
	}

	[RPC]
	void UpdateMovement (Vector3 newPosition, Quaternion newRotation) {
		targetPosition = newPosition;
		targetRotation = newRotation;
	}
}
