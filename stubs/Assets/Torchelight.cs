// Stand-in for the torch light asset script: applies IntensityLight to its Light.
using UnityEngine;

public class Torchelight : MonoBehaviour
{
	public GameObject TorchLight;
	public float IntensityLight = 1f;
	public float MaxLightIntensity = 2f;

	void Update()
	{
		TorchLight.GetComponent<Light>().intensity = IntensityLight;
	}
}
