/*
 * Covers saving at a bed, loading through Continue, the refusal of a save file holding an
 * unexpected type, and building with the craft book and blueprints. Save tests write Save.KS under
 * persistentDataPath, which the Play fixture points into a temporary folder of its own, then
 * return to the menu and Continue into a fresh Game scene to check what came back. Build tests
 * page the craft book, place a bed preview only where it shows green, then feed a blueprint one
 * held unit per E and check which parts and components switch on.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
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
		// The storage is placed at (20,0,20) turned 90 degrees and is later given a complete
		// blueprint and 3 wood, so the save holds a building with state to restore.
		var shed = (GameObject)Object.Instantiate(Scenes.P.Storage, new Vector3(20, 0, 20), Quaternion.Euler(0, 90, 0));
		// A bed built after the player, far from the scene's bed, updates after the player's Mobile.
		var bed = (GameObject)Object.Instantiate(Scenes.P.Bed, new Vector3(70, 0, 70), Quaternion.identity);
		Engine.Frame();
		shed.GetComponent<BluePrint>().howMuch = new[] { 2, 1, 0, 0 };
		shed.GetComponent<Storage>().WoodIn = 3;
		bed.GetComponent<BluePrint>().howMuch = new[] { 1, 1, 0, 0 };
		// Z pressed where the sleep button is not shown does not stay pending.
		player.transform.position = new Vector3(-80, 0, -80);
		// At (-80,0,-80) no bed is near and the sleep button hides; the Z tapped there must not
		// cause a save once the player reaches the bed.
		Assert.True(Until(() => !GameObject.Find("SleepButton"), 5.1f));
		Engine.Tap(KeyCode.Z);
		player.transform.position = new Vector3(68, 0, 70);
		// (68,0,70) is 2 units from the bed built at (70,0,70), close enough for its sleep button
		// to show within 5.1 seconds.
		Assert.True(Until(() => GameObject.Find("SleepButton"), 5.1f));
		string file = Path.Combine(Application.persistentDataPath, "Save", "Save.KS");
		Engine.Run(0.5f);
		// Half a second at the bed with no new Z writes no file, so the earlier Z was dropped.
		Assert.False(File.Exists(file));
		Engine.Tap(KeyCode.Z);
		// A Z tapped at the bed writes the save within 0.1 seconds.
		Assert.True(Until(() => File.Exists(file), 0.1f));

		Inv.LoadMenu();
		ToMenu();
		// After returning to the menu, no entry in the menu's Screens compares as missing.
		Assert.Equal(0, Find<MenuMain>("GameManager").Screens.Count(s => !s));
		Menu.Continue();
		Assert.True(Until(() => Application.loadedLevelName == "Game" && Virtual.Player));
		Engine.Run(0.1f);
		// The two Build objects are the loaded storage and the built bed.
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Build").Length);
		GameObject loaded = GameObject.FindGameObjectsWithTag("Build").Single(b => b.GetComponent<Storage>());
		Assert.Equal(new Vector3(20, 0, 20), loaded.transform.position);
		Assert.Equal(new[] { 2, 1, 0, 0 }, loaded.GetComponent<BluePrint>().howMuch);
		Assert.Equal(3, loaded.GetComponent<Storage>().WoodIn);
		Assert.Equal(2, Inv.CountItem("Apple"));
		Assert.Equal((40f, true), (Virtual.Player.GetComponent<Health>().health, Virtual.Player.GetComponent<Health>().fracture));
		// The player returns where Z was pressed, with the apples, health and fracture that were
		// saved.
		Assert.Equal(new Vector3(68, 0, 70), Virtual.Player.transform.position);

		Inv.LoadMenu();
		ToMenu();
		// Continuing under another user name restores the buildings but not the player: no apples
		// and health of 100, so player data is matched by user name.
		Manager.Username("Someone");
		Menu.Continue();
		Assert.True(Until(() => Application.loadedLevelName == "Game" && Virtual.Player));
		Engine.Run(0.1f);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Build").Length);
		Assert.Equal((0, 100f), (Inv.CountItem("Apple"), Virtual.Player.GetComponent<Health>().health));
	}

	[Fact]
	public void InAHostedGameEachPlayerIsSavedWhereHeStands()
	{
		// Ann hosts and a remote client named Bob joins with version 9 before Ann sleeps, so the
		// save is written with two players present.
		GameObject player = Host("Ann");
		Join(Engine.ConnectClient(), "Bob", 9);
		player.transform.position = new Vector3(-10, 0, 3);
		// Standing at (-10,0,3) brings up the sleep button of a bed already in the scene.
		Assert.True(Until(() => GameObject.Find("SleepButton"), 5.1f));
		Engine.Tap(KeyCode.Z);
		Assert.True(Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "Save", "Save.KS")), 0.1f));

		Inv.LoadMenu();
		ToMenu();
		Menu.Continue();
		Assert.True(Until(() => Application.loadedLevelName == "Game" && Virtual.Player));
		Engine.Run(0.1f);
		Assert.Equal(new Vector3(-10, 0, 3), Virtual.Player.transform.position);
	}

	[Fact]
	public void AMissingSaveLoadsNothingAndASaveHoldingAnyOtherTypeIsRefusedOnce()
	{
		ToMenu();
		// The Save folder exists but holds no Save.KS; Continue still starts a game and logs no
		// errors.
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Save"));
		Menu.Continue();
		Assert.True(Until(() => Virtual.Player));
		Engine.Run(0.1f);
		Assert.Empty(Errors);
		Inv.LoadMenu();
		ToMenu();
		// The file holds a serialized DateTime instead of a save; the SYSLIB0011 warning about
		// BinaryFormatter is turned off only around this call.
		using (var file = File.Create(Path.Combine(Application.persistentDataPath, "Save", "Save.KS")))
#pragma warning disable SYSLIB0011
			new BinaryFormatter().Serialize(file, new System.DateTime(2020, 1, 1));
#pragma warning restore SYSLIB0011
		Menu.Continue();
		Assert.True(Until(() => Virtual.Player));
		Engine.Run(0.1f);
		// Loading logs exactly one error naming the unexpected type, and the game still starts
		// with a player.
		Assert.Contains("SerializationException: Unexpected type in save file: System.DateTime", Assert.Single(Errors));
	}
}

public class BuildTests : Play
{
	/// <summary>
	/// Looks up the Text component on the named object.
	/// </summary>
	static Text Txt(string name) => Find<Text>(name);

	[Fact]
	public void TheCraftBookPagesAndPlacesABuildingOnlyWhereNothingIsInTheWay()
	{
		GameObject player = NewGame();
		CraftBook book = player.GetComponent<CraftBook>();
		Engine.Tap(KeyCode.B);
		Engine.Frame();
		// B opens the craft book on the bed page, which needs one wood and one stone; unused slots
		// show a sprite named Null and an empty count.
		Assert.Equal("CraftBook", Inv.CurMenu);
		Assert.True(GameObject.Find("CraftBookPanel"));
		Assert.Equal("BedPage", Find<Image>("PageImage").sprite.name);
		Assert.Equal(("1", "1", ""), (Txt("PageNeed0Count").text, Txt("PageNeed1Count").text, Txt("PageNeed2Count").text));
		Assert.Equal(("WoodIcon", "Null"), (Find<Image>("PageNeed0Image").sprite.name, Find<Image>("PageNeed3Image").sprite.name));
		Assert.Equal((FontStyle.Bold, FontStyle.Normal), (Txt("SleepTab").fontStyle, Txt("StoreTab").fontStyle));
		// PlusPage goes to the storage page, whose picture is Null and which needs 2 wood, and
		// moves the bold tab; a second PlusPage wraps back to the bed, so the book has two pages.
		book.PlusPage();
		Engine.Frame();
		Assert.Equal(("Null", "2"), (Find<Image>("PageImage").sprite.name, Txt("PageNeed0Count").text));
		Assert.Equal((FontStyle.Normal, FontStyle.Bold), (Txt("SleepTab").fontStyle, Txt("StoreTab").fontStyle));
		book.PlusPage();
		Assert.Equal("BedPage", Find<Image>("PageImage").sprite.name);
		// MinusPage from the first page wraps to the last, and FastJump(0) goes straight to the
		// first.
		book.MinusPage();
		Assert.Equal("Null", Find<Image>("PageImage").sprite.name);
		book.FastJump(0);
		Assert.Equal("BedPage", Find<Image>("PageImage").sprite.name);
		Engine.Tap(KeyCode.B);
		Engine.Frame();
		Assert.False(GameObject.Find("CraftBookPanel"));
		player.transform.position = new Vector3(0, 0, -4);
		// With the player at (0,0,-4), Create puts the preview's Position point at the origin, 4
		// units ahead along z, and shows it green.
		book.Create();
		Engine.Run(0.1f);
		Assert.Equal("Game", Inv.CurMenu);
		Assert.Equal(new Vector3(0, 0, 0), GameObject.Find("BedPreview").transform.Find("Position").position);
		Assert.True(GameObject.Find("Green"));
		Assert.False(GameObject.Find("Red"));
		// Holding T for one second turns the preview 10 degrees.
		Engine.Press(KeyCode.T);
		Engine.Run(1);
		Engine.Release(KeyCode.T);
		Assert.Equal(10, GameObject.Find("BedPreview").transform.Find("Position/Rotate").localEulerAngles.y, 0);
		Inv.AddItem("Stone", 1);
		Engine.Tap(KeyCode.E);
		Engine.Frame();
		// E places the bed at the preview's position and turn, and the preview is removed.
		GameObject bed = GameObject.FindGameObjectsWithTag("Build").Single();
		Assert.Equal(new Vector3(0, 0, 0), bed.transform.position);
		Assert.Equal(10, bed.transform.eulerAngles.y, 0);
		Assert.False(GameObject.Find("BedPreview"));
		// The E that placed it does not also feed it.
		player.transform.position = new Vector3(0, 0, -2);
		Engine.Run(0.5f);
		Assert.Equal(new[] { 0, 0, 0, 0 }, bed.GetComponent<BluePrint>().howMuch);

		// At x -11.6 the preview lands at (-11.6,0,5) and shows red, so E places nothing and the
		// preview stays.
		player.transform.position = new Vector3(-11.6f, 0, 1);
		book.Create();
		Engine.Run(0.1f);
		Assert.Equal(new Vector3(-11.6f, 0, 5), GameObject.Find("BedPreview").transform.Find("Position").position);
		Assert.True(GameObject.Find("Red"));
		Engine.Tap(KeyCode.E);
		Engine.Run(0.5f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Build"));
		Assert.True(GameObject.Find("BedPreview"));
	}

	[Fact]
	public void EachEFeedsOneHeldUnitIntoTheBlueprintUntilTheBuildingIsComplete()
	{
		GameObject player = NewGame();
		var bed = (GameObject)Object.Instantiate(Scenes.P.Bed, new Vector3(0, 0, 5), Quaternion.identity);
		BluePrint plan = bed.GetComponent<BluePrint>();
		Inv.AddItem("Stone", 1);
		// Standing 3 units from the bed shows its need panel at 0/1 for wood and stone, hides the
		// third slot and shows the stone part in gray.
		player.transform.position = new Vector3(0, 0, 2);
		Engine.Run(0.1f);
		Assert.Equal(("0/1", "0/1"), (Txt("Need0Count").text, Txt("Need1Count").text));
		Assert.Equal("WoodIcon", Find<Image>("Need0Image").sprite.name);
		Assert.False(GameObject.Find("Need2"));
		Assert.True(bed.transform.Find("Gray/StonePartGray").gameObject.activeSelf);

		// The held stone goes in first: slot 1 of howMuch rises, the gray stone part hides and the
		// finished one shows, while Sleep stays off.
		Engine.Tap(KeyCode.E);
		Engine.Frame();
		Assert.Equal(new[] { 0, 1, 0, 0 }, plan.howMuch);
		Assert.False(bed.transform.Find("Gray/StonePartGray").gameObject.activeSelf);
		Assert.True(bed.transform.Find("Normal/StonePart").gameObject.activeSelf);
		Assert.True(plan.enabled);
		Assert.False(bed.GetComponent<Sleep>().enabled);

		Inv.AddItem("Wood", 1);
		Engine.Tap(KeyCode.E);
		// The last needed unit completes the blueprint: BluePrint turns off, Sleep turns on, and
		// the gray model gives way to the normal one and its light.
		Engine.Run(0.1f);
		Assert.Equal(new[] { 1, 1, 0, 0 }, plan.howMuch);
		Assert.Equal((0, 0), (Inv.CountItem("Wood"), Inv.CountItem("Stone")));
		Assert.False(plan.enabled);
		Assert.True(bed.GetComponent<Sleep>().enabled);
		Assert.False(bed.transform.Find("Gray").gameObject.activeSelf);
		Assert.True(bed.transform.Find("Normal").gameObject.activeSelf);
		Assert.True(bed.transform.Find("Light").gameObject.activeSelf);
	}
}
