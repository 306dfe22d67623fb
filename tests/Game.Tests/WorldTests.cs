/*
 * Starts a game through the shared test base, moves objects, advances time with Engine and checks
 * the resulting world state. The first test covers the trap's damage and animation; the second
 * covers terrain settings read from PlayerPrefs, shader globals, the rain following the player,
 * the timed welcome hint, item distances and the name label.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : Play
{
	[Fact]
	public void TrapHurtsAPlayerStandingInItEachStepButNotOthersNorWhileDisabled()
	{
		GameObject player = NewGame();
		Health hp = player.GetComponent<Health>();
		Trap trap = Find<Trap>("Trap");
		// The stranger has Health and a CharacterController but is not the game's player, so
		// keeping 100 health on the trap shows it ignores others.
		var stranger = new GameObject("Stranger");
		stranger.AddComponent<CharacterController>();
		Health other = stranger.AddComponent<Health>();
		stranger.transform.position = trap.transform.position;
		Engine.Run(0.5f);
		Assert.Equal(100, other.health);
		Assert.DoesNotContain("Attack", trap.animHere.Played);

		player.transform.position = trap.transform.position;
		Engine.Run(0.1f);
		// The first step enters the trap; each of the next four stays in it.
		Assert.Equal(100 - 4 * 5, hp.health);
		Assert.Equal(1, trap.animHere["Attack"].layer);
		Assert.Equal("Attack", trap.animHere.Current);

		// After disabling, health must stay at 80, the value after four 5-point hits.
		trap.enabled = false;
		Engine.Run(0.1f);
		Assert.Equal(80, hp.health);
	}
}

public class WorldHelperTests : Play
{
	[Fact]
	public void WorldHelpersSetUpTerrainEffectsAndLabels()
	{
		// Set before NewGame; the terrain check expects these four values, while 1000 comes from
		// no pref here.
		PlayerPrefs.SetFloat("Billboard", 120);
		PlayerPrefs.SetFloat("Basemap", 300);
		PlayerPrefs.SetFloat("Grass", 0.5f);
		PlayerPrefs.SetFloat("GrassDistance", 60);
		GameObject player = NewGame();
		Terrain terrain = GameObject.FindWithTag("MainTerrain").GetComponent<Terrain>();
		Assert.Equal((120f, 300f, 0.5f, 60f, 1000f), (terrain.treeDistance, terrain.basemapDistance, terrain.detailObjectDensity, terrain.detailObjectDistance, terrain.heightmapPixelError));
		Assert.Same(terrain.GetComponent<SetGrass>().GrassA, Shader.GetGlobalTexture("Alpha"));
		Assert.Equal(Vector3.zero, GameObject.Find("Origin").transform.position);

		player.transform.position = new Vector3(5, 0, 5);
		Engine.Frame();
		Assert.Equal(GameObject.FindWithTag("UniEffects").transform.position, GameObject.Find("Rain").transform.position);

		Assert.True(GameObject.Find("WelcomeHint"));
		Engine.Run(5);
		Assert.False(GameObject.Find("WelcomeHint"));

		ItemPoser poser = Object.FindObjectsOfType<ItemPoser>().Single();
		// Waits until the poser holds one distance per tagged item.
		Assert.True(Until(() => poser.ItemsDist.Length == GameObject.FindGameObjectsWithTag("Item").Length, 3));
		float[] expected = GameObject.FindGameObjectsWithTag("Item").Select(i => (i.transform.position - player.transform.position).sqrMagnitude).ToArray();
		// Both sides are sorted, so only the set of squared distances is checked, not their order.
		Assert.Equal(expected.OrderBy(d => d), poser.ItemsDist.OrderBy(d => d));

		GameObject label = GameObject.Find("NameLabel");
		Engine.Frame();
		Vector3 toCamera = (Camera.main.transform.position - label.transform.position).normalized;
		// A dot above 0.999 means the label faces the camera within about 2.6 degrees.
		Assert.True(Vector3.Dot(label.transform.forward, toCamera) > 0.999f);
		label.GetComponent<NetworkView>().RPC("SyncName", RPCMode.All, "Ann");
		Assert.Equal(("Ann", "Ann"), (label.GetComponent<TextMesh>().text, label.name));
	}
}
