/*
 * Tests how a launch scenario's offers and deep links behave across app starts. Start resets the
 * static state a new process would have through Fresh, then launches an AppRun against the content
 * server for one country, optionally with a launch link. ToWorld waits until
 * WorldManager.WorldStarted reports true, and Offered looks for the MX scenario's popup title
 * among the live UILabels. The scenario tests count open windows through WindowsManager's stack
 * size, and they swap a location's embedded scenario text before calling ProcessScenario so that
 * HandleOnOpen acts on the edited events.
 */
using System;
using System.Linq;
using System.Reflection;
using Host;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class ScenarioLinksTests
	{
		const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;

		// A phone starts each run in a new process: the World has not started and its intro has not played.
		static void Fresh()
		{
			// This private static flag is set by reflection because it would otherwise carry over
			// from an earlier test in the same process.
			typeof(WorldManager).GetField("_canMove", Static).SetValue(null, false);
			SceneStateUtils.SetSceneState("intro_started", false);
		}

		// LINK: the link whose intent launches the app.
		static AppRun Start(string country, string link = null)
		{
			Fresh();
			return new AppRun(server: true, country: country, link: link);
		}

		static void ToWorld(AppRun app) => Assert.True(app.WaitFor(WorldManager.WorldStarted, 60f));

		// The shipped MX scenario's offer (its popup title) is on screen.
		static bool Offered() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "Todos los videos y juegos");

		static int Windows => WindowsManager.Instance.GetStackSize();

		#region Scenario
		[Fact]
		public void FirstOpen_offer_shows_on_the_first_start_only()
		{
			using var app = Start("MX");
			ToWorld(app);
			app.Wait(0.5f);
			Assert.True(Offered());
			// Resetting the loop, the private scene-load semaphore and the World flags lets
			// App.Start run a second start inside the same AppRun.
			EngineLoop.Reset();
			typeof(SceneManager).GetField("_loadSceneSemaphore", Static).SetValue(null, 0);
			Fresh();
			App.Start();
			ToWorld(app);
			app.Wait(0.5f);
			Assert.False(Offered());
		}

		[Fact]
		public void Subscribed_user_gets_no_offer_on_open()
		{
			using var app = Start("MX");
			// The subscription is set once the World scene is current but before the World has
			// started, so the first open already sees a subscribed user.
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World", 60f));
			SubscriptionManager.Instance.SetSubscribed(true);
			ToWorld(app);
			app.Wait(0.5f);
			Assert.False(Offered());
			// No pref key ending in FirstOpenKey was written, so the first open was not recorded
			// either.
			Assert.DoesNotContain(EngineLoop.Prefs.Keys, k => k.EndsWith("FirstOpenKey"));
		}

		// A scenario whose `open` event is the MX offer: it shows on an open at most every 3 hours.
		[Fact]
		public void Open_offer_shows_again_only_after_three_hours()
		{
			using var app = Start("US");
			ToWorld(app);
			// The MX scenario has its open_first event renamed to open and is put on the US
			// location, so only the edited scenario fires.
			LocationProvider.Instance.CurrentContentLocation._embeddedScenario = new TextAsset(Mx().Replace("\"open_first\"", "\"open\""));
			ScenarioManager.Instance.ProcessScenario("");
			Assert.Equal(0, Windows);
			// The first open pushes the offer window, and an immediate second open adds none.
			ScenarioManager.Instance.HandleOnOpen();
			Assert.Equal(1, Windows);
			ScenarioManager.Instance.HandleOnOpen();
			Assert.Equal(1, Windows);
			// Setting LastOpenKey to 3 hours and 1 minute ago puts the last open just past the
			// 3-hour gap, so the next open shows a second window.
			PlayerPrefs.SetString("LastOpenKey", DateTime.Now.AddHours(-3).AddMinutes(-1).ToString());
			ScenarioManager.Instance.HandleOnOpen();
			Assert.Equal(2, Windows);
		}

		static string Mx() => LocationProvider.Instance._supportedLocations.Locations.Single(l => l.LocationCode == "MX").EmbeddedScenario.text;

		[Fact]
		public void Free_videos_are_the_allowed_ids_or_all_in_trial_mode()
		{
			// Replacing TRIAL sets trial_mode. With false, only the listed ids are free: fox01
			// matches even though it follows a comma and a space, and bear02 does not. With true,
			// every id is free.
			const string json = "{\"id\":7,\"name\":\"t\",\"applicationParameters\":{\"allowed_videos_ids\":\"bear01, fox01\",\"trial_mode\":TRIAL},\"scenarioEvents\":{\"click_locked_video\":[{\"action\":\"start_trial\",\"context\":{\"trial_days\":\"3\"}}],\"click_subscription_settings\":[{\"action\":\"start_trial\",\"context\":{\"trial_days\":\"3\"}}]}}";
			var s = new Scenario(json.Replace("TRIAL", "false"), "");
			Assert.True(s.IsValid);
			Assert.True(s.IsVideoFree("fox01"));
			Assert.False(s.IsVideoFree("bear02"));
			Assert.True(new Scenario(json.Replace("TRIAL", "true"), "").IsVideoFree("bear02"));
		}
		#endregion

		#region Links
		// One link a branch: an action's link, a known link without an action, an unknown one, and no link at all.
		[Theory]
		[InlineData("bravavo://settings", typeof(SettingsAction))]
		[InlineData("bravavo://home", null)]
		[InlineData("bravavo://nowhere", null)]
		[InlineData("settings", null)]
		public void Link_builds_its_action_and_a_bad_link_none(string url, Type action)
		{
			// The null-conditional turns a missing action into a null type, so each null case
			// compares equal to its null expected type.
			Assert.Equal(action, UrlSchemeAction.BuildAction(url, false)?.GetType());
		}

		[Fact]
		public void Playground_link_opens_its_game()
		{
			using var app = Start("US");
			ToWorld(app);
			// The MemoryGame scene must be ready before the link is opened.
			Assert.True(app.WaitFor(() => SceneManager.Instance.IsSceneReady(SceneData.SceneCategory.MemoryGame), 90f));
			Shell.OpenUrl("bravavo://playground/memory");
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<MemoryGameController>() != null, 10f));
			Assert.Equal("MemoryGame", SceneManager.Instance.CurrentSceneName);
		}

		[Fact]
		public void Link_that_launches_the_app_opens_Settings_once_the_World_has_started()
		{
			using var app = Start("US", "bravavo://settings");
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World", 60f));
			// The link is held while the World scene is up but not started, and Settings opens
			// only after WorldStarted.
			Assert.Null(Object.FindObjectOfType<SettingsScreen>());
			ToWorld(app);
			app.Wait(0.5f);
			Assert.NotNull(Object.FindObjectOfType<SettingsScreen>());
		}

		[Fact]
		public void Link_that_launches_the_app_yields_to_the_first_open_offer()
		{
			using var app = Start("MX", "bravavo://settings");
			ToWorld(app);
			app.Wait(0.5f);
			// When the MX first-open offer and a launch link meet, the offer shows and Settings
			// does not.
			Assert.True(Offered());
			Assert.Null(Object.FindObjectOfType<SettingsScreen>());
		}
		#endregion
	}
}
