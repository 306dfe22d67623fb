/*
 * Stores mouse sensitivity and Y-axis inversion set from the UI: a slider value, a reset to 1 and
 * a toggle.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour
{
	public float sensitivity;
	public bool invert;

	public void Sensitivity(float sliderSens)
		{sensitivity = sliderSens;}

	public void ResetSensitivity()
		{sensitivity = 1;}

	public void InvertYAxis()
		{invert = !invert;}
}
