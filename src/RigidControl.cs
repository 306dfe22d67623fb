using UnityEngine;

/// <summary>
/// Moves the player by the Mobile axes. C crouches (state 1), X lies prone (state 2), pressing the
/// same key again stands up; Left Shift held while moving runs.
/// </summary>
public class RigidControl : MonoBehaviour
{
	public Inventory3D inv;
	public Mobile mobile;
	public int state;
	public bool run;
	public float Speed = 3;
	public float RunSpeed = 6;
	NetworkView View;

	void Start()
	{
		View = GetComponent<NetworkView>();
		if (Virtual.InNetwork() && !View.isMine)
		{
			enabled = false;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.C))
		{
			state = state == 1 ? 0 : 1;
		}
		if (Input.GetKeyDown(KeyCode.X))
		{
			state = state == 2 ? 0 : 2;
		}
		bool moving = mobile.x != 0 || mobile.y != 0;
		run = moving && Input.GetKey(KeyCode.LeftShift);
		float speed = run ? RunSpeed : Speed;
		transform.position += transform.rotation * new Vector3(mobile.x, 0, mobile.y) * speed * Time.deltaTime;
	}
}
