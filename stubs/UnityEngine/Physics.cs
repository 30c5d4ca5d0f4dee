// Stand-in for the Unity engine's physics: colliders as boxes, spheres and capsules for raycasts
// and trigger messages, and rigidbodies that move by their velocity and gravity. Not the engine
// itself: there is no solver, no contact response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Live { get { return enabled && !destroyed && !gameObject.isAsset && gameObject.activeInHierarchy; } }
		internal Rigidbody attached { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

		// The collider's box in world space, as its axis-aligned bounds.
		public Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = LocalCenter + Vector3.Scale(LocalSize * 0.5f,
						new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					Vector3 w = m.MultiplyPoint3x4(corner);
					min = Vector3.Min(min, w);
					max = Vector3.Max(max, w);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		// Distance along the ray to the collider's box, in its local space, or -1.
		internal float Hit(Ray ray)
		{
			Matrix4x4 inv = transform.worldToLocalMatrix;
			Vector3 o = inv.MultiplyPoint3x4(ray.origin);
			Vector3 d = inv.MultiplyPoint3x4(ray.origin + ray.direction) - o;
			Vector3 lo = LocalCenter - LocalSize * 0.5f, hi = LocalCenter + LocalSize * 0.5f;
			float tmin = float.MinValue, tmax = float.MaxValue;
			for (int a = 0; a < 3; a++)
			{
				if (Mathf.Abs(d[a]) < 1e-8f) { if (o[a] < lo[a] || o[a] > hi[a]) return -1f; continue; }
				float t1 = (lo[a] - o[a]) / d[a], t2 = (hi[a] - o[a]) / d[a];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0f) return -1f;
			return Mathf.Max(tmin, 0f) * ray.direction.magnitude;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	/// <summary>
	/// In this stub a sphere or capsule collider is raycast and overlap-tested as its box of
	/// LocalSize, so a ray through a corner of that box counts as a hit; Unity tests the true round
	/// shape.
	/// </summary>
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize
		{
			get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Mathf.Max(height, radius * 2f); return s; }
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1f;
		private bool sleeping;

		/// <summary>
		/// Here the velocity changes at once, by the force times 0.02 over the mass; Unity adds a
		/// force during the next physics step, using its fixed time step.
		/// </summary>
		public void AddForce(Vector3 force) { sleeping = false; velocity += force * (0.02f / mass); }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void Step(float dt)
		{
			if (isKinematic || sleeping) return;
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
			if (angularVelocity != Vector3.zero) transform.rotation = Quaternion.Euler(angularVelocity * (dt * Mathf.Rad2Deg)) * transform.rotation;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		private static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Clear() { touching = new HashSet<KeyValuePair<Collider, Collider>>(); gravity = new Vector3(0f, -9.81f, 0f); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2);
			if (ignore) Host.ignoredLayerPairs.Add(key); else Host.ignoredLayerPairs.Remove(key);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return Host.ignoredLayerPairs.Contains(Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d = c.Hit(ray);
				if (d < 0f || d > maxDistance || d >= best) continue;
				best = d;
				hitInfo.collider = c;
				hitInfo.distance = d;
				hitInfo.point = ray.GetPoint(d);
			}
			return hitInfo.collider != null;
		}

		// Moves the rigidbodies, then sends the trigger messages of overlapping colliders.
		internal static void Step(float dt)
		{
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) r.Step(dt);
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();
			Bounds[] box = all.Select(c => c.bounds).ToArray();
			Rigidbody[] body = all.Select(c => c.attached).ToArray();
			var now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					// The stub counts any pair that holds a trigger, even when neither collider
					// has a Rigidbody, and it tests overlap by world axis-aligned bounds. Unity
					// sends trigger messages only when one of the pair has a Rigidbody, and it
					// tests the actual shapes.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (body[i] != null && body[i] == body[j]) continue;
					if (box[i].Intersects(box[j])) now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			var last = touching;
			touching = now;
			// Only OnTriggerEnter and OnTriggerStay are sent here; a pair that stops overlapping
			// gets no OnTriggerExit, which Unity sends.
			foreach (var pair in now)
			{
				string message = last.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Key, pair.Value, message);
				Send(pair.Value, pair.Key, message);
			}
		}

		private static void Send(Collider to, Collider other, string message)
		{
			if (!to.Live || !other.Live) return;
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = to.attached;
			if (r != null && r.gameObject != to.gameObject) r.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Collider2D : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		internal bool Contains(Vector2 p)
		{
			if (!enabled || destroyed || gameObject.isAsset || !gameObject.activeInHierarchy) return false;
			Vector3 l = transform.InverseTransformPoint(p);
			return Mathf.Abs(l.x - offset.x) <= size.x * 0.5f && Mathf.Abs(l.y - offset.y) <= size.y * 0.5f;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		private bool sleeping;
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>
		/// The body is empty, so this stub changes nothing; Unity stops 2D collisions between the
		/// two layers.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			return Object.FindObjectsOfType<BoxCollider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(point)).ToArray();
		}

		// The first 2D collider in the mask that the ray crosses at the collider's own plane.
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
		{
			var hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (BoxCollider2D c in Object.FindObjectsOfType<BoxCollider2D>())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || Mathf.Abs(ray.direction.z) < 1e-6f) continue;
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				if (t < 0f || t > distance || t >= best || !c.Contains(ray.GetPoint(t))) continue;
				best = t;
				hit.collider = c;
			}
			return hit;
		}
	}
}
