/*
 * Checks the start of the program: the loader scene, the logo fade, the menu screens, starting a
 * new game and the screenshot key, each from scene 0 as loaded by the Play fixture.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Play
{
	[Fact]
	public void LoaderMovesOnOnceTheManagerExistsAndTheLogoFadesInHoldsAndOut()
	{
		Assert.Equal("Loader", Application.loadedLevelName);
		Assert.NotNull(Virtual.NetworkManager);
		// With the network manager already there, a single frame moves from the Loader to the Logo
		// scene.
		Engine.Frame();
		Assert.Equal("Logo", Application.loadedLevelName);
		Image logo = Find<Image>("Logo");
		Assert.True(Until(() => logo.color.a >= 1f, 2));
		Engine.Frame();
		// held is the alpha once fully shown; the fade-out must begin about 2 seconds after that
		// frame.
		float shown = Time.timeSinceLevelLoad, held = logo.color.a;
		Assert.True(Until(() => logo.color.a < held, 5));
		Assert.InRange(Time.timeSinceLevelLoad - shown, 1.95f, 2.05f);
		Assert.True(Until(() => Application.loadedLevelName == "Menu", 2));
	}

	[Fact]
	public void MenuShowsOnlyTheScreenOfCurMenuAndItsButtonsSwitchScreens()
	{
		ToMenu();
		string[] screens = { "MenuScreen", "OptionsScreen", "MultiplayerScreen", "LanguageScreen", "TryConnectScreen" };
		for (int screen = 0; screen < screens.Length; screen++)
		{
			// Each OpenScreen index shows only the matching entry of screens and hides the others.
			Program.Click("GameManager", "OpenScreen", screen.ToString());
			Engine.Frame();
			Assert.Equal(new[] { screens[screen] }, screens.Where(s => GameObject.Find(s)).ToArray());
		}
	}

	[Fact]
	public void NewGameLoadsTheGameWithLoadZeroAndTheStarterSpawnsThePlayer()
	{
		// Load is set to 1 first, so the reset to 0 by New Game can be seen.
		PlayerPrefs.SetInt("Load", 1);
		GameObject player = NewGame();
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("Load"));
		Assert.False(GameObject.Find("MenuCanvas"));
		Assert.False(GameObject.FindWithTag("LoadingCamera"));
		Assert.Contains(player.transform.position, GameObject.Find("Starter").GetComponent<Starter>().Points.Select(p => p.position));
		Assert.Empty(Errors);
	}

	[Fact]
	public void TabWritesTheScreenAsPngAndRandomIdAddsANumberToTheName()
	{
		NewGame();
		Engine.Tap(KeyCode.Tab);
		string first = Path.Combine(Application.dataPath, "Rendered", "Shot.png");
		byte[] png = File.ReadAllBytes(first);
		// The first four bytes match the PNG signature, and bytes 16 to 23 hold the IHDR chunk's
		// big-endian width and height, which must equal the screen size.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
		Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.Equal(Screen.height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);

		SaveTOPNG camera = Find<SaveTOPNG>("ScreenshotCamera");
		// With RandomID on, Name stays Shot, but the second file gets one to three digits added to
		// its name.
		camera.RandomID = true;
		Engine.Tap(KeyCode.Tab);
		Assert.Equal("Shot", camera.Name);
		string numbered = Directory.GetFiles(Path.Combine(Application.dataPath, "Rendered")).Single(f => f != first);
		Assert.Matches("^Shot\\d{1,3}\\.png$", Path.GetFileName(numbered));
	}
}
