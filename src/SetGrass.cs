/*
 * At start, publishes GrassA as the global shader texture "Alpha".
 */
using UnityEngine;

public class SetGrass : MonoBehaviour
{
	public Texture2D GrassA;

	private void Start ()
	{
		Shader.SetGlobalTexture ("Alpha", GrassA);
	}
}
