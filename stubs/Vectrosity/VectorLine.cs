// Stand-in for the Vectrosity line-drawing library: a VectorLine keeps its points and, on each Draw3D, the part [minDrawIndex, maxDrawIndex] that would be on screen; nothing is rendered.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }
	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		public static Camera camera3D;
		public static int vectorLayer3D;

		public string name;
		public Vector3[] points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public string endCap;
		public Color color = Color.white;
		public int minDrawIndex, maxDrawIndex;
		// What the line shows since its last draws: each Draw3D copies the points of its range here.
		public readonly Vector3[] drawnPoints;

		public VectorLine(string lineName, Vector3[] linePoints, Material lineMaterial, float width, LineType lineType, Joins joins)
		{
			name = lineName;
			points3 = linePoints;
			material = lineMaterial;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			maxDrawIndex = linePoints.Length - 1;
			drawnPoints = new Vector3[linePoints.Length];
		}

		public static void SetCamera(Camera camera) => camera3D = camera;

		public void ZeroPoints(int startIndex = 0)
		{
			for (int i = startIndex; i < points3.Length; i++) points3[i] = Vector3.zero;
		}

		public void SetColor(Color color) => this.color = color;

		public void Draw3D()
		{
			for (int i = Mathf.Max(minDrawIndex, 0); i <= Mathf.Min(maxDrawIndex, points3.Length - 1); i++) drawnPoints[i] = points3[i];
		}
	}
}
