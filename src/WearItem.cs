/*
 * Pairs a name with a scene object; ShowModel holds an array of these.
 */
using System;
using UnityEngine;

[Serializable]
public class WearItem
{
	[Header("Необходимо совпадение названия")]
	public string Name;
	public GameObject obj;
}
