// Stand-in for Unity's engine: WWW (file:// and HTTP GET through WebRequest on a thread), AssetBundle and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		volatile bool _done, _disposed;
		volatile float _progress;
		byte[] _bytes = new byte[0];
		AssetBundle _bundle;
		bool _bundleMade;
		public string url { get; }
		public string error { get; private set; }
		readonly int _frame = Time.frameCount;
		// As in Unity, a request is never done in the frame that made it.
		public bool isDone => _done && Time.frameCount > _frame;
		public float progress => isDone ? 1f : _progress;
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		public byte[] bytes => _bytes;
		public string text { get { var s = Encoding.UTF8.GetString(_bytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(_bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(_bytes);
		public AssetBundle assetBundle
		{
			get
			{
				if (!_bundleMade && _done && error == null) { _bundleMade = true; _bundle = AssetBundle.Parse(_bytes, url); }
				return _bundle;
			}
		}

		public WWW(string url) : this(url, w => w.Fetch(url)) { }
		WWW(string url, Func<WWW, byte[]> job)
		{
			this.url = url;
			new Thread(() =>
			{
				try { _bytes = job(this) ?? new byte[0]; }
				catch (Exception e) { error ??= e is WebException we && we.Response is HttpWebResponse r ? (int)r.StatusCode + " " + r.StatusDescription : e.Message; }
				_done = true;
			}) { IsBackground = true }.Start();
		}

#pragma warning disable SYSLIB0014
		byte[] Fetch(string url)
		{
			if (url.StartsWith("file://"))
			{
				var path = Uri.UnescapeDataString(url.Substring(7));
				if (!File.Exists(path)) throw new IOException("Couldn't open file " + path);
				return File.ReadAllBytes(path);
			}
			var req = WebRequest.Create(url);
			req.Timeout = 30000;
			using var resp = (HttpWebResponse)req.GetResponse();
			foreach (string k in resp.Headers) responseHeaders[k.ToUpperInvariant()] = resp.Headers[k];
			responseHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription;
			using var rs = resp.GetResponseStream();
			var ms = new MemoryStream();
			var buf = new byte[65536];
			for (int n; (n = rs.Read(buf, 0, buf.Length)) > 0;)
			{
				if (_disposed) throw new OperationCanceledException("aborted");
				ms.Write(buf, 0, n);
				if (resp.ContentLength > 0) _progress = (float)ms.Length / resp.ContentLength;
			}
			return ms.ToArray();
		}
#pragma warning restore SYSLIB0014

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0) => new WWW(url, w =>
		{
			var cached = Caching.PathFor(url, version);
			if (File.Exists(cached)) return File.ReadAllBytes(cached);
			var data = w.Fetch(url);
			var actual = Crc32.Compute(data, 0, data.Length);
			if (crc != 0 && actual != crc) { w.error = "CRC Mismatch. Provided " + crc + ", calculated " + actual + " from data. Will not load AssetBundle '" + url + "'"; return null; }
			Directory.CreateDirectory(Path.GetDirectoryName(cached));
			File.WriteAllBytes(cached, data);
			return data;
		});
		public void Dispose() => _disposed = true;
	}

	public sealed class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
		internal string[] _assets, _scenes;
		readonly Dictionary<string, Object> _made = new Dictionary<string, Object>();

		/// <summary>
		/// Reads a bundle as UTF-8 text lines, each "asset &lt;name&gt;" or "scene &lt;name&gt;",
		/// unlike Unity's binary AssetBundle format. Any other non-blank line makes the whole file
		/// invalid.
		/// </summary>
		internal static AssetBundle Parse(byte[] data, string source)
		{
			var lines = Encoding.UTF8.GetString(data ?? new byte[0]).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
			if (lines.Length == 0 || lines.Any(l => !l.StartsWith("asset ") && !l.StartsWith("scene ")))
			{
				Debug.LogError("Error while loading AssetBundle '" + source + "': the file is not a valid AssetBundle (corrupted data?)");
				return null;
			}
			var b = new AssetBundle
			{
				name = Path.GetFileNameWithoutExtension(source ?? ""),
				_assets = lines.Where(l => l[0] == 'a').Select(l => l.Substring(6)).ToArray(),
				_scenes = lines.Where(l => l[0] == 's').Select(l => l.Substring(6)).ToArray()
			};
			if (_loaded.Any(o => o._assets.SequenceEqual(b._assets) && o._scenes.SequenceEqual(b._scenes)))
			{
				Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			_loaded.Add(b);
			return b;
		}
		public static AssetBundle CreateFromFile(string path) => File.Exists(path) ? Parse(File.ReadAllBytes(path), path) : null;
		public bool Contains(string name) => _assets.Any(a => a.Equals(name, StringComparison.OrdinalIgnoreCase));
		public Object Load(string name) => Load(name, typeof(Object));
		public Object Load(string name, Type type)
		{
			if (_destroyed || !Contains(name)) return null;
			if (EngineLoop.BundleAssets.TryGetValue(name, out var o) && o && type.IsInstanceOfType(o)) return o;
			if (_made.TryGetValue(name, out o) && type.IsInstanceOfType(o)) return o;
			// Unless EngineLoop.BundleAssets holds a matching live object for the name, this
			// returns a blank object of the requested type, made once per name and kept in _made,
			// rather than the stored asset Unity would load.
			return _made[name] = Blank(type, name);
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			_loaded.Remove(this);
			if (unloadAllLoadedObjects) foreach (var o in _made.Values) EngineLoop.DestroyNow(o);
			_made.Clear();
			_destroyed = true;
		}

		static Object Blank(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject)) o = EngineLoop.Prefab(() => new GameObject(name));
			else if (type.IsAbstract || type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
			else if (type == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false, false);
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	public static class Caching
	{
		/// <summary>
		/// Fixed at true in this stub, while in Unity it can be false until the cache has been set
		/// up.
		/// </summary>
		public static bool ready => true;
		static string Root => Path.Combine(Application.persistentDataPath, "UnityCache");
		internal static string PathFor(string url, int version) => Path.Combine(Root, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);
		public static bool IsVersionCached(string url, int version) => File.Exists(PathFor(url, version));
		public static bool CleanCache()
		{
			if (Directory.Exists(Root)) Directory.Delete(Root, true);
			return true;
		}
	}
}
