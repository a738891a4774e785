// Test helpers: start the app as the host does, on a fresh data folder, optionally against the content server or a changed copy of its content.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class AppRun : IDisposable
	{
		public readonly string Data = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
		ContentServer _server;
		static System.Collections.Generic.List<(FieldInfo, object)> _initial;

		public AppRun(bool server = false, string country = "MX", bool offline = false, Action<string> content = null, bool mobileData = false, string link = null)
		{
			EngineLoop.Reset();
			// A phone starts each run in a new process: src's statics start over from their first values (the plugin
			// handles that explicit static constructors set and the read-only tables stay).
			const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			_initial ??= typeof(SceneManager).Assembly.GetTypes()
				.Where(t => !t.ContainsGenericParameters && (t.Attributes & TypeAttributes.BeforeFieldInit) != 0)
				.SelectMany(t => t.GetFields(statics)).Where(f => !f.IsLiteral && !f.IsInitOnly)
				.Select(f => (f, f.GetValue(null))).ToList();
			foreach (var (field, value) in _initial)
				field.SetValue(null, value is Array a ? a.Clone() : value is System.Collections.ICollection c ? Activator.CreateInstance(value.GetType(), c) : value);
			Environment.SetEnvironmentVariable("APP_DATA", Data);
			Environment.SetEnvironmentVariable("APP_COUNTRY", country);
			Environment.SetEnvironmentVariable("APP_OFFLINE", offline ? "1" : null);
			Environment.SetEnvironmentVariable("APP_MOBILE_DATA", mobileData ? "1" : null);
			Environment.SetEnvironmentVariable("APP_LINK", link);
			Environment.SetEnvironmentVariable("APP_SERVER", null);
			if (server || content != null)
			{
				_server = new ContentServer(content == null ? null : Copy(content));
				_server.Start(0);
				Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:" + _server.Port);
			}
			else Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:9");
			App.Start();
		}

		// A copy of the server's content under the data folder, as CHANGE (given the copy's folder) leaves it.
		string Copy(Action<string> change)
		{
			string from = Path.Combine(AppContext.BaseDirectory, "content"), root = Path.Combine(Data, "server");
			foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				var to = Path.Combine(root, Path.GetRelativePath(from, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			change(root);
			return root;
		}

		public void Wait(float seconds) => Shell.Wait(seconds);

		// ACT (a scene load) while the scene bundles count as downloaded.
		public static void Bundled(Action act)
		{
			var bundles = UnityEngine.Object.FindObjectOfType<BundlesManager>();
			bundles._disableBundles = true;
			act();
			bundles._disableBundles = false;
		}

		// Shows a game scene as SceneManager does: its bundle's scene loaded beside the current one, then LoadScene makes it the current one.
		public void OpenGame(SceneData.SceneCategory scene)
		{
			Application.LoadLevelAdditive(scene.ToString());
			Wait(0.2f);
			Bundled(() => SceneManager.Instance.LoadScene(scene, false));
			Wait(0.3f);
		}

		// Once the World has started, closes the offers that it opens with in MX (the subscription offer over the app's own) by their buttons when they
		// have come in, as a user does: they block the screen.
		public void CloseOffers()
		{
			Assert.True(WaitFor(Syvelix.BravaVo.WorldManager.WorldStarted, 90f));
			Wait(1f);
			var buttons = UnityEngine.Object.FindObjectsOfType<SubscriptionPopup>().Select(p => p._closeButton).Concat(UnityEngine.Object.FindObjectsOfType<BravaVoPopup>().Select(p => p._backButton)).ToArray();
			foreach (var b in buttons) Shell.Tap(b.gameObject);
			if (buttons.Length > 0) Wait(1f);
		}

		public bool WaitFor(Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds; t += 0.5f)
			{
				if (done()) return true;
				Shell.Wait(0.5f);
			}
			return done();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			_server?.Stop();
			try { Directory.Delete(Data, true); } catch (IOException) { }
		}
	}
}
