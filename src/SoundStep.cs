/*
 * Holds a surface sound: textures whose names select Audio.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundStep
{
	public string Name;
	public Texture2D[] Textures;
	public AudioClip Audio;
}
