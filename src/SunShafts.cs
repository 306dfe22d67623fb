/*
 * Holds a shaft intensity and a sun colour as inspector values; it has no behaviour of its own.
 */
using UnityEngine;

public class SunShafts : MonoBehaviour
{
	public float sunShaftIntensity;

	public Color sunColor;
}
