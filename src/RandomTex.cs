using UnityEngine;

/// <summary>
/// Shows one of Texture2, picked at Start, on this object's renderer.
/// </summary>
public class RandomTex : MonoBehaviour
{
	public Texture2D[] Texture2;
	public int RandomT;

	void Start()
	{
		RandomT = Random.Range(0, Texture2.Length);
		GetComponent<Renderer>().material.mainTexture = Texture2[RandomT];
	}
}
