using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Writes buildings and player state to Save.KS and reads them back, and removes terrain trees when
/// told to by RPC.
/// </summary>
public class SaveLoad : MonoBehaviour
{
	public bool Load;
	public bool DoSave;
	public PreBuild[] Buildings;
	private List<int> DestroyTheTree;
	private Terrain MainTerrain;
	private string Folder;

	/// <summary>
	/// Deserialization only accepts the save classes, their arrays, primitives, strings and
	/// primitive arrays; any other type throws.
	/// </summary>
	private sealed class SaveBinder : SerializationBinder
	{
		private static readonly Type[] Allowed = new Type[]
		{
			typeof(SaveType),
			typeof(SavedBuild),
			typeof(PlayerPre),
			typeof(SaveItem),
			typeof(Trans)
		};

		public override Type BindToType (string assemblyName, string typeName)
		{
			// A name ending in "[]" is matched on its element type, and the array type is built
			// from that.
			string baseName = typeName.EndsWith ("[]") ? typeName.Substring (0, typeName.Length - 2) : typeName;
			foreach (Type type in Allowed) {
				if (type.FullName == baseName) {
					return typeName == baseName ? type : type.MakeArrayType ();
				}
			}
			// Types that are not in the list are resolved without throwing and then must be
			// primitive or string to be accepted.
			Type system = Type.GetType (typeName + ", " + assemblyName, false);
			if (system != null && (system.IsPrimitive || system == typeof(string) || (system.IsArray && system.GetElementType ().IsPrimitive))) {
				return system;
			}
			throw new SerializationException ("Unexpected type in save file: " + typeName);
		}
	}

	private void Start ()
	{
		this.MainTerrain = GameObject.FindWithTag ("MainTerrain").GetComponent<Terrain> ();
		this.Folder = Application.persistentDataPath;
		// The Load flag in PlayerPrefs is used once and reset, so only the next scene start loads
		// the save.
		if (PlayerPrefs.GetInt ("Load") > 0) {
			this.Load = true;
			PlayerPrefs.SetInt ("Load", 0);
		}
	}

