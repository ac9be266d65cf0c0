// Stand-in for Vectrosity's VectorLine (not its code): keeps the object standing for the line; nothing is rendered.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
	}

	public enum Joins
	{
		None,
	}

	public class VectorLine
	{
		/// <summary>The object standing for the drawn line, with a renderer.</summary>
		public GameObject vectorObject;
		public int drawStart;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			vectorObject = new GameObject("Vector " + name);
			vectorObject.AddComponent<MeshRenderer>();
		}

		public bool active
		{
			set { vectorObject.renderer.enabled = value; }
		}

		public void Resize(Vector3[] points)
		{
		}

		public void Draw3D()
		{
		}
	}
}
