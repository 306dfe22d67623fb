using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's input hub. E, I, B and Z set their flags until a script clears them; E and Z count
/// only while the Use or Sleep button is on screen, whatever order the objects update in, and a
/// press still pending when its button goes away is dropped. T, Mouse0, Mouse1 and R hold theirs
/// while pressed; F toggles Light and G toggles Get.
/// Each Show call shows its button for the frame it is called in, the Use button for UseShownFor
/// seconds, which spans AllGetItem's scans 2 s apart. The weapon texts clear once
/// ShowNawWeaponInfo is no longer called.
/// </summary>
public class Mobile : MonoBehaviour
{
	public bool Ekey;
	public bool Ikey;
	public bool Bkey;
	public bool Sleep;
	public bool Tkey;
	public bool Fire;
	public bool AimNaw;
	public bool Reload;
	public bool Light;
	public GetorNo Get;
	public float x;
	public float y;

	public GameObject UseButton;
	public GameObject RotateButton;
	public GameObject GetNoButton;
	public GameObject DropWoodButton;
	public GameObject SleepButton;
	public GameObject LightButton;
	public GameObject AimButton;
	public GameObject ReloadButton;
	public Text WeaponName;
	public Text WeaponInfo;

	const float UseShownFor = 2.5f;
	float[] shownUntil = new float[8];
	bool[] onScreen = new bool[8];
	bool infoShown;
	NetworkView View;

	void Start()
	{
		View = GetComponent<NetworkView>();
		// Only the owner's copy reads the keys.
		if (Virtual.InNetwork() && !View.isMine)
		{
			enabled = false;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.E) && (onScreen[0] || Showing(0)))
		{
			Ekey = true;
		}
		if (Input.GetKeyDown(KeyCode.I))
		{
			Ikey = true;
		}
		if (Input.GetKeyDown(KeyCode.B))
		{
			Bkey = true;
		}
		if (Input.GetKeyDown(KeyCode.Z) && (onScreen[4] || Showing(4)))
		{
			Sleep = true;
		}
		if (Input.GetKeyDown(KeyCode.F))
		{
			Light = !Light;
		}
		if (Input.GetKeyDown(KeyCode.G))
		{
			Get = Get == GetorNo.Take ? GetorNo.Put : GetorNo.Take;
		}
		Tkey = Input.GetKey(KeyCode.T);
		Fire = Input.GetKey(KeyCode.Mouse0);
		AimNaw = Input.GetKey(KeyCode.Mouse1);
		Reload = Input.GetKey(KeyCode.R);
		x = Input.GetAxis("Horizontal");
		y = Input.GetAxis("Vertical");
	}

	void LateUpdate()
	{
		GameObject[] buttons = Buttons();
		for (int i = 0; i < buttons.Length; i++)
		{
			onScreen[i] = Showing(i);
			if (buttons[i])
			{
				buttons[i].SetActive(onScreen[i]);
			}
		}
		Ekey = Ekey && Showing(0);
		Sleep = Sleep && Showing(4);
		if (!infoShown)
		{
			WeaponName.text = string.Empty;
			WeaponInfo.text = string.Empty;
		}
		infoShown = false;
	}

	bool Showing(int button)
	{
		return shownUntil[button] >= Time.time;
	}

	GameObject[] Buttons()
	{
		return new GameObject[] { UseButton, RotateButton, GetNoButton, DropWoodButton, SleepButton, LightButton, AimButton, ReloadButton };
	}

	void Show(int button)
	{
		shownUntil[button] = Time.time + (button == 0 ? UseShownFor : 0);
		GameObject shownButton = Buttons()[button];
		if (shownButton)
		{
			shownButton.SetActive(true);
		}
	}

	public void ShowUse() { Show(0); }
	public void ShowRotateBut() { Show(1); }
	public void ShowGetNo() { Show(2); }
	public void ShowDropWood() { Show(3); }
	public void ShowSleep() { Show(4); }
	public void ShowTheLight() { Show(5); }
	public void ShowAim() { Show(6); }
	public void ShowReload() { Show(7); }

	public void ShowNawWeaponInfo(string name, string info)
	{
		WeaponName.text = name;
		WeaponInfo.text = info;
		infoShown = true;
	}
}
