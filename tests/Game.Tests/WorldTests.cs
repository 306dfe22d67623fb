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

		trap.enabled = false;
		Engine.Run(0.1f);
		Assert.Equal(80, hp.health);
	}
}
