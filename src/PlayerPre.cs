/*
 * Holds one player's saved state: the name and password pair, items, health values and a
 * transform. The shallow Clone shares Items and Trans with the source, so SaveLoad assigns new
 * ones for each player.
 */
using System;

[Serializable]
public class PlayerPre : ICloneable
{
	public string PlayerName;
	public string PlayerPass;
	public SaveItem[] Items;
	public float hp;
	public float force;
	public float maxforce;
	public float food;
	public bool fracture;
	public bool outBlood;
	public Trans Trans = new Trans ();

	public object Clone ()
	{
		return base.MemberwiseClone ();
	}
}
