/*
 * Tests of the coloring book and learn-to-draw games. Open waits for the World with its intro
 * over, closes the offers, has BundlesManager fetch the game's resource, then hands over to
 * PianoTests.Open to show the scene. Book opens the coloring book and returns the page the magic
 * wand controller holds. Colour checks go through Region, which reads a pixel's alpha as the index
 * of that page region in its colour ramp. The last test drives a ResourceZipManager by hand
 * against its own server.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Category = SceneData.SceneCategory;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class ColoringLearnToDrawTests
	{
		// From the World once its intro is over, as the Playground's button does: the game's resource (bundle or zip) is fetched, then the game's scene is shown.
		static void Open(AppRun app, Category scene)
		{
			// The intro counts as over when a WorldManager exists, no ParachuteController is left
			// and no scene is loading.
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<Syvelix.BravaVo.WorldManager>() != null && Object.FindObjectOfType<ParachuteController>() == null && !SceneManager.IsLoading, 90f));
			app.CloseOffers();
			BundlesManager.Instance.Load(scene);
			// Only the resource bundle is awaited here. Showing the scene is left to
			// PianoTests.Open, with World as the scene it comes from.
			Assert.True(app.WaitFor(() => BundlesManager.Instance.IsResourcesBundleReady(scene), 90f));
			PianoTests.Open(app, scene, Category.World);
		}

		static DrawingColorManager Book(AppRun app)
		{
			Open(app, Category.ColoringBookGame);
			app.Wait(2f);
			// Two seconds are left for the page to be set up before the wand controller's current
			// page is read.
			return Object.FindObjectOfType<MagicWandController>().CurrentColorPickerOfUITexture;
		}

		/// <summary>
		/// The page texture's alpha channel holds a region number, scaled back to 0–255 with
		/// rounding. For example, alpha 0.2 gives 51. That number is the x of the ramp pixel
		/// holding the region's colour.
		/// </summary>
		static int Region(DrawingColorManager page, int x, int y) => Mathf.RoundToInt(((Texture2D)page.DrawingTexture.mainTexture).GetPixel(x, y).a * 255f);

		[Fact]
		public void ColoringBook_painting_a_region_colours_it_and_the_saved_picture_has_it()
		{
			using var app = new AppRun(server: true);
			var page = Book(app);
			Shell.Tap(Shell.Find("Palette/Blue"));
			// The tap is offset by (0, -200) from the page's centre. It must colour the region
			// sampled at (32, 7) while the region at (32, 32) stays white.
			Shell.Tap(page.gameObject, 0f, -200f);
			Assert.Equal(Color.blue, page.DrawingTexture.ColorRamp.GetPixel(Region(page, 32, 7), 0));
			Assert.Equal(Color.white, page.DrawingTexture.ColorRamp.GetPixel(Region(page, 32, 32), 0));
			Shell.Tap(Shell.Find("Save"));
			var saved = new Texture2D(2, 2);
			// Single fails unless saving wrote exactly one image into the picture folder.
			// LoadImage replaces the placeholder 2×2 size.
			saved.LoadImage(File.ReadAllBytes(Directory.GetFiles(Path.Combine(app.Data, "BravaVo - Colorir")).Single()));
			Assert.Equal(Color.blue, saved.GetPixel(32, 7));
			Assert.Equal(Color.white, saved.GetPixel(32, 32));
		}

		[Fact]
		public void ColoringBook_mixer_gives_the_mean_of_the_last_two_colours()
		{
			using var app = new AppRun(server: true);
			Book(app);
			Shell.Tap(Shell.Find("Palette/Red"));
			Shell.Tap(Shell.Find("Palette/Blue"));
			Shell.Tap(Shell.Find("Palette/Mixer"));
			// Red (1, 0, 0) and then blue (0, 0, 1) average to (0.5, 0, 0.5).
			Assert.Equal(new Color(0.5f, 0f, 0.5f), Object.FindObjectOfType<PalletManager>().CurrentColor);
		}

		[Fact]
		public void ColoringBook_arrows_turn_the_pages_and_dim_at_both_ends()
		{
			using var app = new AppRun(server: true);
			Book(app);
			UISprite previous = Shell.Find("Previous").GetComponent<UISprite>(), next = Shell.Find("Next").GetComponent<UISprite>();
			// On the first page the previous arrow is at half alpha. Three taps on next, a second
			// apart, reach the end, where next dims and its collider turns off.
			Assert.Equal(0.5f, previous.alpha);
			var first = Object.FindObjectOfType<MagicWandController>().CurrentColorPickerOfUITexture;
			for (int i = 0; i < 3; i++)
			{
				Shell.Tap(next.gameObject);
				app.Wait(1f);
			}
			Assert.Equal(0.5f, next.alpha);
			Assert.False(next.collider.enabled);
			Assert.Equal(1f, previous.alpha);
			for (int i = 0; i < 3; i++)
			{
				Shell.Tap(previous.gameObject);
				app.Wait(1f);
			}
			Assert.Equal(1f, next.alpha);
			Assert.Equal(0.5f, previous.alpha);
			// After as many taps back, the wand controller must hold the very page object it
			// started with.
			Assert.Same(first, Object.FindObjectOfType<MagicWandController>().CurrentColorPickerOfUITexture);
		}

		[Fact]
		public void ColoringBook_wand_blends_a_random_palette_in_over_a_second()
		{
			using var app = new AppRun(server: true);
			var page = Book(app);
			Shell.Tap(Shell.Find("Wand"));
			// The ramp pixel is read right after the tap and again after 1.5 s, past the
			// one-second blend. It must have changed and ended off white.
			var early = page.DrawingTexture.ColorRamp.GetPixel(100, 0);
			app.Wait(1.5f);
			var late = page.DrawingTexture.ColorRamp.GetPixel(100, 0);
			Assert.NotEqual(Color.white, late);
			Assert.NotEqual(early, late);
		}

		[Fact]
		public void ColoringBook_coming_back_clears_the_colours()
		{
			using var app = new AppRun(server: true);
			var page = Book(app);
			Shell.Tap(Shell.Find("Palette/Green"));
			Shell.Tap(page.gameObject);
			// After a trip to World and back, the page object taken before the trip is read again
			// and its region must be white.
			PianoTests.Go(app, Category.World);
			PianoTests.Go(app, Category.ColoringBookGame);
			Assert.Equal(Color.white, page.DrawingTexture.ColorRamp.GetPixel(Region(page, 32, 32), 0));
		}

		[Fact]
		public void LearnToDraw_lessons_zip_is_extracted_and_a_lesson_opens_in_the_activity()
		{
			using var app = new AppRun(server: true);
			Open(app, Category.LearnToDrawGame);
			// The folder the lessons zip is extracted into. The device line printed for the
			// activity must name it once JSON's escaped slashes are undone.
			string dir = app.Data + "/MiniGames/LearnToDraw/";
			Assert.True(File.Exists(dir + "house.mp4"));
			Assert.Equal("Aprende a dibujar", Shell.Find("LearnToDrawGame/UI/Title").GetComponent<UILabel>().text);
			var output = PopupsSettingsTests.Output(() =>
			{
				Shell.Tap(Shell.Find("LearnToDrawGame/UI/List/Lesson2"));
				app.Wait(1f);
			});
			// Single fails unless exactly one startLearnToDrawActivity line is printed for the tap
			// on the second lesson.
			var line = output.Split('\n').Single(l => l.StartsWith("[device] startLearnToDrawActivity"));
			Assert.Contains("\"title\":\"House\"", line);
			Assert.Contains("\"fileName\":\"house.mp4\"", line);
			Assert.Contains(dir, line.Replace("\\/", "/"));
		}

		[Fact]
		public void LearnToDraw_zip_with_a_bad_crc_is_refused()
		{
			using var app = new AppRun();
			string root = Path.Combine(app.Data, "server");
			// A folder stands where the zip is fetched from, beside a lessons.json whose crc the
			// download is expected not to match.
			Directory.CreateDirectory(Path.Combine(root, "zips", "lessons.zip"));
			File.WriteAllText(Path.Combine(root, "zips", "lessons.zip", "learn_to_draw.json"), "[]");
			File.WriteAllText(Path.Combine(root, "zips", "lessons.json"), "{\"version\":1,\"crc\":12345,\"size\":100}");
			var server = new ContentServer(root);
			server.Start(0);
			try
			{
				// A fresh ResourceZipManager is made from ZipManager's prefab, so no game scene is
				// needed. Its callback records the result, with null meaning not finished yet.
				var zip = ((GameObject)Object.Instantiate(ZipManager.Instance._prefabResourceBundle.gameObject)).GetComponent<ResourceZipManager>();
				bool? finished = null;
				zip.NotifyDownloadFinished = ok => finished = ok;
				zip.SetupZip("http://127.0.0.1:" + server.Port + "/zips/lessons.zip", "1");
				zip.Load();
				Assert.True(app.WaitFor(() => finished != null, 90f));
				Assert.False(finished);
				Assert.False(zip.IsReady());
				// A refused download must leave nothing extracted, so the lessons folder must not
				// exist.
				Assert.False(Directory.Exists(app.Data + "/MiniGames/LearnToDraw/"));
			}
			finally { server.Stop(); }
		}
	}
}
