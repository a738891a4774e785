/*
 * Vertical colour gradients as meshes. Each stripe is a horizontal edge of two vertices at its
 * height (1 the top, 0 the bottom of the rectangle), coloured with its colour; consecutive edges are
 * joined by two triangles, so the colours blend between them. WorldBackground's stripes use it too.
 */
using UnityEngine;

public static class GraphicUtils
{
	// Inline ShaderLab that binds only position and vertex colour, so the gradient is drawn unlit.
	public const string VertexColorShader = "Shader \"Vertex Color Only\"{Subshader{BindChannels{Bind \"vertex\", vertex Bind \"color\", color}Pass{}}}";

	public static Mesh CreateStripesMesh(Vector2 topLeft, Vector2 bottomRight, Color[] colors, float[] heights)
	{
		Vector3[] vertices = new Vector3[2 * colors.Length];
		Color[] vertexColors = new Color[2 * colors.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			float y = topLeft.y + (bottomRight.y - topLeft.y) * (1f - heights[i]);
			vertices[2 * i] = new Vector3(topLeft.x, y, 0f);
			vertices[2 * i + 1] = new Vector3(bottomRight.x, y, 0f);
			vertexColors[2 * i] = vertexColors[2 * i + 1] = colors[i];
		}

		// k and k+1 are the ends of one stripe, k+2 and k+3 those of the next.
		int[] triangles = new int[Mathf.Max(0, colors.Length - 1) * 6];
		for (int j = 0, k = 0; j < triangles.Length; j += 6, k += 2)
		{
			triangles[j] = k + 2;
			triangles[j + 1] = k + 1;
			triangles[j + 2] = k;
			triangles[j + 3] = k + 1;
			triangles[j + 4] = k + 2;
			triangles[j + 5] = k + 3;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.colors = vertexColors;
		mesh.triangles = triangles;
		return mesh;
	}

	// begin is the bottom-left corner and end the top-right one; the middle colour lies halfway.
	public static Mesh CreateGradientMesh(Color top, Color middle, Color bottom, Vector2 begin, Vector2 end)
	{
		return CreateStripesMesh(new Vector2(begin.x, end.y), new Vector2(end.x, begin.y),
		                         new Color[] { top, middle, bottom }, new float[] { 1f, 0.5f, 0f });
	}

	public static GameObject CreateGradientObject(Mesh mesh, int layer)
	{
		GameObject gradient = new GameObject("Gradient");
		gradient.AddComponent<MeshFilter>().mesh = mesh;
		gradient.AddComponent<MeshRenderer>().material = new Material(VertexColorShader);
		gradient.layer = layer;
		return gradient;
	}
}
