/*
 * Saves and restores buildings and players through the binary file Save/Save.KS under
 * persistentDataPath. Update polls two flags. Load deserializes a SaveType through SaveBinder,
 * rebuilds each building from Buildings by its stored index, and restores every live player
 * matched by name and password. DoSave gathers the same data from objects tagged Player and Build
 * and overwrites the file. DeleteTree is an RPC that removes one terrain tree by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveLoad : MonoBehaviour
{
	public bool Load;
	public bool DoSave;
	public PreBuild[] Buildings;
	private List<int> DestroyTheTree;
	private Terrain MainTerrain;
	private string Folder;

	/// <summary>
	/// Limits deserialization to the five save classes, their arrays, primitives, strings and
	/// primitive arrays; any other type throws SerializationException, which aborts Deserialize.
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
			// The array suffix is stripped so that, for example, "SaveItem[]" matches SaveItem and
			// maps to its array type.
			string baseName = typeName.EndsWith ("[]") ? typeName.Substring (0, typeName.Length - 2) : typeName;
			foreach (Type type in Allowed) {
				if (type.FullName == baseName) {
					return typeName == baseName ? type : type.MakeArrayType ();
				}
			}
			// Passing false makes an unknown name return null instead of throwing; the null then
			// falls through to the exception below.
			Type system = Type.GetType (typeName + ", " + assemblyName, false);
			if (system != null && (system.IsPrimitive || system == typeof(string) || (system.IsArray && system.GetElementType ().IsPrimitive))) {
				return system;
			}
			throw new SerializationException ("Unexpected type in save file: " + typeName);
		}
	}

	private void Start ()
	{
		// The scene needs an object tagged MainTerrain that has a Terrain.
		this.MainTerrain = GameObject.FindWithTag ("MainTerrain").GetComponent<Terrain> ();
		this.Folder = Application.persistentDataPath;
		// A positive "Load" preference requests one load and is reset to 0, so the next scene
		// start does not load again.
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
			for (int i = 0; i < saveType.Builds.Length; i++) {
				SavedBuild savedBuild = saveType.Builds [i];
				// savedBuild.id indexes Buildings, so Buildings has to keep the order it had when
				// the file was saved.
				GameObject building = (GameObject)UnityEngine.Object.Instantiate (this.Buildings [savedBuild.id].SpawnObject, savedBuild.trans.GetVector3 (), savedBuild.trans.GetQuaterion ());
				BluePrint blueprint = building.GetComponent<BluePrint> ();
				blueprint.howMuch = savedBuild.HaveItems;
				if (savedBuild.Storage) {
					blueprint.GetComponent<Storage> ().WoodIn = savedBuild.HaveStorage;
				}
			}
			GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
			for (int j = 0; j < players.Length; j++) {
				GameObject player = players [j];
				Inventory3D inv = player.GetComponent<Inventory3D> ();
				for (int k = 0; k < saveType.Players.Length; k++) {
					PlayerPre playerPre = saveType.Players [k];
					// The first saved entry with the same name and password wins; live players
					// with no match are left unchanged.
					if (playerPre.PlayerName == inv.Name && playerPre.PlayerPass == inv.Pass) {
						for (int l = 0; l < playerPre.Items.Length; l++) {
							SaveItem saveItem = playerPre.Items [l];
							// Items go through AddItem and are added on top of the current
							// inventory.
							inv.AddItem (saveItem.Name, saveItem.HowMuch);
						}
						Health hp = inv.hp;
						hp.health = playerPre.hp;
						hp.Food = playerPre.food;
						hp.force = playerPre.force;
						hp.MaxForce = playerPre.maxforce;
						hp.bloodGoOut = playerPre.outBlood;
						hp.fracture = playerPre.fracture;
						player.transform.position = playerPre.Trans.GetVector3 ();
						player.transform.rotation = playerPre.Trans.GetQuaterion ();
						break;
					}
				}
			}
		}
		// Load is cleared every frame, so a request made when no save file exists is dropped
		// rather than kept pending.
		this.Load = false;
		if (this.DoSave) {
			SaveType saveType = new SaveType ();
			List<PlayerPre> savedPlayers = new List<PlayerPre> (0);
			List<SavedBuild> savedBuilds = new List<SavedBuild> (0);
			GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
			// One PlayerPre is reused and cloned per player; each player gets a new Trans because
			// the clone is shallow.
			PlayerPre playerPre = new PlayerPre ();
			// One list is reused; ToArray copies it before Clear, so each player's array holds
			// only that player's items.
			List<SaveItem> items = new List<SaveItem> (0);
			for (int m = 0; m < players.Length; m++) {
				GameObject player = players [m];
				Inventory3D inv = player.GetComponent<Inventory3D> ();
				foreach (Item item in inv.Items) {
					items.Add (new SaveItem (item.Name, item.Have));
				}
				Health hp = inv.hp;
				playerPre.food = hp.Food;
				playerPre.hp = hp.health;
				playerPre.fracture = hp.fracture;
				playerPre.outBlood = hp.bloodGoOut;
				playerPre.force = hp.force;
				playerPre.maxforce = hp.MaxForce;
				playerPre.Items = items.ToArray ();
				items.Clear ();
				playerPre.Trans = new Trans ();
				playerPre.Trans.SetVector3 (player.transform.position);
				playerPre.Trans.SetQuaterion (player.transform.rotation);
				playerPre.PlayerName = inv.Name;
				playerPre.PlayerPass = inv.Pass;
				savedPlayers.Add ((PlayerPre)playerPre.Clone ());
			}
			saveType.Players = savedPlayers.ToArray ();
			GameObject[] builds = GameObject.FindGameObjectsWithTag ("Build");
			// One instance is cloned per building; trans is replaced each time, while HaveItems
			// keeps the blueprint's own array reference.
			SavedBuild savedBuild = new SavedBuild ();
			if (builds.Length > 0) {
				for (int n = 0; n < builds.Length; n++) {
					GameObject build = builds [n];
					BluePrint blueprint = build.GetComponent<BluePrint> ();
					savedBuild.Name = blueprint.Name;
					// If no PreBuild name matches, id keeps its previous value, which is 0 for the
					// first building.
					for (int id = 0; id < this.Buildings.Length; id++) {
						PreBuild preBuild = this.Buildings [id];
						if (preBuild.Name == savedBuild.Name) {
							savedBuild.id = id;
							break;
						}
					}
					savedBuild.trans = new Trans ();
					savedBuild.trans.SetVector3 (build.transform.position);
					savedBuild.trans.SetQuaterion (build.transform.rotation);
					savedBuild.HaveItems = blueprint.howMuch;
					Storage storage = build.GetComponent<Storage> ();
					if (storage) {
						savedBuild.Storage = true;
						savedBuild.HaveStorage = storage.WoodIn;
					} else {
						savedBuild.Storage = false;
					}
					savedBuilds.Add ((SavedBuild)savedBuild.Clone ());
				}
			}
			saveType.Builds = savedBuilds.ToArray ();
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			if (!Directory.Exists (this.Folder + "/Save/")) {
				Directory.CreateDirectory (this.Folder + "/Save/");
			}
			// FileMode.Create overwrites any earlier save.
			FileStream fileStream = new FileStream (this.Folder + "/Save/Save.KS", FileMode.Create);
			Debug.Log (string.Empty + this.Folder + "/Save/Save.KS");
			binaryFormatter.Serialize (fileStream, saveType);
			fileStream.Close ();
			// The flag is cleared only after the write, so each request writes one file.
			this.DoSave = false;
		}
	}

	[RPC]
	public void DeleteTree (int Cnt)
	{
		List<TreeInstance> list = new List<TreeInstance> (0);
		list.AddRange (this.MainTerrain.terrainData.treeInstances);
		// An index outside the current tree list is ignored.
		if (Cnt < 0 || Cnt >= list.Count) {
			return;
		}
		list.RemoveAt (Cnt);
		this.MainTerrain.terrainData.treeInstances = list.ToArray ();
		// The collider is disabled and re-enabled so it picks up the changed tree list.
		this.MainTerrain.GetComponent<TerrainCollider> ().enabled = false;
		this.MainTerrain.GetComponent<TerrainCollider> ().enabled = true;
	}
}
