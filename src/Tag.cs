/*
 * Holds the key matched against Item.myTag and whether the model is in the crafting area.
 */
using UnityEngine;

public class Tag : MonoBehaviour
{
    public string myTag;
    public bool InCraft;
}
