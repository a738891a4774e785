using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Category = SceneData.SceneCategory;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class MemoryShadowsAnimalsTests
	{
		readonly ITestOutputHelper _out;
		public MemoryShadowsAnimalsTests(ITestOutputHelper o) => _out = o;

		// Shows the game as SceneManager does once FROM is up and the game's bundle is ready: loaded beside it, then made the current scene.
		static void Open(AppRun app, Category scene, string from = "Loader")
		{
			foreach (var t in new[] { typeof(MemoryGameController), typeof(ShadowsGameController), typeof(AnimalsGameController) })
				t.GetField("_awaked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == from && !SceneManager.IsLoading, 60f));
			app.Wait(1f);
			Application.LoadLevelAdditive(scene.ToString());
			app.Wait(0.2f);
			var bundles = Object.FindObjectOfType<BundlesManager>();
			bundles._disableBundles = true;
			SceneManager.Instance.LoadScene(scene, false);
			bundles._disableBundles = false;
			app.Wait(0.3f);
		}

		[Fact]
		public void Scratch()
		{
			using var app = new AppRun();
			Open(app, Category.MemoryGame);
			app.Wait(1f);
			_out.WriteLine(Shell.Show("MemoryGame"));
			Open(app, Category.ShadowsGame);
		}
	}
}
