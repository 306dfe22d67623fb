using System.Linq;
using UnityEngine;
using Xunit;

public class AxeTests : Play
{
	static AxeControl Axe;

	/// <summary>The axe in hand of the player the start gives, a quiet single-player game unless told.</summary>
	static GameObject StartWithAxe(GameObject player = null)
	{
		player ??= QuietGame();
		Equip("Axe");
		// Single throws unless exactly one AxeControl exists, so equipping twice or not at all
		// fails here.
		Axe = Object.FindObjectsOfType<AxeControl>().Single();
		return player;
	}

	/// <summary>One swing: Mouse0 held until the swing is over.</summary>
	static void Swing()
	{
		Engine.Press(KeyCode.Mouse0);
		Engine.Frame();
		Engine.Release(KeyCode.Mouse0);
		Engine.Run(0.7f);
	}

	/// <summary>
	/// Counts the clips starting with Fire among everything the axe's Animation has played, so it
	/// is a running total of swings since the axe was equipped.
	/// </summary>
	static int Swings => Axe.GetComponent<Animation>().Played.Count(a => a.StartsWith("Fire"));
	static string Blade => Axe.renders[0].material.mainTexture.name;
	/// <summary>
	/// Last throws on an empty list, so this is only read after a hit has played a sound.
	/// </summary>
	static string LastSound => Axe.AS.Played.Last().name;

	[Fact]
	public void TheAxeSwingsOnceAtATimeDamagesWhatItHitsAndBloodiesTheBlade()
	{
		GameObject player = StartWithAxe();
		Assert.Equal("Clean", Blade);
		var other = new GameObject("Other") { tag = "Player" };
		other.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
		Health hurt = other.AddComponent<Health>();
		other.transform.position = new Vector3(0, 0, 3);
		Engine.Press(KeyCode.Mouse0);
		Engine.Run(0.5f);
		Engine.Release(KeyCode.Mouse0);
		// Mouse0 was held for 0.5 s, yet the count below must be 1: holding the button does not
		// start more swings.
		Engine.Run(0.3f);
		Assert.Equal(1, Swings);
		Assert.Equal(50, hurt.health);
		Assert.Equal("Bloody1", Blade);
		Assert.Equal("HitPlayer", LastSound);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blood(Clone)");

		Object.Destroy(other);
		var zombie = (GameObject)Object.Instantiate(Scenes.P.Zombie, new Vector3(0, 0, 3), Quaternion.identity);
		AIMain ai = zombie.GetComponent<AIMain>();
		Engine.Frame();
		Engine.MoveMouse(0, -5);
		Swing();
		// The zombie starts at 750 health (checked in MobTests), so one axe hit takes 50.
		Assert.Equal(700, ai.Health);
		Assert.Equal("HitEnemy", LastSound);
		Assert.Equal("Bloody2", Blade);
		Swing();
		Assert.Equal("Bloody2", Blade);

		Object.Destroy(zombie);
		player.transform.position = new Vector3(30, 0, 30);
		Engine.Run(0.1f);
		Assert.Equal("Clean", Blade);

		var rock = new GameObject("Rock");
		rock.AddComponent<BoxCollider>().size = new Vector3(2, 4, 1);
		Rigidbody body = rock.AddComponent<Rigidbody>();
		body.useGravity = false;
		// With gravity off, the rock hangs where it is placed, three units ahead of the player at
		// z 30, so the only velocity it gets comes from the swing.
		rock.transform.position = new Vector3(30, 2.5f, 33);
		Swing();
		Assert.Equal("HitUntagged", LastSound);
		// The swing pushes the rock the way the player looks.
		Assert.True(Vector3.Dot(body.velocity.normalized, Axe.cameraCast.forward) > 0.999f);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "HitDefault(Clone)");
		Assert.Equal("Clean", Blade);
	}

	[Fact]
	public void AnAxeHitOnATrunkInReachHarvestsTheTreeWhichBreaksFallsAndLeavesLogs()
	{
		GameObject player = StartWithAxe();
		TerrainData data = GameObject.FindWithTag("MainTerrain").GetComponent<Terrain>().terrainData;
		int trees = data.treeInstances.Length;
		player.transform.position = new Vector3(5, 0, 6.2f);
		Engine.MoveMouse(0, -60);
		Swing();
		Engine.MoveMouse(0, 60);
		Engine.Frame();
		Assert.Equal(trees, data.treeInstances.Length);

		// The trunk stands 3.8 units ahead in z (10 - 6.2), so a reach of 3 harvests nothing and a
		// reach of 6 takes the tree.
		Find<Harvest>("Player(Clone)").harvestTreeDistance = 3;
		Swing();
		Assert.Equal(trees, data.treeInstances.Length);
		Find<Harvest>("Player(Clone)").harvestTreeDistance = 6;
		Swing();
		Assert.Equal(trees - 1, data.treeInstances.Length);
		// 205/400 and 210/400 are the normalized terrain coordinates of the removed instance, and
		// the TheTree found next stands in its place at world (5, 0, 10).
		Assert.DoesNotContain(data.treeInstances, t => t.position == new Vector3(205f / 400, 0, 210f / 400));
		TheTree tree = Object.FindObjectsOfType<TheTree>().Single();
		Assert.True((new Vector3(5, 0, 10) - tree.transform.position).magnitude < 0.01f);

		Swing();
		Engine.MoveMouse(0, 17);
		Swing();
		Engine.MoveMouse(0, 22);
		Swing();
		Assert.All(tree.TObjects, part => Assert.True(part.Destroyed));
		Assert.All(tree.TObjects, part => Assert.False(part.AllHere.activeSelf));
		Engine.Frame();
		Assert.False(tree.DisableThe[0].activeSelf);
		TreeDestroy falling = Object.FindObjectsOfType<TreeDestroy>().Single();
		Assert.True(Until(() => falling.CheckIT.All(c => c.Collised), 2));
		// Nine seconds on, the fallen trunk still exists and lies at y 0. Within two more seconds
		// it is gone and three logs remain.
		Engine.Run(9);
		Assert.True(falling);
		Assert.Equal(0, falling.transform.position.y, 2);
		Assert.True(Until(() => !falling, 2));
		Assert.Equal(3, Object.FindObjectsOfType<GetItem>().Count(i => i.name == "Wood(Clone)"));

		Engine.Run(1);
		Assert.True(tree);
		// From (5, 0, -1) the TheTree object is 11 units away in z. It stayed while the player was
		// near, and two frames at this spot remove it.
		player.transform.position = new Vector3(5, 0, -1);
		Engine.Frame();
		Engine.Frame();
		Assert.False(tree);
	}

	[Fact]
	public void InAHostedGameTheHarvesterAloneSendsTheTreeDeletionToThePeers()
	{
		GameObject player = StartWithAxe(Host());
		Hide("MobSpawner");
		TerrainData data = GameObject.FindWithTag("MainTerrain").GetComponent<Terrain>().terrainData;
		int trees = data.treeInstances.Length;
		player.transform.position = new Vector3(5, 0, 6.2f);
		Swing();
		Assert.Equal(trees - 1, data.treeInstances.Length);
		// Exactly one DeleteTree RPC goes out, and it goes through the view named System.
		Assert.Equal(new[] { "System" }, Engine.SentRPCs.Where(r => r.Name == "DeleteTree").Select(r => r.View.name));
	}
}
