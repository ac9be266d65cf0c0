// Stand-in for Vectrosity's VectorLine (not its code): holds the line's points and drawing state; nothing is rendered.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete,
	}

	public enum Joins
	{
		Fill,
		Weld,
		None,
	}

	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		/// <summary>The object standing for the drawn line, with a renderer.</summary>
		public GameObject vectorObject;
		public int drawStart;
		/// <summary>How many times Draw3D ran.</summary>
		public int drawCount;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			vectorObject = new GameObject("Vector " + name);
			vectorObject.AddComponent<MeshRenderer>();
		}

		public bool active
		{
			get { return vectorObject != null && vectorObject.renderer.enabled; }
			set
			{
				if (vectorObject != null)
				{
					vectorObject.renderer.enabled = value;
				}
			}
		}

		public void Resize(Vector3[] points)
		{
			points3 = points;
		}

		public void Draw3D()
		{
			drawCount++;
		}
	}
}
