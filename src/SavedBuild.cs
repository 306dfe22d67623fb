/*
 * Holds one saved building: id indexes SaveLoad.Buildings, and HaveStorage is restored only when
 * Storage is true.
 */
using System;

[Serializable]
public class SavedBuild : ICloneable
{
	public string Name;
	public int id;
	public Trans trans;
	public int[] HaveItems;
	public int HaveStorage;
	public bool Storage;

	public object Clone ()
	{
		return base.MemberwiseClone ();
	}
}
