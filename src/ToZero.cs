/*
 * Moves the object to the world origin with identity rotation once, at start.
 */
using UnityEngine;

public class ToZero : MonoBehaviour
{
	private void Start ()
	{
		base.transform.position = new Vector3 (0f, 0f, 0f);
		base.transform.rotation = Quaternion.identity;
	}
}
