// Stand-in for the A* Pathfinding Project's paths (not its code): straight lines over the walkable floor (enabled BoxColliders on layer 14).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>A computed path: vectorPath runs from the start to the end, at the start's height.</summary>
	public class Path
	{
		public bool error;
		public List<Vector3> vectorPath = new List<Vector3>();

		protected Vector3 startPoint;
		protected Vector3 endPoint;

		/// <summary>Paths are never pooled here, so holding one changes nothing.</summary>
		public void Claim(object o)
		{
		}

		public void Release(object o)
		{
		}

		/// <summary>Fills vectorPath from the walkable area as it stands now; a start off it is an error.</summary>
		internal void Compute()
		{
			vectorPath.Clear();
			error = false;
			List<WalkableArea.Box> boxes = WalkableArea.Boxes();
			Vector3 start = startPoint;
			Vector3 onFloor;
			if (!WalkableArea.Nearest(boxes, start, out onFloor) || WalkableArea.FlatDistance(start, onFloor) > WalkableArea.Tolerance)
			{
				error = true;
				return;
			}
			Vector3 end;
			WalkableArea.Nearest(boxes, endPoint, out end);
			end.y = start.y;
			vectorPath.Add(start);
			// Intermediate points about every 2 units, each pulled onto the floor.
			int pieces = Mathf.FloorToInt(WalkableArea.FlatDistance(start, end) / 2f);
			for (int i = 1; i < pieces; i++)
			{
				Vector3 p;
				WalkableArea.Nearest(boxes, start + (end - start) * ((float)i / pieces), out p);
				p.y = start.y;
				vectorPath.Add(p);
			}
			vectorPath.Add(end);
		}

		protected static Vector3 RandomFlatDirection()
		{
			float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
			return new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
		}
	}

	/// <summary>From start to end (an end off the floor is pulled to its nearest walkable point).</summary>
	public class ABPath : Path
	{
		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			ABPath p = new ABPath();
			p.startPoint = start;
			p.endPoint = end;
			return p;
		}
	}

	/// <summary>A walk of length/1000 world units in a random direction.</summary>
	public class RandomPath : Path
	{
		public static RandomPath Construct(Vector3 start, int length, OnPathDelegate callback = null)
		{
			RandomPath p = new RandomPath();
			p.startPoint = start;
			p.endPoint = start + RandomFlatDirection() * (length / 1000f);
			return p;
		}
	}

	/// <summary>length/1000 world units straight away from avoid.</summary>
	public class FleePath : Path
	{
		public static FleePath Construct(Vector3 start, Vector3 avoid, int length, OnPathDelegate callback = null)
		{
			Vector3 away = start - avoid;
			away.y = 0f;
			away = (away.sqrMagnitude < 0.000001f) ? RandomFlatDirection() : away.normalized;
			FleePath p = new FleePath();
			p.startPoint = start;
			p.endPoint = start + away * (length / 1000f);
			return p;
		}
	}

	/// <summary>The floor paths may use: the xz rectangles of enabled BoxColliders on layer 14 of active scene objects.</summary>
	internal static class WalkableArea
	{
		public const int Layer = 14;
		public const float Tolerance = 0.5f;

		public struct Box
		{
			public float minX, maxX, minZ, maxZ;
		}

		public static List<Box> Boxes()
		{
			List<Box> boxes = new List<Box>();
			foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider c = o as BoxCollider;
				if (c == null || !c.enabled || c.gameObject.layer != Layer)
				{
					continue;
				}
				Bounds b = c.bounds;
				Box box;
				box.minX = b.min.x;
				box.maxX = b.max.x;
				box.minZ = b.min.z;
				box.maxZ = b.max.z;
				boxes.Add(box);
			}
			return boxes;
		}

		/// <summary>The walkable point nearest to p in xz (p's y kept); false when there is no floor.</summary>
		public static bool Nearest(List<Box> boxes, Vector3 p, out Vector3 nearest)
		{
			nearest = p;
			float best = float.MaxValue;
			foreach (Box b in boxes)
			{
				Vector3 q = new Vector3(Mathf.Clamp(p.x, b.minX, b.maxX), p.y, Mathf.Clamp(p.z, b.minZ, b.maxZ));
				float d = FlatDistance(p, q);
				if (d < best)
				{
					best = d;
					nearest = q;
				}
			}
			return boxes.Count > 0;
		}

		public static float FlatDistance(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x;
			float dz = a.z - b.z;
			return Mathf.Sqrt(dx * dx + dz * dz);
		}
	}
}
