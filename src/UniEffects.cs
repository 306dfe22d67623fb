/*
 * Each frame, finds the first object tagged UniEffects until it has a target, then keeps this
 * object at that target's position.
 */
using UnityEngine;

public class UniEffects : MonoBehaviour {

	public Transform MyPos;
	Transform myTransform;

	void Start () {
		myTransform = transform;
	}
	
	void Update () {
		if (MyPos == null && GameObject.FindGameObjectWithTag ("UniEffects")) {
			MyPos = GameObject.FindGameObjectWithTag ("UniEffects").transform;
			myTransform = transform;
		} else if (MyPos != null) {
			// Copies position only; this object's rotation and scale are left unchanged.
			myTransform.position = MyPos.position;
		}
	}
}
