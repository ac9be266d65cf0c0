/*
 * Declares shared pathfinding types: delegates that receive graph nodes, enums for collider shape,
 * ray direction, neighbour count and modifier data, and the interfaces a graph or modifier can
 * implement for funnel corridors, navmesh node walks, vertex and tile lookup, linecasts, area
 * updates and path modification. Small data structs for lines, voxel contours and voxel meshes
 * follow in nested namespaces.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pathfinding
{
	public delegate void GraphNodeDelegate(GraphNode node);
	public delegate bool GraphNodeDelegateCancelable(GraphNode node);

	public enum ColliderType
	{
		Sphere = 0,
		Capsule = 1,
		Ray = 2,
	}

	public enum RayDirection
	{
		Up = 0,
		Down = 1,
		Both = 2,
	}

	public enum NumNeighbours
	{
		Four = 0,
		Eight = 1,
	}

	/// <summary>
	/// The combined values are bitwise unions: Nodes is 1|2 = 3, Vector is 4|8 = 12, and All = -1
	/// sets every bit.
	/// </summary>
	[System.Flags]
	public enum ModifierData
	{
		All = -1,
		StrictNodePath = 1,
		NodePath = 2,
		StrictVectorPath = 4,
		VectorPath = 8,
		Original = 16,
		None = 0,
		Nodes = 3,
		Vector = 12,
	}

	public interface IFunnelGraph
	{
		void BuildFunnelCorridor(List<GraphNode> path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);
		void AddPortal(GraphNode n1, GraphNode n2, List<Vector3> left, List<Vector3> right);
	}

	public interface INavmesh
	{
		void GetNodes(GraphNodeDelegateCancelable del);
	}

	public interface INavmeshHolder
	{
		Int3 GetVertex(int i);
		int GetVertexArrayIndex(int index);
		void GetTileCoordinates(int tileIndex, out int x, out int z);
	}

	public interface IPathModifier
	{
		int Priority { get; set; }
		ModifierData input { get; }
		ModifierData output { get; }
		void ApplyOriginal(Path p);
		void Apply(Path p, ModifierData source);
		void PreProcess(Path p);
	}

	public interface IRaycastableGraph
	{
		bool Linecast(Vector3 start, Vector3 end);
		bool Linecast(Vector3 start, Vector3 end, GraphNode hint);
		bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);
		/// <summary>
		/// Each overload adds one more input or output to the linecast before it: a hint node, then
		/// hit information, then a list of nodes.
		/// </summary>
		bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}

	public interface IUpdatableGraph
	{
		void UpdateArea(GraphUpdateObject o);
		void UpdateAreaInit(GraphUpdateObject o);
		GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o);
	}
}

namespace Pathfinding.RVO
{
	public struct Line
	{
		public Vector2 point;
		public Vector2 dir;
	}
}

namespace Pathfinding.Util
{
	public interface IAstarPooledObject
	{
		void OnEnterPool();
	}
}

namespace Pathfinding.Voxels
{
	public struct VoxelContour
	{
		public int nverts;
		public int[] verts;
		public int[] rverts;
		public int reg;
		public int area;
	}

	public struct VoxelMesh
	{
		public Int3[] verts;
		public int[] tris;
	}
}
