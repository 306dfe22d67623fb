using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests : Play
{
	[Fact]
	public void SleepingAtTheBedSavesAndContinueLoadsTheSave()
	{
		GameObject player = NewGame();
		Inv.AddItem("Apple", 2);
		Health hp = player.GetComponent<Health>();
		hp.health = 40; hp.fracture = true;
		var shed = (GameObject)Object.Instantiate(Scenes.P.Storage, new Vector3(20, 0, 20), Quaternion.Euler(0, 90, 0));
		Engine.Frame();
		shed.GetComponent<BluePrint>().howMuch = new[] { 2, 1, 0, 0 };
		shed.GetComponent<Storage>().WoodIn = 3;
		player.transform.position = new Vector3(-8, 0, 5);
		Assert.True(Until(() => GameObject.Find("SleepButton"), 1));
		Engine.Tap(KeyCode.Z);
		string file = Path.Combine(Application.persistentDataPath, "Save", "Save.KS");
		Assert.True(Until(() => File.Exists(file), 0.1f));

		Inv.LoadMenu();
		ToMenu();
		Assert.Equal(0, Find<MenuMain>("GameManager").Screens.Count(s => !s));
		Menu.Continue();
		Assert.True(Until(() => Application.loadedLevelName == "Game" && Virtual.Player));
		Engine.Run(0.1f);
		GameObject loaded = GameObject.FindGameObjectsWithTag("Build").Single();
		Assert.Equal(new Vector3(20, 0, 20), loaded.transform.position);
		Assert.Equal(new[] { 2, 1, 0, 0 }, loaded.GetComponent<BluePrint>().howMuch);
		Assert.Equal(3, loaded.GetComponent<Storage>().WoodIn);
		Assert.Equal(2, Inv.CountItem("Apple"));
		Assert.Equal((40f, true), (Virtual.Player.GetComponent<Health>().health, Virtual.Player.GetComponent<Health>().fracture));
		Assert.Equal(new Vector3(-8, 0, 5), Virtual.Player.transform.position);
	}
}
