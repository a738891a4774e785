/*
 * Draws a vertical colour gradient in which each stripe becomes a horizontal edge of two vertices
 * across a band 1536 units tall, scaled to the screen's aspect ratio. Consecutive edges are joined
 * by two triangles, and vertex colours blend between them. FadeOut and FadeIn blend every vertex
 * between its stripe colour and a fixed fade colour and write the result back to the mesh.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WorldBackground : MonoBehaviour, IDayCycleListener
    {
        [Serializable]
        public class Stripe
        {
            public Color _color;

            public float _height;

            public Color Color {
                get { return _color; }
            }

            public float Height {
                get { return _height; }
            }
        }

        private const int GradientLayer = 9;

        public Color _fadeInColor;

        public Color _fadeOutColor;

        public Stripe[] _stripes;

        private MeshFilter _meshFilter;

        private Mesh _mesh;

        private Material _material;

        private Color[] _vertexColors;

        private Color[] _tempVertexColors;

        private Color[] _fadeInVertexColors;

        private Color[] _fadeOutVertexColors;

        private void Awake()
        {
            _mesh = new Mesh();

            // Read once, so the half-width is 768 times width over height; on a 2:1 screen the
            // mesh spans -1536 to 1536.
            float ratio = (float)Screen.width / (float)Screen.height;

            Vector2 topLeft = new Vector2(-768f * ratio, 0f);
            Vector2 bottomRight = new Vector2(768f * ratio, -1536f);

            Vector3[] ramVertex = new Vector3[2 * _stripes.Length];
            _vertexColors = new Color[2 * _stripes.Length];
            
            _tempVertexColors = new Color[2 * _stripes.Length];
            _fadeInVertexColors = new Color[2 * _stripes.Length];
            _fadeOutVertexColors = new Color[2 * _stripes.Length];

            int lastIndex = _stripes.Length - 1;

            for (int i = 0; i < _stripes.Length; i++)
            {
                // Height 1 lands at the top (0) and 0 at the bottom (-1536); a Height of 0.75
                // gives -1536 times 0.25, which is -384.
                float posY = topLeft.y + (bottomRight.y - topLeft.y) * (1f - _stripes[i].Height);
                
                ramVertex[2 * i] = new Vector3(topLeft.x, topLeft.y + posY, 0);
                ramVertex[2 * i + 1] = new Vector3(bottomRight.x, topLeft.y + posY, 0);

                _vertexColors[2 * i] = _stripes[i].Color;
                _vertexColors[2 * i + 1] = _stripes[i].Color;

                _fadeInVertexColors[2 * i] = _fadeInColor;
                _fadeInVertexColors[2 * i + 1] = _fadeInColor;

                _fadeOutVertexColors[2 * i] = _fadeOutColor;
                _fadeOutVertexColors[2 * i + 1] = _fadeOutColor;
            }
            
			// Two triangles for each gap between consecutive stripes; fewer than two stripes give
			// an empty array, which Mathf.Max keeps from going negative.
			int[] ramTriangles = new int[Mathf.Max(0, lastIndex * 6)];
			int j = 0, k = 0;
			while (j < ramTriangles.Length)
			{
				// k and k+1 are the left and right ends of one stripe, k+2 and k+3 those of the
				// next; both triangles share the k+1 to k+2 diagonal.
				ramTriangles[j] = k + 2;
				ramTriangles[j + 1] = k + 1;
				ramTriangles[j + 2] = k;
                
				ramTriangles[j + 3] = k + 1;
				ramTriangles[j + 4] = k + 2;
				ramTriangles[j + 5] = k + 3;
				
				j += 6;
				k += 2;
			}
			_mesh.vertices = ramVertex;
			_mesh.colors = _vertexColors;
			_mesh.triangles = ramTriangles;
			
			// Inline ShaderLab that binds only position and vertex colour, so the stripes are
			// drawn unlit.
			_material = new Material("Shader \"Vertex Color Only\"{" +
			                         "Subshader{" +
			                         "BindChannels{Bind \"vertex\", vertex Bind \"color\", color}" +
			                         "Pass{}}}");
            
            _meshFilter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;

            MeshRenderer meshRenderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

            _meshFilter.mesh = _mesh;
            meshRenderer.material = _material;

            gameObject.layer = GradientLayer;
            gameObject.tag = "NotDisable";
        }

        private void OnEnable()
        {
            DayCycleManager.RegisterWorldTimeListener(this);
        }

        private void OnDisable()
        {
            DayCycleManager.UnregisterWorldTimeListener(this);
        }

        public void HandleNight()
        {
            
        }

        public void HandleDay()
        {
            
        }

        /// <summary>
        /// t of 0 shows the stripe colours and 1 the fade-out colour, while FadeIn goes from the
        /// fade-in colour at 0 to the stripes at 1. Color.Lerp clamps t to 0..1, and the scratch
        /// array is reused on every call.
        /// </summary>
        public void FadeOut(float t)
        {
            for (int i = 0; i < _vertexColors.Length; i++)
            {
                _tempVertexColors[i] = Color.Lerp(_vertexColors[i], _fadeOutVertexColors[i], t);
            }

            _mesh.colors = _tempVertexColors;

            _meshFilter.mesh = _mesh;
        }

        public void FadeIn(float t)
        {
            for (int i = 0; i < _vertexColors.Length; i++)
            {
                _tempVertexColors[i] = Color.Lerp(_fadeInVertexColors[i], _vertexColors[i], t);
            }
            
            _mesh.colors = _tempVertexColors;

            _meshFilter.mesh = _mesh;
        }
    }
}
