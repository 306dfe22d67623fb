using System.Linq;
using UnityEngine;
using Xunit;

public class MobTests : Play
{

	static AIMain Zombie(float x, float z)
	{
		var zombie = (GameObject)Object.Instantiate(Scenes.P.Zombie, new Vector3(x, 0, z), Quaternion.identity);
		Engine.Frame();
		return zombie.GetComponent<AIMain>();
	}

	[Fact]
	public void AZombiePatrolsGroundWaypointsChasesAndBitesANearPlayerAndGivesUpFarAway()
	{
		GameObject player = QuietGame();
		Health hp = player.GetComponent<Health>();
		AIMain ai = Zombie(60, 0);
		GameObject[] points = ai.GetComponentInChildren<WaypointManager>().waypointList;
		Assert.All(points, p => Assert.Equal(0, p.transform.position.y));
		Assert.Equal(750, ai.Health);
		Assert.Equal(new[] { false, true }, ai.Model.GetComponentsInChildren<DamageRegion>().Select(d => d.head));
		Engine.Run(0.2f);
		Assert.Equal(AIState.Patrol, ai.AiState);
		NavMeshAgent agent = ai.GetComponent<NavMeshAgent>();
		// The waypoints are the zombie's children: their ground positions are taken at Start.
		Vector3 Ground(GameObject point) => point.transform.position - (ai.transform.position - new Vector3(60, 0, 0));
		Assert.True((Ground(points[0]) - agent.destination).magnitude < 0.01f);
		Assert.True(ai.anim.GetFloat("Speed") > 0);
		Vector3 first = Ground(points[0]), second = Ground(points[1]);
		// A squared distance under 4 means the zombie is within 2 units of the first waypoint.
		Assert.True(Until(() => (ai.transform.position - first).sqrMagnitude < 4, 20));
		float arrived = Time.time;
		Assert.True(Until(() => agent.destination != first, 3));
		// The zombie waits WaypointWait, give or take 0.05 s, before heading for the next point,
		// and when it turns it is still within one frame's move of the first.
		Assert.InRange(Time.time - arrived, ai.WaypointWait - 0.05f, ai.WaypointWait + 0.05f);
		Assert.True((first - ai.transform.position).magnitude <= ai.Speed * Time.deltaTime + 0.01f);
		Assert.True((second - agent.destination).magnitude < 0.01f);

		player.transform.position = ai.transform.position + new Vector3(8, 0, 0);
		// Put 8 units away, the player is taken as the enemy within 8 s.
		Assert.True(Until(() => ai.AiState == AIState.GoTo, 8));
		Assert.Equal(player.transform, ai.curEnemy);
		Assert.True(Until(() => hp.health < 100, 10));
		// It bites from within its stop distance of 2.
		Assert.True((ai.transform.position - player.transform.position).magnitude < 2);
		// Each bite takes 1000 and health may go below zero: 100 - 1000 = -900 after the first
		// bite, and -1900 after the next one 1 s later.
		Assert.Equal(100 - 1000, hp.health);
		// DoMelee is set on the frame of the bite and cleared on the next frame.
		Assert.True(ai.anim.GetBool("DoMelee"));
		Engine.Frame();
		Assert.False(ai.anim.GetBool("DoMelee"));
		Engine.Run(1f);
		Assert.Equal(100 - 2000, hp.health);

		// With the player 170 units away, the zombie gives up the chase within 2 s.
		player.transform.position = ai.transform.position + new Vector3(0, 0, 170);
		Assert.True(Until(() => ai.AiState == AIState.Patrol, 2));
	}

	[Fact]
	public void DamageLowersHealthAHeadHitKillsAndTheBodyRagdollsLeavesMeatAndGoes()
	{
		QuietGame();
		AIMain ai = Zombie(60, 0);
		// A body hit of 100 takes the zombie from 750 to 650. While it is alive, its ragdoll
		// rigidbodies stay kinematic.
		ai.Model.Find("Body").SendMessage("ApplyDamage", 100f);
		Assert.Equal(650, ai.Health);
		Assert.All(ai.Model.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.isKinematic));

