/*
 * Pairs a building name with its prefab; save files store the building's index in
 * SaveLoad.Buildings.
 */
using System;
using UnityEngine;

[Serializable]
public class PreBuild
{
	public string Name;
	public GameObject SpawnObject;
}
