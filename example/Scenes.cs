// What the engine's scene and prefab files would hold: the objects, components and field values
// of each scene, in build order, and the prefabs the scripts instantiate. No art: blank textures,
// clips with lengths, no meshes.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene and prefab in code. The builders run when the engine loads a scene or makes a
/// prefab, and they wire components to each other and to the shared prefabs in P.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// A layer index. Masks use ~(1 &lt;&lt; 2), that is all bits except 4 (-5 as an int), to hit
	/// every layer but this one.
	/// </summary>
	public const int IgnoreRaycast = 2;
	/// <summary>
	/// Set by Register; the scene builders read it, so Register must run before any scene loads.
	/// </summary>
	public static Prefabs P { get; private set; }

	/// <summary>Registers the scenes in build order and makes the prefabs.</summary>
	public static void Register()
	{
		P = new Prefabs();
		// Per the summary, registration order is build order: Loader is 0, Logo 1, Menu 2 and Game
		// 3, and Program loads 0.
		Engine.AddScene("Loader", Loader);
		Engine.AddScene("Logo", Logo);
		Engine.AddScene("Menu", Menu);
		Engine.AddScene("Game", Game);
	}

	/// <summary>Clears the engine and the scripts' statics, as a fresh start of the program.</summary>
	public static void Reset()
	{
		Engine.Reset();
		// Besides the engine, the five static references held on Virtual are cleared, so a new run
		// starts without objects left from the last one.
		Virtual.Player = null;
		Virtual.MainPlayer = null;
		Virtual.System = null;
		Virtual.PreSpawn = null;
		Virtual.NetworkManager = null;
	}

	#region Helpers
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged", bool active = true)
	{
		var g = new GameObject(name) { tag = tag };
		// worldPositionStays is false, so x, y and z are local to the parent: Obj("WP0",
		// route.transform, 8, 0, 0) sits 8 units along the route's local x.
		g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, z);
		// Activation comes last, after the parent and position are set.
		g.SetActive(active);
		return g;
	}

	static T Add<T>(GameObject g, Action<T> set = null) where T : Component
	{
		T c = g.AddComponent<T>();
		// The setter runs after the component is added, so it can add further components or
		// objects and link them to c.
		set?.Invoke(c);
		return c;
	}

	/// <summary>Sets a serialized private field, as the scene file does.</summary>
	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

	/// <summary>
	/// A Text on a new child object, starting with the given text.
	/// </summary>
	static Text Label(string name, Transform parent, string text = "", bool active = true) => Add<Text>(Obj(name, parent, active: active), t => t.text = text);

	/// <summary>
	/// The size is along x, y and z, and cy raises the center. Box(g, 1, 1, 6, 0.5f) is a 1 × 1 × 6
	/// box whose center sits 0.5 above the pivot.
	/// </summary>
	static BoxCollider Box(GameObject g, float sx, float sy, float sz, float cy = 0, bool trigger = false) =>
		Add<BoxCollider>(g, b => { b.size = new Vector3(sx, sy, sz); b.center = new Vector3(0, cy, 0); b.isTrigger = trigger; });

	/// <summary>A translator with its English, Russian and Chinese texts (Langs 0, 1 and 5).</summary>
	static Translator Words(string name, Transform parent, string english, string russian, string chinese, bool show = true)
	{
		GameObject g = Obj(name, parent);
		if (show) Add<Text>(g);
		// The table has 23 slots, of which only 0, 1 and 5 are filled; the rest stay null. With
		// show false there is no Text, and the translator only serves as a word table for the
		// scripts that hold it.
		return Add<Translator>(g, t => { t.Text = new string[23]; t.Text[0] = english; t.Text[1] = russian; t.Text[5] = chinese; t.Show = show; });
	}

	/// <summary>
	/// One channel at 1000 samples per second, so the length in seconds is samples / 1000:
	/// Clip("Bite", 0.5f) has 500 samples and lasts 0.5 s.
	/// </summary>
	static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	/// <summary>
	/// A 1 × 1 blank texture, which is enough for code that matches textures by reference.
	/// </summary>
	static Texture2D Tex(string name) => new Texture2D(1, 1) { name = name };
	static Sprite Sprite(string name) => new Sprite { name = name };

	static Animation Anim(GameObject g, params string[] clips)
	{
		var a = g.AddComponent<Animation>();
		foreach (string c in clips)
		{
			// Each entry is "Name" or "Name:seconds", with 1 s as the default: "Fire1:0.6" adds a
			// 0.6 s clip as state Fire1, and "Idle" adds a 1 s clip as state Idle.
			string[] nameAndLength = c.Split(':');
			a.AddClip(new AnimationClip(nameAndLength[0], nameAndLength.Length > 1 ? float.Parse(nameAndLength[1], System.Globalization.CultureInfo.InvariantCulture) : 1f), nameAndLength[0]);
		}
		return a;
	}

	static PageItem Slot(string name, Transform parent, bool active = true)
	{
		GameObject g = Obj(name, parent, active: active);
		// A slot is a holder object with an Image child and a count Label child, bundled into one
		// PageItem.
		return new PageItem { AllHere = g, Image = Add<Image>(Obj(name + "Image", g.transform)), HowMuch = Label(name + "Count", g.transform) };
	}

	static Renderer Model(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true) =>
		Add<MeshRenderer>(Obj(name, parent, x, y, z, active: active));
	#endregion

	/// <summary>The prefabs: assets outside every scene that the scripts instantiate.</summary>
	public class Prefabs
	{
		public GameObject HitDefault, HitWood, HitConcrete, HitDirt, Blood, BloodHead, Explosion, Head;
		public GameObject Wood, Stone, Apple, Meat, Ammo, Grenade, Bullet, GrenadeShell, Zombie;
		public GameObject FallingTree, BreakableTree, Bed, Storage, PreSpawn, Player;
		/// <summary>Every loot item the player can pick up, and drop again.</summary>
		public GameObject[] Loots;
		/// <summary>
		/// The hit effects grouped for the Bullet, the GrenadeShell and the axe; it is built only
		/// after the effects exist.
		/// </summary>
		public PartPrefab Hits;

		public Prefabs()
		{
			// The effect prefabs are bare named objects.
			HitDefault = Effect("HitDefault"); HitWood = Effect("HitWood"); HitConcrete = Effect("HitConcrete"); HitDirt = Effect("HitDirt");
			Blood = Effect("Blood"); BloodHead = Effect("BloodHead"); Explosion = Effect("Explosion");
			Hits = new PartPrefab { Default = HitDefault, Wood = HitWood, Concrete = HitConcrete, Dirt = HitDirt, Blood = new[] { Blood } };
			Head = Engine.Prefab(() => { GameObject g = Obj("Head"); Add<MeshRenderer>(g); return g; });
			Wood = Loot("Wood"); Stone = Loot("Stone"); Apple = Loot("Apple"); Meat = Loot("Meat"); Ammo = Loot("Ammo"); Grenade = Loot("Grenade");
			// Loots has 14 entries: the six kept in fields, then eight made here that can only be
			// reached through Loots by name, as Game does.
			Loots = new[] { Wood, Stone, Apple, Meat, Ammo, Grenade }
				.Concat(new[] { "Gun", "Launcher", "Medkit", "Energy", "Bandage", "Painkiller", "Lighter", "Flashlight" }.Select(Loot)).ToArray();
			Bullet = Engine.Prefab(() =>
			{
				GameObject g = Obj("Bullet");
				// The bullet's mask skips only the IgnoreRaycast layer, and it flies without
				// gravity.
				Add<Bullet>(g, b => { b.Force = 10; b.HitGameObject = Hits; b.Mask = ~(1 << IgnoreRaycast); });
				Add<Rigidbody>(g, r => r.useGravity = false);
				Add<NetworkView>(g);
				return g;
			});
			GrenadeShell = Engine.Prefab(() =>
			{
				GameObject g = Obj("GrenadeShell");
				// The shell carries the grenade settings: a 2 s timer, the Explosion prefab, a
				// radius of 5 and a 1 s Boom clip. It has gravity and a box collider.
				Add<Bullet>(g, b => { b.Grenade = true; b.BoomTimer = 2; b.explosionPrefab = Explosion; b.ExplosionRadius = 5; b.MySound = Clip("Boom", 1); b.HitGameObject = Hits; });
				Add<Rigidbody>(g);
				Box(g, 0.2f, 0.2f, 0.2f);
				Add<NetworkView>(g);
				return g;
			});
			// MakeZombie uses Meat, BloodHead and Head, so those are assigned before this line.
			Zombie = Engine.Prefab(MakeZombie);
			FallingTree = Engine.Prefab(() =>
			{
				GameObject g = Obj("FallingTree");
				// Two trigger boxes at z = -2.5 and 2.5 and height 0.5, near the two ends of the
				// 6-long trunk box below.
				var checks = new[] { -2.5f, 2.5f }.Select(z =>
				{
					GameObject c = Obj("Check", g.transform, 0, 0.5f, z);
					Box(c, 0.5f, 1.2f, 0.5f, 0, true);
					return Add<TreeCheck>(c);
				}).ToArray();
				// Three log points along the trunk at z = -1.5, 0 and 1.5, paired with the Wood
				// prefab in TreeDestroy.
				var points = new[] { -1.5f, 0f, 1.5f }.Select(z => Obj("LogPoint", g.transform, 0, 1, z).transform).ToArray();
				Add<TreeDestroy>(g, t => { t.CheckIT = checks; t.Points = new[] { new TDestry { SpawnObject = Wood, SpawnPoints = points } }; t.Audios = new[] { Clip("TreeFall", 2) }; });
				Add<AudioSource>(g);
				Add<Rigidbody>(g);
				Box(g, 1, 1, 6, 0.5f);
				Add<NetworkView>(g);
				Add<SyncPosition>(g);
				return g;
			});
			BreakableTree = Engine.Prefab(() =>
			{
				GameObject g = Obj("BreakableTree");
				var tree = Add<TheTree>(g);
				// Three parts at heights 1, 2.5 and 4, each tagged "Tree" and pointing back to
				// this tree through ToTree.
				tree.TObjects = new[] { 1f, 2.5f, 4f }.Select(y =>
				{
					GameObject part = Obj("Part", g.transform, 0, y, 0, "Tree");
					Box(part, 1, 1.5f, 1);
					Add<ToTree>(part, t => t.tree = tree);
					return new TreeObject { AllHere = part };
				}).ToArray();
				tree.DisableThe = new[] { Model("Crown", g.transform, 0, 6, 0).gameObject };
				tree.SpawnHere = Obj("FallFrom", g.transform, 0, 2, 0).transform;
				// FallingTree has to be made before this prefab, which links to it.
				tree.SpawnTree = FallingTree;
				Add<NetworkView>(g);
				return g;
			});
			// The last two arguments set the wood needed and whether the finished building stores
			// things: Bed needs 1 wood and sleeps, Storage needs 2 and stores.
			Bed = Engine.Prefab(() => Building("Bed", 1, false));
			Storage = Engine.Prefab(() => Building("Storage", 2, true));
			PreSpawn = Engine.Prefab(() =>
			{
				GameObject g = Obj("PreSpawn");
				// 11 effect, tree and building prefabs followed by the 14 loots, 25 entries in
				// all; NoBuffered is a parallel array of the same length, all false.
				var all = new[] { HitDefault, HitWood, HitConcrete, HitDirt, Blood, BloodHead, Explosion, FallingTree, BreakableTree, Bed, Storage }.Concat(Loots).ToArray();
				Add<SpawnThe>(g, s => { s.ObjectsBase = all; s.NoBuffered = new bool[all.Length]; });
				Add<NetworkView>(g);
				return g;
			});
			// The Player builder uses Bed, Storage, BreakableTree, Bullet, GrenadeShell, Loots and
			// Hits, all of which are assigned above.
			Player = Engine.Prefab(() => MakePlayer(this));
		}

		static GameObject Effect(string name) => Engine.Prefab(() => Obj(name));

		/// <summary>A loot item on the ground that the player can pick up.</summary>
		static GameObject Loot(string name) => Engine.Prefab(() =>
		{
			GameObject g = Obj(name, tag: "Item");
			// Each loot is tagged "Item" and holds one unit under its prefab's name, within reach
			// 3.
			Add<GetItem>(g, i => { i.Name = name; i.howMuch = 1; i.MaxDistance = 3; });
			Box(g, 0.5f, 0.5f, 0.5f);
			Add<Rigidbody>(g);
			Add<NetworkView>(g);
			Add<SyncPlayerIn>(g);
			return g;
		});

		/// <summary>A blueprint building: Wood and Stone fill its parts; Sleep or Storage works once it is complete.</summary>
		GameObject Building(string name, int wood, bool storage)
		{
			GameObject g = Obj(name, tag: "Build");
			Renderer render = Add<MeshRenderer>(g);
			g.transform.localScale = new Vector3(2, 2, 2);
			Box(g, 1, 1, 1, 0.5f);
			// The gray parts start shown and the finished ones hidden.
			GameObject gray = Obj("Gray", g.transform), normal = Obj("Normal", g.transform, active: false);
			var parts = new BuildItem[4];
			// All four slots start with empty arrays, so slots 2 and 3, which need nothing, hold
			// no nulls.
			for (int i = 0; i < 4; i++) parts[i] = new BuildItem { Gray = new GameObject[0], Normal = new GameObject[0] };
			// Slot 0 has one gray and one finished object per wood needed, so Storage gets two of
			// each; slot 1 has one for the stone.
			parts[0] = new BuildItem { Gray = Enumerable.Range(0, wood).Select(i => Obj("WoodPartGray" + i, gray.transform)).ToArray(), Normal = Enumerable.Range(0, wood).Select(i => Obj("WoodPart" + i, normal.transform)).ToArray() };
			parts[1] = new BuildItem { Gray = new[] { Obj("StonePartGray", gray.transform) }, Normal = new[] { Obj("StonePart", normal.transform) } };
			MonoBehaviour script = storage
				? Add<Storage>(g, s => { s.MaxDist = 4; s.rend = render; s.Woods = Enumerable.Range(0, 4).Select(i => Obj("StoredWood" + i, g.transform, active: false)).ToArray(); })
				: (MonoBehaviour)Add<Sleep>(g);
			// The Sleep or Storage script starts disabled; the blueprint holds it in Scripts.
			script.enabled = false;
			Add<BluePrint>(g, b =>
			{
				b.Name = name; b.MaxDistance = 4; b.Render = render;
				// Four parallel arrays: item name, amount needed and amount delivered. Storage
				// needs {2, 1, 0, 0}, and delivery starts at {0, 0, 0, 0}.
				b.ItemToCraft = new[] { "Wood", "Stone", "", "" }; b.ItemNeed = new[] { wood, 1, 0, 0 }; b.howMuch = new int[4];
				b.BuildObjects = parts; b.MainGray = gray; b.MainNormal = normal; b.Scripts = new[] { script };
				b.EnableObject = Obj("Light", g.transform, 0, 1, 0);
			});
			// Sleep is linked to the BluePrint only after the BluePrint has been added.
			if (!storage) g.GetComponent<Sleep>().BP = g.GetComponent<BluePrint>();
			Add<NetworkView>(g);
			return g;
		}

		GameObject MakeZombie()
		{
			GameObject g = Obj("Zombie", tag: "Enemy");
			GameObject model = Obj("Model", g.transform);
			foreach (var (part, y) in new[] { ("Body", 1f), ("Head", 1.8f) })
			{
				GameObject p = Obj(part, model.transform, 0, y, 0);
				// Body at height 1 with a box 1.4 tall, Head at 1.8 with a box 0.4 tall, both
				// kinematic.
				Box(p, 0.6f, part == "Head" ? 0.4f : 1.4f, 0.6f);
				Add<Rigidbody>(p, r => r.isKinematic = true);
			}
			GameObject skin = Obj("Skin", model.transform);
			Add<MeshRenderer>(skin);
			Add<RandomTex>(skin, r => r.Texture2 = new[] { Tex("ZombieSkin0"), Tex("ZombieSkin1") });
			GameObject route = Obj("Waypoints", g.transform);
			// Three waypoints in a triangle 8 units from the zombie's origin.
			Add<WaypointManager>(route, w => w.waypointList = new[] { Obj("WP0", route.transform, 8, 0, 0), Obj("WP1", route.transform, 0, 0, 8), Obj("WP2", route.transform, -8, 0, 0) });
			Add<NavMeshAgent>(g);
			Add<NetworkView>(g);
			Add<AudioSource>(g);
			Add<AIMain>(g, a =>
			{
				// The Animator is added inside this setter and stored in anim.
				a.Model = model.transform; a.anim = Add<Animator>(g); a.Meat = Meat; a.AttackClips = new[] { Clip("Bite", 0.5f) };
				// The model's children are created as Body, Head and Skin, so child 1 is the Head
				// part that HeadDisable hides.
				a.HeadSpawnPoint = Obj("HeadSpawn", g.transform, 0, 1.8f, 0).transform; a.HeadDisable = model.transform.GetChild(1).gameObject;
				a.SpawnBloodHead = BloodHead; a.BloodHeadPos = a.HeadSpawnPoint; a.Head = Head;
			});
			Add<SyncPlayerIn>(g);
			return g;
		}
	}

	static GameObject MakePlayer(Prefabs p)
	{
		GameObject g = Obj("Player", tag: "Player");
		// The controller's center is raised 1 so that it rests on the ground at the pivot.
		Add<CharacterController>(g, c => c.center = new Vector3(0, 1, 0));
		NetworkView view = Add<NetworkView>(g);
		Health hp = Add<Health>(g);
		Mobile mobile = Add<Mobile>(g);
		Inventory3D inv = Add<Inventory3D>(g);
		RigidControl rc = Add<RigidControl>(g, r => { r.inv = inv; r.mobile = mobile; });
		Weapons weapons = Add<Weapons>(g);
		// Pine and Oak both spawn BreakableTree, within a harvest distance of 6.
		Harvest harvest = Add<Harvest>(g, h => { h.View = view; h.harvestTreeDistance = 6; h.Trees = new[] { new MainTree { Name = "Pine", ObjectToSpawn = p.BreakableTree }, new MainTree { Name = "Oak", ObjectToSpawn = p.BreakableTree } }; });
		Add<ToPlayer>(g, t => { t.inv = inv; t.Player = g; t.Weapons = weapons; });
		// The body turns on the mouse's X axis and the camera on its Y axis, which splits yaw from
		// pitch.
		Add<MouseLook>(g, m => m.axes = RotationAxes.MouseX);
		Add<PlayerSync>(g);
		Transform t0 = g.transform;

		// The view: camera, weapons in PlayerAll, and the hand animation.
		GameObject cam = Obj("Camera", t0, 0, 1.6f, 0, "MainCamera");
		// The camera sits 1.6 above the player.
		Add<Camera>(cam);
		Add<MouseLook>(cam, m => m.axes = RotationAxes.MouseY);
		Obj("EffectsAnchor", cam.transform, 0, 0, 1, "UniEffects");
		// PlayerAll hangs under the camera, so held items follow the view.
		GameObject all = Obj("PlayerAll", cam.transform);
		Animation upDown = Anim(Obj("UpDown", all.transform), "Down:0.2", "Up:0.2");
		GameObject body = Obj("Body", t0);
		SkinnedMeshRenderer skin = Add<SkinnedMeshRenderer>(body);
		GameObject hair = Obj("Hair", body.transform, active: false);
		Add<ShowModel>(g, s => { s.View = view; s.SMR = skin; s.Normal = new Material((Shader)null) { name = "Normal", mainTexture = Tex("Skin") }; s.hair = hair; });

		// HUD, inventory screens and menus.
		GameObject hud = Obj("GameCanvas", t0);
		// Each entry is "Field:text". The field part names the object and also a public field of
		// Mobile, which is looked up by reflection, so it must match that field's name exactly.
		string[] hints = { "UseButton:E use", "RotateButton:T turn", "GetNoButton:G put/take", "DropWoodButton:drop wood", "SleepButton:Z sleep", "LightButton:F light", "AimButton:aim", "ReloadButton:R reload" };
		foreach (string h in hints)
		{
			string[] nameText = h.Split(':');
			// The hint buttons start hidden.
			GameObject b = Obj(nameText[0], hud.transform, active: false);
			Add<Text>(b, t => t.text = nameText[1]);
			typeof(Mobile).GetField(nameText[0]).SetValue(mobile, b);
		}
		mobile.WeaponName = Label("WeaponName", hud.transform);
		mobile.WeaponInfo = Label("WeaponInfo", hud.transform);
		GameObject getPanel = Obj("GetItemPanel", hud.transform, active: false);
		inv.GItem = new GetingItem { AllHere = getPanel, Nametext = Label("ItemName", getPanel.transform), Item = Slot("ItemSlot", getPanel.transform) };
		GameObject needPanel = Obj("BuildNeeds", hud.transform);
		// Four need slots for the building being looked at, all starting hidden.
		inv.Build = new ShowBuild { Items = Enumerable.Range(0, 4).Select(i => Slot("Need" + i, needPanel.transform, false)).ToArray() };
		weapons.Crosshair = Add<Image>(Obj("Crosshair", hud.transform));

		// The inventory canvas and its Craft button start hidden.
		GameObject invCanvas = Obj("InvCanvas", t0, active: false);
		inv.CraftButton = Obj("CraftButton", invCanvas.transform, active: false);
		Add<Text>(inv.CraftButton, t => t.text = "Craft");
		Add<InvTranslate>(invCanvas, t =>
		{
			t.inv = inv; t.ChangeTheMode = Label("ChangeMode", invCanvas.transform); t.CurMode = Label("CurMode", invCanvas.transform);
			// Change and Modes are in English, Russian, Chinese order.
			t.Change = new[] { "Change mode", "Сменить режим", "换模式" };
			t.Modes = new[] { new Mode { TheMode = new[] { "Use", "Craft", "Remove" } }, new Mode { TheMode = new[] { "Использовать", "Создать", "Выбросить" } }, new Mode { TheMode = new[] { "使用", "制作", "丢弃" } } };
		});
		Add<StorMode>(Obj("StorageMode", hud.transform), s =>
		{
			s.mobile = mobile; s.txt = s.gameObject.AddComponent<Text>();
			// Mode1 and Mode2 list Russian first, then English, then Chinese.
			s.Mode1 = new[] { "Положить", "Put", "放" }; s.Mode2 = new[] { "Взять", "Take", "拿" };
		});

		GameObject menu = Obj("GameMenu", t0, active: false);
		foreach (string b in new[] { "Continue", "Players", "ToMenu" }) Label(b, menu.transform, b);
		GameObject listPanel = Obj("PlayerListPanel", t0, active: false);
		Add<PlayerList>(listPanel, l =>
		{
			GameObject templates = Obj("Templates", listPanel.transform, active: false);
			// The row template is a RectTransform object under the inactive Templates holder. The
			// PlayerHere, the Ping label and the Kick button belong to this row.
			var row = new GameObject("PlayerRow", typeof(RectTransform));
			row.transform.SetParent(templates.transform, false);
			l.ReadyPlayerInfo = row; l.PlayerName = Label("Name", row.transform); l.KickButton = Obj("Kick", row.transform);
			l.PH = Add<PlayerHere>(row, h => { h.Ping = Label("Ping", row.transform); h.KickText = Add<Text>(l.KickButton); h.kick = Words("KickWord", listPanel.transform, "Kick", "Выгнать", "踢出", false); h.PL = l; });
			// Rows is the holder under the list panel.
			l.ChildHandle = new GameObject("Rows", typeof(RectTransform)).transform;
			l.ChildHandle.SetParent(listPanel.transform, false);
		});

		// The inventory: its 3D items in front of InvCam, the craft area, and what Remove drops.
		GameObject items = Obj("Inventory", t0, 0, 50, 0, active: false);
		// The inventory sits 50 above the player, out of the world view, and has its own camera.
		inv.InvCam = Add<Camera>(Obj("InvCam", items.transform));
		Item Stack(string name, InvDo use, int count, int column, bool craft)
		{
			var objects = Enumerable.Range(0, count).Select(i =>
			{
				// Copies are laid out in a grid. The x position is column % 8 - 3.5, so columns 0
				// to 7 span -3.5 to 3.5. The y position is -1.8 for the craft area, 1.2 for the
				// first eight columns and -0.3 for the rest, plus 0.3 per copy. Ammo (column 11),
				// copy 1, lands at x -0.5 and y 0.
				GameObject o = Obj((craft ? "Craft" : "") + name + i, items.transform, column % 8 - 3.5f, (craft ? -1.8f : column < 8 ? 1.2f : -0.3f) + i * 0.3f, 5);
				Box(o, 0.5f, 0.25f, 0.5f);
				Add<Tag>(o, tg => { tg.myTag = name; tg.InCraft = craft; });
				return o;
			}).ToArray();
			// Only Eat items are marked as edible.
			return new Item { Name = name, myTag = name, Do = use, Objects = objects, CanEat = use == InvDo.Eat };
		}
		// 15 kinds, and a kind's index is its column.
		var kinds = new[] { ("Wood", InvDo.None, 4), ("Stone", InvDo.None, 3), ("Apple", InvDo.Eat, 3), ("Meat", InvDo.Eat, 3), ("Medkit", InvDo.Health, 2), ("Energy", InvDo.Force, 2),
			("Bandage", InvDo.Bandage, 2), ("Painkiller", InvDo.Painkiller, 2), ("Axe", InvDo.Weapon, 2), ("Gun", InvDo.Weapon, 1), ("Launcher", InvDo.Weapon, 1), ("Ammo", InvDo.None, 3), ("Grenade", InvDo.None, 3),
			("Lighter", InvDo.Weapon, 1), ("Flashlight", InvDo.Weapon, 1) };
		inv.Items = kinds.Select((k, i) => Stack(k.Item1, k.Item2, k.Item3, i, false)).ToArray();
		// The craft area has 2 Wood, 2 Stone and 1 Axe in columns 0 to 2.
		inv.CraftItems = new[] { Stack("Wood", InvDo.None, 2, 0, true), Stack("Stone", InvDo.None, 2, 1, true), Stack("Axe", InvDo.Weapon, 1, 2, true) };
		// The only recipe turns 1 Wood and 1 Stone into an Axe.
		inv.Recipes = new[] { new Recipe { Name = new[] { "Wood", "Stone" }, HowMuch = new[] { 1, 1 }, EndItem = "Axe" } };
		// Each loot prefab is matched to its inventory item by the prefab's name.
		inv.SpawnObjects = p.Loots.Select(l => new SpawnBase { Name = l.name, myTag = l.name, SpawnObject = l, mySprite = Sprite(l.name + "Icon") }).ToArray();
		inv.SpawnObjectPos = Obj("Drop", t0, 0, 1, 1.5f).transform;
		inv.AllItems = items; inv.PlayerAll = all; inv.ConvasInv = invCanvas; inv.ConvasGame = hud; inv.Menu = menu; inv.PlayerList = listPanel;
		inv.hp = hp; inv.mobile = mobile; inv.Weapon = weapons;
		GameObject nameLabel = Obj("NameLabel", t0, 0, 2.3f, 0);
		Add<TextMesh>(nameLabel);
		Add<ToCamera>(nameLabel);
		// The name label's NetworkView is the one that Program's client command sends SyncName to.
		inv.PlayerText = Add<NetworkView>(nameLabel);

		// Footsteps: the ground under the player picks the clips.
		Obj("Feet", t0);
		// Feet is the child created just above, found by name.
		Add<AudioSource>(Obj("FootAudio0", t0.Find("Feet")));
		Add<AudioSource>(Obj("FootAudio1", t0.Find("Feet")));
		inv.FootSteper = Add<AdvFootstepSystem>(g, f =>
		{
			// The grass and sand groups hold the same texture objects as the terrain's splat
			// layers in Game.
			f.InvTexture = Model("GroundIcon", hud.transform); f.DefaultTexture = Tex("Default");
			f.choiceType = ChoiceType.Predominant; f.defaultMoveClips = new[] { Clip("StepDefault", 0.3f) };
			f.mapStrideToTextureGroups = new[] { new StrideToSound { name = "Walk", strideLength = 1, maxStrideSpeed = 100, textureGroups = new[]
			{
				new TextureGroup { name = "Grass", textures = new[] { GrassTexture }, moveClips = new[] { Clip("StepGrass", 0.3f) }, jumpClips = new[] { Clip("JumpGrass", 0.3f) }, landingClips = new[] { Clip("LandGrass", 0.3f) } },
				new TextureGroup { name = "Sand", textures = new[] { SandTexture }, moveClips = new[] { Clip("StepSand", 0.3f) }, jumpClips = new[] { Clip("JumpSand", 0.3f) }, landingClips = new[] { Clip("LandSand", 0.3f) } },
			} } };
		});

		// Crafting book and building placement.
		GameObject book = Obj("CraftBookPanel", hud.transform, active: false);
		// The pages' needs match the blueprints, Bed {1, 1, 0, 0} and Storage {2, 1, 0, 0}; the
		// tabs split the pages at index 1.
		Add<CraftBook>(g, c =>
		{
			c.inv = inv; c.AllHere = book; c.MainImage = Add<Image>(Obj("PageImage", book.transform)); c.NullSprite = Sprite("Null");
			c.PageItems = Enumerable.Range(0, 4).Select(i => Slot("PageNeed" + i, book.transform)).ToArray();
			c.Pages = new[]
			{
				new PageType { P = "Bed", Image = Sprite("BedPage"), NeedItem = new[] { "Wood", "Stone", "", "" }, NeedHowmuch = new[] { 1, 1, 0, 0 } },
				new PageType { P = "Storage", Image = null, NeedItem = new[] { "Wood", "Stone", "", "" }, NeedHowmuch = new[] { 2, 1, 0, 0 } },
			};
			c.SuncButton = new[] { new Buttons { Name = "Sleep", text = Label("SleepTab", book.transform, "Sleep"), StartPage = 0, EndPage = 1 }, new Buttons { Name = "Store", text = Label("StoreTab", book.transform, "Store"), StartPage = 1, EndPage = 2 } };
		});
		Add<Building>(g, b =>
		{
			// CraftBook is added just before, so GetComponent finds it here.
			b.mobile = mobile; b.CBook = g.GetComponent<CraftBook>(); b.Mask = ~(1 << IgnoreRaycast);
			b.DownCast = Obj("DownCast", t0, 0, 3, 4).transform;
			// Each building gets a hidden preview built as a Position → Rotate → Detector chain,
			// with Red and Green markers and a spawn point.
			b.Buildings = new[] { ("Bed", p.Bed), ("Storage", p.Storage) }.Select(x =>
			{
				GameObject preview = Obj(x.Item1 + "Preview", t0, active: false);
				GameObject pos = Obj("Position", preview.transform), rot = Obj("Rotate", pos.transform);
				GameObject detector = Obj("Detector", rot.transform);
				// The detector sits on IgnoreRaycast, so that the player's own masked casts pass
				// through it.
				detector.layer = IgnoreRaycast;
				Box(detector, 2, 1.8f, 2, 1, true);
				// The kinematic rigidbody lets the trigger box report contacts with static
				// colliders.
				Add<Rigidbody>(detector, r => r.isKinematic = true);
				return new BuildType
				{
					Name = x.Item1, SpawnObject = x.Item2, AllHere = preview, PositionObject = pos.transform, RotateObject = rot.transform,
					Red = Obj("Red", rot.transform), Green = Obj("Green", rot.transform), SpawnPos = Obj("SpawnPos", rot.transform).transform, TryCollision = Add<CollisionTry>(detector)
				};
			}).ToArray();
		});

		// Weapons and tools in the hands, each with its third-person model on the body.
		GameObject Held(string name) => Obj(name, all.transform, active: false);
		var anims = new AnimPack { Idle = "Idle", Walk = "Walk", Run = "Run", CIdle = "CIdle", CWalk = "CWalk", PIdle = "PIdle", PWalk = "PWalk", Fire = new[] { "Fire1", "Fire2" } };
		// The state names must match the AnimPack names. Fire1 and Fire2 last 0.6 s, Reload 1 s,
		// AimFire 0.4 s, and the others 1 s.
		string[] clips = { "Idle", "Walk", "Run", "CIdle", "CWalk", "PIdle", "PWalk", "Fire1:0.6", "Fire2:0.6", "Reload:1", "AimIdle", "AimFire:0.4" };
		GameObject hands = Held("Hands");
		// Only the bare hands start active; every other held object starts hidden.
		hands.SetActive(true);
		GameObject axe = Held("Axe");
		Add<AxeControl>(axe, a =>
		{
			a.mobile = mobile; a.Animations = anims; Anim(axe, clips); a.cameraCast = cam.transform; a.HitGameObject = p.Hits; a.harvest = harvest;
			// Putting the axe on IgnoreRaycast keeps its own casts, which use the same mask, from
			// hitting it.
			axe.layer = IgnoreRaycast;
			Box(axe, 0.2f, 0.2f, 0.2f, 0, true);
			Add<Rigidbody>(axe, r => r.isKinematic = true);
			// The axe deals 50 damage; the three textures range from clean to bloody.
			a.FireDistance = 6; a.Force = 1; a.dmg = 50; a.renders = new Renderer[] { Model("Blade", axe.transform) }; a.Blood = new Texture[] { Tex("Clean"), Tex("Bloody1"), Tex("Bloody2") };
			a.Mask = ~(1 << IgnoreRaycast); a.RC = rc; a.CanWood = true; a.WeaponName = "Axe"; a.AS = Add<AudioSource>(axe);
			// One hit clip per tag, for five tags.
			a.Sounds = new[] { "Untagged", "MainTerrain", "Tree", "Enemy", "Player" }.Select(s => new SoundBase { Tag = s, Audio = new[] { Clip("Hit" + s, 0.2f) } }).ToArray();
		});
		MainWeapon Gun(string name, string ammo, GameObject bullet, bool needReload)
		{
			GameObject w = Held(name);
			return Add<MainWeapon>(w, m =>
			{
				// A gun that reloads holds 5 shots, one that does not holds 1.
				m.WeaponName = name; m.MyAmmoTag = ammo; m.AmmoMax = needReload ? 5 : 1; m.Inv = inv; m.mobile = mobile; m.Anim = Anim(w, clips); m.Anims = anims; m.RC = rc;
				m.bulletSpeed = 5000; m.FireMuzzle = Obj("Muzzle", w.transform); m.FireSoundPlay = Add<AudioSource>(w); m.FireClips = new[] { Clip("Shot", 0.3f) };
				m.ReloadClip = Clip("ReloadSound", 1); m.FirePos = Obj("FirePos", w.transform, 0, 0, 1).transform; m.Bullet = bullet; m.mainCam = cam.transform;
				m.FireWait = 0.5f; m.DMG = 25; m.needReload = needReload;
			});
		}
		Gun("Gun", "Ammo", p.Bullet, true);
		// The Gun fires Bullet and uses Ammo; the Launcher fires GrenadeShell, uses Grenade and
		// holds one shot with a visible Shell.
		MainWeapon launcher = Gun("Launcher", "Grenade", p.GrenadeShell, false);
		launcher.UsedSnarad = true;
		launcher.Snarad = Obj("Shell", launcher.transform);
		GameObject wood = Held("Wood");
		// Four hidden logs for carried wood.
		Add<Woodcontrol>(wood, w => { w.inv = inv; w.mobile = mobile; w.wood = Enumerable.Range(0, 4).Select(i => Obj("Log" + i, wood.transform, active: false)).ToArray(); });
		GameObject lighter = Held("Lighter");
		Add<Lighter>(lighter, l => { l.light = Obj("Flame", lighter.transform, active: false); Add<Light>(l.light); l.animHere = Anim(lighter, "Idle", "Reload:1"); l.anims = anims; l.mobile = mobile; });
		GameObject flashlight = Held("Flashlight");
		Add<Flashlight>(flashlight, f => { f.Light = Obj("Beam", flashlight.transform, active: false); Add<Light>(f.Light); f.mobile = mobile; });
		// Each name must match a child of PlayerAll, because Find looks it up by name. Each of the
		// seven entries also gets a hidden "Model" object on the body.
		var hand = new[] { ("Hands", HandType.TwoHand), ("Axe", HandType.RightHand), ("Gun", HandType.TwoHand), ("Launcher", HandType.TwoHand), ("Wood", HandType.TwoHand), ("Lighter", HandType.LeftHand), ("Flashlight", HandType.LeftHand) };
		weapons.weapons = hand.Select(h => new WeaponObject { Name = h.Item1, Hands = h.Item2, AllHere = all.transform.Find(h.Item1).gameObject, NetworkObject = Obj(h.Item1 + "Model", body.transform, active: false) }).ToArray();
		weapons.UpDownAnim = upDown; weapons.inv = inv; weapons.Mask = ~(1 << IgnoreRaycast);
		return g;
	}

	/// <summary>
	/// The same two texture objects are shared by the footsteps, the terrain splats and the step
	/// loops, so matching by reference works across them.
	/// </summary>
	static readonly Texture2D GrassTexture = Tex("Grass"), SandTexture = Tex("Sand");

	/// <summary>The persistent GameManager: networking, chat, menu, settings and the menu canvas.</summary>
	static GameObject GameManager()
	{
		GameObject g = Obj("GameManager", tag: "GameManager");
		Add<NetworkView>(g);
		Transform t = g.transform;
		GameObject canvas = Obj("MenuCanvas", t);
		string[] screens = { "MenuScreen", "OptionsScreen", "MultiplayerScreen", "LanguageScreen", "TryConnectScreen" };
		// Five screens, of which only the first, MenuScreen, starts active.
		GameObject[] screenObjects = screens.Select((s, i) => Obj(s, canvas.transform, active: i == 0)).ToArray();
		Label("Title", screenObjects[0].transform, "New game / Continue / Multiplayer / Options / Language");
		Label("Servers", screenObjects[2].transform, "Multiplayer: Name / Password / Server name / Port / Players / Host / Refresh / Join");
		Label("Hint", screenObjects[1].transform, "Sensitivity / Reset / Invert Y");
		Label("Languages", screenObjects[3].transform, "English / Russian / China");
		Label("Connecting", screenObjects[4].transform, "Connecting...");
		Transform words = Obj("Words", canvas.transform).transform;
		// The Word helper makes hidden translator word tables under Words.
		Translator Word(string name, string en, string ru, string zh) => Words(name, words, en, ru, zh, false);
		var chat = Add<ChatSystem>(g, c =>
		{
			GameObject box = Obj("Chat", t);
			c.ChatText = Label("ChatText", box.transform);
			c.ConnectedText = Words("ConnectedWord", box.transform, "connected", "подключился", "已连接", false);
			c.DisconnectedText = Words("DisconnectedWord", box.transform, "disconnected", "отключился", "已断开", false);
		});
		Add<NetworkManager>(g, n =>
		{
			// Level names the scene loaded for play.
			n.Level = "Game"; n.Menu = canvas; n.chatSys = chat; n.errorText = Label("ErrorText", canvas.transform);
			n.LoadObject = Obj("Loading", t, active: false);
			n.WrongName = Word("WrongName", "Choose a user name", "Выберите имя", "请选择用户名");
			n.WrongPass = Word("WrongPass", "Wrong password", "Неверный пароль", "密码错误");
			n.WrongPort = Word("WrongPort", "Port must be 1 to 65535", "Порт от 1 до 65535", "端口须为 1 到 65535");
			n.WrongMaxPlayers = Word("WrongMaxPlayers", "Set the number of players", "Укажите число игроков", "请设置玩家人数");
			n.WrongServerName = Word("WrongServerName", "Name the server", "Назовите сервер", "请为服务器命名");
			n.WrongServerVersion = Word("WrongServerVersion", "The server is older", "Сервер старее", "服务器版本较旧");
			n.WrongYouVersion = Word("WrongYouVersion", "The server is newer", "Сервер новее", "服务器版本较新");
			n.password = Word("PasswordWord", "[password]", "[пароль]", "[密码]");
			n.PlayersOnServer = Word("PlayersWord", "players", "игроков", "玩家");
			n.Version = Word("VersionWord", "v", "в", "版本");
			n.WrongMyServer = Word("WrongMyServer", "Give the server your own name", "Дайте серверу своё имя", "请给服务器起你自己的名字");
			n.VersionShow = Words("VersionShow", canvas.transform, "Version", "Версия", "版本");
			n.CantConnect = Word("CantConnect", "Can't connect", "Не удалось подключиться", "无法连接");
			n.ErrorTxt = Word("ErrorWord", "Error:", "Ошибка:", "错误：");
			var holder = new GameObject("ServerList", typeof(RectTransform));
			holder.transform.SetParent(screenObjects[2].transform, false);
			GameObject templates = Obj("Templates", canvas.transform, active: false);
			GameObject row = Obj("ServerRow", templates.transform);
			Label("RowText", row.transform);
			Button button = Add<Button>(row);
			Add<ServerButtonHandler>(row, s => { s.NM = n; s.password = n.password; s.PlayersOnServer = n.PlayersOnServer; });
			// These four private fields are set by reflection, so the names must match the fields
			// exactly.
			Set(n, "buttonPrefab", button);
			Set(n, "buttonListHolder", holder.transform);
			Set(n, "spawnZones", new[] { Obj("SpawnZone0", t, 0, 0, 0).transform, Obj("SpawnZone1", t, 3, 0, 0).transform });
			// The player prefab that NetworkManager holds is the same P.Player that Starter uses
			// in Game.
			Set(n, "playerObject", P.Player);
			n.MenuMain = Add<MenuMain>(g, m => m.Screens = screenObjects);
		});
		Add<SettingsManager>(g, s => s.sensitivity = 1);
		return g;
	}

	static void Loader()
	{
		// A bare GameManager without the menu canvas or settings, plus the _Loader object.
		GameObject g = Obj("GameManager", tag: "GameManager");
		Add<NetworkView>(g);
		Add<ChatSystem>(g);
		Add<NetworkManager>(g);
		Add<_Loader>(Obj("Loader"));
	}

	static void Logo()
	{
		// The logo image starts as transparent white; the timer is 2 and the factor 1.
		Add<LogoStart>(Obj("Logo"), l => { l.Image = Add<Image>(l.gameObject, i => i.color = new Color(1, 1, 1, 0)); l.WaitTimer = 2; l.Koefitsent = 1; });
	}

	static void Menu() => GameManager();

	static void Game()
	{
		// The origin is at (-200, 0, -200) and the size is 400 × 50 × 400, so the ground spans
		// -200 to 200 on x and z.
		GameObject terrain = Obj("Terrain", null, -200, 0, -200, "MainTerrain");
		var data = new TerrainData { name = "Ground", size = new Vector3(400, 50, 400) };
		data.splatPrototypes = new[] { new SplatPrototype { texture = GrassTexture }, new SplatPrototype { texture = SandTexture } };
		var map = new float[8, 8, 2];
		for (int y = 0; y < 8; y++)
			for (int x = 0; x < 8; x++) { map[y, x, 0] = x < 4 ? 1 : 0; map[y, x, 1] = x < 4 ? 0 : 1; }
		data.SetAlphamaps(0, 0, map);
		// Positions are normalized as (world + 200) / 400: the tree at (5, 10) becomes (0.5125, 0,
		// 0.525).
		data.treeInstances = new[] { (5f, 10f, 0), (-20f, 15f, 1), (40f, -30f, 0) }
			.Select(t => new TreeInstance { position = new Vector3((t.Item1 + 200) / 400, 0, (t.Item2 + 200) / 400), prototypeIndex = t.Item3 }).ToArray();
		Add<Terrain>(terrain, tr => tr.terrainData = data);
		Add<TerrainCollider>(terrain);
		Add<AllOP>(terrain);
		Add<SetGrass>(terrain, s => s.GrassA = Tex("GrassAlpha"));

		GameObject system = Obj("System", tag: "System");
		Add<NetworkView>(system);
		Add<SaveLoad>(system, s => s.Buildings = new[] { new PreBuild { Name = "Bed", SpawnObject = P.Bed }, new PreBuild { Name = "Storage", SpawnObject = P.Storage } });
		Add<LootSpawn>(system, l =>
		{
			// Apples and Ammo each spawn every 5 s, at most 2 each, with type 0 and type 1; Types
			// caps Food at 2 and Ammo at 1.
			l.Loots = new[] { new Loot { Name = "Apples", SpawnObject = P.Apple, SpawnDelay = 5, MaxSpawned = 2, Type = 0 }, new Loot { Name = "Ammo", SpawnObject = P.Ammo, SpawnDelay = 5, MaxSpawned = 2, Type = 1 } };
			l.SpawnPoints = new[] { (150f, 150f), (-150f, 150f), (150f, -150f) }.Select(s => new SpawnPoint { spawnPoint = Obj("LootPoint", system.transform, s.Item1, 0.25f, s.Item2).transform }).ToArray();
			l.Types = new[] { new MaxType { Name = "Food", Type = 0, MaxCount = 2 }, new MaxType { Name = "Ammo", Type = 1, MaxCount = 1 } };
		});
		Add<MultyControl>(system);
		Add<AllGetItem>(system);

		GameObject loadCam = Obj("LoadingCamera", null, 0, 20, 0, "LoadingCamera");
		Add<Camera>(loadCam);
		Add<Starter>(Obj("Starter"), s =>
		{
			s.Player = P.Player; s.PreObject = P.PreSpawn; s.LoadCam = loadCam;
			// Two spawn points, at the origin and 3 units along x.
			s.Points = new[] { Obj("SpawnPoint0", s.transform, 0, 0, 0).transform, Obj("SpawnPoint1", s.transform, 3, 0, 0).transform };
		});

		GameObject mobs = Obj("MobSpawner");
		Add<NetworkView>(mobs);
		// A single zombie group with two points at (40, 0, 40) and (-40, 0, -40), at most 3 mobs
		// and 2 near.
		Add<MSpawn>(mobs, m => m.Mobs = new[] { new Mobe { Name = "Zombies", Mob = new[] { P.Zombie }, SpawnPoints = new[] { Obj("MobPoint0", mobs.transform, 40, 0, 40).transform, Obj("MobPoint1", mobs.transform, -40, 0, -40).transform }, MaxMob = 3, MaxNear = 2 } });
		Add<ZombieSound>(mobs, z => { z.PlayHere = Add<AudioSource>(mobs); z.PlayThe = Clip("Groan", 4); });

		// The copies are renamed to the plain item names, which Find and the printed output then
		// use.
		Object.Instantiate(P.Wood, new Vector3(0, 0.25f, 6), Quaternion.identity).name = "Wood";
		Object.Instantiate(P.Stone, new Vector3(1, 0.25f, 6), Quaternion.identity).name = "Stone";
		// Behind the spawn, all within reach of (1.5, 0, -6), nearest first: the weapons, lights and
		// remedies and food, then the wood and stone for the axe, a bed and a storage.
		string[] near = { "Gun", "Ammo", "Ammo", "Ammo", "Launcher", "Grenade", "Grenade", "Lighter", "Flashlight", "Medkit", "Energy", "Bandage", "Painkiller", "Apple", "Stone", "Wood", "Wood", "Stone", "Wood" };
		for (int i = 0; i < near.Length; i++)
			Object.Instantiate(P.Loots.First(l => l.name == near[i]), new Vector3(0.2f + i % 5 * 0.65f, 0.25f, -6.025f - i / 5 * 0.65f), Quaternion.identity).name = near[i];
		GameObject trap = Obj("Trap", null, 10, 0, -10);
		Box(trap, 2, 1, 2, 0.5f, true);
		// A 2 × 1 × 2 trigger that deals 5 damage, with a 0.5 s Attack clip.
		Add<Trap>(trap, t => { t.animHere = Anim(trap, "Idle", "Attack:0.5"); t.DMG = 5; t.Idle = "Idle"; t.Attack = "Attack"; });
		GameObject bed = Object.Instantiate(P.Bed, new Vector3(-10, 0, 5), Quaternion.identity) as GameObject;
		bed.name = "Bed";
		// ToArray copies ItemNeed, so the scene's bed starts with every part delivered ({1, 1, 0,
		// 0}) while the storage starts empty.
		bed.GetComponent<BluePrint>().howMuch = bed.GetComponent<BluePrint>().ItemNeed.ToArray();
		var storage = Object.Instantiate(P.Storage, new Vector3(-10, 0, -5), Quaternion.identity) as GameObject;
		storage.name = "Storage";
		// Only buildings the player places are saved; these belong to the scene.
		bed.tag = storage.tag = "Untagged";

		GameObject water = Obj("Pond", null, 30, 0, 30, "water");
		// A 10 × 2 × 10 trigger tagged "water".
		Box(water, 10, 2, 10, 1, true);
		GameObject torch = Obj("Torch", null, 5, 0, -5);
		Add<Torchelight>(torch, t => { t.TorchLight = Obj("TorchFlame", torch.transform, 0, 1, 0); Add<Light>(t.TorchLight); });
		Add<TorchSlider>(torch, s => { s.TorcheObj = torch; s.SkinSlider = new GUISkin(); });
		GameObject steps = Obj("StepSound");
		Add<SoundByStep>(steps, s =>
		{
			// The looping source plays a default clip, or the grass or sand loop for the shared
			// textures.
			s.PlayHere = Add<AudioSource>(steps, a => a.loop = true); s.DefaultClip = Clip("LoopDefault", 2);
			s.SoundStep = new[] { new SoundStep { Name = "Grass", Textures = new[] { GrassTexture }, Audio = Clip("LoopGrass", 2) }, new SoundStep { Name = "Sand", Textures = new[] { SandTexture }, Audio = Clip("LoopSand", 2) } };
		});
		Add<UniEffects>(Obj("Rain"));
		Translator hint = Words("WelcomeHint", null, "Welcome: wood, stone, weapons and lights lie behind you", "Добро пожаловать: дерево, камень, оружие и фонари лежат позади вас", "欢迎：木头、石头、武器和灯就在你身后");
		// The visible text starts in English, slot 0.
		hint.GetComponent<Text>().text = hint.Text[0];
		// The hint carries a Wait with a timer of 5.
		Add<Wait>(hint.gameObject, w => w.Timer = 5);
		Add<ToZero>(Obj("Origin", null, 7, 7, 7));
		Add<ItemPoser>(Obj("ItemPoser"));
		Add<SunShafts>(Obj("Sun", null, 0, 100, 0));
		GameObject shot = Obj("ScreenshotCamera", null, 0, 10, -10);
		Add<Camera>(shot);
		// A camera at (0, 10, -10) with a save-to-PNG script named "Shot".
		Add<SaveTOPNG>(shot, s => s.Name = "Shot");
	}
}
