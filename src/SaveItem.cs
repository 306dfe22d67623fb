/*
 * Holds one item name and its count, stored for each player in the save file.
 */
using System;

[Serializable]
public class SaveItem
{
	public string Name;
	public int HowMuch;

	public SaveItem (string name, int howmuch)
	{
		this.Name = name;
		this.HowMuch = howmuch;
	}
}
