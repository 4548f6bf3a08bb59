// Stand-in for Unity's engine (UnityEngine), written for this project: colliders as axis-aligned boxes, rigidbodies, triggers and raycasts, with no solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1 }

	public enum CollisionDetectionMode { ContinuousDynamic = 2 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// Axis-aligned world box: the centre offset turns with the object; a box's extents turn with it (the axis-aligned box
		// around the turned box), a sphere's and a capsule's do not; scale is ignored.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal Vector3 WorldCenter(Vector3 center) { return transform.position + transform.rotation * center; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 turned = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 edge = Vector3.zero;
					edge[i] = size[i];
					edge = transform.rotation * edge;
					turned += new Vector3(Mathf.Abs(edge.x), Mathf.Abs(edge.y), Mathf.Abs(edge.z));
				}
				return new Bounds(WorldCenter(center), turned);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Bounds bounds { get { return new Bounds(WorldCenter(center), Vector3.one * (2f * radius)); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * (2f * radius);
				size[direction] = Mathf.Max(height, 2f * radius);
				return new Bounds(WorldCenter(center), size);
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;
		public bool freezeRotation;
		/// <summary>
		/// Stored but never read in this stub, which moves every body the same way; Unity uses this
		/// mode to sweep fast bodies against colliders.
		/// </summary>
		public CollisionDetectionMode collisionDetectionMode;
		Vector3 acceleration, velocityChange;

		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Force) acceleration += force / mass;
			else velocityChange += force / mass;
		}

		internal void Move(float dt, List<Collider> colliders, List<Rigidbody> owners, List<Bounds> bounds)
		{
			Vector3 v = velocity + acceleration * dt + velocityChange;
			acceleration = velocityChange = Vector3.zero;
			v += Physics.gravity * dt;
			v *= 1f / (1f + drag * dt);
			int own = -1;
			for (int i = 0; i < colliders.Count && own < 0; i++)
				if (!colliders[i].isTrigger && ReferenceEquals(owners[i], this)) own = i;
			Bounds before = own >= 0 ? colliders[own].bounds : default(Bounds);
			transform.position += v * dt;
			// Only a body whose centre was at or above another solid box's top and whose bottom
			// has now sunk below it is stopped. It is lifted to the highest such top, and any
			// downward speed is cut to zero. Sideways and upward overlaps pass through, and no
			// OnCollision messages are sent. Unity, by contrast, separates colliders on every side
			// and sends those messages.
			if (own >= 0)
			{
				Bounds after = colliders[own].bounds;
				Vector3 lo = after.min, hi = after.max;
				float top = float.NegativeInfinity;
				for (int i = 0; i < colliders.Count; i++)
				{
					if (colliders[i].isTrigger || ReferenceEquals(owners[i], this)) continue;
					Vector3 blo = bounds[i].min, bhi = bounds[i].max;
					if (before.center.y >= bhi.y && lo.y < bhi.y && bhi.y > top && lo.x < bhi.x && hi.x > blo.x && lo.z < bhi.z && hi.z > blo.z) top = bhi.y;
				}
				if (top > float.NegativeInfinity)
				{
					transform.position += new Vector3(0f, top - lo.y, 0f);
					if (v.y < 0f) v.y = 0f;
				}
			}
			velocity = v;
		}
	}

	public static class Physics
	{
		/// <summary>
		/// This stub fixes gravity and applies it to every body. In Unity, Physics.gravity can be
		/// set, and a body can turn gravity off.
		/// </summary>
		internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const float Eps = 1e-4f;
		static Dictionary<long, Collider[]> pairs = new Dictionary<long, Collider[]>();

		internal static void Reset() { pairs.Clear(); }

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.go != null && !c.go.destroyed && !c.go.asset && c.go.activeInHierarchy; }

		internal static void Step(float dt)
		{
			var colliders = new List<Collider>();
			var bodies = new List<Rigidbody>();
			foreach (GameObject g in Engine.scene)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components)
					{
						if (c.destroyed) continue;
						var col = c as Collider;
						if (col != null && col.enabled) colliders.Add(col);
						if (c is Rigidbody) bodies.Add((Rigidbody)c);
					}
			var owners = new List<Rigidbody>();
			var bounds = new List<Bounds>();
			foreach (Collider c in colliders)
			{
				owners.Add(c.attachedRigidbody);
				bounds.Add(c.bounds);
			}
			foreach (Rigidbody rb in bodies) rb.Move(dt, colliders, owners, bounds);
			for (int i = 0; i < colliders.Count; i++) bounds[i] = colliders[i].bounds;
			Triggers(colliders, owners, bounds);
		}

		static void Triggers(List<Collider> colliders, List<Rigidbody> owners, List<Bounds> bounds)
		{
			var current = new Dictionary<long, Collider[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				if (owners[i] == null) continue;
				for (int j = 0; j < colliders.Count; j++)
				{
					if (i == j || !(colliders[i].isTrigger || colliders[j].isTrigger) || ReferenceEquals(owners[i], owners[j])) continue;
					if (owners[j] != null && j < i) continue;
					if (!bounds[i].Intersects(bounds[j])) continue;
					Collider a = colliders[i], b = colliders[j];
					if (a.id > b.id) { a = colliders[j]; b = colliders[i]; }
					current[((long)a.id << 32) | (uint)b.id] = new[] { a, b };
				}
			}
			var exited = new List<Collider[]>();
			var entered = new List<Collider[]>();
			foreach (KeyValuePair<long, Collider[]> p in pairs)
				if (!current.ContainsKey(p.Key) && Qualifies(p.Value[0], p.Value[1])) exited.Add(p.Value);
			foreach (KeyValuePair<long, Collider[]> p in current)
				if (!pairs.ContainsKey(p.Key)) entered.Add(p.Value);
			pairs = current;
			// Only enter and exit are sent; Unity also sends OnTriggerStay on each physics step
			// while a pair overlaps.
			foreach (Collider[] p in exited) Send(p, "OnTriggerExit");
			foreach (Collider[] p in entered) Send(p, "OnTriggerEnter");
		}

		static bool Qualifies(Collider a, Collider b)
		{
			if (!Live(a) || !Live(b) || !(a.isTrigger || b.isTrigger)) return false;
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			return (ra != null || rb != null) && !ReferenceEquals(ra, rb);
		}

		static void Send(Collider[] pair, string message)
		{
			for (int k = 0; k < 2; k++)
			{
				GameObject g = pair[k].go;
				if (!g.destroyed && g.activeInHierarchy) Engine.Deliver(g, message, pair[1 - k], true, false);
			}
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity)
		{
			RaycastHit hit;
			return Raycast(ray.origin, ray.direction, out hit, maxDistance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
		}

		// Nearest box hit, triggers included; a box holding the origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude < 1e-12f) return false;
			Vector3 d = direction.normalized;
			bool found = false;
			float best = maxDistance;
			foreach (GameObject g in Engine.scene)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components)
					{
						var col = c as Collider;
						float t;
						Vector3 normal;
						if (col == null || col.destroyed || !col.enabled || !Hit(origin, d, col.bounds, out t, out normal) || t > best) continue;
						best = t;
						found = true;
						hitInfo = new RaycastHit { point = origin + d * t, normal = normal, collider = col };
					}
			return found;
		}

		static bool Hit(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
		{
			Vector3 lo = b.min, hi = b.max;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = 0;
			t = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) { enter = t1; axis = i; }
				if (t2 < exit) exit = t2;
			}
			if (enter > exit || enter < -Eps) return false;
			t = Math.Max(enter, 0f);
			normal[axis] = d[axis] > 0f ? -1f : 1f;
			return true;
		}
	}
}
