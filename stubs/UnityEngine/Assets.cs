// Stand-in for Unity's engine: assets (Texture, Material, Shader, Mesh, Sprite, TextAsset, ScriptableObject, AnimationCurve).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34 }

	public class Texture : Object
	{
		internal int _w, _h;
		public virtual int width { get => _w; set => _w = value; }
		public virtual int height { get => _h; set => _h = value; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Material : Object
	{
		internal Dictionary<string, object> _props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
		public Material(string contents) { shader = new Shader { name = contents }; }
		internal override Object Copy() { var m = (Material)base.Copy(); m._props = new Dictionary<string, object>(_props); return m; }
		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		T Get<T>(string name, T fallback) => _props.TryGetValue(name, out var v) && v is T t ? t : fallback;
		public void SetColor(string name, Color color) => _props[name] = color;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetTexture(string name, Texture texture) => _props[name] = texture;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetFloat(string name, float value) => _props[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m._props) _props[p.Key] = p.Value; }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader, even for a name that matches none; Unity returns null when
		/// no shader has that name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return default;
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (var v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		internal override Object Copy() { var m = (Mesh)base.Copy(); m.vertices = (Vector3[])vertices.Clone(); m.triangles = (int[])triangles.Clone(); m.uv = (Vector2[])uv.Clone(); m.colors = (Color[])colors.Clone(); return m; }
		/// <summary>
		/// keepVertexLayout is ignored here; in Unity it decides whether the mesh keeps its vertex
		/// format.
		/// </summary>
		public void Clear(bool keepVertexLayout = true) { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
	}

	public class TextAsset : Object
	{
		byte[] _bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		public TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text => Encoding.UTF8.GetString(_bytes);
		public byte[] bytes => _bytes;
		public override string ToString() => text;
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			foreach (var m in new[] { "Awake", "OnEnable" }) EngineLoop.Call(o, EngineLoop.FindMethod(type, m, false), null);
			return o;
		}
		public static ScriptableObject CreateInstance(string className) => CreateInstance(EngineLoop.TypeByName(className));
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		internal Keyframe[] _keys;
		public AnimationCurve(params Keyframe[] keys) { _keys = keys.OrderBy(k => k.time).ToArray(); }
		public Keyframe[] keys { get => (Keyframe[])_keys.Clone(); set => _keys = value.OrderBy(k => k.time).ToArray(); }
		public int length => _keys.Length;
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { var s = (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f)); }
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
		public float Evaluate(float time)
		{
			if (_keys.Length == 0) return 0f;
			float start = _keys[0].time, len = _keys[_keys.Length - 1].time - start;
			var wrap = time < start ? preWrapMode : postWrapMode;
			if (len > 0f && (wrap == WrapMode.Loop || wrap == WrapMode.PingPong)) time = start + (wrap == WrapMode.Loop ? Mathf.Repeat(time - start, len) : Mathf.PingPong(time - start, len));
			if (time <= _keys[0].time) return _keys[0].value;
			var last = _keys[_keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe a = _keys[i - 1], b = _keys[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
