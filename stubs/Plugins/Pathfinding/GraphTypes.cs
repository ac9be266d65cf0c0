// Stand-in for the A* Pathfinding Project's graph types (not its code): only named by src's interfaces and delegates.
using UnityEngine;

namespace Pathfinding
{
	public class GraphNode
	{
		public Vector3 position;
	}

	public class NavGraph
	{
		public string name;
	}

	public class GraphUpdateObject
	{
		public Bounds bounds;
	}

	public struct Int3
	{
		public int x, y, z;

		public Int3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct GraphHitInfo
	{
		public Vector3 point;
		public GraphNode node;
	}

	public struct Progress
	{
		public float progress;
		public string description;
	}
}
