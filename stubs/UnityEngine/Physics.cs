// Stand-in for the engine: colliders as boxes, raycasts, triggers, simple falling bodies,
// the flat terrain with its tree trunks, and straight-line navigation. No real physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		/// <summary>
		/// Always the hit collider's own transform in this stub, while Unity gives the transform of
		/// the attached rigidbody when there is one.
		/// </summary>
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.attachedRigidbody;
	}

	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool isTrigger;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
		/// <summary>The world box around the collider's local box.</summary>
		public virtual Bounds bounds
		{
			get
			{
				Bounds b = LocalBox;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					Vector3 p = transform.TransformPoint(corner);
					min = Vector3.Min(min, p); max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) / 2, max - min);
			}
		}
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t; t = t.parent) if (t.GetComponent<Rigidbody>() is Rigidbody r && r) return r;
				return null;
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		internal bool Live => enabled && gameObject.activeInHierarchy && !destroyed;

		/// <summary>Hits the world box from outside it, as the engine ignores rays that start inside a collider.</summary>
		internal virtual bool Cast(Ray ray, float maxDistance, out RaycastHit hit) => Physics.CastBox(this, bounds, ray, maxDistance, out hit);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox => new Bounds(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2);
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float height = 2, radius = 0.5f;
		internal override Bounds LocalBox => new Bounds(center, new Vector3(radius * 2, height, radius * 2));
		/// <summary>Ground or another collider within a short distance below.</summary>
		public bool isGrounded
		{
			get
			{
				Bounds b = bounds;
				// Worked out afresh on each read from the boxes just below, unlike Unity, where
				// the flag reports whether the last Move call touched ground beneath.
				return Physics.SurfaceBelow(this, b, b.min.y + 0.05f) is float top && b.min.y - top <= 0.1f;
			}
		}
	}

	public class TerrainCollider : Collider
	{
		Terrain Terrain => GetComponent<Terrain>();
		public override Bounds bounds
		{
			get
			{
				Vector3 size = Terrain?.terrainData?.size ?? Vector3.zero, p = transform.position;
				return new Bounds(p + new Vector3(size.x / 2, -0.5f, size.z / 2), new Vector3(size.x, 1, size.z));
			}
		}
		/// <summary>The flat ground at the terrain's height, and each tree instance as a trunk 1 wide and 8 high.</summary>
		internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Terrain terrain = Terrain;
			if (!terrain || terrain.terrainData == null) return false;
			Vector3 p = transform.position, size = terrain.terrainData.size;
			bool found = false;
			if (ray.direction.y != 0)
			{
				float t = (p.y - ray.origin.y) / ray.direction.y;
				Vector3 at = ray.origin + ray.direction * t;
				if (t >= 0 && t <= maxDistance && at.x >= p.x && at.x <= p.x + size.x && at.z >= p.z && at.z <= p.z + size.z)
				{
					hit = new RaycastHit { point = at, normal = Vector3.up, distance = t, collider = this };
					found = true;
				}
			}
			foreach (TreeInstance tree in terrain.terrainData.treeInstances)
			{
				Vector3 w = Vector3.Scale(tree.position, size) + p;
				if (Physics.CastBox(this, new Bounds(w + new Vector3(0, 4, 0), new Vector3(1, 8, 1)), ray, found ? hit.distance : maxDistance, out RaycastHit h))
				{ hit = h; found = true; }
			}
			return found;
		}
	}

	public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1;
		public Vector3 velocity;
		readonly HashSet<Collider> touching = new HashSet<Collider>();

		public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime / mass;
		/// <summary>
		/// The mode is ignored, so Impulse, VelocityChange and Acceleration act like Force here;
		/// Unity handles each mode differently, for example Impulse adds force divided by mass with
		/// no time step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) => AddForce(force);
		/// <summary>
		/// The position is ignored: the force only changes velocity, whereas Unity also adds torque
		/// when the position is off the centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);

		internal IEnumerable<Collider> Own => GetComponentsInChildren<Collider>().Where(c => c.Live && !c.isTrigger && c.attachedRigidbody == this);

		/// <summary>Moves by velocity and gravity, and comes to rest on the first collider or ground below, or on top of one its box overlaps.</summary>
		internal void Simulate(List<(Collider, Bounds)> boxes)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
			Vector3 move = velocity * dt;
			Collider[] own = Own.ToArray();
			if (own.Length > 0 && move.y < 0)
			{
				Bounds b = own.Select(c => c.bounds).Aggregate((a, c) => new Bounds((Vector3.Min(a.min, c.min) + Vector3.Max(a.max, c.max)) / 2, Vector3.Max(a.max, c.max) - Vector3.Min(a.min, c.min)));
				if (Physics.SurfaceBelow(this, b, b.max.y, boxes, out Collider ground) is float top && b.min.y + move.y <= top)
				{
					move = new Vector3(move.x, top - b.min.y, move.z);
					velocity = Vector3.zero;
					if (touching.Add(ground))
					{
						Engine.Send(gameObject, "OnCollisionEnter", true, new Collision { collider = ground });
						Engine.Send(ground.gameObject, "OnCollisionEnter", true, new Collision { collider = own[0] });
					}
				}
				else touching.Clear();
			}
			transform.position += move;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

		internal static IEnumerable<Collider> All() => Object.FindObjectsOfType<Collider>().Where(c => c.Live);
		/// <summary>Each live collider with its world box, measured once.</summary>
		static List<(Collider, Bounds)> Boxes() => All().Select(c => (c, c.bounds)).ToList();

		internal static bool CastBox(Collider c, Bounds b, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			if (b.Contains(ray.origin)) return false;
			float tmin = 0, tmax = maxDistance;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			Vector3 normal = Vector3.zero;
			if (axis >= 0) normal[axis] = ray.direction[axis] > 0 ? -1 : 1;
			hit = new RaycastHit { point = ray.origin + ray.direction * tmin, normal = normal, distance = tmin, collider = c };
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			bool found = false;
			if (ray.direction.sqrMagnitude == 0) return false;
			foreach (Collider c in All())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Cast(ray, found ? hitInfo.distance : maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

		/// <summary>
		/// Measures to each collider's world box, so spheres and capsules count as boxes; Unity
		/// measures to the collider's real shape.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius) =>
			All().Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();

		/// <summary>The top of the highest solid collider or ground under the box that lies no higher than the given height.</summary>
		internal static float? SurfaceBelow(Component self, Bounds box, float below) => SurfaceBelow(self, box, below, Boxes(), out _);
		internal static float? SurfaceBelow(Component self, Bounds box, float below, List<(Collider, Bounds)> boxes, out Collider surface)
		{
			float? best = null;
			surface = null;
			foreach (var (c, b) in boxes)
			{
				if (c.isTrigger || c.transform.root == self.transform.root) continue;
				if (b.max.y > below || b.min.x >= box.max.x || b.max.x <= box.min.x || b.min.z >= box.max.z || b.max.z <= box.min.z) continue;
				if (best == null || b.max.y > best) { best = b.max.y; surface = c; }
			}
			return best;
		}

		/// <summary>One fixed step: bodies move, then trigger messages go to both objects of each pair, exits first.</summary>
		internal static void Step()
		{
			List<(Collider, Bounds)> boxes = Boxes();
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) if (!r.destroyed) r.Simulate(boxes);
			boxes = Boxes();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var (trigger, area) in boxes.Where(c => c.Item1.isTrigger))
				foreach (var (other, box) in boxes)
				{
					if (other == trigger || !area.Intersects(box) || other.transform.root == trigger.transform.root && other.attachedRigidbody == trigger.attachedRigidbody) continue;
					bool moving = trigger.attachedRigidbody || other.attachedRigidbody || trigger is CharacterController || other is CharacterController;
					if (moving && !now.Contains((other, trigger))) now.Add((trigger, other));
				}
			foreach (var pair in overlapping.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live)) Notify(pair, "OnTriggerExit");
			foreach (var pair in now) Notify(pair, overlapping.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			overlapping = now;
		}

		static void Notify((Collider A, Collider B) pair, string message)
		{
			if (pair.A.gameObject.activeInHierarchy) Engine.Send(pair.A.gameObject, message, true, pair.B);
			if (pair.B.gameObject.activeInHierarchy) Engine.Send(pair.B.gameObject, message, true, pair.A);
		}

		internal static void Reset() => overlapping.Clear();
	}

	public struct TreeInstance
	{
		public Vector3 position;
		public int prototypeIndex;
	}

	public class SplatPrototype
	{
		public Texture2D texture;
	}

	public class TerrainData : Object
	{
		TreeInstance[] trees = new TreeInstance[0];
		float[,,] alphamaps = new float[1, 1, 1];
		public Vector3 size = new Vector3(1000, 600, 1000);
		public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
		public TreeInstance[] treeInstances { get => (TreeInstance[])trees.Clone(); set => trees = (TreeInstance[])value.Clone(); }
		public int alphamapWidth => alphamaps.GetLength(1);
		public int alphamapHeight => alphamaps.GetLength(0);
		public int alphamapLayers => alphamaps.GetLength(2);
		/// <summary>The layer weights of the cells from (x, y), indexed [y, x, layer].</summary>
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			var result = new float[height, width, alphamapLayers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < alphamapLayers; l++)
						result[j, i, l] = alphamaps[Mathf.Clamp(y + j, 0, alphamapHeight - 1), Mathf.Clamp(x + i, 0, alphamapWidth - 1), l];
			return result;
		}
		/// <summary>Writes a block of weights at (x, y); a map at (0, 0) larger than the current one replaces it.</summary>
		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			if (x == 0 && y == 0 && (map.GetLength(0) >= alphamapHeight && map.GetLength(1) >= alphamapWidth || map.GetLength(2) != alphamapLayers))
			{ alphamaps = (float[,,])map.Clone(); return; }
			for (int j = 0; j < map.GetLength(0); j++)
				for (int i = 0; i < map.GetLength(1); i++)
					for (int l = 0; l < alphamapLayers; l++)
						alphamaps[y + j, x + i, l] = map[j, i, l];
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public float treeDistance, basemapDistance, detailObjectDensity, detailObjectDistance, heightmapPixelError;
		/// <summary>The ground is flat at the terrain's own height.</summary>
		public float SampleHeight(Vector3 worldPosition) => 0;
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		Vector3? target;
		bool stopped;
		public Vector3 destination { get => target ?? transform.position; set => target = value; }
		/// <summary>
		/// Always returns true and sets the target as given, whereas Unity returns false when the
		/// destination cannot be reached on the mesh.
		/// </summary>
		public bool SetDestination(Vector3 value) { target = value; return true; }
		public void Resume() => stopped = false;
		public void Stop() => stopped = true;
		/// <summary>Moves straight toward the destination at speed.</summary>
		internal override void EngineTick()
		{
			if (enabled && !stopped && target is Vector3 to)
				transform.position = Vector3.MoveTowards(transform.position, to, speed * Time.deltaTime);
		}
	}

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	public static class NavMesh
	{
		/// <summary>The straight path between the two points.</summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			// The areaMask is ignored and the path is always found, unlike Unity, which routes
			// around the mesh and returns false when no path exists.
			path.corners = new[] { sourcePosition, targetPosition };
			return true;
		}
	}
}
