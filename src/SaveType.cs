/*
 * The root object of the save file holds every saved building and player.
 */
using System;

[Serializable]
public class SaveType
{
	public SavedBuild[] Builds;
	public PlayerPre[] Players;
}
