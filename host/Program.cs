// The start: does Unity's part on a phone (settings, content hosts, scenes) and runs the console.
using System;
using System.IO;
using System.Net;
using UnityEngine;

namespace Host
{
	static class Program
	{
		static void Main(string[] args)
		{
			App.Start();
			using var input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			Shell.Run(input);
		}
	}

	public static class App
	{
		static readonly string[] Hosts = { "assets.example", "bucket.example", "content.example", "geo.example", "m.mx.example", "m.mx.terms.example", "m.terms.example", "promo.example", "support.example", "support.kidsapp.example" };
		public static string Server = "http://127.0.0.1:8090";

		static string Env(string name) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : null;

		// Settings, content hosts, scene builders, the activity with the intent that launches it (APP_LINK), then the first scene, as the phone starts the app.
		public static void Start()
		{
			SetHour(Env("APP_HOUR"));
			Redirect(Env("APP_SERVER") ?? Server);
			Scenes.Register();
			Activity("onCreate");
			EngineLoop.Build(FirstScene.Build, Scenes.First);
		}

		// Calls METHOD of the app's Android activity, as the phone does.
		public static void Activity(string method, params object[] args)
		{
			using var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			player.GetStatic<AndroidJavaObject>("currentActivity").Call(method, args);
		}

		// Points every *.example host that src names at the content server, which keeps the host as the first path segment.
		public static void Redirect(string server)
		{
			Server = server.TrimEnd('/');
#pragma warning disable SYSLIB0014
			foreach (var h in Hosts)
			{
				WebRequest.RegisterPrefix("http://" + h + "/", Creator.One);
				WebRequest.RegisterPrefix("https://" + h + "/", Creator.One);
			}
		}

		sealed class Creator : IWebRequestCreate
		{
			internal static readonly Creator One = new Creator();
			public WebRequest Create(Uri uri) => WebRequest.CreateDefault(new Uri(Server + "/" + uri.Host + uri.PathAndQuery));
		}
#pragma warning restore SYSLIB0014

		// APP_HOUR: shifts the process's time zone so that the local clock (DateTime.Now) reads that hour now.
		public static void SetHour(string hour)
		{
			if (!int.TryParse(hour, out int h)) return;
			int off = ((h - DateTime.UtcNow.Hour) % 24 + 24) % 24;
			if (off > 12) off -= 24;
			Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (off == 0 ? "" : off > 0 ? "-" + off : "+" + -off));
			TimeZoneInfo.ClearCachedData();
		}
	}
}
