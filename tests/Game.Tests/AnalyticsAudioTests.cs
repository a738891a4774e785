/*
 * Tests of the audio and analytics singletons, each run on a fresh AppRun. Most tests wait,
 * through Loader, for the offline Loader scene and its audio data, then drive AudioManager
 * directly and check its sources, end-of-sound callbacks and volume. The relaunch test works
 * differently: it starts against the content server, reaches World, stores a session count in
 * PlayerPrefs, restarts the app with EngineLoop.Reset and App.Start, and reads the super
 * properties the app prints.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class AnalyticsAudioTests
	{
		// The app offline in its Loader scene, whose sound (Vignette, 2.5 s) AudioManager plays.
		static AppRun Loader()
		{
			var app = new AppRun(offline: true);
			// Both conditions are needed: the sound tests look clips up by name, so the audio data
			// collection must be loaded as well as the scene.
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "Loader" && AudioManager.Instance.AudioDataCollection != null, 30f));
			return app;
		}

		/// <summary>
		/// The mute test checks each of these, so sources added for dynamic playback count as well.
		/// </summary>
		static AudioSource[] Sources() => AudioManager.Instance.GetComponents<AudioSource>();

		[Fact]
		public void AudioManager_and_FlurryManager_stay_single_when_the_first_scene_brings_them_again()
		{
			using var app = Loader();
			var audio = AudioManager.Instance;
			var flurry = FlurryManager.Instance;
			// Second copies are added the way a scene bringing them would. After 0.2 s each type
			// must be found exactly once, as the instance taken before, so it is the newcomers
			// that go.
			new GameObject("FlurryManager").AddComponent<FlurryManager>();
			new GameObject("AudioManager").AddComponent<AudioManager>();
			app.Wait(0.2f);
			Assert.Same(flurry, Object.FindObjectsOfType<FlurryManager>().Single());
			Assert.Same(audio, Object.FindObjectsOfType<AudioManager>().Single());
			Assert.Same(audio, AudioManager.Instance);
		}

		[Fact]
		public void AudioManager_end_of_sound_callback_may_play_the_next_sound()
		{
			using var app = Loader();
			int first = 0, second = 0;
			// The callback starts the same sound again from inside the end-of-sound notice.
			// Vignette lasts 2.5 s, so the second callback is due about 5 s in, within the 10 s
			// wait.
			AudioManager.Instance.Play("Vignette", id => { first++; AudioManager.Instance.Play("Vignette", _ => second++); });
			Assert.True(app.WaitFor(() => second > 0, 10f));
			// The extra second would let a repeated notice show up. Each counter must stay at 1,
			// and the engine loop must have logged no InvalidOperationException.
			app.Wait(1f);
			Assert.Equal(1, first);
			Assert.Equal(1, second);
			Assert.DoesNotContain(EngineLoop.Errors, e => e is InvalidOperationException);
		}

		[Fact]
		public void AudioManager_StopBackgroundWithFade_fades_the_music_out_and_stops_it()
		{
			using var app = Loader();
			AudioManager.Instance.PlayLoading();
			// The test waits for the loading music to reach full volume, so the fade that follows
			// starts from about 1.
			Assert.True(app.WaitFor(() => AudioManager.Instance.audio.volume >= 0.99f, 5f));
			AudioManager.Instance.StopBackgroundWithFade();
			Assert.True(app.WaitFor(() => !AudioManager.Instance.audio.isPlaying, 5f));
			Assert.True(AudioManager.Instance.audio.volume <= 0.01f);
		}

		[Fact]
		public void AudioManager_mute_silences_the_sounds_of_dynamic_sources_before_and_after_it()
		{
			using var app = Loader();
			AudioManager.Instance.PlayWithDynamicAudioSource("Vignette");
			// Mute is set between two dynamic plays, so both a source made before it and one made
			// after it are checked.
			AudioManager.Instance.SetMute(true);
			AudioManager.Instance.PlayWithDynamicAudioSource("Vignette");
			Assert.All(Sources(), a => Assert.True(a.mute));
			AudioManager.Instance.SetMute(false);
			Assert.All(Sources(), a => Assert.False(a.mute));
		}

		[Fact]
		public void Super_properties_on_a_relaunch_within_five_minutes_carry_the_stored_session_number()
		{
			using var app = new AppRun(server: true);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World" && !SceneManager.IsLoading, 90f));
			// Four sessions counted before; the app is started again within five minutes of this session's start.
			PlayerPrefs.SetInt("SessionNumber", 4);
			PlayerPrefs.Save();
			// Simulates a relaunch in the same data folder: the engine loop is cleared and the app
			// is started again, keeping PlayerPrefs and the environment the AppRun set.
			EngineLoop.Reset();
			App.Start();
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World" && !SceneManager.IsLoading, 90f));
			// The super properties driven with this build's product, as the Loader test does.
			var analytics = AnalyticsManager.Instance;
			var registered = PopupsSettingsTests.Output(() => { analytics.StartCoroutine(analytics.SetSuperProperties(AnalyticsManager.PRODUCT_MIDALIA_MX)); app.Wait(0.5f); });
			// The stored count of 4 must be registered as stored, not increased.
			Assert.Contains("session_number: 4", registered);
		}
	}
}
