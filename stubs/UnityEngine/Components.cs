// Stand-in for Unity's engine: built-in components (Camera, renderers, colliders, Physics raycasts, ParticleSystem, Animator, TextMesh).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float? _aspect;
		public static Camera main => EngineLoop.FindAll(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
		public static Camera current => main;
		public static Camera[] allCameras => EngineLoop.FindAll(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float pixelWidth => pixelRect.width;
		public float pixelHeight => pixelRect.height;
		public float aspect { get => _aspect ?? pixelWidth / pixelHeight; set => _aspect = value; }
		Vector2 Half(float z) { float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * aspect, h); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var h = Half(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			var h = Half(l.z);
			return new Vector3(l.x / h.x * 0.5f + 0.5f, l.y / h.y * 0.5f + 0.5f, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Ray ViewportPointToRay(Vector3 v)
		{
			var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
		internal bool Sees(Bounds b)
		{
			float x0 = 1f, y0 = 1f, x1 = 0f, y1 = 0f;
			for (int i = 0; i < 8; i++)
			{
				var v = WorldToViewportPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z));
				if (v.z < nearClipPlane || v.z > farClipPlane) continue;
				x0 = Mathf.Min(x0, v.x); y0 = Mathf.Min(y0, v.y); x1 = Mathf.Max(x1, v.x); y1 = Mathf.Max(y1, v.y);
			}
			return x1 >= 0f && x0 <= 1f && y1 >= 0f && y0 <= 1f && x0 <= x1;
		}
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		[NonSerialized] bool _instanced;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get => _materials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set { _materials = (Material[])value.Clone(); _instanced = false; } }
		public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
		public Material[] materials
		{
			get
			{
				if (!_instanced) { _materials = _materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); _instanced = true; }
				return (Material[])_materials.Clone();
			}
			set => sharedMaterials = value;
		}
		internal virtual Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? default;
		public Bounds bounds => EngineLoop.WorldBounds(transform, LocalBounds);
		public bool isVisible => enabled && gameObject.activeInHierarchy && Camera.allCameras.Any(c => c.Sees(bounds));
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		internal override Bounds LocalBounds => sprite?.bounds ?? default;
	}

	public sealed class MeshFilter : Component
	{
		Mesh _mesh;
		[NonSerialized] bool _instanced;
		public Mesh sharedMesh { get => _mesh; set { _mesh = value; _instanced = false; } }
		public Mesh mesh
		{
			get
			{
				if (!_instanced) { _mesh = _mesh == null ? new Mesh() : (Mesh)Instantiate(_mesh); _instanced = true; }
				return _mesh;
			}
			set => sharedMesh = value;
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider?.transform;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal virtual Bounds LocalBounds => default;
		public Bounds bounds => EngineLoop.WorldBounds(transform, LocalBounds);
		/// <summary>
		/// Tests only the collider's world-space bounding box, so the hit point lies on that box
		/// and the normal always points back along the ray; Unity tests the collider's real shape
		/// and reports that surface's normal.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default;
			if (!enabled || !bounds.IntersectRay(ray, out var d) || d > distance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = -ray.direction, distance = d, collider = this };
			return true;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBounds => new Bounds(center, size);
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// A mesh collider acts as the box around its mesh here, unlike Unity, which tests the
		/// mesh's triangles.
		/// </summary>
		internal override Bounds LocalBounds => sharedMesh?.bounds ?? default;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in EngineLoop.FindAll(typeof(Collider)))
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out var h, distance)) hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var all = RaycastAll(ray, distance, layerMask);
			hitInfo = all.FirstOrDefault();
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => RaycastAll(ray, distance, layerMask).Length > 0;
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), distance, layerMask);
	}

	public sealed class ParticleSystem : Component
	{
		[NonSerialized] readonly List<float> _ages = new List<float>();
		[NonSerialized] bool _playing, _awake;
		[NonSerialized] float _time, _debt;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startLifetime { get; set; } = 5f;
		public int particleCount => _ages.Count;
		public bool isPlaying => _playing;
		internal override void OnEngineEnable() { if (!_awake && playOnAwake) Play(); _awake = true; }
		public void Play() { if (!_playing) _time = 0f; _playing = true; }
		public void Stop() => _playing = false;
		public void Emit(int count) { for (int i = 0; i < count; i++) _ages.Add(0f); }
		internal override void Tick(float dt)
		{
			for (int i = _ages.Count - 1; i >= 0; i--) if ((_ages[i] += dt) >= startLifetime) _ages.RemoveAt(i);
			if (!_playing) return;
			_debt += emissionRate * dt;
			Emit((int)_debt);
			_debt -= (int)_debt;
			if ((_time += dt) >= duration) { if (loop) _time -= duration; else _playing = false; }
		}
	}

	public sealed class Animator : Behaviour
	{
		[NonSerialized] readonly HashSet<string> _triggers = new HashSet<string>();
		public void SetTrigger(string name) => _triggers.Add(name);
		/// <summary>
		/// Reports whether SetTrigger was ever called with this name, and triggers are never
		/// cleared; Unity's GetBool reads a bool parameter of the controller.
		/// </summary>
		public bool GetBool(string name) => _triggers.Contains(name);
		public string state { get; private set; }
		/// <summary>
		/// Only records the state name and logs it; layer and normalizedTime are ignored, while
		/// Unity uses them.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; Debug.Log("[animator] " + name + " plays " + stateName); }
	}

	public static partial class EngineLoop
	{
		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var e = local.extents;
				b.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			}
			return b;
		}
	}
}
