/*
 * Sets Collised when a trigger is entered and clears it on exit.
 */
using UnityEngine;

public class CollisionTry : MonoBehaviour {
	public bool Collised;
	void OnTriggerEnter () {
		Collised = true;
	}
	
	void OnTriggerExit () {
		Collised = false;
	}
	
}
