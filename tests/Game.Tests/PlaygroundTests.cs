/*
 * Checks the Playground hub reached from the World: its back paths and music volume, the game
 * buttons' download states, and its animated figures. Hub starts the app against the content
 * server, optionally letting a test change the served copy first, then waits through the World's
 * start and taps the games wagon. Tests that delete a bundle file from that copy make a download
 * fail or never finish, then read the button panels, voices and the BundlesManager or ZipManager
 * flags.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Category = SceneData.SceneCategory;
using Object = UnityEngine.Object;
using static Game.Tests.PianoTests;

namespace Game.Tests
{
	public class PlaygroundTests
	{
		// The app on the content server (CONTENT: a change to a copy of it), in the Playground opened by a tap on the games wagon.
		static AppRun Hub(string country = "MX", Action<string> content = null)
		{
			var app = new AppRun(server: true, country: country, content: content);
			// The wagon is tapped only once World is current and idle, no ParachuteController
			// remains and the Playground bundle is ready; 90 seconds leaves room for the
			// downloads.
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World" && !SceneManager.IsLoading && Object.FindObjectOfType<ParachuteController>() == null && BundlesManager.Instance.IsPlaygroundBundleReady(), 90f));
			app.Wait(1f);
			app.CloseOffers();
			Shell.Tap(Object.FindObjectOfType<PlaygroundWagonController>().gameObject);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "Playground" && !SceneManager.IsLoading, 10f));
			app.Wait(1f);
			return app;
		}

		/// <summary>
		/// Points at the served Android bundles folder inside the content copy DIR, where tests
		/// delete single bundle files.
		/// </summary>
		static string Bundles(string dir) => Path.Combine(dir, "assets.example/midalia_unity/bundles/android/1");

		/// <summary>
		/// Button objects are named after the category, e.g. MemoryGame gives MemoryGameButton.
		/// </summary>
		static PlaygroundGameButton Button(Category game) => Shell.Find(game + "Button").GetComponent<PlaygroundGameButton>();

		static string Spine(string name) => Shell.Find(name).GetComponent<SkeletonAnimation>().AnimationName;

		[Theory]
		[InlineData("tap Playground/UI/Back")]
		[InlineData("key Escape")]
		public void Hub_lowers_the_music_and_back_returns_to_the_World(string back)
		{
			using var app = Hub();
			// Entering the Playground fades the music to at most 0.1 within 4 seconds; leaving
			// must bring it back to at least 0.99.
			Assert.True(app.WaitFor(() => AudioManager.Instance.audio.volume <= 0.1f, 4f));
			Shell.Execute(back);
			Assert.Equal(1, Playing("Back"));
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World" && !SceneManager.IsLoading, 5f));
			Assert.True(app.WaitFor(() => AudioManager.Instance.audio.volume >= 0.99f, 4f));
		}

		[Fact]
		public void Ready_game_button_logs_play_a_game_and_opens_its_game()
		{
			using var app = Hub();
			Assert.True(app.WaitFor(() => BundlesManager.Instance.IsSceneBundleReady(Category.MemoryGame), 90f));
			var output = PopupsSettingsTests.Output(() => Shell.Tap(Button(Category.MemoryGame).gameObject));
			Assert.Contains("play_a_game {game_name: Memory, game_type: downloaded", output);
			Assert.Contains("MemoryGame opened", output);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "MemoryGame", 5f));
		}

		[Fact]
		public void Game_button_whose_resources_are_missing_downloads_them_and_turns_ready()
		{
			using var app = Hub();
			var button = Button(Category.PuzzlesGame);
			// A button whose resources are missing shows its arrow panel at full alpha and its
			// picture at half alpha.
			Assert.True(app.WaitFor(() => button._arrowPanel[0].alpha == 1f, 10f));
			Assert.Equal(0.5f, button._texturePanel[0].alpha);
			Shell.Tap(button.gameObject);
			Assert.Equal(1, Playing("Select"));
			Assert.True(BundlesManager.Instance.PuzzlesResource.ExecutingDownloading);
			Assert.True(app.WaitFor(() => BundlesManager.Instance.PuzzlesResource.IsReady(), 90f));
			// Once the resource is ready the slider stands at 0.75 or more; half a second later
			// the picture is full and the download panel hidden, yet the download alone does not
			// open the game.
			Assert.True(button._progressSlider.value >= 0.75f);
			app.Wait(0.5f);
			Assert.Equal(1f, button._texturePanel[0].alpha);
			Assert.Equal(0f, button._downloadPanel[0].alpha);
			Assert.Equal("Playground", SceneManager.Instance.CurrentSceneName);
			Shell.Tap(button.gameObject);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "PuzzlesGame", 5f));
		}

		[Fact]
		public void Failed_download_plays_the_failure_voice_and_leaves_the_game_closed()
		{
			// Deleting the animals bundle from the served copy makes its download fail.
			using var app = Hub(content: dir => File.Delete(Path.Combine(Bundles(dir), "midalia_animalsbundle.unity3d")));
			Shell.Tap(Button(Category.AnimalsGame).gameObject);
			Assert.True(app.WaitFor(() => Playing("LupiSpeak05") == 1, 90f));
			Assert.False(BundlesManager.Instance.AnimalsResource.ExecutingDownloading);
			app.Wait(0.5f);
			// After the failure the button keeps its half-alpha picture and the scene stays on the
			// Playground.
			Assert.Equal(0.5f, Button(Category.AnimalsGame)._texturePanel[0].alpha);
			Assert.Equal("Playground", SceneManager.Instance.CurrentSceneName);
		}

		// The puzzles scene bundle never arrives, so the button counts as still downloading.
		[Fact]
		public void Tap_on_a_game_still_downloading_plays_the_wait_voice()
		{
			using var app = Hub(content: dir => File.Delete(Path.Combine(Bundles(dir), "midaliaPuzzlesGame.unity3d")));
			Shell.Tap(Button(Category.PuzzlesGame).gameObject);
			// The wait voice plays at once and no resource download is started.
			Assert.Equal(1, Playing("LupiSpeak07"));
			Assert.False(BundlesManager.Instance.PuzzlesResource.ExecutingDownloading);
		}

		[Fact]
		public void Background_downloads_ready_every_game_scene_bundle()
		{
			using var app = Hub();
			// Relies on enum order: every category from AnimalsGame on counts as a game scene, and
			// all their bundles must be ready within 90 seconds.
			Assert.True(app.WaitFor(() => Enum.GetValues<Category>().Where(c => c >= Category.AnimalsGame).All(BundlesManager.Instance.IsSceneBundleReady), 90f));
		}

		[Fact]
		public void Learn_to_draw_is_offered_in_english_only_not_in_spanish()
		{
			// The two runs are sequential using blocks, so the MX app is disposed before the US
			// one starts; in MX the tap neither adds a touch notification nor starts the zip
			// download.
			using (var app = Hub())
			{
				Shell.Tap(Button(Category.LearnToDrawGame).gameObject);
				Assert.Null(Button(Category.LearnToDrawGame).TouchNotification);
				Assert.False(ZipManager.Instance.LearnToDrawResource.ExecutingDownloading);
			}
			using (var app = Hub("US"))
			{
				Shell.Tap(Button(Category.LearnToDrawGame).gameObject);
				Assert.True(ZipManager.Instance.LearnToDrawResource.ExecutingDownloading);
				Assert.True(app.WaitFor(() => ZipManager.Instance.LearnToDrawResource.IsReady(), 90f));
			}
		}

		[Fact]
		public void Learn_to_draw_zip_that_does_not_unzip_shows_the_low_memory_message()
		{
			using var app = Hub("US", dir =>
			{
				// The zip path is removed as a directory tree and a text file is put in its place,
				// so what is downloaded cannot be unzipped.
				string zip = Path.Combine(dir, "bucket.example/midalia_unity/zips/android/1/midaliamx_learn_to_draw_en-us.zip");
				Directory.Delete(zip, true);
				File.WriteAllText(zip, "not a zip");
			});
			Shell.Tap(Button(Category.LearnToDrawGame).gameObject);
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<InformationPopup>() != null, 90f));
			// Compared with the localized LowMemoryMessageKey text, so the check holds in whatever
			// language the country selects.
			Assert.Equal(LocationProvider.Instance.GetString("LowMemoryMessageKey"), Object.FindObjectOfType<InformationPopup>()._text.text);
			Assert.False(ZipManager.Instance.LearnToDrawResource.IsReady());
		}

		[Fact]
		public void Aquarium_tap_makes_the_fish_jump_with_its_sounds()
		{
			using var app = Hub();
			var fish = Object.FindObjectOfType<AquariumController>()._fishJumpAnimation;
			Shell.Tap(Shell.Find("Aquarium"));
			// The first tap starts the jump and its tap sound; a second tap during the jump leaves
			// that sound's count at one.
			Assert.True(fish.isPlaying);
			Assert.Equal(1, Playing("AquariumTap"));
			Shell.Tap(Shell.Find("Aquarium"));
			Assert.Equal(1, Playing("AquariumTap"));
			app.Wait(0.1f);
			// The jump's sounds follow a timeline: FishUp by 0.1 s, FishRoll by 0.6 s, FishDown by
			// 1.1 s, and by 1.3 s the fish is still and back at height 0.
			Assert.Equal(1, Playing("FishUp"));
			app.Wait(0.5f);
			Assert.Equal(1, Playing("FishRoll"));
			app.Wait(0.5f);
			Assert.Equal(1, Playing("FishDown"));
			app.Wait(0.2f);
			Assert.False(fish.isPlaying);
			Assert.Equal(0f, fish.transform.localPosition.y);
		}

		[Fact]
		public void Fish_tank_plays_normal_animations_then_the_special_one()
		{
			using var app = Hub();
			var tank = Object.FindObjectOfType<ClassicFishTankController>();
			for (int i = 0; i < 4; i++)
			{
				Shell.Tap(tank.gameObject);
				string played = Spine("FishTank");
				// The first three taps each play one of the tank's normal animations and the
				// fourth plays flip; a tap during an animation leaves it running, and the tank
				// must reach idle within 3 seconds before the next tap.
				Assert.Contains(played, i < 3 ? tank._normalAnimations : new[] { "flip" });
				Shell.Tap(tank.gameObject);
				Assert.Equal(played, Spine("FishTank"));
				Assert.True(app.WaitFor(() => Spine("FishTank") == "idle", 3f));
			}
		}

		[Fact]
		public void Spine_figures_answer_taps_play_their_sequence_and_carry_attachments()
		{
			using var app = Hub();
			Shell.Tap(Shell.Find("Frog"));
			Assert.Equal("jump", Spine("Frog"));
			Assert.True(app.WaitFor(() => Spine("Frog") == "land", 1.5f));
			Assert.True(app.WaitFor(() => Spine("Frog") == "idle", 1.5f));

			string[] sequence = { "fly", "peck", "sing" };
			string now = Spine("Bird");
			Assert.True(app.WaitFor(() => Spine("Bird") != now, 2.5f));
			// The bird moves one step on in its cycle, e.g. from sing at index 2 to (2 + 1) % 3 =
			// 0, fly.
			Assert.Equal(sequence[(Array.IndexOf(sequence, now) + 1) % 3], Spine("Bird"));

			var tree = Shell.Find("Tree").transform;
			// The apple must sit at the tree's local point (0.2, 0.5), compared in world x to
			// three decimals.
			Assert.Equal(tree.TransformPoint(0.2f, 0.5f, 0f).x, Shell.Find("Apple").transform.position.x, 3);
		}
	}
}
