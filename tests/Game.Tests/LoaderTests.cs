/*
 * Tests of the Loader scene on its way to World. Each starts an AppRun, then waits on the loader's
 * labels or the current scene name; Text reads localized strings and fails the test on a missing
 * key. The second-run tests change the served copy of the content after a first run, then restart
 * with EngineLoop.Reset and App.Start in the same data folder. The cache left by the first run
 * then decides what is downloaded.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LoaderTests
	{
		/// <summary>
		/// Where the World bundle and its JSON manifest sit in the served content copy.
		/// </summary>
		const string WorldFolder = "assets.example/midalia_unity/bundles/android/1";

		static bool InWorld() => SceneManager.Instance.CurrentSceneName == "World";
		static string ErrorText() => UnityEngine.Object.FindObjectOfType<LoaderManager>()?._errorLabel.text;

		static string Text(string key)
		{
			Assert.True(LocationProvider.Instance.StringKeyExists(key), key);
			return LocationProvider.Instance.GetString(key);
		}

		[Fact]
		public void Loader_shows_its_messages_and_reaches_World_with_the_World_bundle()
		{
			using var app = new AppRun(server: true);
			var message = UnityEngine.Object.FindObjectOfType<LoadingController>();
			// The loading controller may not exist when waiting starts, so it is looked up on each
			// poll until found; ??= keeps the first one found.
			Assert.True(app.WaitFor(() => (message ??= UnityEngine.Object.FindObjectOfType<LoadingController>())?._messageLabel.text.Length > 0, 90f));
			// The message shown must be one of LoadingMessage1 to LoadingMessage7.
			Assert.Contains(message._messageLabel.text, Enumerable.Range(1, 7).Select(n => Text("LoadingMessage" + n)));
			Assert.True(app.WaitFor(InWorld, 60f));
			Assert.True(BundlesManager.Instance.IsSceneBundleReady(SceneData.SceneCategory.World));
			// The saved zips properties file must contain no NUL characters.
			Assert.DoesNotContain('\0', File.ReadAllText(app.Data + "/ZipsProperties/midaliamxZipsProperties.json"));
			Assert.Equal("MX", LocationProvider.Instance.LocationCode);
			// The super properties wait for the processed scenario, then are registered with the install date (for this build's product).
			var analytics = AnalyticsManager.Instance;
			var registered = PopupsSettingsTests.Output(() => { analytics.StartCoroutine(analytics.SetSuperProperties(AnalyticsManager.PRODUCT_MIDALIA_MX)); app.Wait(0.5f); });
			Assert.Contains("[analytics] setMixpanelSuperProperty {", registered);
			Assert.Contains("[analytics] setMixpanelSuperPropertyOnce {install_date: ", registered);
		}

		[Fact]
		public void Loader_on_a_second_run_takes_the_World_bundle_from_the_cache()
		{
			string root = null;
			using var app = new AppRun(content: r => root = r);
			Assert.True(app.WaitFor(() => InWorld() && !SceneManager.IsLoading, 60f));
			// The World bundle is deleted from the server, so the second run can reach World only
			// from the cache.
			File.Delete(Path.Combine(root, WorldFolder, "midaliaWorld.unity3d"));
			EngineLoop.Reset();
			App.Start();
			Assert.True(app.WaitFor(InWorld, 60f));
		}

		[Fact]
		public void Loader_on_a_second_run_downloads_a_World_bundle_newer_than_the_cached_one()
		{
			string root = null;
			using var app = new AppRun(content: r => root = r);
			Assert.True(app.WaitFor(() => InWorld() && !SceneManager.IsLoading, 60f));
			string bundle = Path.Combine(root, WorldFolder, "midaliaWorld.unity3d");
			// Appending changes the bundle's bytes. The manifest is rewritten as version 2 with
			// the new CRC in both fields, so the second run must fetch the bundle and cache it as
			// version 2.
			File.AppendAllText(bundle, "asset Fresh\n");
			long crc = FileHelper.GenerateCRC32(bundle);
			File.WriteAllText(Path.Combine(root, WorldFolder, "midaliaWorld.json"), "{\"version\":2,\"fileCrc\":" + crc + ",\"bundleCrc\":" + crc + "}");
			EngineLoop.Reset();
			App.Start();
			Assert.True(app.WaitFor(InWorld, 60f));
			Assert.True(Caching.IsVersionCached("file://" + app.Data + "/Temp/Bundles/temp_midaliaWorld.unity3d", 2));
		}

		[Fact]
		public void Loader_without_internet_shows_its_message_and_keeps_retrying()
		{
			using var app = new AppRun(offline: true);
			Assert.True(app.WaitFor(() => ErrorText() == Text("InternetNotFoundKey"), 90f));
			// The label is cleared and then 12 s are waited, so the message coming back shows the
			// loader retried.
			UnityEngine.Object.FindObjectOfType<LoaderManager>()._errorLabel.text = "";
			app.Wait(12f);
			Assert.Equal(Text("InternetNotFoundKey"), ErrorText());
			Assert.Equal("Loader", SceneManager.Instance.CurrentSceneName);
		}

		[Fact]
		public void Loader_refuses_a_World_bundle_whose_CRC_does_not_match()
		{
			// The manifest's CRCs are set to 1 against the real bundle. The loader must show the
			// corrupted-file error and, 10 s later, still be in Loader with the bundle not ready.
			using var app = new AppRun(content: root => File.WriteAllText(Path.Combine(root, WorldFolder, "midaliaWorld.json"), "{\"version\":1,\"fileCrc\":1,\"bundleCrc\":1}"));
			Assert.True(app.WaitFor(() => ErrorText() == Text("CorruptedFileErrorKey"), 60f));
			app.Wait(10f);
			Assert.False(BundlesManager.Instance.IsSceneBundleReady(SceneData.SceneCategory.World));
			Assert.Equal("Loader", SceneManager.Instance.CurrentSceneName);
		}

		[Fact]
		public void Loader_for_an_unknown_country_uses_the_GLOBAL_location()
		{
			// For an unknown country, GLOBAL must be both the resolved location code and the one
			// stored under CountryCodeKey.
			using var app = new AppRun(country: "ZZ");
			Assert.True(app.WaitFor(() => LocationProvider.Instance.ContentLocationResolved, 90f));
			Assert.Equal("GLOBAL", LocationProvider.Instance.LocationCode);
			Assert.Equal("GLOBAL", PlayerPrefs.GetString("CountryCodeKey"));
		}
	}
}