	private void Update ()
	{
		// Load is cleared before reading, so a save that cannot be read is tried once; the stream is
		// closed even then.
		if (this.Load && File.Exists (this.Folder + "/Save/Save.KS")) {
			this.Load = false;
			using FileStream fileStream = new FileStream (this.Folder + "/Save/Save.KS", FileMode.Open);
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			binaryFormatter.Binder = new SaveBinder ();
			SaveType saveType = (SaveType)binaryFormatter.Deserialize (fileStream);
			fileStream.Close ();
			SavedBuild[] builds = saveType.Builds;
			for (int i = 0; i < builds.Length; i++) {
				SavedBuild savedBuild = builds [i];
				// The saved id indexes Buildings, so the order of that array has to stay the same
				// between save and load.
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate (this.Buildings [savedBuild.id].SpawnObject, savedBuild.trans.GetVector3 (), savedBuild.trans.GetQuaterion ());
				BluePrint component = gameObject.GetComponent<BluePrint> ();
				component.howMuch = savedBuild.HaveItems;
				if (savedBuild.Storage) {
					component.GetComponent<Storage> ().WoodIn = savedBuild.HaveStorage;
				}
			}
			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag ("Player");
			for (int j = 0; j < gameObjects.Length; j++) {
				GameObject gameObject2 = gameObjects [j];
				Inventory3D component2 = gameObject2.GetComponent<Inventory3D> ();
				PlayerPre[] players = saveType.Players;
				for (int k = 0; k < players.Length; k++) {
					PlayerPre playerPre = players [k];
					// A saved player is applied only when both name and Pass match the live
					// player; the first match wins.
					if (playerPre.PlayerName == component2.Name && playerPre.PlayerPass == component2.Pass) {
						SaveItem[] items = playerPre.Items;
						for (int l = 0; l < items.Length; l++) {
							SaveItem saveItem = items [l];
							// Saved items are added to the current inventory, not used to replace
							// it.
							component2.AddItem (saveItem.Name, saveItem.HowMuch);
						}
						Health hp = component2.hp;
						hp.health = playerPre.hp;
						hp.Food = playerPre.food;
						hp.force = playerPre.force;
						hp.MaxForce = playerPre.maxforce;
						hp.bloodGoOut = playerPre.outBlood;
						hp.fracture = playerPre.fracture;
						gameObject2.transform.position = playerPre.Trans.GetVector3 ();
						gameObject2.transform.rotation = playerPre.Trans.GetQuaterion ();
						break;
					}
				}
			}
		}
		// Load is cleared on every frame, so a load request lasts for one frame only.
		this.Load = false;
		if (this.DoSave) {
			SaveType saveType2 = new SaveType ();
			List<PlayerPre> list = new List<PlayerPre> (0);
			List<SavedBuild> list2 = new List<SavedBuild> (0);
			GameObject[] array = GameObject.FindGameObjectsWithTag ("Player");
			// One PlayerPre is reused and cloned per player; each player gets a new Trans because
			// the clone is shallow.
			PlayerPre playerPre2 = new PlayerPre ();
			List<SaveItem> list3 = new List<SaveItem> (0);
			for (int m = 0; m < array.Length; m++) {
				GameObject gameObject3 = array [m];
				Inventory3D component3 = gameObject3.GetComponent<Inventory3D> ();
				foreach (Item current in component3.Items) {
					list3.Add (new SaveItem (current.Name, current.Have));
				}
				Health hp2 = component3.hp;
				playerPre2.food = hp2.Food;
				playerPre2.hp = hp2.health;
				playerPre2.fracture = hp2.fracture;
				playerPre2.outBlood = hp2.bloodGoOut;
				playerPre2.force = hp2.force;
				playerPre2.maxforce = hp2.MaxForce;
				playerPre2.Items = list3.ToArray ();
				// Clearing after ToArray keeps each player's items separate while the list is
				// reused.
				list3.Clear ();
				playerPre2.Trans = new Trans ();
				playerPre2.Trans.SetVector3 (gameObject3.transform.position);
				playerPre2.Trans.SetQuaterion (gameObject3.transform.rotation);
				playerPre2.PlayerName = component3.Name;
				playerPre2.PlayerPass = component3.Pass;
				list.Add ((PlayerPre)playerPre2.Clone ());
			}
			saveType2.Players = list.ToArray ();
			GameObject[] array2 = GameObject.FindGameObjectsWithTag ("Build");
			// One SavedBuild is reused; id keeps its old value if no PreBuild name matches.
			SavedBuild savedBuild2 = new SavedBuild ();
			if (array2.Length > 0) {
				GameObject[] array3 = array2;
				for (int n = 0; n < array3.Length; n++) {
					GameObject gameObject4 = array3 [n];
					BluePrint component4 = gameObject4.GetComponent<BluePrint> ();
					savedBuild2.Name = component4.Name;
					for (int num = 0; num < this.Buildings.Length; num++) {
						PreBuild preBuild = this.Buildings [num];
						if (preBuild.Name == savedBuild2.Name) {
							savedBuild2.id = num;
							break;
						}
					}
					// A new Trans is made for each building because the clone is shallow and would
					// otherwise share one.
					savedBuild2.trans = new Trans ();
					savedBuild2.trans.SetVector3 (gameObject4.transform.position);
					savedBuild2.trans.SetQuaterion (gameObject4.transform.rotation);
					savedBuild2.HaveItems = component4.howMuch;
					Storage component5 = gameObject4.GetComponent<Storage> ();
					if (component5) {
						savedBuild2.Storage = true;
						savedBuild2.HaveStorage = component5.WoodIn;
					} else {
						savedBuild2.Storage = false;
					}
					list2.Add ((SavedBuild)savedBuild2.Clone ());
				}
			}
			saveType2.Builds = list2.ToArray ();
			BinaryFormatter binaryFormatter2 = new BinaryFormatter ();
			if (!Directory.Exists (this.Folder + "/Save/")) {
				Directory.CreateDirectory (this.Folder + "/Save/");
			}
			// FileMode.Create overwrites the previous save.
			FileStream fileStream2 = new FileStream (this.Folder + "/Save/Save.KS", FileMode.Create);
			Debug.Log (string.Empty + this.Folder + "/Save/Save.KS");
			binaryFormatter2.Serialize (fileStream2, saveType2);
			fileStream2.Close ();
			this.DoSave = false;
		}
	}

	[RPC]
	public void DeleteTree (int Cnt)
	{
		List<TreeInstance> list = new List<TreeInstance> (0);
		list.AddRange (this.MainTerrain.terrainData.treeInstances);
		if (Cnt < 0 || Cnt >= list.Count) {
			return;
		}
		list.RemoveAt (Cnt);
		this.MainTerrain.terrainData.treeInstances = list.ToArray ();
		// Turning the collider off and on again refreshes the tree colliders after the removal.
		this.MainTerrain.GetComponent<TerrainCollider> ().enabled = false;
		this.MainTerrain.GetComponent<TerrainCollider> ().enabled = true;
	}
}
