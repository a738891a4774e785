// Stand-in for the Vectrosity line-drawing library: a (continuous) VectorLine keeps its points and, as the real one, an object named after the line
// whose mesh is what is on screen: each Draw3D redraws the segments of [minDrawIndex, maxDrawIndex] from the points as they are then,
// and the mesh holds the two ends of every segment that is not a dot (a zeroed one is not). Nothing is rendered.
using System.Collections.Generic;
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
		readonly Vector3[] _segments;
		readonly Mesh _mesh = new Mesh();
		readonly GameObject _object;

		public VectorLine(string lineName, Vector3[] linePoints, Material lineMaterial, float width, LineType lineType, Joins joins)
		{
			name = lineName;
			points3 = linePoints;
			material = lineMaterial;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			maxDrawIndex = linePoints.Length - 1;
			_segments = new Vector3[2 * linePoints.Length];
			_object = new GameObject(lineName);
			_object.AddComponent<MeshFilter>().sharedMesh = _mesh;
		}

		public static void SetCamera(Camera camera) => camera3D = camera;

		public void ZeroPoints(int startIndex = 0)
		{
			for (int i = startIndex; i < points3.Length; i++) points3[i] = Vector3.zero;
		}

		public void SetColor(Color color) => this.color = color;

		public void Draw3D()
		{
			_object.layer = vectorLayer3D;
			for (int i = Mathf.Max(minDrawIndex, 0); i < Mathf.Min(maxDrawIndex, points3.Length - 1); i++)
			{
				_segments[2 * i] = points3[i];
				_segments[2 * i + 1] = points3[i + 1];
			}
			var shown = new List<Vector3>();
			for (int i = 0; i < _segments.Length; i += 2)
				if (_segments[i] != _segments[i + 1]) shown.AddRange(new[] { _segments[i], _segments[i + 1] });
			_mesh.vertices = shown.ToArray();
		}
	}
}
