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
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
	}

	public class Material : Object
	{
		internal Dictionary<string, object> _props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
		public Material(string contents) { shader = new Shader { name = contents }; }
		internal override Object Copy() { var m = (Material)base.Copy(); m._props = new Dictionary<string, object>(_props); return m; }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => Get("_MainTex_ST_Offset", Vector2.zero); set => _props["_MainTex_ST_Offset"] = value; }
		public Vector2 mainTextureScale { get => Get("_MainTex_ST_Scale", Vector2.one); set => _props["_MainTex_ST_Scale"] = value; }
		T Get<T>(string name, T fallback) => _props.TryGetValue(name, out var v) && v is T t ? t : fallback;
		public bool HasProperty(string name) => _props.ContainsKey(name);
		public void SetColor(string name, Color color) => _props[name] = color;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetTexture(string name, Texture texture) => _props[name] = texture;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetFloat(string name, float value) => _props[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetVector(string name, Vector4 value) => _props[name] = value;
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
		public void SetTextureOffset(string name, Vector2 offset) => _props[name + "_ST_Offset"] = offset;
		public void SetTextureScale(string name, Vector2 scale) => _props[name + "_ST_Scale"] = scale;
		public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m._props) _props[p.Key] = p.Value; }
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => name.GetHashCode();
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value.Select(c => (Color)c).ToArray(); }
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount => vertices.Length;
		public int subMeshCount { get; set; } = 1;
		internal override Object Copy() { var m = (Mesh)base.Copy(); m.vertices = (Vector3[])vertices.Clone(); m.triangles = (int[])triangles.Clone(); m.uv = (Vector2[])uv.Clone(); m.colors = (Color[])colors.Clone(); return m; }
		public void Clear(bool keepVertexLayout = true) { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		public void MarkDynamic() { }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = default; return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				var f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			normals = n.Select(v => v.normalized).ToArray();
		}
		public void SetTriangles(int[] triangles, int submesh) => this.triangles = triangles;
		public int[] GetTriangles(int submesh) => triangles;
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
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
		public Keyframe this[int index] => _keys[index];
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		public int AddKey(float time, float value) { keys = _keys.Append(new Keyframe(time, value)).ToArray(); return Array.FindIndex(_keys, k => k.time == time); }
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
