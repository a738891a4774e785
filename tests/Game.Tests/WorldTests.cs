/*
 * Tests the World scene: the train of wagons on circles, the intro, day and night, the parent menu
 * and the content refresh. Start launches against the content server as US, optionally editing the
 * content copy first. World waits until a locomotive exists and the parachute intro has ended.
 * Edit is shared with VideoWagonTests and rewrites one data file of the content copy. Wagon angles
 * are read from each wagon's CircleController. Back here also waits for the World root to hide and
 * then show again around the VideoWagon scene.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class WorldTests
	{
		// The app started against the content server.
		static AppRun Start(Action<string> content = null) => new AppRun(server: true, country: "US", content: content);

		// ... once the World's intro has run.
		static AppRun World(Action<string> content = null)
		{
			var app = Start(content);
			// The intro is over once no ParachuteController is left.
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<LocomotiveController>() != null && Object.FindObjectOfType<ParachuteController>() == null, 120f));
			return app;
		}

		static VideoWagonController Wagon(string id) => Object.FindObjectsOfType<VideoWagonController>().Single(w => w.WagonId == id);

		static GameObject Root => Shell.Find(WorldScene.Name);

		[Fact]
		public void Tapping_a_wagon_turns_it_to_the_top_and_loads_its_scene_and_coming_back_zooms_out()
		{
			using var app = World();
			var fox = Wagon("fox");
			var camera = Camera.main;
			// The test waits until the fox wagon's spinner object is gone before tapping it.
			Assert.True(app.WaitFor(() => fox._spinObject == null, 90f));
			Shell.Tap(fox.gameObject);
			Assert.True(app.WaitFor(() => fox._glowObject.activeSelf, 5f));
			// The tapped wagon turns to the top, at 90 degrees give or take 1.5.
			Assert.InRange(fox.GetComponent<CircleController>().AngleInDegrees, 88.5f, 91.5f);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "VideoWagon", 10f));
			Assert.Equal("fox", WagonManager.Character.id);
			// The camera sits at z -4 while the wagon scene is shown and returns to -10 after
			// Back.
			Assert.Equal(-4f, camera.transform.localPosition.z);
			Back(app);
			Assert.True(app.WaitFor(() => camera.transform.localPosition.z == -10f, 3f));
			Assert.False(fox._glowObject.activeSelf);
		}

		// The VideoWagon scene's back button, once that scene is shown.
		static void Back(AppRun app)
		{
			// The World root is deactivated while VideoWagon is shown, so waiting for that keeps
			// the tap from coming before the scene is up.
			Assert.True(app.WaitFor(() => !Root.activeSelf, 10f));
			Shell.Tap(Shell.Find("VideoWagon/UI/BackButton"));
			Assert.True(app.WaitFor(() => Root.activeSelf && SceneManager.Instance.CurrentSceneName == "World", 10f));
		}

		[Fact]
		public void Tapping_the_locomotive_or_going_to_it_enters_nothing()
		{
			using var app = World();
			// WagonPosition -1 is the locomotive. Neither tapping it nor GoToWagon(0) may leave
			// the World or log an error.
			Shell.Tap(Object.FindObjectsOfType<WagonController>().Single(w => w.WagonPosition == -1).gameObject);
			LocomotiveController.GoToWagon(0);
			app.Wait(2f);
			Assert.Equal("World", SceneManager.Instance.CurrentSceneName);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void Dragging_the_world_turns_the_train_with_inertia_and_its_ends_spring_back()
		{
			using var app = World();
			CircleController loco = WorldManager.FirstLocomotiveCircleController, last = WorldManager.LastLocomotiveCircleController;
			// The locomotive starts near 90 degrees. A 300-unit drag to the right turns it below
			// 85, and it springs back to 90 within 3 seconds.
			Assert.InRange(loco.AngleInDegrees, 90f, 91f);
			Shell.Drag(Root, 300f, 0f);
			Assert.True(loco.AngleInDegrees < 85f);
			app.Wait(3f);
			Assert.Equal(90f, loco.AngleInDegrees, 0.01f);

			// A drag to the left keeps turning the train by more than a degree after release. The
			// last wagon ends at 90 degrees or less, and the angle then holds still.
			Shell.Drag(Root, -200f, 0f);
			float released = loco.AngleInDegrees;
			app.Wait(3f);
			Assert.True(loco.AngleInDegrees > released + 1f);
			Assert.True(last.AngleInDegrees <= 90.01f);
			float settled = loco.AngleInDegrees;
			app.Wait(1f);
			Assert.Equal(settled, loco.AngleInDegrees, 0.01f);
		}

		[Fact]
		public void Lifting_a_finger_held_since_the_intro_gives_the_train_no_speed()
		{
			using var app = Start();
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<ParachuteController>() != null, 60f));
			// A touch held from the intro into the started World must give the train no speed when
			// it is lifted.
			Shell.TouchDown(new Vector2(100f, 750f));
			Assert.True(app.WaitFor(WorldManager.WorldStarted, 60f));
			Shell.TouchUp();
			app.Wait(0.1f);
			Assert.Equal(0f, WorldManager.FirstLocomotiveCircleController.Speed);
		}

		[Fact]
		public void A_circle_placed_by_Init_wraps_on_the_arc_it_is_given()
		{
			using var app = World();
			var circle = new GameObject("Circle").AddComponent<CircleController>();
			circle._autoInitialize = false;
			// The 10 passed to Init reads back as 10 degrees.
			circle.Init(2f, Vector2.zero, 10f, 180);
			Assert.Equal(10f, circle.AngleInDegrees);
		}

		[Fact]
		public void Back_key_on_the_World_quits()
		{
			using var app = World();
			// Escape is also what Unity reports for Android's back key.
			Shell.Execute("key Escape");
			Assert.True(EngineLoop.QuitRequested);
		}

		[Fact]
		public void Night_at_21_and_day_at_10_reach_every_listener()
		{
			// TZ and APP_HOUR are restored in finally, and the time zone cache is cleared, so
			// later tests see the real clock.
			string tz = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("APP_HOUR", "21");
			try
			{
				using var app = World();
				app.Wait(3f);
				AssertTime(true);
				// The night music's fade-in (a step a frame) is over before the hour turns.
				Assert.True(app.WaitFor(() => AudioManager.Instance.audio.volume >= 1f, 10f));
				// After each hour change the test waits 11 seconds for every listener to switch.
				App.SetHour("10");
				app.Wait(11f);
				AssertTime(false);
				App.SetHour("21");
				app.Wait(11f);
				AssertTime(true);
			}
			finally
			{
				Environment.SetEnvironmentVariable("APP_HOUR", null);
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}
		}

		static void AssertTime(bool night)
		{
			var sky = Object.FindObjectOfType<SkyController>();
			Assert.All(sky._stars, s => Assert.Equal(night, s.renderer.enabled));
			Assert.All(sky.GetComponentsInChildren<CircleController>(), c => Assert.Equal(!night, c.renderer.enabled));
			Assert.All(Object.FindObjectOfType<MountainsController>().GetComponentsInChildren<SpriteRenderer>(), m => Assert.EndsWith(night ? "night" : "day", m.sprite.name));
			// The night and day background colors are compared exactly as set.
			Assert.Equal(night ? new Color(0.039f, 0.058f, 0.321f) : new Color(0.376f, 0.859f, 0.906f), Object.FindObjectOfType<BackgroundController>()._solidBackground.renderer.material.color);
			Assert.Equal(night, Shell.Find("NightSky").activeSelf);
			Assert.Equal(!night, Shell.Find("DaySky").activeSelf);
			// At night each DayCycleColorController sprite is dark (red under 0.4), and by day it
			// is near white (red over 0.95).
			Assert.All(Object.FindObjectsOfType<DayCycleColorController>(), t => Assert.True(night ? t.renderer is SpriteRenderer { color.r: < 0.4f } : t.renderer is SpriteRenderer { color.r: > 0.95f }));
			Assert.Equal(night, Object.FindObjectOfType<LightController>().GetComponent<UITexture>().enabled);
			Assert.Contains(AudioManagerClips(), c => c == (night ? "NightMusic" : "DayMusic"));
		}

		/// <summary>
		/// Names of the clips that AudioManager's child sources are playing at the moment.
		/// </summary>
		static string[] AudioManagerClips() => AudioManager.Instance.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying && a.clip != null).Select(a => a.clip.name).ToArray();

		[Fact]
		public void Intro_sky_fades_out_to_clear_and_the_camera_descends_with_Lupi_on_his_parachute()
		{
			using var app = Start();
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<ParachuteController>() != null, 60f));
			var fading = Object.FindObjectOfType<ParachuteController>()._background.renderer;
			app.Wait(0.5f);
			Assert.InRange(fading.material.color.a, 0.1f, 0.9f);
			Renderer sky = null;
			// The sky renderer is read again on each poll because the ParachuteController can go
			// away. It ends disabled at alpha 0.
			Assert.True(app.WaitFor(() => (sky = Object.FindObjectOfType<ParachuteController>()?._background.renderer) is { enabled: false }, 60f));
			Assert.Equal(0f, sky.material.color.a);
			var camera = Shell.Find(WorldScene.Name + "/Camera").transform;
			var lupi = Shell.Find("ParachuteLupi").transform;
			float y = camera.position.y;
			Vector3 at = lupi.position;
			app.Wait(1f);
			// Within a second the camera moves down by at least 0.1 but stays above 0, and Lupi
			// moves.
			Assert.InRange(camera.position.y, 0.01f, y - 0.1f);
			Assert.NotEqual(at, lupi.position);
		}

		[Fact]
		public void ParentMenu_peeks_after_7s_hides_after_3s_drags_open_and_opens_the_settings()
		{
			using var app = World();
			var tab = ParentMenu.Instance;
			// The tab, enabled as the intro ends, starts away and is put in its place on the frame after.
			app.Wait(0.1f);
			Assert.Equal(tab.rightX, tab.transform.localPosition.x);
			// The tab peeks in at leftX within 8 seconds and is back at rightX 3 seconds later. A
			// 60-unit drag to the left opens it again.
			app.Wait(8f);
			Assert.Equal(tab.leftX, tab.transform.localPosition.x);
			app.Wait(3f);
			Assert.Equal(tab.rightX, tab.transform.localPosition.x);
			Shell.Drag(tab.gameObject, -60f, 0f);
			app.Wait(1f);
			Assert.Equal(tab.leftX, tab.transform.localPosition.x);
			Shell.Tap(Shell.Find("SettingsButton"));
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<SettingsScreen>() != null, 3f));
		}

		// Replaces FROM by TO in the data FILE (the main JSON, a character's) of the content copy at CONTENT.
		internal static void Edit(string content, string file, string from, string to)
		{
			string path = Path.Combine(content, "content.example/kids/mx/data", file);
			// Every occurrence of FROM is replaced, and a FROM that is not in the file leaves the
			// file as it was.
			File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
		}

		[Fact]
		public void Wagons_show_the_image_when_downloaded_and_the_retry_button_when_it_fails()
		{
			// The bear image path is pointed at images/none.png, so bear's image load fails while
			// fox's succeeds.
			using var app = World(content => Edit(content, "bravavo_main.json", "images/bear.png", "images/none.png"));
			VideoWagonController bear = Wagon("bear"), fox = Wagon("fox");
			Assert.True(app.WaitFor(() => fox._spinObject == null && !bear._spinObject.renderer.enabled, 90f));
			Assert.Equal("fox", fox._imageObject.renderer.material.mainTexture.name);
			Assert.True(fox._imageObject.renderer.enabled);
			Assert.True(bear._reloadButtonObject.renderer.enabled);
			Assert.False(bear._imageObject.renderer.enabled);
		}

		[Fact]
		public void Tapping_the_train_light_toggles_it_and_Lupi_whistles()
		{
			using var app = World();
			var light = Object.FindObjectOfType<LightController>();
			bool on = light.GetComponent<UITexture>().enabled;
			Shell.Tap(light.gameObject);
			Assert.NotEqual(on, light.GetComponent<UITexture>().enabled);
			// The clip checked matches the new state: TrainLightOff when the light was on.
			Assert.Contains(on ? "TrainLightOff" : "TrainLightOn", AudioManagerClips());
			Shell.Tap(Object.FindObjectOfType<LupiController>().gameObject);
			Assert.Contains("LupiWhistle", AudioManagerClips());
		}

		[Fact]
		public void Refresh_after_30_minutes_rebuilds_the_train_from_the_new_main_json()
		{
			string content = null;
			using var app = World(c => content = c);
			Assert.Equal(new[] { "bear", "fox" }, Object.FindObjectsOfType<VideoWagonController>().Select(w => w.WagonId).OrderBy(i => i));
			// fox becomes owl in the main JSON, and the last update check is set 31 minutes back,
			// past the 30-minute refresh gap.
			Edit(content, "bravavo_main.json", "\"id\": \"fox\"", "\"id\": \"owl\"");
			PlayerPrefs.SetString("LastUpdateCheckInTicks", DateTime.Now.AddMinutes(-31).Ticks.ToString());

			var bear = Wagon("bear");
			Assert.True(app.WaitFor(() => bear._spinObject == null, 90f));
			// Coming back from a wagon brings up the LoadNewDataScreen, after which the train
			// holds bear and owl.
			Shell.Tap(bear.gameObject);
			Back(app);
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<LoadNewDataScreen>() != null, 10f));
			Assert.True(app.WaitFor(() => Object.FindObjectsOfType<VideoWagonController>().Any(w => w.WagonId == "owl"), 90f));
			Assert.Equal(new[] { "bear", "owl" }, Object.FindObjectsOfType<VideoWagonController>().Select(w => w.WagonId).OrderBy(i => i));
			var owl = Wagon("owl");
			Assert.True(app.WaitFor(() => owl._spinObject == null, 90f));
		}
	}
}
