/*
 * Checks that the chosen language and the mouse settings reach both the menu and the game. Russian
 * is stored under the Lang preference and the translators fill the labels, while sensitivity
 * scales mouse look and inversion flips its pitch.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : Play
{
	[Fact]
	public void ChosenLanguageReachesEveryTranslatorAndTheInventoryAndStorageLabels()
	{
		ToMenu("Russian");
		Assert.Equal("Russian", PlayerPrefs.GetString("Lang"));
		Assert.Equal("Версия", Find<Text>("VersionShow").text);
		// WrongPort has no Text component of its own, yet its translator keeps the translated text
		// in LastText.
		Translator port = Manager.WrongPort;
		Assert.False(port.GetComponent<Text>());
		Assert.Equal("Порт от 1 до 65535", port.LastText);

		// An unknown language leaves every text in Russian, even 3.5 s later.
		Menu.ChooseLanguage("Klingon");
		Engine.Run(3.5f);
		Assert.Equal("Версия", Find<Text>("VersionShow").text);
		Assert.Equal("Порт от 1 до 65535", port.LastText);

		Menu.ChooseLanguage("Russian");
		Menu.NewGame();
		Assert.True(Until(() => Virtual.Player));
		Engine.Frame();
		Assert.Equal("Взять", Find<Text>("StorageMode").text);
		Assert.True(Until(() => Find<Text>("WelcomeHint").text.StartsWith("Добро пожаловать"), 1.1f));
		Engine.Tap(KeyCode.G);
		Engine.Frame();
		Assert.Equal("Положить", Find<Text>("StorageMode").text);
		Engine.Tap(KeyCode.I);
		Engine.Run(0.1f);
		Assert.Equal("Сменить режим", Find<Text>("ChangeMode").text);
		Assert.Equal("Использовать", Find<Text>("CurMode").text);
		Inv.ChangeMod();
		Engine.Frame();
		Assert.Equal("Создать", Find<Text>("CurMode").text);
	}

	[Fact]
	public void SettingsDriveMouseLookSensitivityAndInversion()
	{
		ToMenu();
		SettingsManager settings = Find<SettingsManager>("GameManager");
		settings.Sensitivity(2.5f);
		Assert.Equal(2.5f, settings.sensitivity);
		settings.ResetSensitivity();
		Assert.Equal(1, settings.sensitivity);
		settings.Sensitivity(2);
		Menu.NewGame();
		Assert.True(Until(() => Virtual.Player));
		Engine.Frame();
		Transform player = Virtual.Player.transform, camera = Camera.main.transform;

		// Sensitivity 2 doubles the mouse. x 10 turns the player to yaw 20, and y 5 pitches the
		// camera to 350, that is -10 degrees, while the camera's world yaw follows the player to
		// 20.
		Engine.MoveMouse(10, 5);
		Engine.Frame();
		Assert.Equal(20, player.localEulerAngles.y, 3);
		Assert.Equal(350, camera.localEulerAngles.x, 3);
		Assert.Equal(20, camera.eulerAngles.y, 3);

		settings.InvertYAxis();
		Assert.True(settings.invert);
		// Inverted, another y 5 pitches the camera the other way by 10, from 350 back to 0.
		Engine.MoveMouse(0, 5);
		Engine.Frame();
		Assert.Equal(0, camera.localEulerAngles.x, 3);
	}
}
