using UnityEngine;

public class ToZero : MonoBehaviour
{
	private void Start ()
	{
		base.transform.position = new Vector3 (0f, 0f, 0f);
		// An all-zero quaternion is not a unit rotation.
		base.transform.rotation = new Quaternion (0f, 0f, 0f, 0f);
	}
}
