/*
 * Drives the player through movement, item pickup, the inventory's three click modes and carrying
 * wood, each test starting from a fresh game built by the Play base class. Input is fed as key
 * taps, key holds, mouse moves and timed engine runs, and results are read from the player's
 * components. Whether a panel or button is shown is read from whether GameObject.Find returns it,
 * because Find only returns active objects. ClickItem turns an inventory object's world position
 * into a screen point, so clicks go through the same mouse path a player would use.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : Play
{
	[Fact]
	public void KeysMoveThePlayerRunCrouchAndLieProneWithTheMatchingAnimations()
	{
		GameObject player = NewGame();
		RigidControl rc = player.GetComponent<RigidControl>();
		Equip("Axe");
		Animation axe = GameObject.Find("Axe").GetComponent<Animation>();
		Assert.Equal("Idle", axe.Current);
		Vector3 start = player.transform.position;

		Engine.Press(KeyCode.W);
		Engine.Run(1);
		// One second of W moves the player 3 units along z, so walking is about 3 units a second;
		// the last argument is decimal precision, so anything from 2.95 to 3.05 passes.
		Assert.Equal(3, (player.transform.position - start).z, 1);
		Assert.Equal("Walk", axe.Current);
		Engine.Press(KeyCode.LeftShift);
		Engine.Run(1);
		Assert.True(rc.run);
		// The second second, with Shift held, adds 6 more units for a total of 9, so running is
		// about 6 units a second, twice the walking speed.
		Assert.Equal(9, (player.transform.position - start).z, 1);
		Assert.Equal("Run", axe.Current);
		Engine.Release(KeyCode.LeftShift);
		Engine.Tap(KeyCode.C);
		Engine.Frame();
		// Shift was released before C, so crouching shows state 1 with run off while W still plays
		// the crouched walk.
		Assert.Equal((1, false), (rc.state, rc.run));
		Assert.Equal("CWalk", axe.Current);
		Engine.Release(KeyCode.W);
		Engine.Tap(KeyCode.X);
		Engine.Frame();
		// X with no movement key held gives state 2 and the prone idle animation.
		Assert.Equal(2, rc.state);
		Assert.Equal("PIdle", axe.Current);
		Engine.Press(KeyCode.A);
		Engine.Frame();
		Assert.Equal("PWalk", axe.Current);
		// A moves left, so x drops below its start while prone.
		Assert.True(player.transform.position.x < start.x);
	}

	[Fact]
	public void NearALootItemThePanelShowsItAndEPicksItUpUnlessOutOfReachOrFull()
	{
		GameObject player = NewGame();
		GameObject wood = GameObject.Find("Wood");
		Engine.Tap(KeyCode.E);
		// At z 4.5 the wood is in reach; the panel and its use button are each given up to 2.5
		// seconds to appear, showing the item's name and icon.
		player.transform.position = new Vector3(0, 0, 4.5f);
		Assert.True(Until(() => GameObject.Find("GetItemPanel"), 2.5f));
		Assert.Equal("Wood", Find<Text>("ItemName").text);
		Assert.Equal("WoodIcon", Find<Image>("ItemSlotImage").sprite.name);
		Assert.True(Until(() => GameObject.Find("UseButton"), 2.5f));
		// E pressed where nothing could be used did not stay pending.
		Engine.Run(2.1f);
		Assert.True(wood);

		Engine.Tap(KeyCode.E);
		// An E tapped once the use button shows removes the wood object and adds exactly one unit
		// to the inventory.
		Assert.True(Until(() => !wood, 2.5f));
		Assert.Equal(1, Inv.CountItem("Wood"));

		GameObject stone = GameObject.Find("Stone");
		// From this spot the stone is out of reach, so no panel shows even after 3.5 seconds.
		player.transform.position = new Vector3(1, 0, 2.5f);
		Engine.Run(3.5f);
		Assert.False(GameObject.Find("GetItemPanel"));
		// Stone is filled to its maximum, so even in reach and with E tapped, the panel stays
		// hidden and the stone stays in the scene.
		Inv.AddItem("Stone", Inv.MaxItem("Stone"));
		player.transform.position = new Vector3(1, 0, 5);
		Engine.Tap(KeyCode.E);
		Engine.Run(3);
		Assert.False(GameObject.Find("GetItemPanel"));
		Assert.True(stone);
	}

	/// <summary>Points the mouse at an object in the inventory, as InvCam sees it, and clicks it.</summary>
	static void ClickItem(string name)
	{
		// Projects the object through a pinhole model of InvCam: the offset is turned into camera
		// space, divided by its depth, scaled by the tangent of half the view angle (and by the
		// aspect ratio on x), then mapped from -1..1 to pixels; a point straight ahead, with local
		// x and y of 0, lands at the screen centre.
		Camera cam = Inv.InvCam;
		Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (GameObject.Find(name).transform.position - cam.transform.position);
		// The 30 degree half-angle means a 60 degree vertical field of view is assumed for InvCam.
		float h = MathF.Tan(30 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
		float x = (local.x / local.z / h / aspect + 1) / 2 * Screen.width, y = (local.y / local.z / h + 1) / 2 * Screen.height;
		// MoveMouse takes a delta, so the current cursor position is subtracted to land on the
		// target point.
		Engine.MoveMouse(x - Input.mousePosition.x, y - Input.mousePosition.y);
		Engine.Tap(KeyCode.Mouse0);
		Engine.Frame();
	}

	[Fact]
	public void TheInventoryUsesCraftsAndDropsItemsAndSwitchesScreens()
	{
		ToMenu();
		// Sensitivity is set to 0 before the game starts; ClickItem moves the mouse, and the
		// projection above assumes those moves leave the view unchanged.
		Find<SettingsManager>("GameManager").Sensitivity(0);
		Menu.NewGame();
		Assert.True(Until(() => Virtual.Player));
		Health hp = Virtual.Player.GetComponent<Health>();
		foreach (string item in new[] { "Apple", "Medkit", "Energy", "Bandage", "Painkiller", "Axe", "Wood", "Stone" }) Inv.AddItem(item, 1);
		// A count of -1 takes the wood just given back out, so wood stands at zero while the other
		// items stay at one.
		Inv.AddItem("Wood", -1);
		Engine.Tap(KeyCode.I);
		Engine.Frame();
		Assert.Equal("Inventory", Inv.CurMenu);
		Assert.True(GameObject.Find("InvCanvas"));
		Assert.False(GameObject.Find("GameCanvas"));

		// Health and food both start at 10, so the totals checked below show the combined effect
		// of the five clicks.
		hp.health = hp.Food = 10;
		ClickItem("Apple0");
		ClickItem("Medkit0");
		ClickItem("Energy0");
		ClickItem("Bandage0");
		ClickItem("Painkiller0");
		Assert.Equal((50f, 60f, 150f), (hp.Food, hp.health, hp.MaxForce));
		// Bandage and painkiller are still there: with no bleeding and no fracture set, clicking
		// them used nothing.
		Assert.Equal((0, 0, 0, 1, 1), (Inv.CountItem("Apple"), Inv.CountItem("Medkit"), Inv.CountItem("Energy"), Inv.CountItem("Bandage"), Inv.CountItem("Painkiller")));
		// Setting bleeding, a goOut value and a fracture gives the bandage and painkiller
		// something to treat; this time both are used up and the flags and counter clear.
		hp.bloodGoOut = hp.fracture = true;
		hp.goOut = 3;
		ClickItem("Bandage0");
		ClickItem("Painkiller0");
		Assert.Equal((false, 0f, false), (hp.bloodGoOut, hp.goOut, hp.fracture));
		Assert.Equal((0, 0), (Inv.CountItem("Bandage"), Inv.CountItem("Painkiller")));

		// In use mode, clicking a weapon equips it and switches the inventory back to the game
		// screen.
		ClickItem("Axe0");
		Assert.Equal("Game", Inv.CurMenu);
		Check(Until(() => Holding("Axe"), 1), "axe in hand");

		Engine.Tap(KeyCode.I);
		Engine.Frame();
		// ChangeMod steps the click mode; from Use the first step gives Craft, the next Remove and
		// the next Use again, as the asserts below follow.
		Inv.ChangeMod();
		Assert.Equal(InvEvent.Craft, Inv.CurDo);
		Inv.AddItem("Wood", 1);
		Engine.Frame();
		// In craft mode a click moves a unit into the craft slots, so wood alone shows no craft
		// button, wood plus stone shows it, and both inventory counts drop to zero.
		ClickItem("Wood0");
		Assert.False(GameObject.Find("CraftButton"));
		ClickItem("Stone0");
		Engine.Frame();
		Assert.True(GameObject.Find("CraftButton"));
		Assert.Equal((0, 0), (Inv.CountItem("Wood"), Inv.CountItem("Stone")));
		Inv.CraftIt();
		Item[] craft = Inv.CraftItems;
		// CraftIt empties the two input slots and puts one result in the third; clicking that
		// result moves it into the inventory, giving a second axe.
		Assert.Equal((0, 0, 1), (craft[0].Have, craft[1].Have, craft[2].Have));
		Engine.Frame();
		ClickItem("CraftAxe0");
		Assert.Equal((0, 2), (craft[2].Have, Inv.CountItem("Axe")));

		Inv.ChangeMod();
		Assert.Equal(InvEvent.Remove, Inv.CurDo);
		Inv.AddItem("Apple", 1);
		Engine.Frame();
		ClickItem("Apple0");
		Assert.Equal(0, Inv.CountItem("Apple"));
		// In remove mode the apple leaves the inventory and an Apple clone tagged Item appears
		// within about 0.3 units of SpawnObjectPos, since the squared distance must be under 0.1.
		Assert.Contains(GameObject.FindGameObjectsWithTag("Item"), g => g.name == "Apple(Clone)" && (g.transform.position - Inv.SpawnObjectPos.position).sqrMagnitude < 0.1f);
		Inv.ChangeMod();
		Assert.Equal(InvEvent.Use, Inv.CurDo);

		// Escape shows the game menu; the player list and game screens are then opened through
		// Inventory3D, and LoadMenu returns to the Menu scene within a second.
		Engine.Tap(KeyCode.Escape);
		Engine.Frame();
		Assert.True(GameObject.Find("GameMenu"));
		Inv.OpenPlayerList();
		Engine.Frame();
		Assert.True(GameObject.Find("PlayerListPanel"));
		Inv.OpenGame();
		Engine.Frame();
		Assert.True(GameObject.Find("GameCanvas"));
		Inv.LoadMenu();
		Assert.True(Until(() => Application.loadedLevelName == "Menu", 1));
	}

	[Fact]
	public void WoodIsCarriedDroppedAndMovedInAndOutOfAStorage()
	{
		GameObject player = NewGame();
		Inv.AddItem("Wood", 3);
		// Wood alone is put in hand as the two-handed item, and one Log object shows per unit, so
		// three units give Log0 to Log2 and no Log3.
		Assert.True(Until(() => Holding("Wood"), 2));
		Engine.Frame();
		Assert.Equal("Wood", player.GetComponent<Weapons>().TwoWeapon);
		Assert.Equal(new[] { "Log0", "Log1", "Log2" }, Enumerable.Range(0, 4).Select(i => GameObject.Find("Log" + i)).Where(g => g).Select(g => g.name));
		Assert.True(GameObject.Find("DropWoodButton"));
		// DropWood takes out one unit and leaves a Wood clone tagged Item in the scene.
		Inv.DropWood();
		Engine.Frame();
		Assert.Equal(2, Inv.CountItem("Wood"));
		Assert.Contains(GameObject.FindGameObjectsWithTag("Item"), g => g.name == "Wood(Clone)");

		// Finished while out of view and far away, the storage takes nothing on E.
		GameObject shed = GameObject.Find("Storage");
		Storage storage = shed.GetComponent<Storage>();
		storage.rend.enabled = false;
		// Blueprint amounts of 2,1,0,0 complete the storage, and within half a second its Storage
		// component is enabled.
		shed.GetComponent<BluePrint>().howMuch = new[] { 2, 1, 0, 0 };
		Engine.Run(0.5f);
		Assert.True(storage.enabled);
		// Here, with the renderer off and the player far away, neither G with E nor a later E
		// moves any wood.
		Engine.Tap(KeyCode.G);
		Engine.Tap(KeyCode.E);
		Engine.Frame();
		Assert.Equal((0, 2), (storage.WoodIn, Inv.CountItem("Wood")));
		storage.rend.enabled = true;
		// From (-8,0,-5), with the renderer on again, the storage is in reach; two E taps store
		// both units and show StoredWood objects.
		player.transform.position = new Vector3(-8, 0, -5);
		Engine.Run(3.5f);
		Engine.Tap(KeyCode.E);
		Engine.Tap(KeyCode.E);
		Engine.Frame();
		Assert.Equal((2, 0), (storage.WoodIn, Inv.CountItem("Wood")));
		Assert.True(GameObject.Find("StoredWood1"));
		// With no wood left in the inventory, the two-handed item goes back to Hands.
		Assert.True(Until(() => player.GetComponent<Weapons>().TwoWeapon == "Hands", 2));

		Engine.Tap(KeyCode.G);
		Engine.Tap(KeyCode.E);
		Engine.Tap(KeyCode.E);
		Engine.Tap(KeyCode.E);
		Engine.Frame();
		Assert.Equal((0, 2), (storage.WoodIn, Inv.CountItem("Wood")));
		// G and three E taps bring back only the two stored units, so the inventory stops at 2 and
		// StoredWood0 is gone.
		Assert.False(GameObject.Find("StoredWood0"));
	}
}
