/*
 * Drives the Magic Piano game through a running AppRun and checks its sounds, key sprites, falling
 * notes and carousel. Each test builds its own AppRun in a using block and shows the game with
 * Open. It then acts through Shell taps, EngineLoop touches or shell commands, and reads state
 * back from scene objects and AudioManager's sources. Open, Go and Playing are internal so the
 * other test classes import them with using static.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Category = SceneData.SceneCategory;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class PianoTests
	{
		// Shows a game scene as SceneManager does once the scene FROM is up: the game's bundle scene is loaded additively beside it, then LoadScene makes it the current one.
		internal static SceneController Open(AppRun app, Category scene, Category from = Category.Loader)
		{
			// Fails the test unless the FROM scene is current and idle within 40 seconds; the
			// extra 2 seconds let it settle before the game is opened.
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == from.ToString() && !SceneManager.IsLoading, 40f));
			app.Wait(2f);
			app.OpenGame(scene);
			// Single throws unless exactly one SceneController has the scene's name, so a
			// duplicate controller fails here as well as a missing one.
			return Object.FindObjectsOfType<SceneController>().Single(s => s.Name == scene.ToString());
		}

		// SceneManager.LoadScene while the scene's bundle counts as downloaded.
		internal static void Go(AppRun app, Category scene)
		{
			// Bundled wraps only the LoadScene call; the 0.3-second wait gives the scene change
			// frames to run before callers go on.
			AppRun.Bundled(() => SceneManager.Instance.LoadScene(scene, false));
			app.Wait(0.3f);
		}

		/// <summary>
		/// A count, not a flag: an assert of 1 also fails when the same clip was started on two
		/// sources.
		/// </summary>
		internal static int Playing(string clip) => AudioManager.Instance.GetComponents<AudioSource>().Count(a => a.isPlaying && a.clip != null && a.clip.name == clip);

		static GameObject Key(char pitch) => Shell.Find("Piano/" + pitch + "/Key");
		static FallingNote[] Notes() => Object.FindObjectsOfType<FallingNote>();

		/// <summary>
		/// Presses at the first point, moves through each later one 0.1 seconds apart, lifts, then
		/// waits a second so the game can react to the release.
		/// </summary>
		static void Finger(AppRun app, params Vector2[] path)
		{
			EngineLoop.TouchDown(path[0]);
			app.Wait(0.1f);
			foreach (var p in path.Skip(1))
			{
				EngineLoop.TouchMove(p);
				app.Wait(0.1f);
			}
			EngineLoop.TouchUp();
			app.Wait(1f);
		}

		[Fact]
		public void MagicPiano_song_played_to_its_end_plays_the_song_ended_sound()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Shell.Tap(Shell.Find("Piano/Scale"));
			Assert.Equal(1, Playing("Number03"));
			// The Scale song gives one note at a time from C to B; each must be the only falling
			// note before its key is tapped.
			foreach (char p in "CDEFGAB")
			{
				Assert.True(app.WaitFor(() => Notes().Length > 0, 5f));
				Assert.Equal(p.ToString(), Notes().Single().Pitch.ToString());
				Shell.Tap(Key(p));
			}
			Assert.Empty(Notes());
			Assert.Equal(1, Playing("SongEnded"));
		}

		[Fact]
		public void MagicPiano_wrong_key_leaves_the_note_and_its_own_key_removes_it()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Shell.Tap(Shell.Find("Piano/Scale"));
			Assert.True(app.WaitFor(() => Notes().Length > 0, 5f));
			Shell.Tap(Key('D'));
			Assert.Contains(Notes(), n => n.Pitch == PianoHeroNote.SongPitch.C);
			Shell.Tap(Key('C'));
			Assert.DoesNotContain(Notes(), n => n.Pitch == PianoHeroNote.SongPitch.C);
		}

		[Fact]
		public void MagicPiano_note_at_its_receiver_freezes_the_notes_until_its_key_is_pressed()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			var hero = Object.FindObjectOfType<PianoHeroMusicController>();
			// Tapping C is what later releases the song, so this receiver's glow marks the first
			// note's arrival.
			var glow = hero.PianoButtons[0].NoteReceiver.NoteGlow;
			Shell.Tap(Shell.Find("Piano/Scale"));
			Assert.True(app.WaitFor(() => glow.activeSelf, 10f));
			Assert.True(hero.SongPaused);
			// Three notes are on screen when the song freezes; their heights are recorded to prove
			// nothing moves for a second.
			var frozen = Notes().Select(n => n.transform.localPosition.y).ToArray();
			Assert.Equal(3, frozen.Length);
			app.Wait(1f);
			Assert.Equal(frozen, Notes().Select(n => n.transform.localPosition.y));
			Shell.Tap(Key('C'));
			Assert.False(glow.activeSelf);
			Assert.False(hero.SongPaused);
			Assert.True(Notes()[0].transform.localPosition.y < frozen[0]);
		}

		[Fact]
		public void MagicPiano_tapping_the_playing_song_again_stops_it()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Shell.Tap(Shell.Find("Piano/Scale"));
			Assert.True(app.WaitFor(() => Notes().Length > 0, 5f));
			Shell.Tap(Shell.Find("Piano/Scale"));
			app.Wait(2f);
			Assert.Empty(Notes());
			Assert.Null(Object.FindObjectOfType<PianoHeroMusicController>().PauseSong);
		}

		[Fact]
		public void MagicPiano_carousel_drag_of_60_degrees_changes_the_mode()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			var carousel = Object.FindObjectOfType<CarouselController>();
			// A 320-pixel drag to the right, from x 640 to 960, turns the carousel one 60-degree
			// step, from the piano mode to Animals.
			Finger(app, new Vector2(640f, 780f), new Vector2(960f, 780f));
			Assert.Equal(60, Mathf.RoundToInt(carousel.transform.eulerAngles.z));
			Assert.Equal("Animals", Object.FindObjectOfType<MagicPianoGameModeController>().name);
			Assert.Equal(new Color(0.22f, 0.70f, 0.29f, 1f), carousel._camera.backgroundColor);
		}

		[Fact]
		public void MagicPiano_carousel_button_turns_to_its_mode()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Shell.Tap(Shell.Find("NumbersButton"));
			app.Wait(1f);
			// The Numbers button turns the carousel two steps, to 120 degrees, one past Animals at
			// 60.
			Assert.Equal(120, Mathf.RoundToInt(Object.FindObjectOfType<CarouselController>().transform.eulerAngles.z));
			Assert.Equal("Numbers", Object.FindObjectOfType<MagicPianoGameModeController>().name);
		}

		[Fact]
		public void MagicPiano_key_touch_plays_its_sound_and_lights_it_until_lifted()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			var key = Key('E').GetComponent<UISprite>();
			// (460, 180) lies on the E key: by the layout used in the finger song test, x = 100 +
			// 180 × 2 = 460.
			EngineLoop.TouchDown(new Vector2(460f, 180f));
			app.Wait(0.1f);
			Assert.Equal("piano_E_on", key.spriteName);
			Assert.Equal(1, Playing("PianoE"));
			EngineLoop.TouchUp();
			app.Wait(0.1f);
			Assert.Equal("piano_E_off", key.spriteName);
		}

		[Fact]
		public void MagicPiano_countdown_locks_the_carousel_and_leaving_during_it_unlocks_it()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			var carousel = Object.FindObjectOfType<CarouselController>();
			Shell.Tap(Shell.Find("Piano/Scale"));
			Finger(app, new Vector2(640f, 780f), new Vector2(960f, 780f));
			Assert.Equal("Piano", Object.FindObjectOfType<MagicPianoGameModeController>().name);
			// Leaving for the Loader and coming back must clear the countdown flag; the same drag
			// then changes the mode again.
			Go(app, Category.Loader);
			Go(app, Category.MagicPianoGame);
			Assert.False(carousel.CountDownOnGoing);
			Finger(app, new Vector2(640f, 780f), new Vector2(960f, 780f));
			Assert.Equal("Animals", Object.FindObjectOfType<MagicPianoGameModeController>().name);
		}

		[Fact]
		public void MagicPiano_back_after_a_second_visit_leaves_once()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Go(app, Category.Loader);
			Go(app, Category.MagicPianoGame);
			Shell.Tap(Shell.Find("Back"));
			Assert.Equal(1, Playing("Back"));
		}

		[Fact]
		public void MagicPiano_escape_leaves_like_back()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Shell.Execute("key Escape");
			Assert.Equal(1, Playing("Back"));
		}

		// As on a phone, one finger sounds and lights the key (Input) and takes its note (UICamera's OnPress); the song button is at (1200, 600).
		[Fact]
		public void MagicPiano_song_played_with_the_finger_alone_sounds_each_key_to_its_end()
		{
			using var app = new AppRun();
			Open(app, Category.MagicPianoGame);
			Shell.Execute("touch 1200 600");
			Shell.Execute("lift");
			for (int i = 0; i < 7; i++)
			{
				Assert.True(app.WaitFor(() => Notes().Length > 0, 5f));
				// Keys are 180 pixels apart from x = 100: C at 100, D at 280, up to B at 100 + 180
				// × 6 = 1180; each touch must play its own key's clip before the lift.
				Shell.Execute("touch " + (100 + 180 * i) + " 180");
				Assert.Equal(1, Playing("Piano" + "CDEFGAB"[i]));
				Shell.Execute("lift");
			}
			Assert.Empty(Notes());
			Assert.Equal(1, Playing("SongEnded"));
		}
	}
}
