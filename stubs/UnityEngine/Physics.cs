// Stand-in for the Unity engine (UnityEngine): colliders, triggers, character controller, rigidbodies, rays.
// A plain physics over axis-aligned bounding boxes: no rotation of contacts, no slopes, no collision response
// beyond stopping a body or a character controller at the face of a solid collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal override bool IsEnabled { get { return enabled; } }

		// Unity: an empty box while the collider is disabled or its object inactive.
		public Bounds bounds { get { return Live ? WorldBounds() : new Bounds(); } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		internal bool Live { get { return !destroyed && enabled && (object)owner != null && owner.activeInHierarchy; } }

		// The Rigidbody on this object or the nearest parent that has one (Unity's attachedRigidbody).
		internal Rigidbody Body
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if ((object)r != null) return r;
				}
				return null;
			}
		}

		// Whether the collider moves as part of a body: a Rigidbody or a CharacterController on it or a parent.
		internal bool HasBody
		{
			get
			{
				if (this is CharacterController || (object)Body != null) return true;
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					CharacterController cc = t.gameObject.GetComponent<CharacterController>();
					if ((object)cc != null && cc.enabled) return true;
				}
				return false;
			}
		}

		// The world box of a local box (centre, size) through the transform: rotation and scale included.
		internal Bounds BoxThroughTransform(Vector3 localCenter, Vector3 localSize)
		{
			Transform t = transform;
			Vector3 e = localSize * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(localCenter), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(t.TransformPoint(localCenter + corner));
			}
			return b;
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds() { return BoxThroughTransform(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = Abs(transform.lossyScale);
			float r = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}
	}

	// Upright (Y) capsules only.
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = Abs(transform.lossyScale);
			float r = radius * Mathf.Max(s.x, s.z);
			float h = Mathf.Max(height * s.y * 0.5f, r);
			return new Bounds(transform.TransformPoint(center), new Vector3(r, h, r) * 2f);
		}
	}

	public class ControllerColliderHit
	{
		internal ControllerColliderHit() { }

		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	// An upright capsule that moves only through Move, sliding along the faces of solid colliders.
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		[System.NonSerialized] CollisionFlags flags;

		public CollisionFlags collisionFlags { get { return flags; } }
		public bool isGrounded { get { return (flags & CollisionFlags.Below) != 0; } }

		internal override Bounds WorldBounds()
		{
			Vector3 s = Abs(transform.lossyScale);
			float r = radius * Mathf.Max(s.x, s.z);
			float h = Mathf.Max(height * s.y * 0.5f, r);
			return new Bounds(transform.TransformPoint(center), new Vector3(r, h, r) * 2f);
		}

		// Moves by motion, one axis at a time (y, x, z), each stopped at the first solid collider in the way;
		// then sends OnControllerColliderHit to this object for each collider hit.
		public CollisionFlags Move(Vector3 motion)
		{
			if (!Live)
			{
				Debug.LogError("CharacterController.Move called on inactive controller");
				return CollisionFlags.None;
			}
			List<Collider> solids = Physics.Solids(this);
			Bounds box = WorldBounds();
			List<Physics.Contact> hits = new List<Physics.Contact>();
			int blocked;
			transform.position += Physics.Sweep(solids, ref box, motion, hits, out blocked);
			CollisionFlags result = CollisionFlags.None;
			if ((blocked & 5) != 0) result |= CollisionFlags.Sides;
			if ((blocked & 2) != 0) result |= motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
			flags = result;

			foreach (Physics.Contact c in hits)
			{
				if (destroyed || !owner.activeInHierarchy) break;
				ControllerColliderHit hit = new ControllerColliderHit();
				hit.collider = c.collider;
				hit.normal = c.normal;
				hit.point = c.collider.WorldBounds().ClosestPoint(box.center);
				Engine.SendToEnabled(owner, "OnControllerColliderHit", hit);
			}
			return result;
		}
	}

	public class Rigidbody : Component
	{
		[System.NonSerialized] public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;

		public void WakeUp() { }

		// The solid colliders that move with this body (on it or its children, not under another body).
		internal List<Collider> OwnSolids()
		{
			List<Collider> mine = new List<Collider>();
			foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
				if (c.Live && !c.isTrigger && (object)c.Body == (object)this) mine.Add(c);
			return mine;
		}

		// One fixed step: gravity, then the move by velocity, each axis stopped (and its speed zeroed) by a solid.
		internal void Step(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			Vector3 motion = velocity * dt;
			List<Collider> mine = OwnSolids();
			if (mine.Count == 0)
			{
				transform.position += motion;
				return;
			}
			Bounds box = mine[0].WorldBounds();
			for (int i = 1; i < mine.Count; i++) box.Encapsulate(mine[i].WorldBounds());
			List<Collider> solids = Physics.Solids(mine.ToArray());
			int blocked;
			transform.position += Physics.Sweep(solids, ref box, motion, new List<Physics.Contact>(), out blocked);
			for (int axis = 0; axis < 3; axis++) if ((blocked & 1 << axis) != 0) velocity[axis] = 0f;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; internal set; }
	}

	public static class Physics
	{
		const int AllLayers = -1;
		const int DefaultRaycastLayers = ~(1 << 2);
		const float Skin = 0.0001f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		internal struct Contact
		{
			public Collider collider;
			public Vector3 normal;
		}

		class TriggerPair
		{
			public Collider a, b;
			public int step;
		}

		static readonly Dictionary<long, Collider[]> ignored = new Dictionary<long, Collider[]>();
		static readonly Dictionary<long, TriggerPair> touching = new Dictionary<long, TriggerPair>();
		static int stepCount;

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (y & 0xffffffffL) : (y << 32) | (x & 0xffffffffL);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (!collider1 || !collider2) throw new System.NullReferenceException();
			if (!collider1.Live || !collider2.Live)
			{
				Debug.LogError("Ignore collision failed. Both colliders need to be activated when calling this IgnoreCollision");
				return;
			}
			if (ignore) ignored[Key(collider1, collider2)] = new Collider[] { collider1, collider2 };
			else ignored.Remove(Key(collider1, collider2));
		}

		// Unity forgets an ignored pair once either collider is disabled or deactivated.
		static bool Ignored(Collider a, Collider b)
		{
			Collider[] pair;
			if (!ignored.TryGetValue(Key(a, b), out pair)) return false;
			if (pair[0].Live && pair[1].Live) return true;
			ignored.Remove(Key(a, b));
			return false;
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					if ((object)col != null && !col.destroyed && col.enabled) all.Add(col);
				}
			}
			return all;
		}

		// The solid colliders that can stop the given movers: enabled, not triggers, not the movers themselves
		// (nor, for a character controller, the colliders of its own object and children), not ignored.
		internal static List<Collider> Solids(params Collider[] movers)
		{
			List<Collider> solids = new List<Collider>();
			foreach (Collider c in LiveColliders())
			{
				if (c.isTrigger) continue;
				bool skip = false;
				foreach (Collider m in movers)
				{
					if ((object)c == (object)m || Ignored(c, m) || (m is CharacterController && c.transform.IsChildOf(m.transform)))
					{
						skip = true;
						break;
					}
				}
				if (!skip) solids.Add(c);
			}
			return solids;
		}

		// Moves a box by motion one axis at a time (y, x, z), each stopped at the first solid in the way.
		// Returns the distance moved; blocked gets a bit (1 << axis) for each axis that was stopped.
		internal static Vector3 Sweep(List<Collider> solids, ref Bounds box, Vector3 motion, List<Contact> hits, out int blocked)
		{
			Vector3 moved = Vector3.zero;
			blocked = 0;
			foreach (int axis in new[] { 1, 0, 2 })
			{
				float delta = motion[axis];
				if (delta == 0f) continue;
				int before = hits.Count;
				moved[axis] = SweepAxis(solids, ref box, axis, delta, hits);
				if (hits.Count > before) blocked |= 1 << axis;
			}
			return moved;
		}

		// Moves box along one axis by up to delta; a solid that overlaps the box across the other two axes and
		// lies ahead stops it at its face (solids the box already sinks into are passed through). The
		// colliders met at the stopping distance are added to hits. Returns the distance moved.
		internal static float SweepAxis(List<Collider> solids, ref Bounds box, int axis, float delta, List<Contact> hits)
		{
			float allowed = Mathf.Abs(delta);
			float sign = delta > 0f ? 1f : -1f;
			List<Contact> found = new List<Contact>();
			List<float> gaps = new List<float>();
			foreach (Collider c in solids)
			{
				Bounds o = c.WorldBounds();
				if (!OverlapOthers(box, o, axis)) continue;
				float gap = delta > 0f ? o.min[axis] - box.max[axis] : box.min[axis] - o.max[axis];
				if (gap < -Skin || gap > allowed) continue;
				gap = Mathf.Max(gap, 0f);
				Vector3 normal = Vector3.zero;
				normal[axis] = -sign;
				Contact contact;
				contact.collider = c;
				contact.normal = normal;
				found.Add(contact);
				gaps.Add(gap);
				allowed = Mathf.Min(allowed, gap);
			}
			for (int i = 0; i < found.Count; i++) if (gaps[i] <= allowed + Skin) hits.Add(found[i]);
			float moved = allowed * sign;
			Vector3 centre = box.center;
			centre[axis] += moved;
			box.center = centre;
			return moved;
		}

		static bool OverlapOthers(Bounds a, Bounds b, int axis)
		{
			for (int i = 0; i < 3; i++)
			{
				if (i == axis) continue;
				if (a.min[i] >= b.max[i] - Skin || b.min[i] >= a.max[i] - Skin) return false;
			}
			return true;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return OverlapOthers(a, b, -1);
		}

		// ---- the fixed step ----

		// Called by the engine loop after each fixed step's FixedUpdate: bodies move, trigger messages go out, and
		// ignored pairs whose collider was disabled or deactivated are forgotten.
		internal static void EngineFixedStep()
		{
			stepCount++;
			float dt = Time.fixedDeltaTime;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					Rigidbody body = c as Rigidbody;
					if ((object)body != null && !body.destroyed) Engine.Guard(delegate { body.Step(dt); });
				}
			}
			UpdateTriggers();
			List<long> lost = new List<long>();
			foreach (KeyValuePair<long, Collider[]> p in ignored) if (!p.Value[0].Live || !p.Value[1].Live) lost.Add(p.Key);
			foreach (long key in lost) ignored.Remove(key);
		}

		// Enter on the first step a trigger and a collider on a body overlap, Stay on the next ones, Exit when
		// they part. A pair whose collider is disabled, deactivated or destroyed is dropped without a message,
		// as Unity 4 does.
		static void UpdateTriggers()
		{
			List<Collider> all = LiveColliders();
			int count = all.Count;
			Bounds[] boxes = new Bounds[count];
			bool[] bodied = new bool[count];
			Rigidbody[] bodies = new Rigidbody[count];
			for (int i = 0; i < count; i++)
			{
				boxes[i] = all[i].WorldBounds();
				bodied[i] = all[i].HasBody;
				bodies[i] = all[i].Body;
			}
			List<TriggerPair> entered = new List<TriggerPair>();
			List<TriggerPair> stayed = new List<TriggerPair>();
			for (int i = 0; i < count; i++)
			{
				for (int j = i + 1; j < count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (!bodied[i] && !bodied[j]) continue;
					if ((object)bodies[i] != null && (object)bodies[i] == (object)bodies[j]) continue;
					if (!Overlap(boxes[i], boxes[j]) || Ignored(a, b)) continue;
					long key = Key(a, b);
					TriggerPair pair;
					if (touching.TryGetValue(key, out pair))
					{
						pair.step = stepCount;
						stayed.Add(pair);
					}
					else
					{
						pair = new TriggerPair { a = a, b = b, step = stepCount };
						touching[key] = pair;
						entered.Add(pair);
					}
				}
			}
			List<TriggerPair> exited = new List<TriggerPair>();
			List<long> gone = new List<long>();
			foreach (KeyValuePair<long, TriggerPair> p in touching)
			{
				if (p.Value.step == stepCount) continue;
				gone.Add(p.Key);
				if (p.Value.a.Live && p.Value.b.Live) exited.Add(p.Value);
			}
			foreach (long key in gone) touching.Remove(key);

			foreach (TriggerPair p in entered) Notify(p, "OnTriggerEnter");
			foreach (TriggerPair p in stayed) Notify(p, "OnTriggerStay");
			foreach (TriggerPair p in exited) Notify(p, "OnTriggerExit");
		}

		static void Notify(TriggerPair p, string message)
		{
			if (message != "OnTriggerExit" && (!p.a.Live || !p.b.Live)) return;
			SendTo(p.a, message, p.b);
			SendTo(p.b, message, p.a);
		}

		// To the collider's object, and to its Rigidbody's object when that is another one.
		static void SendTo(Collider target, string message, Collider other)
		{
			if (target.destroyed || (object)target.owner == null) return;
			Engine.SendToActive(target.gameObject, message, other);
			Rigidbody body = target.Body;
			if ((object)body != null && !body.destroyed && (object)body.gameObject != (object)target.gameObject)
				Engine.SendToActive(body.gameObject, message, other);
		}

		// ---- queries ----

		static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

		// Slab test of a ray (unit direction) against a box: the entry distance and the face normal there.
		// A ray starting inside the box gives enter < 0.
		static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float enter, out Vector3 normal)
		{
			enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 lo = b.min, hi = b.max;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(dir[i]) < 1e-8f)
				{
					if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter)
				{
					enter = t1;
					normal = Vector3.zero;
					normal[i] = dir[i] > 0f ? -1f : 1f;
				}
				exit = Mathf.Min(exit, t2);
				if (enter > exit) return false;
			}
			return exit >= 0f;
		}

		// Unity 4: rays hit triggers too; colliders the ray starts inside are not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, 0f, direction, out hitInfo, distance, layerMask);
		}

		// A sphere swept along the ray, against the boxes grown by the radius; colliders the sphere starts in
		// are not hit, as in Unity.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, radius, direction, out hitInfo, distance, layerMask);
		}

		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude == 0f) return false;
			Vector3 dir = direction.normalized;
			float best = distance;
			bool any = false;
			foreach (Collider c in LiveColliders())
			{
				if (!InMask(c, layerMask)) continue;
				Bounds b = c.WorldBounds();
				Bounds grown = b;
				grown.Expand(radius * 2f);
				float enter;
				Vector3 normal;
				if (!RayBox(origin, dir, grown, out enter, out normal) || enter < 0f || enter > best) continue;
				if (any && enter == best) continue;
				best = enter;
				any = true;
				hitInfo.collider = c;
			}
			return any;
		}

		// Unity 4 tests the bounding boxes here, triggers included.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in LiveColliders())
				if (InMask(c, layerMask) && c.WorldBounds().SqrDistance(position) <= radius * radius) found.Add(c);
			return found.ToArray();
		}
	}

	// The 2D queries see the same colliders, flattened onto the XY plane.
	public static class Physics2D
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		// Nearest hit within distance; a ray starting inside a collider hits it at its origin, as Unity's 2D
		// physics does. No hit leaves point at (0, 0).
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D hit = new RaycastHit2D();
			if (direction.sqrMagnitude == 0f) return hit;
			Vector2 dir = direction.normalized;
			float best = float.PositiveInfinity;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component comp in go.components)
				{
					Collider c = comp as Collider;
					if ((object)c == null || c.destroyed || !c.enabled) continue;
					Bounds b = c.WorldBounds();
					Vector3 from = new Vector3(origin.x, origin.y, b.center.z);
					float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
					bool miss = false;
					for (int i = 0; i < 2 && !miss; i++)
					{
						float o = from[i], d = dir[i];
						if (Mathf.Abs(d) < 1e-8f)
						{
							miss = o < b.min[i] || o > b.max[i];
							continue;
						}
						float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
						lo = Mathf.Max(lo, Mathf.Min(t1, t2));
						hi = Mathf.Min(hi, Mathf.Max(t1, t2));
						miss = lo > hi;
					}
					if (miss || hi < 0f) continue;
					float enter = Mathf.Max(lo, 0f);
					if (enter > distance || enter >= best) continue;
					best = enter;
					hit.point = origin + dir * enter;
				}
			}
			return hit;
		}
	}
}
