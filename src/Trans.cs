/*
 * Stores a position and a rotation as seven private floats for the save file: x, y and z for the
 * position, and x1 to w1 for the quaternion.
 */
using System;
using UnityEngine;

[Serializable]
public class Trans
{
	private float x;

	private float y;

	private float z;

	private float x1;

	private float y1;

	private float z1;

	private float w1;

	/// <summary>
	/// Each getter builds a new struct from the stored floats; a Trans that was never set gives all
	/// zeros.
	/// </summary>
	public Vector3 GetVector3 ()
	{
		return new Vector3 (this.x, this.y, this.z);
	}

	public void SetVector3 (Vector3 vect)
	{
		this.x = vect.x;
		this.y = vect.y;
		this.z = vect.z;
	}

	public Quaternion GetQuaterion ()
	{
		return new Quaternion (this.x1, this.y1, this.z1, this.w1);
	}

	public void SetQuaterion (Quaternion vect)
	{
		this.x1 = vect.x;
		this.y1 = vect.y;
		this.z1 = vect.z;
		this.w1 = vect.w;
	}
}
