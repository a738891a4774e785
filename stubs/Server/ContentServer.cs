// Stand-in for the app's content servers: serves content/ over HTTP on 127.0.0.1, the first path segment being the host the app asked.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class ContentServer
{
	HttpListener _listener;
	readonly string _root;

	public int Port { get; private set; }

	public ContentServer(string root = null)
	{
		_root = Path.GetFullPath(root ?? Path.Combine(AppContext.BaseDirectory, "content"));
	}

	// Port 0 picks a free loopback port.
	public void Start(int port = 0)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		new Thread(() => {
			try
			{
				while (true)
				{
					var ctx = _listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		_listener.Close();
	}

	void Handle(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		var res = ctx.Response;
		byte[] body = null;
		try { body = Get(path); }
		catch (Exception e) { Console.WriteLine("[server] error " + e.Message); }
		// A request still open when the server stops has no response left to answer on.
		try
		{
			res.StatusCode = body == null ? 404 : 200;
			body ??= Encoding.UTF8.GetBytes("not found\n");
			res.ContentLength64 = body.Length;
			Console.WriteLine("[server] " + res.StatusCode + " " + ctx.Request.HttpMethod + " " + path + " " + body.Length);
			res.OutputStream.Write(body, 0, body.Length);
			res.Close();
		}
		catch (Exception) { }
	}

	// The file at the path; else the same name without the texture-compression and resolution
	// suffixes the app adds (_etc_half...); else, under kids/<country>/, the shared kids/mx/ one.
	// A folder whose name ends in .zip is served zipped. X.json, when absent, describes the X.unity3d
	// or X.zip beside it: version (the nearest numeric folder above), CRC-32 and size of its bytes.
	byte[] Get(string path)
	{
		// The promo service is a licence server: it refuses every code, granting no days.
		if (path == "/promo.example/api/1.0/promocodes/redeem")
			return Json("\"success\":false,\"message\":\"code not accepted\",\"trial_days\":0,\"subscription_days\":0");
		string plain = Regex.Replace(path, @"(_(atc|dxt|pvrtc|etc|a8))?(_(half|quarter))?(\.\w+)$", "$5");
		foreach (var p in new[] { path, plain }.SelectMany(p => new[] { p, Regex.Replace(p, "/kids/[a-z]+/", "/kids/mx/") }))
		{
			string full = Path.Combine(_root, p.TrimStart('/'));
			if (File.Exists(full))
				return File.ReadAllBytes(full);
			if (Directory.Exists(full) && full.EndsWith(".zip"))
				return Zip(full);
		}
		if (!path.EndsWith(".json"))
			return null;
		string stem = path[..^5];
		int version = path.Split('/').Reverse().Select(s => int.TryParse(s, out int v) ? v : 0).FirstOrDefault(v => v > 0, 1);
		byte[] bundle = Get(stem + ".unity3d");
		if (bundle != null)
			return Json("\"version\":" + version + ",\"fileCrc\":" + Crc(bundle) + ",\"bundleCrc\":" + Crc(bundle) + ",\"size\":" + bundle.Length);
		byte[] zip = Get(stem + ".zip");
		if (zip != null)
			return Json("\"version\":" + version + ",\"crc\":" + Crc(zip) + ",\"size\":" + zip.Length);
		return null;
	}

	static byte[] Json(string members) => Encoding.UTF8.GetBytes("{" + members + "}");

	// CRC-32 (IEEE), as SharpZipLib's Crc32 that HTTPDownloader checks downloads with.
	static uint Crc(byte[] data)
	{
		uint c = ~0u;
		foreach (byte b in data)
		{
			c ^= b;
			for (int k = 0; k < 8; k++)
				c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1)));
		}
		return ~c;
	}

	// Same bytes on every request (sorted entries, fixed dates), so the CRC in X.json holds.
	static byte[] Zip(string dir)
	{
		var ms = new MemoryStream();
		using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				var entry = zip.CreateEntry(Path.GetFileName(f));
				entry.LastWriteTime = new DateTimeOffset(2015, 1, 1, 0, 0, 0, TimeSpan.Zero);
				using var s = entry.Open();
				s.Write(File.ReadAllBytes(f));
			}
		return ms.ToArray();
	}
}
