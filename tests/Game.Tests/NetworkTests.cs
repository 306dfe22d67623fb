using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkTests : Play
{
	[Fact]
	public void OnAServerVirtualInstantiateSpawnsTheNamedObjectThroughPreSpawn()
	{
		Host();
		var at = new Vector3(4, 0.25f, 4);
		var pre = (GameObject)Virtual.Instantiate(Scenes.P.Wood, at, Quaternion.identity, Where.OnServer);
		Assert.Equal("PreSpawn(Clone)", pre.name);
		Engine.Frame();
		Assert.False(pre);
		GameObject wood = Object.FindObjectsOfType<GetItem>().Select(i => i.gameObject).Single(g => g.name == "Wood(Clone)" && g.transform.position.x == 4);
		Assert.True(wood.GetComponent<NetworkView>().isMine);
		Assert.Contains(Engine.SentRPCs, r => r.Name == "Spawn" && (string)r.Args[0] == "Wood");

		Virtual.Instantiate(new GameObject("Nothing"), at, Quaternion.identity, Where.OnServer);
		Engine.Frame();
		Assert.Contains("Error: Не был найден в списке Nothing", Engine.Log);
	}
}
