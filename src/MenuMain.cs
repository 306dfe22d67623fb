using UnityEngine;

/// <summary>
/// Shows the screen of curMenu, one per MainMenu value in Screens, and handles the menu buttons.
/// </summary>
public class MenuMain : MonoBehaviour
{
	public MainMenu curMenu;
	public GameObject[] Screens;
	NetworkManager NM;

	void Start()
	{
		NM = GetComponent<NetworkManager>();
	}

	void Update()
	{
		for (int i = 0; i < Screens.Length; i++)
		{
			Screens[i].SetActive(i == (int)curMenu);
		}
	}

	public void OpenScreen(int screen)
	{
		curMenu = (MainMenu)screen;
	}

	public void ChooseLanguage(string lang)
	{
		PlayerPrefs.SetString("Lang", lang);
	}

	public void NewGame()
	{
		PlayerPrefs.SetInt("Load", 0);
		StartGame();
	}

	public void Continue()
	{
		PlayerPrefs.SetInt("Load", 1);
		StartGame();
	}

	/// <summary>
	/// Loads the game level and drops the menu canvas, as NetworkManager does for a network game.
	/// </summary>
	void StartGame()
	{
		Application.LoadLevel(NM.Level);
		Destroy(NM.Menu);
	}
}
