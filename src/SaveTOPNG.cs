/*
 * Writes a PNG of the screen into Application.dataPath/Rendered when Tab is pressed or the
 * screenshot flag is set, then clears the flag.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveTOPNG : MonoBehaviour
{
	public RenderTexture texture;
	public bool screenshot;
	public string Name;
	public bool RandomID;

	private void Start ()
	{
	}

	private void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Tab)) {
			this.screenshot = true;
		}
		if (this.screenshot) {
			Texture2D texture2D = new Texture2D (Screen.width, Screen.height);
			// ReadPixels copies the active render target into the new screen-sized texture, and
			// Apply uploads it.
			texture2D.ReadPixels (new Rect (0f, 0f, Screen.width, Screen.height), 0, 0);
			texture2D.Apply ();
			byte[] bytes = texture2D.EncodeToPNG ();
			// A new texture is made for each shot, so it is destroyed once it has been encoded.
			UnityEngine.Object.Destroy (texture2D);
			if (!Directory.Exists (Application.dataPath + "/Rendered/")) {
				Directory.CreateDirectory (Application.dataPath + "/Rendered/");
			}
			string name = this.Name;
			if (this.RandomID) {
				// Each shot gets its own random suffix, for example "shot12" then "shot240".
				name += UnityEngine.Random.Range (0, 255);
			}
			// Without RandomID every shot reuses one file name and overwrites it; the suffix
			// ranges from 0 to 254, so it can repeat.
			File.WriteAllBytes (Application.dataPath + "/Rendered/" + name + ".png", bytes);
			Debug.Log (string.Empty + Application.dataPath + "/Rendered/" + name + ".png");
			this.screenshot = false;
		}
	}
}
