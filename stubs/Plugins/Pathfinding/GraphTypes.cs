// Stand-in for the A* Pathfinding Project's graph types (not its code): only named by src's interfaces and delegates.
namespace Pathfinding
{
	public class GraphNode
	{
	}

	public class NavGraph
	{
	}

	public class GraphUpdateObject
	{
	}

	public struct Int3
	{
	}

	public struct GraphHitInfo
	{
	}

	public struct Progress
	{
	}
}
