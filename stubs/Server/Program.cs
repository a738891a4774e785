// Stand-in for the app's content servers: starts ContentServer on 127.0.0.1 (--port N, APP_SERVER_PORT, default 8090).
using System;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		int i = Array.IndexOf(args, "--port");
		string port = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("APP_SERVER_PORT");
		var server = new ContentServer();
		server.Start(string.IsNullOrEmpty(port) ? 8090 : int.Parse(port));
		Console.WriteLine("Serving content on http://127.0.0.1:" + server.Port + "/ (http://HOST/PATH of the app as /HOST/PATH)");
		Thread.Sleep(Timeout.Infinite);
	}
}
