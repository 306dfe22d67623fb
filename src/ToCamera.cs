/*
 * Turns this object toward the main camera every LateUpdate, and every 2 s switches to Camera.main
 * if the tracked camera's object has been deactivated. SyncName sets both the TextMesh text and
 * the object name.
 */
using System.Collections;
using UnityEngine;

public class ToCamera : MonoBehaviour
{
	private Transform myTransform;
	public Transform mainCam;

	private void Start ()
	{
		this.myTransform = base.transform;
		this.mainCam = Camera.main.transform;
		base.StartCoroutine ("check");
	}

	private IEnumerator check ()
	{
		while (true) {
			if (!this.mainCam.gameObject.activeSelf) {
				this.mainCam = Camera.main.transform;
			}
			yield return new WaitForSeconds (2f);
		}
	}

	private void LateUpdate ()
	{
		this.myTransform.LookAt (this.mainCam);
	}

	[RPC]
	private void SyncName (string Name)
	{
		base.GetComponent<TextMesh> ().text = Name;
		// This sets the GameObject's name as well as the text.
		name = Name;
	}
}
