/*
 * Draws a vertical colour gradient in which each stripe becomes a horizontal edge of two vertices
 * across a band 1536 units tall, scaled to the screen's aspect ratio; GraphicUtils builds the mesh.
 * FadeOut and FadeIn blend every vertex between its stripe colour and a fixed fade colour and write the result back to the mesh.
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
            // Read once, so the half-width is 768 times width over height; on a 2:1 screen the
            // mesh spans -1536 to 1536.
            float ratio = (float)Screen.width / (float)Screen.height;

            Vector2 topLeft = new Vector2(-768f * ratio, 0f);
            Vector2 bottomRight = new Vector2(768f * ratio, -1536f);

            Color[] colors = new Color[_stripes.Length];
            float[] heights = new float[_stripes.Length];
            
            _tempVertexColors = new Color[2 * _stripes.Length];
            _fadeInVertexColors = new Color[2 * _stripes.Length];
            _fadeOutVertexColors = new Color[2 * _stripes.Length];

            for (int i = 0; i < _stripes.Length; i++)
            {
                colors[i] = _stripes[i].Color;
                heights[i] = _stripes[i].Height;

                _fadeInVertexColors[2 * i] = _fadeInColor;
                _fadeInVertexColors[2 * i + 1] = _fadeInColor;

                _fadeOutVertexColors[2 * i] = _fadeOutColor;
                _fadeOutVertexColors[2 * i + 1] = _fadeOutColor;
            }
            
            _mesh = GraphicUtils.CreateStripesMesh(topLeft, bottomRight, colors, heights);
            _vertexColors = _mesh.colors;
            _material = new Material(GraphicUtils.VertexColorShader);
            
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
