// Stand-in for Unity's colliders and Physics queries (not Unity's code): sphere and axis-aligned box shapes,
// raycasts, sphere overlaps and trigger enter/exit messages between overlapping colliders after each fixed step.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool _enabled = true;

		// Enabling fires no enter for what the collider already overlaps: those pairs count as inside.
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				bool was = _enabled;
				_enabled = value;
				if (value && !was)
				{
					Physics.AlreadyInside(this);
				}
			}
		}

		// World-space axis-aligned box around the shape.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal virtual bool IsSphere { get { return false; } }

		// World centre and radius (spheres only).
		internal virtual void GetSphere(out Vector3 c, out float r)
		{
			c = transform.position;
			r = 0f;
		}

		// Enabled, alive and on an active scene object (FindObjectsOfType already keeps scene objects only).
		internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override bool IsSphere { get { return true; } }

		internal override void GetSphere(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.position;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 c;
				float r;
				GetSphere(out c, out r);
				return new Bounds(c, Vector3.one * (2f * r));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		// Rotation is ignored: the box stays axis-aligned.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 abs = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				return new Bounds(transform.position, Vector3.Scale(size, abs));
			}
		}
	}

	public static class Physics
	{
		public const int AllLayers = -1;

		// Overlapping pairs from the last Simulate, in the order they began.
		static List<Pair> pairs = new List<Pair>();

		struct Pair
		{
			public Collider a, b;
		}

		sealed class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair p, Pair q)
			{
				return (ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b)) || (ReferenceEquals(p.a, q.b) && ReferenceEquals(p.b, q.a));
			}

			public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b); }
		}

		// A collider's shape for one query, computed once.
		struct Shape
		{
			public Collider col;
			public Bounds box;
			public bool sphere;
			public Vector3 c;
			public float r;
		}

		static List<Shape> LiveShapes(int mask)
		{
			List<Shape> list = new List<Shape>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider col = o as Collider;
				if (col == null || !col.Live || (mask & (1 << col.gameObject.layer)) == 0)
				{
					continue;
				}
				list.Add(ShapeOf(col));
			}
			return list;
		}

		static Shape ShapeOf(Collider col)
		{
			Shape s = new Shape();
			s.col = col;
			s.sphere = col.IsSphere;
			if (s.sphere)
			{
				col.GetSphere(out s.c, out s.r);
			}
			s.box = col.bounds;
			return s;
		}

		// A collider just enabled: what it overlaps now joins the pairs without an enter.
		internal static void AlreadyInside(Collider col)
		{
			if (!col.Live)
			{
				return;
			}
			Shape p = ShapeOf(col);
			HashSet<Pair> known = new HashSet<Pair>(pairs, new PairComparer());
			foreach (Shape q in LiveShapes(AllLayers))
			{
				Pair pr = new Pair { a = col, b = q.col };
				if (!ReferenceEquals(col.gameObject, q.col.gameObject) && Overlap(p, q) && !known.Contains(pr))
				{
					pairs.Add(pr);
				}
			}
		}

		static bool Overlap(Shape p, Shape q)
		{
			if (!p.box.Intersects(q.box))
			{
				return false;
			}
			if (p.sphere && q.sphere)
			{
				float r = p.r + q.r;
				return (p.c - q.c).sqrMagnitude <= r * r;
			}
			if (p.sphere)
			{
				return q.box.SqrDistance(p.c) <= p.r * p.r;
			}
			if (q.sphere)
			{
				return p.box.SqrDistance(q.c) <= q.r * q.r;
			}
			return true;
		}

		// Nearest collider the ray enters within distance; a shape holding the origin is not hit (as in Unity).
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			bool found = false;
			float best = distance;
			foreach (Shape s in LiveShapes(layerMask))
			{
				float t;
				if (s.sphere ? RaySphere(ray, s.c, s.r, out t) : RayBox(ray, s.box, out t))
				{
					if (t <= best)
					{
						best = t;
						found = true;
						hit.collider = s.col;
						hit.point = ray.GetPoint(t);
					}
				}
			}
			return found;
		}

		static bool RaySphere(Ray ray, Vector3 c, float r, out float t)
		{
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			t = -b - Mathf.Sqrt(Math.Max(disc, 0f));
			if (disc < 0f || q < 0f || t < 0f)
			{
				return false;
			}
			return true;
		}

		static bool RayBox(Ray ray, Bounds box, out float t)
		{
			Vector3 lo = box.min, hi = box.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo[i] || o > hi[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
				}
				tmax = Math.Min(tmax, t2);
			}
			if (axis < 0 || tmin > tmax || tmin < 0f)
			{
				return false;
			}
			t = tmin;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			Shape probe = new Shape();
			probe.sphere = true;
			probe.c = position;
			probe.r = radius;
			probe.box = new Bounds(position, Vector3.one * (2f * radius));
			List<Collider> result = new List<Collider>();
			foreach (Shape s in LiveShapes(layerMask))
			{
				if (Overlap(probe, s))
				{
					result.Add(s.col);
				}
			}
			return result.ToArray();
		}

		// After each fixed step: OnTriggerExit for pairs that stopped overlapping (both still live),
		// then OnTriggerEnter for new pairs, each object getting the other's collider.
		internal static void Simulate()
		{
			List<Shape> shapes = LiveShapes(AllLayers);
			// Creation order, so the messages do not depend on where things stand.
			HashSet<Pair> now = new HashSet<Pair>(new PairComparer());
			List<Pair> current = new List<Pair>();
			for (int i = 0; i < shapes.Count; i++)
			{
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape p = shapes[i], q = shapes[j];
					if (!ReferenceEquals(p.col.gameObject, q.col.gameObject) && Overlap(p, q))
					{
						Pair pr = new Pair { a = p.col, b = q.col };
						now.Add(pr);
						current.Add(pr);
					}
				}
			}
			HashSet<Pair> before = new HashSet<Pair>(pairs, new PairComparer());
			List<Pair> kept = new List<Pair>();
			foreach (Pair pr in pairs)
			{
				if (now.Contains(pr))
				{
					kept.Add(pr);
				}
				else if (pr.a.Live && pr.b.Live)
				{
					pr.a.gameObject.SendMessage("OnTriggerExit", pr.b);
					pr.b.gameObject.SendMessage("OnTriggerExit", pr.a);
				}
			}
			foreach (Pair pr in current)
			{
				if (before.Contains(pr) || !pr.a.Live || !pr.b.Live)
				{
					continue;
				}
				kept.Add(pr);
				pr.a.gameObject.SendMessage("OnTriggerEnter", pr.b);
				if (pr.b != null && pr.b.gameObject.activeInHierarchy)
				{
					pr.b.gameObject.SendMessage("OnTriggerEnter", pr.a);
				}
			}
			pairs = kept;
		}

		internal static void ResetState()
		{
			pairs.Clear();
		}
	}
}
