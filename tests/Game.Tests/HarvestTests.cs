/*
 * Checks FindTheTree's callback against hand-worked terrain numbers, and that an empty tree array
 * gives no callback at all.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HarvestTests
{
	[Fact]
	public void FindTheTreeReportsTheNearestInstanceInWorldSpaceAndClearsItsPrototypePastFiveUnits()
	{
		var trees = new[]
		{
			new TreeInstance { position = new Vector3(0.5f, 0, 0.5f), prototypeIndex = 1 },
			new TreeInstance { position = new Vector3(0.1f, 0, 0.1f), prototypeIndex = 2 },
		};
		var size = new Vector3(100, 50, 100);
		var terrain = new Vector3(-50, 0, -50);
		var calls = new List<(float Dist, Vector3 Pos, int Id, int Prototype)>();
		distance callback = (d, p, id, idx) => calls.Add((d, p, id, idx));

		new FindTheTree(trees, size, terrain, new Vector3(-39, 1, -40), callback).CountTheDist();
		new FindTheTree(trees, size, terrain, new Vector3(6, 0, 0), callback).CountTheDist();
		new FindTheTree(new TreeInstance[0], size, terrain, Vector3.zero, callback).CountTheDist();

		Assert.Equal(2, calls.Count);
		// World position is normalized position times size plus the terrain offset. The second
		// tree is at (0.1·100 - 50, 0, 0.1·100 - 50) = (-40, 0, -40), which is 1 off in x and in y
		// from (-39, 1, -40), so it is sqrt 2 away.
		Assert.Equal((1, 2), (calls[0].Id, calls[0].Prototype));
		Assert.Equal(new Vector3(-40, 0, -40), calls[0].Pos);
		Assert.Equal(System.MathF.Sqrt(2), calls[0].Dist, 4);
		// From (6, 0, 0) the nearest tree is the first one, at (0, 0, 0). It is 6 away, past 5, so
		// its prototype comes back as -1.
		Assert.Equal((0, -1), (calls[1].Id, calls[1].Prototype));
		Assert.Equal(6, calls[1].Dist, 4);
	}
}
