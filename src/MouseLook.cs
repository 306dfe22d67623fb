using UnityEngine;

/// <summary>
/// Mouse X turns this object around its up axis and Mouse Y tilts it, as axes says, scaled by the
/// SettingsManager's sensitivity; invert flips Y.
/// </summary>
public class MouseLook : MonoBehaviour
{
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float minimumY = -60;
	public float maximumY = 60;
	SettingsManager settings;
	float rotationY;

	void Start()
	{
		settings = GameObject.FindWithTag("GameManager").GetComponent<SettingsManager>();
		// Only the owner's copy turns with the mouse.
		if (Virtual.InNetwork() && !transform.root.GetComponent<NetworkView>().isMine)
		{
			enabled = false;
		}
	}

	void Update()
	{
		float turn = Input.GetAxis("Mouse X") * settings.sensitivity;
		float tilt = Input.GetAxis("Mouse Y") * settings.sensitivity;
		if (settings.invert)
		{
			tilt = -tilt;
		}
		Vector3 angles = transform.localEulerAngles;
		if (axes != RotationAxes.MouseY)
		{
			angles.y += turn;
		}
		if (axes != RotationAxes.MouseX)
		{
			rotationY = Mathf.Clamp(rotationY + tilt, minimumY, maximumY);
			angles.x = -rotationY;
		}
		transform.localEulerAngles = angles;
	}
}