		// A head hit of just 1 drops health to 0 and hides HeadDisable. A separate Head(Clone)
		// mesh appears, wearing the same skin texture that RandomTex picked.
		ai.Model.Find("Head").SendMessage("ApplyDamage", 1f);
		Assert.Equal(0, ai.Health);
		Assert.False(ai.HeadDisable.activeSelf);
		GameObject head = Object.FindObjectsOfType<MeshRenderer>().Single(r => r.name == "Head(Clone)").gameObject;
		RandomTex skin = ai.GetComponentInChildren<RandomTex>();
		Assert.Same(skin.Texture2[skin.RandomT], head.GetComponent<Renderer>().material.mainTexture);
		// One frame after death the ragdoll goes loose, the animator stops and one Meat item is
		// dropped.
		Engine.Frame();
		Assert.All(ai.Model.GetComponentsInChildren<Rigidbody>(), r => Assert.False(r.isKinematic));
		GetItem meat = Object.FindObjectsOfType<GetItem>().Single(i => i.name == "Meat(Clone)");
		Assert.False(ai.anim.enabled);
		// After 9.9 s the meat rests at y 0.25 and the body is still there; the body goes within
		// the next 0.2 s.
		Engine.Run(9.9f);
		Assert.Equal(0.25f, meat.transform.position.y, 3);
		Assert.True(ai);
		Assert.True(Until(() => !ai, 0.2f));
	}

	[Fact]
	public void InAHostedGameHitsAndMobMovesAreNotKeptForLateJoinersAndOnlyTheOwnerExplodesAGrenade()
	{
		GameObject player = Host();
		Hide("MobSpawner");
		Health hp = player.GetComponent<Health>();
		player.transform.position = Find<Trap>("Trap").transform.position;
		// Standing on the trap for 0.1 s already costs health.
		Engine.Run(0.1f);
		Assert.True(hp.health < 100);
		player.transform.position = Vector3.zero;
		AIMain ai = Zombie(0, 4);
		float trapped = hp.health;
		// The zombie 4 units away then bites. The damage goes out as ApplyDamage RPCs, none of
		// them buffered.
		Assert.True(Until(() => hp.health < trapped, 10));
		Assert.Contains(Engine.SentRPCs, r => r.Name == "ApplyDamage");
		Assert.DoesNotContain(Engine.SentRPCs, r => r.Name == "ApplyDamage" && r.Mode == RPCMode.AllBuffered);

		// A dead mob's animator is stopped on every peer: the speed goes out as a float.
		ai.Model.Find("Head").SendMessage("ApplyDamage", 1f);
		Engine.Frame();
		Assert.Contains(Engine.SentRPCs, r => r.Name == "AnimSpeed" && r.Args[0] is float s && s == 0 && !(bool)r.Args[1]);
		Assert.All(Engine.SentRPCs.Where(r => r.Name == "AnimSpeed"), r => Assert.IsType<float>(r.Args[0]));
		// Only the dead mob's last state is kept, not every frame's speed nor every bite.
		Assert.Single(Engine.SentRPCs, r => r.Name == "AnimSpeed" && r.Mode == RPCMode.AllBuffered);
		Assert.Single(Engine.SentRPCs, r => r.Name == "SetMelee" && r.Mode == RPCMode.AllBuffered);

		// Another player's grenade lands here: its owner explodes it, not this peer.
		var shell = (GameObject)Engine.InstantiateFor(Engine.ConnectClient(), Scenes.P.GrenadeShell, new Vector3(0, 2, 3), Quaternion.identity);
		Engine.Run(2);
		Assert.True(shell);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Explosion(Clone)");
	}

	[Fact]
	public void MobsSpawnNearPlayersUpToTheLimitsAreRemovedFarAwayAndAreHeardNearby()
	{
		GameObject player = NewGame();
		player.transform.position = Vector3.zero;
		MSpawn spawner = Object.FindObjectsOfType<MSpawn>().Single();
		ZombieSound sound = spawner.GetComponent<ZombieSound>();
		// The first mob appears within 0.1 s near (40, 0, 40) and a second one within 3 s more.
		// Another 6 s adds none, so the count holds at two.
		Engine.Run(0.1f);
		Assert.Single(spawner.mobs);
		Assert.True((spawner.mobs[0].position - new Vector3(40, 0, 40)).magnitude < 1);
		Engine.Run(3);
		Assert.Equal(2, spawner.mobs.Count);
		Engine.Run(6);
		Assert.Equal(2, spawner.mobs.Count);
		Assert.False(sound.PlayHere.isPlaying);

		// At 15 units from a mob, the groan starts within 2.1 s and reaches full volume within 1.1
		// s more.
		player.transform.position = spawner.mobs[0].position + new Vector3(15, 0, 0);
		Assert.True(Until(() => sound.PlayHere.isPlaying, 2.1f));
		Assert.Equal("Groan", sound.PlayHere.clip.name);
		Assert.True(Until(() => sound.PlayHere.volume >= 1, 1.1f));
		// Over 100 units from every mob, the groan fades out.
		player.transform.position = spawner.mobs[0].position + new Vector3(85, 0, 85);
		// The offset (85, 0, 85) puts the player about 120.2 units from that mob, and the fade
		// must end within 3.2 s.
		Assert.True(Until(() => !sound.PlayHere.isPlaying, 3.2f));
		Transform[] first = spawner.mobs.ToArray();
		// At (190, 0, 190) both first mobs are removed within 8.1 s. m => m uses the Unity
		// object's bool conversion, so the last check asks that no listed mob is still alive 3 s
		// later.
		player.transform.position = new Vector3(190, 0, 190);
		Assert.True(Until(() => first.All(m => !m), 8.1f));
		Assert.True(Until(() => !sound.PlayHere.isPlaying, 1.1f));
		Engine.Run(3);
		Assert.DoesNotContain(spawner.mobs, m => m);
	}

	[Fact]
	public void LootSpawnsAtFreePointsAwayFromPlayersWithinEachLimit()
	{
		GameObject player = QuietGame();
		LootSpawn loot = Object.FindObjectsOfType<LootSpawn>().Single();
		Engine.Run(0.5f);
		// Every spawn point is filled within 12.5 s of the start, two with apples and one with
		// ammo, each object exactly on its point.
		Assert.True(Until(() => loot.SpawnPoints.All(p => p.SpawnedObject), 12));
		GetItem[] spawned = loot.SpawnPoints.Select(p => p.SpawnedObject.GetComponent<GetItem>()).ToArray();
		Assert.Equal((2, 1), (spawned.Count(i => i.Name == "Apple"), spawned.Count(i => i.Name == "Ammo")));
		Assert.All(loot.SpawnPoints, p => Assert.Equal(p.spawnPoint.position, p.SpawnedObject.transform.position));
		Loot apples = loot.Loots[0];
		Assert.True(apples.NextSpawn - apples.SpawnDelay > 0);

		SpawnPoint taken = loot.SpawnPoints.First(p => p.SpawnedObject.GetComponent<GetItem>().Name == "Apple");
		// With the player 50 units from the emptied point, nothing respawns there for 15 s. Once
		// the player is back at the origin, the apple returns within 17.1 s.
		player.transform.position = taken.spawnPoint.position + new Vector3(50, 0, 0);
		Engine.Run(7.1f);
		Object.Destroy(taken.SpawnedObject);
		Engine.Run(15);
		Assert.False(taken.SpawnedObject);
		player.transform.position = Vector3.zero;
		Engine.Run(7.1f);
		Assert.True(Until(() => taken.SpawnedObject, 10));
		Assert.Equal("Apple", taken.SpawnedObject.GetComponent<GetItem>().Name);

		// Picked up again and again, the loot keeps coming back as fast as at first.
		foreach (Loot kind in loot.Loots) kind.SpawnDelay = 0;
		float start = Time.time;
		for (int i = 0; i < 40; i++)
		{
			Object.Destroy(taken.SpawnedObject);
			Engine.Frame();
			Assert.True(Until(() => taken.SpawnedObject, 5));
		}
		Assert.InRange(Time.time - start, 0, 20);
	}
}
