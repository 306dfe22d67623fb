/*
 * Exercises weapon handling: NewWeapon swapping by the one-handed and two-handed rules, wood
 * taking both hands on its own, the gun's reload and fire limits, the launcher's shell, and bullet
 * and grenade hits. WeaponInfo reads as loaded rounds over items left in the inventory, and
 * reloading turns one Ammo item into five rounds, so the tests follow reloads and shots through
 * that text. Hands reads the player's Weapons component again on each use.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeaponTests : Play
{
	static Weapons Hands => Virtual.Player.GetComponent<Weapons>();

	[Fact]
	public void NewWeaponSwapsHandsByTheOneAndTwoHandRulesAndActivatesAfterRaising()
	{
		QuietGame();
		// UpDownAnim records Down as soon as a swap starts and Up about 0.2 seconds later, and
		// only then is the new weapon held.
		Animation upDown = Hands.UpDownAnim;
		Assert.True(Until(() => Hands.TwoWeapon == "Hands", 0.5f));
		Assert.Equal("", Hands.OneWeapon);
		Inv.AddItem("Axe", 1);
		upDown.Played.Clear();
		Virtual.Player.SendMessage("NewWeapon", "Axe");
		Assert.Equal(new[] { "Down" }, upDown.Played);
		Engine.Run(0.2f);
		Assert.Equal(new[] { "Down", "Up" }, upDown.Played);
		Assert.True(Holding("Axe"));
		Assert.False(Holding("Hands"));
		// The lighter is one-handed and joins the two-handed axe; the flashlight then takes the
		// lighter's one-handed slot.
		Equip("Lighter");
		Assert.Equal(("Lighter", "Axe"), (Hands.OneWeapon, Hands.TwoWeapon));
		Assert.True(Holding("Axe") && Holding("Lighter"));
		Equip("Flashlight");
		Assert.Equal(("Flashlight", "Axe"), (Hands.OneWeapon, Hands.TwoWeapon));
		Assert.False(Holding("Lighter"));

		Inv.AddItem("Ammo", 1);
		// The gun takes both hands, which clears the axe and the flashlight.
		Equip("Gun");
		Assert.Equal("Gun", Hands.TwoWeapon);
		Assert.False(Holding("Axe") || Holding("Flashlight"));
		Engine.Press(KeyCode.R);
		// Holding R for 1.2 seconds loads the one Ammo item as 5 rounds, leaving none.
		Engine.Run(1.2f);
		Engine.Release(KeyCode.R);
		Assert.Equal("5/0", Find<Text>("WeaponInfo").text);

		upDown.Played.Clear();
		// Gaining wood swaps to it without a NewWeapon call, with the same Down and Up, and blanks
		// the weapon name and info.
		Inv.AddItem("Wood", 1);
		Engine.Run(0.5f);
		Assert.Equal("Wood", Hands.TwoWeapon);
		Assert.Equal(new[] { "Down", "Up" }, upDown.Played);
		Assert.True(Holding("Wood"));
		Assert.Equal(("", ""), (Find<Text>("WeaponName").text, Find<Text>("WeaponInfo").text));
		// While wood is carried, NewWeapon for the axe is ignored.
		Virtual.Player.SendMessage("NewWeapon", "Axe");
		Engine.Run(0.5f);
		Assert.Equal("Wood", Hands.TwoWeapon);
		Inv.DropWood();
		Assert.True(Until(() => Hands.TwoWeapon == "Hands", 1));
		Assert.True(Holding("Hands"));
		// The axe taken just after the last wood goes stays in hand.
		Inv.AddItem("Wood", 1);
		Assert.True(Until(() => Holding("Wood"), 1));
		Inv.DropWood();
		Engine.Run(0.1f);
		Virtual.Player.SendMessage("NewWeapon", "Axe");
		Engine.Run(1);
		Assert.True(Holding("Axe"));
	}

	[Fact]
	public void TheGunReloadsFiresOneRoundAtATimeAndNotWhileRunningOrInAMenu()
	{
		GameObject player = QuietGame();
		Inv.AddItem("Ammo", 2);
		Equip("Gun");
		MainWeapon gun = Object.FindObjectsOfType<MainWeapon>().Single();
		Assert.Equal(("Gun", "0/2"), (Find<Text>("WeaponName").text, Find<Text>("WeaponInfo").text));
		// Half a second into holding R both Ammo items are still there, and a shot tried during
		// the reload fires nothing; by 1.1 seconds one item has become 5 rounds.
		Engine.Press(KeyCode.R);
		Engine.Run(0.5f);
		Assert.Equal(2, Inv.CountItem("Ammo"));
		Engine.Press(KeyCode.Mouse0);
		Engine.Run(0.6f);
		Engine.Release(KeyCode.Mouse0);
		Engine.Release(KeyCode.R);
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Assert.Equal("5/1", Find<Text>("WeaponInfo").text);
		// The reload animation plays on layer 1.
		Assert.Equal(1, gun.Anim["Reload"].layer);

		// A single click fires one bullet with 25 damage moving at 100 units a second along +z,
		// and uses one round.
		Engine.Press(KeyCode.Mouse0);
		Engine.Frame();
		Engine.Release(KeyCode.Mouse0);
		Engine.Run(0.35f);
		Bullet bullet = Object.FindObjectsOfType<Bullet>().Single();
		Assert.Equal(25, bullet.dmg);
		Assert.Equal(100, bullet.GetComponent<Rigidbody>().velocity.z, 2);
		Assert.Contains(gun.Anim.Played, a => a.StartsWith("Fire"));
		Assert.Equal("4/1", Find<Text>("WeaponInfo").text);
		// With fire held while aiming, the count is unchanged after 0.7 seconds and one lower
		// after 1.3, using the aimed fire animation.
		Engine.Press(KeyCode.Mouse0);
		Engine.Press(KeyCode.Mouse1);
		Engine.Run(0.7f);
		Assert.Equal("4/1", Find<Text>("WeaponInfo").text);
		Engine.Run(0.6f);
		Engine.Release(KeyCode.Mouse0);
		Engine.Release(KeyCode.Mouse1);
		Assert.Equal("3/1", Find<Text>("WeaponInfo").text);
		Assert.Contains("AimFire", gun.Anim.Played);

		// Holding fire while running, then while the inventory is open, uses no rounds.
		Engine.Press(KeyCode.W);
		Engine.Press(KeyCode.LeftShift);
		Engine.Press(KeyCode.Mouse0);
		Engine.Run(1);
		Engine.Release(KeyCode.Mouse0);
		Engine.Release(KeyCode.LeftShift);
		Engine.Release(KeyCode.W);
		Engine.Tap(KeyCode.I);
		Engine.Press(KeyCode.Mouse0);
		Engine.Run(1);
		Engine.Release(KeyCode.Mouse0);
		Assert.Equal("Inventory", Inv.CurMenu);
		Engine.Tap(KeyCode.I);
		Engine.Run(0.1f);
		Assert.Equal("3/1", Find<Text>("WeaponInfo").text);
	}

	[Fact]
	public void TheLauncherReloadsItselfAndHidesItsShellWithNoGrenadesLeft()
	{
		QuietGame();
		Inv.AddItem("Grenade", 1);
		Equip("Launcher");
		// The only grenade is loaded on equip, so the launcher shows 1/0 and hides its shell; one
		// more grenade in the inventory brings the shell back a frame later.
		Assert.Equal("1/0", Find<Text>("WeaponInfo").text);
		Assert.False(GameObject.Find("Shell"));
		Inv.AddItem("Grenade", 1);
		Engine.Frame();
		Assert.True(GameObject.Find("Shell"));
	}

	[Fact]
	public void ABulletHitsOnceWithinFiveUnitsAndAGrenadeHurtsEveryViewInItsRadius()
	{
		GameObject player = QuietGame();
		// The target at z 30 is tagged Player and has Health; the crate at z -30 has a Rigidbody
		// without gravity, so a hit shows as a push.
		var target = new GameObject("Target") { tag = "Player" };
		target.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
		Health hurt = target.AddComponent<Health>();
		target.transform.position = new Vector3(0, 0, 30);
		var crate = new GameObject("Crate");
		crate.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
		Rigidbody pushed = crate.AddComponent<Rigidbody>();
		pushed.useGravity = false;
		crate.transform.position = new Vector3(0, 2.5f, -30);

		Inv.AddItem("Ammo", 1);
		Equip("Gun");
		Engine.Press(KeyCode.R);
		Engine.Run(1.2f);
		Engine.Release(KeyCode.R);
		Engine.Tap(KeyCode.Mouse0);
		Engine.Run(1);
		// One shot takes 25 from the target's 100 health, the bullet is gone after the hit and a
		// Blood effect is left.
		Assert.Equal(75, hurt.health);
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blood(Clone)");

		// After the 180 mouse move the shot reaches the crate, pushing it toward -z and leaving a
		// HitDefault effect, while the target's health stays at 75.
		Engine.MoveMouse(180, 0);
		Engine.Run(0.5f);
		Engine.Tap(KeyCode.Mouse0);
		Engine.Run(1);
		Assert.True(pushed.velocity.z < 0);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "HitDefault(Clone)");
		Assert.Equal(75, hurt.health);

		// A shot that hits nothing is gone 5 s later.
		Engine.MoveMouse(0, 40);
		Engine.Run(0.5f);
		Engine.Tap(KeyCode.Mouse0);
		Engine.Run(5);
		// The stray bullet still exists after 5 seconds and is gone by 5.4.
		Assert.Single(Object.FindObjectsOfType<Bullet>());
		Engine.Run(0.4f);
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Engine.MoveMouse(0, -40);

		// near sits 3 units and far 12 units from the player along -z, each with a collider, a
		// NetworkView and Health, since far is a copy of near.
		var near = new GameObject("Near");
		near.AddComponent<BoxCollider>();
		near.AddComponent<NetworkView>();
		Health nearHealth = near.AddComponent<Health>();
		var far = (GameObject)Object.Instantiate(near);
		near.transform.position = new Vector3(0, 0.5f, -3);
		far.transform.position = new Vector3(0, 0.5f, -12);
		Inv.AddItem("Grenade", 1);
		Equip("Launcher");
		Engine.MoveMouse(0, -80);
		Engine.Tap(KeyCode.Mouse0);
		Assert.True(Until(() => Object.FindObjectsOfType<Bullet>().Any(), 0.5f));
		Bullet grenade = Object.FindObjectsOfType<Bullet>().Single();
		// The grenade reaches the ground within 0.1 seconds, harms nothing for 0.9 seconds more,
		// then explodes, taking 25 from near only, so far lies outside its radius.
		Assert.True(Until(() => grenade.transform.position.y < 0.2f, 0.1f));
		Engine.Run(0.9f);
		Assert.Equal(100, nearHealth.health);
		Assert.True(Until(() => !grenade, 0.2f));
		Assert.Equal(75, nearHealth.health);
		Assert.Equal(100, far.GetComponent<Health>().health);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Explosion(Clone)");
	}
}
