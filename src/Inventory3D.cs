/*
 * Holds the local player's item counts and drives the inventory screen. Each frame Update picks
 * panels from the CurMenu string and shows one 3D model per held unit. On mouse release it
 * raycasts from InvCam to a Tag-marked model and, depending on CurDo, uses the item, moves it into
 * or out of the crafting area, or drops it. It then checks Recipes against CraftItems and stores
 * the ready recipe's index in ID for CraftIt. Counts change through AddItem and MinusItem, which
 * are also RPC targets. Pop-ups for building needs and picked-up items hide three seconds after
 * ShowBuilding or ShowGetItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking.Match;
using Prototype.NetworkLobby;
using UnityEngine.EventSystems;

[System.Serializable]
public class Item
{
	public string Name;
	/// <summary>
	/// One model per unit the player can hold; the array length is the item's capacity, and Update
	/// shows the first Have of them.
	/// </summary>
	public GameObject[] Objects;

	public int Have;

	public bool CanEat;

	/// <summary>
	/// Matched against Tag.myTag of a clicked model; Do picks the effect applied in Use mode.
	/// </summary>
	public string myTag;

	public InvDo Do;
}

[System.Serializable]
public class SpawnBase
{
	public string Name;
	public string myTag;
	/// <summary>
	/// Prefab spawned when an item of this name is dropped; mySprite is the icon used by the build
	/// and pickup pop-ups.
	/// </summary>
	public GameObject SpawnObject;
	public Sprite mySprite;
}

[System.Serializable]
public class ShowBuild
{
	/// <summary>
	/// Up to four need slots filled by ShowBuilding, hidden by Update once level time passes
	/// LastTime.
	/// </summary>
	public PageItem[] Items = new PageItem[4];
	public float LastTime;
	public bool ShowNaw = true;
}

[System.Serializable]
public class GetingItem
{
	public PageItem Item;
	public Text Nametext;
	public float LastTime;
	public bool Showed;
	public GameObject AllHere;
}

[System.Serializable]
public class Recipe
{
	/// <summary>
	/// Parallel with HowMuch: HowMuch[i] units of Name[i] must be in CraftItems, and every entry
	/// must be met for the recipe to be ready.
	/// </summary>
	public string[] Name = new string[4];
	public int[] HowMuch = new int[4];
	/// <summary>
	/// Name of the CraftItems entry that CraftIt increments.
	/// </summary>
	public string EndItem;
}

public class Inventory3D : MonoBehaviour
{
	public NetworkView View;
	/// <summary>
	/// Values used are Game, Inventory, CraftBook, Menu and PlayerList; Update sets the panels from
	/// it.
	/// </summary>
	public string CurMenu = "Game";
	public Item[] Items;
	public Item[] CraftItems;
	public GameObject AllItems;
	public GameObject PlayerAll;
	public Camera InvCam;

	public InvEvent CurDo;
	public SpawnBase[] SpawnObjects;
	public Transform SpawnObjectPos;
	public Health hp;

	public GameObject ConvasInv;
	public GameObject ConvasGame;
	public ShowBuild Build;
	public GetingItem GItem;
	public Mobile mobile;
	public GameObject CraftButton;
	public Recipe[] Recipes;
	public GameObject Menu;
	/// <summary>
	/// Index into Recipes of the last ready recipe in the most recent scan, 0 when none is ready;
	/// read by CraftIt.
	/// </summary>
	int ID;
	public AdvFootstepSystem FootSteper;
	public string Name = "Player";
	public string Pass = "Password";
	bool InNetwork;
	public Weapons Weapon;
	[Header("NickName")]
	public NetworkView PlayerText;
	public int Version;
	public GameObject PlayerList;

	[RPC]
	void SyncVersion(int ver)
	{
		Version = ver;
	}

	void Awake()
	{
		View = GetComponent<NetworkView>();
		if (Virtual.InNetwork() && View.isMine)
		{
			// Buffered, so players who join later still receive the owner's version.
			View.RPC("SyncVersion", RPCMode.AllBuffered, PlayerPrefs.GetInt("Version"));
		}
	}

	void Start()
	{
		InNetwork = Virtual.InNetwork();
		View = GetComponent<NetworkView>();
		if (InNetwork && !View.isMine)
		{
			// Remote copies stop updating, so only the owner reads input and drives the UI.
			enabled = false;
		}
		else if (InNetwork && View.isMine)
		{
			StartCoroutine("SyncItems");
		}
		if ((InNetwork && View.isMine) || !InNetwork)
		{
			Name = PlayerPrefs.GetString("Name");
			Pass = PlayerPrefs.GetString("Pass");
		}
		if (InNetwork && View.isMine)
		{
			// Other peers get the name with an empty password; the password goes only to the
			// server, and a server owner skips that call.
			View.RPC("SyncName", RPCMode.OthersBuffered, Name, string.Empty);
			if (!Network.isServer)
			{
				View.RPC("SyncName", RPCMode.Server, Name, Pass);
			}
			PlayerText.RPC("SyncName", RPCMode.AllBuffered, Name);
		}
		if (!InNetwork)
		{
			PlayerList.SetActive(false);
		}
	}

	[RPC]
	void SyncName(string name, string pass)
	{
		Name = name;
		Pass = pass;
	}

	IEnumerator SyncItems()
	{
		yield return new WaitForEndOfFrame();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CurMenu = "Menu";
		}

		// A negative wood count, e.g. -2, is raised one unit at a time back to 0; with no Wood
		// item CountItem returns 0 and the loop does not run.
		while (CountItem("Wood") < 0)
		{
			AddItem("Wood", 1);
		}

		// Each pop-up hides once level time passes the deadline set three seconds ahead when it
		// was shown.
		if (GItem.Showed && GItem.LastTime < Time.timeSinceLevelLoad)
		{
			StopShowGetItem();
		}

		if (Build.LastTime < Time.timeSinceLevelLoad && Build.ShowNaw)
		{
			StopBuilding();
		}

		if (CurMenu == "Inventory")
		{
			AllItems.SetActive(true);
			PlayerAll.SetActive(false);
			ConvasInv.SetActive(true);
			ConvasGame.SetActive(false);

			foreach (Item item in Items)
			{
				// Counts above capacity are clamped; a negative count is left as is and shows no
				// models. Example: Have 2 with four Objects activates Objects 0 and 1 only.
				if (item.Have > item.Objects.Length)
				{
					item.Have = item.Objects.Length;
				}

				for (int i = 0; i < item.Objects.Length; i++)
				{
					if (i < item.Have)
					{
						item.Objects[i].SetActive(true);
					}
					else
					{
						item.Objects[i].SetActive(false);
					}
				}
			}

			foreach (Item item in CraftItems)
			{
				if (item.Have > item.Objects.Length)
				{
					item.Have = item.Objects.Length;
				}

				for (int i = 0; i < item.Objects.Length; i++)
				{
					if (i < item.Have)
					{
						item.Objects[i].SetActive(true);
					}
					else
					{
						item.Objects[i].SetActive(false);
					}
				}
			}

			RaycastHit hit;
			Ray ray = InvCam.ScreenPointToRay(Input.mousePosition);
			// A click counts only on release, within 10 units of the inventory camera, on a
			// collider with a Tag component.
			if (Physics.Raycast(ray, out hit, 10f))
			{
				if (Input.GetMouseButtonUp(0))
				{
					Tag tag = hit.collider.GetComponent<Tag>();
					if (tag)
					{
						// Only the first Item whose tag matches is handled.
						foreach (Item item in Items)
						{
							if (item.myTag == tag.myTag)
							{
								if (CurDo == InvEvent.Use)
								{
									// A weapon is not consumed, and equipping it returns to the
									// game view; Bandage and Painkiller are used up only while
									// bleeding or a fracture is set.
									if (item.Do == InvDo.Weapon)
									{
										SendMessage("NewWeapon", item.Name);
										CurMenu = "Game";
									}
									else if (item.Do == InvDo.Health)
									{
										hp.health += 50;
										item.Have--;
									}
									else if (item.Do == InvDo.Eat)
									{
										hp.Food += 40;
										item.Have--;
									}else if (item.Do == InvDo.Force)
									{
										hp.MaxForce += 50;
										item.Have--;
									}else if(item.Do == InvDo.Bandage && hp.bloodGoOut)
									{
										hp.bloodGoOut = false;
										hp.goOut = 0;
										item.Have--;
									}
									else if (item.Do == InvDo.Painkiller && hp.fracture)
									{
										hp.fracture = false;
										item.Have--;
									}
								}
								else if (CurDo == InvEvent.Craft && !tag.InCraft)
								{
									foreach (Item citem in CraftItems)
									{
										if (citem.myTag == tag.myTag && citem.Have < citem.Objects.Length)
										{
											item.Have--;
											citem.Have++;
											break;
										}
									}
								}
								else if (CurDo == InvEvent.Remove)
								{
									foreach (SpawnBase sp in SpawnObjects)
									{
										if (tag.myTag == sp.myTag)
										{
											// Offline the drop runs directly; online it is
											// broadcast buffered, and MinusItem acts only on the
											// owner's copy.
											if (!Virtual.InNetwork())
											{
												MinusItem(sp.Name, 1, true);
											}
											else
											{
												View.RPC("MinusItem", RPCMode.AllBuffered, sp.Name, 1, true);
											}
											break;
										}
									}
								}
								break;
							}
						}

						// Clicking a model in the crafting area moves one unit back to the
						// inventory if the inventory item has room.
						if (tag.InCraft)
						{
							foreach (Item citem in CraftItems)
							{
								if (citem.myTag == tag.myTag)
								{
									if (CurDo == InvEvent.Craft)
									{
										foreach (Item item in Items)
										{
											if (item.myTag == tag.myTag && item.Have < item.Objects.Length)
											{
												citem.Have--;
												item.Have++;
												break;
											}
										}
									}
									break;
								}
							}
						}
					}
				}
			}

			bool haveRecipe = false;
			ID = 0;
			// A recipe is ready when all its ingredients are met, and a later ready recipe
			// overwrites ID. Example: Name {Wood, Rope}, HowMuch {2, 1}, with 3 Wood and 1 Rope in
			// CraftItems gives hi = 2, so it is ready. An ingredient absent from CraftItems is
			// never met.
			for (int r = 0; r < Recipes.Length;r++)
			{
				Recipe recipe = Recipes[r];
				int hi = 0;
				for (int i = 0; i < recipe.Name.Length;i++)
				{
					int max = recipe.HowMuch[i];
					string cur = recipe.Name[i];

					foreach (Item item in CraftItems)
					{
						if (item.Name == cur)
						{
							if (item.Have >= max)
							{
								hi++;
							}
							break;
						}
					}
				}
				if (hi == recipe.Name.Length)
				{
					ID = r;
					haveRecipe = true;
				}
			}

			CraftButton.SetActive(haveRecipe);
		}
		else if (CurMenu == "Game")
		{
			AllItems.SetActive(false);
			PlayerAll.SetActive(true);
			ConvasInv.SetActive(false);
			ConvasGame.SetActive(true);
			Menu.SetActive(false);
			PlayerList.SetActive(false);
		}
		else if (CurMenu == "CraftBook")
		{
			AllItems.SetActive(false);
			PlayerAll.SetActive(true);
			ConvasInv.SetActive(false);
			ConvasGame.SetActive(true);
			Menu.SetActive(false);
			PlayerList.SetActive(false);
		}
		else if(CurMenu == "Menu")
		{
			AllItems.SetActive(false);
			PlayerAll.SetActive(true);
			ConvasInv.SetActive(false);
			ConvasGame.SetActive(false);
			Menu.SetActive(true);
			PlayerList.SetActive(false);
		}
		else if (CurMenu == "PlayerList")
		{
			AllItems.SetActive(false);
			PlayerAll.SetActive(true);
			ConvasInv.SetActive(false);
			ConvasGame.SetActive(false);
			Menu.SetActive(false);
			PlayerList.SetActive(true);
		}

		// Mobile key flags are cleared once read, so each press toggles only once.
		if (mobile.Ikey)
		{
			mobile.Ikey = false;
			if (CurMenu == "Inventory")
			{
				CurMenu = "Game";
			}
			else
			{
				CurMenu = "Inventory";
			}
		}

		if (mobile.Bkey)
		{
			mobile.Bkey = false;
			if (CurMenu == "CraftBook")
			{
				CurMenu = "Game";
			}
			else
			{
				CurMenu = "CraftBook";
			}
		}
	}

	/// <summary>
	/// Spends the ingredients of Recipes[ID] from CraftItems and adds one EndItem there. It takes
	/// ID from the last Update scan without rechecking amounts, so it relies on CraftButton, which
	/// Update shows only while a recipe is ready.
	/// </summary>
	public void CraftIt()
	{
		Recipe recipe = Recipes[ID];
		for (int i = 0; i < recipe.Name.Length; i++)
		{
			string cur = recipe.Name[i];
			int max = recipe.HowMuch[i];

			foreach (Item item in CraftItems)
			{
				if (item.Name == cur)
				{
					item.Have -= max;
					break;
				}
			}
		}
		foreach (Item item in CraftItems)
		{
			if (item.Name == recipe.EndItem)
			{
				item.Have++;
				break;
			}
		}
	}

	[RPC]
	public void AddItem(string Name, int howmuch)
	{
		for (int i = 0; i < Items.Length;i++)
		{
			if (Items[i].Name == Name)
			{
				Items[i].Have += howmuch;
				break;
			}
		}
	}

	[RPC]
	public void MinusItem(string Name, int howmuch, bool Drop)
	{
		// Every peer receiving the RPC runs this, but only the owner's copy changes.
		if (View.isMine)
		{
			foreach (Item item in Items)
			{
				if (item.Name == Name)
				{
					item.Have -= howmuch;
					break;
				}
			}
			// A drop spawns the matching prefab at SpawnObjectPos through the server.
			if (Drop)
			{
				foreach (SpawnBase sp in SpawnObjects)
				{
					if (sp.Name == Name)
					{
						Virtual.Instantiate(sp.SpawnObject, SpawnObjectPos.position, SpawnObjectPos.rotation, Where.OnServer);
						break;
					}
				}
			}
			// A null weapon name becomes empty, at most one per call; CountItem reads an empty
			// name as Hands.
			if (Weapon.OneWeapon == null)
			{
				Weapon.OneWeapon = string.Empty;
			}
			else if(Weapon.TwoWeapon == null)
			{
				Weapon.TwoWeapon = string.Empty;
			}
			// When the second weapon's count is 0, the weapon switches to Hands.
			if (CountItem(Weapon.TwoWeapon) == 0)
			{
				Weapon.StartCoroutine("NewWeapon", "Hands");
			}
		}
	}

	/// <summary>
	/// Returns Have of the first item with that name, or 0 if none matches.
	/// </summary>
	public int CountItem(string Name)
	{
		int Count = 0;
		if (Name == string.Empty)
		{
			Name = "Hands";
		}
		foreach (Item item in Items)
		{
			if (item.Name == Name)
			{
				Count = item.Have;
				break;
			}
		}
		return Count;
	}

	/// <summary>
	/// Returns the capacity, the number of models, or 0 for an unknown name.
	/// </summary>
	public int MaxItem(string Name)
	{
		int Count = 0;
		foreach (Item item in Items)
		{
			if (item.Name == Name)
			{
				Count = item.Objects.Length;
				break;
			}
		}
		return Count;
	}

	public void ChangeMod()
	{
		// Steps CurDo through values 0, 1 and 2, then back to Use.
		int i = (int)CurDo;
		if (i < 2)
		{
			i++;
			CurDo = (InvEvent)i;
		}
		else
		{
			CurDo = InvEvent.Use;
		}
	}

	/// <summary>
	/// The three arrays are parallel and must each be at least as long as Build.Items.
	/// </summary>
	public void ShowBuilding(string[] names, int[] need, int[] Haveit)
	{
		Build.ShowNaw = true;
		Build.LastTime = Time.timeSinceLevelLoad + 3;
		// Named entries fill slots from the front because ii advances only on a name; an empty
		// name hides the slot at ii. Example: names {Wood, Stone, "", ""} fill slots 0 and 1, hide
		// slot 2 twice and leave slot 3 as it was.
		int ii = 0;
		for (int i = 0; i < Build.Items.Length;i++)
		{
			PageItem item = Build.Items[ii];
			string name = names[i];
			int hi = need[i];
			int have = Haveit[i];
			if (name != string.Empty)
			{
				foreach (SpawnBase sp in SpawnObjects)
				{
					item.AllHere.SetActive(true);
					if (sp.Name == name)
					{
						item.Image.sprite = sp.mySprite;
						break;
					}
				}
				// Shown as have/need, e.g. 1/3.
				item.HowMuch.text = string.Empty + have + "/" + hi;
				ii++;
			}
			else if(name == string.Empty)
			{
				item.AllHere.SetActive(false);
			}
			else
			{
				continue;
			}
		}
	}

	void StopBuilding()
	{
		Build.ShowNaw = false;
		foreach (PageItem page in Build.Items)
		{
			page.AllHere.SetActive(false);
		}
	}

	public void ShowGetItem(string NameTag, int howmuch)
	{
		GItem.AllHere.SetActive(true);
		GItem.Nametext.text = NameTag;
		GItem.Item.HowMuch.text = string.Empty + howmuch;
		foreach (SpawnBase sp in SpawnObjects)
		{
			if (sp.Name == NameTag)
			{
				GItem.Item.Image.sprite = sp.mySprite;
				break;
			}
		}
		GItem.LastTime = Time.timeSinceLevelLoad + 3f;
		GItem.Showed = true;
	}

	void StopShowGetItem()
	{
		GItem.AllHere.SetActive(false);
		GItem.Showed = false;
	}

	public void DropWood()
	{
		if (!Virtual.InNetwork())
		{
			MinusItem("Wood", 1, true);
		}
		else
		{
			View.RPC("MinusItem", RPCMode.AllBuffered, "Wood", 1, true);
		}
	}

	public void OpenMenu()
	{
		CurMenu = "Menu";
	}

	public void OpenGame()
	{
		CurMenu = "Game";
	}

	public void OpenPlayerList()
	{
		CurMenu = "PlayerList";
	}

	public void LoadMenu()
	{
		// Online this only disconnects; offline it loads the Menu scene.
		if (Virtual.InNetwork())
		{
			Network.Disconnect();
		}
		else
		{
			Application.LoadLevel("Menu");
		}
	}
}
