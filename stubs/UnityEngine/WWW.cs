// Stand-in for Unity's engine: WWW (file:// and HTTP through WebRequest on a thread), WWWForm, AssetBundle and Caching.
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
#pragma warning disable SYSLIB0014
	public sealed class WWW : IDisposable
	{
		volatile bool _done;
		volatile float _progress;
		byte[] _bytes = new byte[0];
		AssetBundle _bundle;
		bool _bundleMade;
		CancellationTokenSource _cancel = new CancellationTokenSource();
		public string url { get; }
		public string error { get; private set; }
		public bool isDone => _done;
		public float progress => _done ? 1f : _progress;
		public float uploadProgress => _done ? 1f : 0f;
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		public byte[] bytes => _bytes;
		public int size => _bytes.Length;
		public string text { get { var s = Encoding.UTF8.GetString(_bytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(_bytes); return t; } }
		public Texture2D textureNonReadable => texture;
		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(_bytes);
		public AssetBundle assetBundle
		{
			get
			{
				if (!_bundleMade && _done && error == null) { _bundleMade = true; _bundle = AssetBundle.Parse(_bytes, url); }
				return _bundle;
			}
		}

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Start(w => w.Fetch(url, postData, headers));
		}
		WWW(string url, Func<WWW, byte[]> job) { this.url = url; Start(job); }

		void Start(Func<WWW, byte[]> job) => new Thread(() =>
		{
			try { _bytes = job(this) ?? new byte[0]; }
			catch (Exception e) { error ??= e is WebException we && we.Response is HttpWebResponse r ? (int)r.StatusCode + " " + r.StatusDescription : e.Message; }
			_done = true;
		}) { IsBackground = true }.Start();

		byte[] Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			if (url.StartsWith("file://"))
			{
				var path = Uri.UnescapeDataString(url.Substring(7));
				if (!File.Exists(path)) throw new IOException("Couldn't open file " + path);
				return File.ReadAllBytes(path);
			}
			var req = (HttpWebRequest)WebRequest.Create(url);
			req.Timeout = 30000;
			if (headers != null) foreach (var h in headers) { if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value; else req.Headers[h.Key] = h.Value; }
			if (postData != null)
			{
				req.Method = "POST";
				req.ContentType ??= "application/x-www-form-urlencoded";
				using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
			}
			using var resp = (HttpWebResponse)req.GetResponse();
			foreach (string k in resp.Headers) responseHeaders[k.ToUpperInvariant()] = resp.Headers[k];
			responseHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription;
			using var rs = resp.GetResponseStream();
			var ms = new MemoryStream();
			var buf = new byte[65536];
			for (int n; (n = rs.Read(buf, 0, buf.Length)) > 0;)
			{
				_cancel.Token.ThrowIfCancellationRequested();
				ms.Write(buf, 0, n);
				if (resp.ContentLength > 0) _progress = (float)ms.Length / resp.ContentLength;
			}
			return ms.ToArray();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
		{
			return new WWW(url, w =>
			{
				var cached = Caching.PathFor(url, version);
				if (File.Exists(cached)) return File.ReadAllBytes(cached);
				var data = w.Fetch(url, null, null);
				var actual = Crc32.Compute(data, 0, data.Length);
				if (crc != 0 && actual != crc) { w.error = "CRC Mismatch. Provided " + crc + ", calculated " + actual + " from data. Will not load AssetBundle '" + url + "'"; return null; }
				Directory.CreateDirectory(Path.GetDirectoryName(cached));
				File.WriteAllBytes(cached, data);
				return data;
			});
		}
		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace("+", " "));
		public void Dispose() => _cancel.Cancel();
	}
#pragma warning restore SYSLIB0014

	public sealed class WWWForm
	{
		readonly List<(string name, byte[] data, string file, string type)> _fields = new List<(string, byte[], string, string)>();
		readonly string _boundary = "----" + Guid.NewGuid().ToString("N");
		bool Multipart => _fields.Any(f => f.file != null);
		public void AddField(string fieldName, string value) => _fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream") => _fields.Add((fieldName, contents, fileName, mimeType));
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded" };
		public byte[] data
		{
			get
			{
				if (!Multipart) return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.data)))));
				var ms = new MemoryStream();
				void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in _fields)
				{
					W("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.type : "") + "\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					W("\r\n");
				}
				W("--" + _boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
	public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

	public sealed class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
		internal string[] _assets, _scenes;
		readonly Dictionary<string, Object> _made = new Dictionary<string, Object>();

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
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => Parse(binary, "memory");
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			var r = new AssetBundleCreateRequest();
			EngineLoop.Later(1, () => { r.assetBundle = Parse(binary, "memory"); r._done = true; });
			return r;
		}
		public Object mainAsset => _assets.Length > 0 ? Load(_assets[0]) : null;
		public bool Contains(string name) => _assets.Any(a => a.Equals(name, StringComparison.OrdinalIgnoreCase));
		public Object Load(string name) => Load(name, typeof(Object));
		public Object Load(string name, Type type)
		{
			if (_destroyed || !Contains(name)) return null;
			if (EngineLoop.BundleAssets.TryGetValue(name, out var o) && o && type.IsInstanceOfType(o)) return o;
			if (_made.TryGetValue(name, out o) && type.IsInstanceOfType(o)) return o;
			return _made[name] = Blank(type, name);
		}
		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			var r = new AssetBundleRequest();
			EngineLoop.Later(1, () => { r.asset = Load(name, type); r._done = true; });
			return r;
		}
		public Object[] LoadAll() => _assets.Select(a => Load(a)).ToArray();
		public Object[] LoadAll(Type type) => _assets.Select(a => Load(a, type)).Where(o => o).ToArray();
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
		public static bool ready => true;
		public static bool enabled { get; set; } = true;
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		public static long maximumAvailableDiskSpace { get; set; } = 4L << 30;
		static string Root => Path.Combine(Application.persistentDataPath, "UnityCache");
		public static long spaceOccupied => Directory.Exists(Root) ? new DirectoryInfo(Root).GetFiles().Sum(f => f.Length) : 0;
		public static long spaceFree => maximumAvailableDiskSpace - spaceOccupied;
		internal static string PathFor(string url, int version) => Path.Combine(Root, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);
		public static bool IsVersionCached(string url, int version) => File.Exists(PathFor(url, version));
		public static bool CleanCache()
		{
			if (Directory.Exists(Root)) Directory.Delete(Root, true);
			return true;
		}
	}
}
