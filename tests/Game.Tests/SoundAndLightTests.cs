/*
 * Checks footstep sounds chosen by the ground texture and the movement speed, the looping ground
 * sound, and the flashlight, lighter and torch. QuietGame supplies a player at the origin with mob
 * spawning off. The step checks read both the clips played by the audio sources under Feet and the
 * engine's record of all sounds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundAndLightTests : Play
{
	[Fact]
	public void FootstepsFollowTheGroundUnderfootAndTheLoopFollowsThem()
	{
		GameObject player = QuietGame();
		AdvFootstepSystem steps = player.GetComponent<AdvFootstepSystem>();
		AudioSource[] feet = player.transform.Find("Feet").GetComponentsInChildren<AudioSource>();
		// Heard lists every clip the feet sources played; LastStep takes the latest entry in the
		// engine's sound record that came from one of those sources.
		string[] Heard() => feet.SelectMany(f => f.Played).Select(c => c.name).ToArray();
		string LastStep() => Engine.Sounds.Last(s => feet.Contains(s.Source)).Clip.name;
		player.transform.position = new Vector3(2, 0, 0);
		Engine.Run(1);
		// Standing still for a second plays no step.
		Assert.Empty(Heard());

		Engine.Press(KeyCode.W);
		Engine.Run(0.7f);
		// One step at once (the stride counts from where the last sound played), then one a unit.
		Assert.Equal(new[] { "StepSand", "StepSand", "StepSand" }, Heard());
		Assert.Equal("Sand", steps.NameCurTexture);
		Assert.Equal("Sand", steps.InvTexture.material.mainTexture.name);
		// Moving to (-10,0,2) puts grass underfoot, and the next step plays the grass clip.
		player.transform.position = new Vector3(-10, 0, 2);
		Engine.Run(0.1f);
		Engine.Release(KeyCode.W);
		Assert.Equal("Grass", steps.NameCurTexture);
		Assert.Equal("StepGrass", Heard().Last());

		Engine.Run(0.4f);
		// Raising the player one unit plays the jump clip for the ground, and lowering it again
		// plays the landing clip.
		player.transform.position += new Vector3(0, 1, 0);
		Engine.Frame();
		Assert.Equal("JumpGrass", Heard().Last());
		Engine.Run(0.4f);
		player.transform.position -= new Vector3(0, 1, 0);
		Engine.Frame();
		Assert.Equal("LandGrass", Heard().Last());

		SoundByStep loop = Object.FindObjectsOfType<SoundByStep>().Single();
		// The single SoundByStep fades its loop up to full volume within 2 seconds and plays the
		// clip for the current ground.
		Assert.True(Until(() => loop.PlayHere.volume >= 1, 2));
		Assert.Equal("LoopGrass", loop.PlayHere.clip.name);
		Assert.True(loop.PlayHere.isPlaying);

		// With a walking stride up to 4 units a second and a running one up to 10, walking (3) and
		// running (6) each pick their own.
		StrideToSound walk = steps.mapStrideToTextureGroups[0];
		walk.maxStrideSpeed = 4;
		// The run group reuses group 0's textures, so the same grass matches; only its clip
		// differs, which makes the chosen group show in the clip name.
		var runGrass = new TextureGroup { name = "Grass", textures = walk.textureGroups[0].textures, moveClips = new[] { AudioClip.Create("RunGrass", 300, 1, 1000, false) } };
		steps.mapStrideToTextureGroups = new[] { walk, new StrideToSound { name = "Run", strideLength = 1, maxStrideSpeed = 10, textureGroups = new[] { runGrass } } };
		Engine.Press(KeyCode.W);
		Engine.Run(0.5f);
		Assert.Equal("StepGrass", LastStep());
		Engine.Press(KeyCode.LeftShift);
		Engine.Run(0.5f);
		Engine.Release(KeyCode.LeftShift);
		Engine.Release(KeyCode.W);
		Assert.Equal("RunGrass", LastStep());
	}

	[Fact]
	public void TheLightKeyLightsTheFlashlightAndTheLighterAndTheSliderSetsTheTorch()
	{
		GameObject player = QuietGame();
		Equip("Flashlight");
		Assert.False(GameObject.Find("Beam"));
		Engine.Tap(KeyCode.F);
		Engine.Frame();
		Assert.True(GameObject.Find("Beam"));
		Assert.True(GameObject.Find("LightButton"));
		Engine.Tap(KeyCode.F);
		Engine.Frame();
		Assert.False(GameObject.Find("Beam"));

		Equip("Lighter");
		Lighter lighter = Object.FindObjectsOfType<Lighter>().Single();
		lighter.animHere.Played.Clear();
		Engine.Tap(KeyCode.F);
		Engine.Run(0.5f);
		Assert.Equal("Reload", lighter.animHere.Current);
		Assert.False(lighter.light.activeSelf);
		// The lighter may need several strikes, up to 30 seconds; once lit it stays lit for 80
		// seconds, then goes out after one more Reload strike.
		Assert.True(Until(() => lighter.light.activeSelf, 30));
		float lit = Time.timeSinceLevelLoad;
		int strikes = lighter.animHere.Played.Count(a => a == "Reload");
		Engine.Run(1);
		Assert.Equal("Idle", lighter.animHere.Current);
		Assert.True(Until(() => !lighter.light.activeSelf, 81));
		Assert.InRange(Time.timeSinceLevelLoad - lit, 79.9f, 80.1f);
		Assert.Equal(strikes + 1, lighter.animHere.Played.Count(a => a == "Reload"));

		Torchelight torch = Object.FindObjectsOfType<Torchelight>().Single();
		// A slider value of 1.5 reaches both the torch and its Light, while 5 is held to
		// MaxLightIntensity.
		Engine.SliderValue = 1.5f;
		Engine.Run(0.1f);
		Assert.Equal(1.5f, torch.IntensityLight);
		Assert.Equal(1.5f, torch.TorchLight.GetComponent<Light>().intensity);
		Engine.SliderValue = 5;
		Engine.Run(0.1f);
		Assert.Equal(torch.MaxLightIntensity, torch.TorchLight.GetComponent<Light>().intensity);
	}
}
