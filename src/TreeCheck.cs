/*
 * Latches Collised on the first trigger entry; TreeDestroy counts these flags.
 */
using UnityEngine;

public class TreeCheck : MonoBehaviour {

	public bool Collised;


	void OnTriggerEnter() {
		Collised = true;
	}
}
