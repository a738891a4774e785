// The ColoringBookGame scene: the book (cover and page prefabs, the flip tweens), the arrows, the palette with its mixer, the wand and the save button;
// and the colouring bundle's page textures: each texel's alpha is its region's index (10, 20, ...), the outline is black where two regions meet.
using System;
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class ColoringBookGameScene
	{
		public const string Name = "ColoringBookGame";
		/// <summary>
		/// Every page texture is 64×64 texels, and Page's loops and bounds checks all use this
		/// size.
		/// </summary>
		const int Size = 64;
		/// <summary>
		/// The eight entries give the palette buttons their names, colours and left-to-right order.
		/// </summary>
		static readonly (string name, Color colour)[] Colours = { ("Red", Color.red), ("Orange", new Color(1f, 0.5f, 0f)), ("Yellow", new Color(1f, 0.9f, 0f)), ("Green", Color.green), ("Blue", Color.blue), ("Purple", new Color(0.5f, 0f, 0.8f)), ("Brown", new Color(0.5f, 0.3f, 0.1f)), ("Black", Color.black) };

		/// <summary>
		/// The test is strict, so texels exactly r away are outside. For example, Disc(46, 36, 32,
		/// 36, 14) compares 196 &lt; 196 and returns false.
		/// </summary>
		static bool Disc(int x, int y, int cx, int cy, int r) => (x - cx) * (x - cx) + (y - cy) * (y - cy) < r * r;

		// The colouring bundle's assets: drawing_0N_color and drawing_0N_outline, as the bundle lists them.
		public static void Pages()
		{
			// Ground below y = 14 becomes region 20 and the disc becomes region 30. The disc
			// covers rows 23–49, so the two shapes never overlap.
			Page("drawing_01", (x, y) => y < 14, (x, y) => Disc(x, y, 32, 36, 14));
			Page("drawing_02", (x, y) => x >= 16 && x < 48 && y >= 10 && y < 36, (x, y) => y >= 36 && Math.Abs(x - 32) < 54 - y, (x, y) => x >= 28 && x < 36 && y >= 10 && y < 22);
			Page("drawing_03", (x, y) => (x - 30) * (x - 30) * 144 + (y - 32) * (y - 32) * 400 < 57600, (x, y) => x >= 48 && x < 60 && Math.Abs(y - 32) < x - 46, (x, y) => Disc(x, y, 20, 35, 3));
			Page("drawing_04", (x, y) => Disc(x, y, 32, 34, 16), (x, y) => Disc(x, y, 32, 34, 6), (x, y) => x >= 31 && x < 34 && y < 18);
		}

		static void Page(string name, params Func<int, int, bool>[] shapes)
		{
			// Shape i claims a texel with 20 + 10·i, and no match gives 10. Max lets later shapes
			// sit over earlier ones. On drawing_02 at (32, 15), the body gives 20 and the door
			// gives 40, so the texel is region 40.
			int Region(int x, int y) => shapes.Select((s, i) => s(x, y) ? 20 + 10 * i : 10).Max();
			var color = new Texture2D(Size, Size) { name = name + "_color" };
			var outline = new Texture2D(Size, Size) { name = name + "_outline" };
			for (int x = 0; x < Size; x++)
				for (int y = 0; y < Size; y++)
				{
					int r = Region(x, y);
					// The colour texture is white everywhere; only alpha carries the region. The
					// largest value here is 40, which fits in a byte.
					color.SetPixel(x, y, new Color32(255, 255, 255, (byte)r));
					// A texel is an edge when any in-bounds neighbour belongs to another region.
					// Texels on both sides of a boundary qualify, so the outline is two texels
					// thick.
					bool edge = x > 0 && Region(x - 1, y) != r || y > 0 && Region(x, y - 1) != r || x < Size - 1 && Region(x + 1, y) != r || y < Size - 1 && Region(x, y + 1) != r;
					outline.SetPixel(x, y, edge ? Color.black : new Color(0f, 0f, 0f, 0f));
				}
			// Apply uploads the SetPixel changes; without it the textures keep their initial
			// contents.
			color.Apply();
			outline.Apply();
			// These keys must match the ColorImage and OutlineImage names that Build gives the
			// DrawItems.
			EngineLoop.BundleAssets[color.name] = color;
			EngineLoop.BundleAssets[outline.name] = outline;
		}

		public static void Build()
		{
			var root = Scenes.Root(Name, new[] { "Back", "PageFlip", "PageButton", "Paint", "ColorButton", "Mix", "Wand" }, id => 0.5f);

			// The orthographic size is 1, so the camera shows 2 world units of height.
			Scenes.Camera(root).orthographicSize = 1f;
			var ui = Scenes.Child(root, "UI");
			ui.AddComponent<UIRoot>();
			ui.AddComponent<UIPanel>();
			var game = Scenes.Add<ColoringBookGameController>(ui, "Game");
			game._exitMinigameButton = Scenes.Add<BackButton>(ui, "Back", -560f, 320f);
			game._exitMinigameButton._sprite = game._exitMinigameButton.gameObject.AddComponent<UISprite>();
			game._exitMinigameButton._sprite.spriteName = "back";
			game._exitMinigameButton.gameObject.AddComponent<BoxCollider>();
			game._backButton = Arrow(ui, "Previous", -480f);
			// The Previous arrow is disabled as soon as it is created, while Next stays enabled.
			game._backButton.DisableButton();
			game._forwardButton = Arrow(ui, "Next", 480f);

			var book = game._bookController = Scenes.Add<BookController>(ui, "Book", 0f, 40f);
			book._pageFlipSoundName = "PageFlip";
			book._notebookCenter = Scenes.Child(book.gameObject, "Center");
			book._pageRotationCenter = Scenes.Child(book.gameObject, "Flipper");
			// Forward flips the flipper's x scale from 1 to −1, mirroring the page across the
			// spine; backward runs the same change in reverse.
			book._pageFlipperForward = Flip(book, new Vector3(1f, 1f, 1f), new Vector3(-1f, 1f, 1f));
			book._pageFlipperBackward = Flip(book, new Vector3(-1f, 1f, 1f), new Vector3(1f, 1f, 1f));
			// The page pool and the drawing root are one object, so the pages panel also clips the
			// pooled pages.
			book._pagePoolRoot = game._drawingRoot = Scenes.Child(book.gameObject, "Pages");
			game._pagesPanel = book._pagePoolRoot.AddComponent<UIPanel>();
			book._bookCover = EngineLoop.Prefab(() =>
			{
				var cover = new GameObject("Cover");
				Scenes.Sprite(cover, "Art", "book_cover");
				cover.AddComponent<DrawPageLoader>();
				cover.AddComponent<CoverLocalization>()._coverTitle = Scenes.Label(cover, "Title", 0f, 120f);
				return cover;
			});
			book._pagePrefab = EngineLoop.Prefab(() =>
			{
				var page = new GameObject("Page").AddComponent<DrawPageLoader>();
				page._colorTexture = Scenes.Add<UIChangableColorTexture>(page.gameObject, "Color");
				page._colorTexture.gameObject.AddComponent<BoxCollider>();
				// The collider follows the widget's size, which is set to 512 on the next line.
				page._colorTexture.autoResizeBoxCollider = true;
				page._colorTexture.width = page._colorTexture.height = 512;
				page._outlineTexture = Scenes.Add<UITexture>(page.gameObject, "Outline");
				page._outlineTexture.width = page._outlineTexture.height = 512;
				// The paint component sits on the colour texture, next to its collider, and keeps
				// a reference to the outline texture of the same page.
				var paint = page._colorTexture.gameObject.AddComponent<DrawingColorManager>();
				paint._paintSound = "Paint";
				paint._outLine = page._outlineTexture;
				return page.gameObject;
			});
			// The four items name the textures that Pages registers; a name that differs would
			// find no bundle asset.
			book._drawings = Enumerable.Range(1, 4).Select(i =>
			{
				var item = ScriptableObject.CreateInstance<DrawItem>();
				item.ColorImage = "drawing_0" + i + "_color";
				item.OutlineImage = "drawing_0" + i + "_outline";
				return item;
			}).ToArray();

			var palette = game._PalletRoot = Scenes.Child(ui, "Palette", 0f, -340f);
			game._palletManager = palette.AddComponent<PalletManager>();
			var mixer = Scenes.Add<ColorMixerController>(palette, "Mixer", 560f);
			mixer.gameObject.AddComponent<BoxCollider>();
			mixer._mixingSound = "Mix";
			mixer._colorSprite1 = Scenes.Sprite(mixer.gameObject, "Slot1", "mixer_slot", -30f);
			mixer._colorSprite2 = Scenes.Sprite(mixer.gameObject, "Slot2", "mixer_slot", 30f);
			// Buttons sit at x = 100·i − 400, from Red at −400 to Black at 300, clear of the mixer
			// at 560.
			for (int i = 0; i < Colours.Length; i++)
			{
				var b = Scenes.Add<ColorButtonController>(palette, Colours[i].name, 100f * i - 400f);
				b._buttonColor = Colours[i].colour;
				b._buttonSound = "ColorButton";
				b._buttonBackGround = Scenes.Sprite(b.gameObject, "Paint", "color_button");
				b.gameObject.AddComponent<BoxCollider>();
				// NGUI lets at most one checked toggle exist within a nonzero group, so picking a
				// colour unchecks the previous one.
				b.gameObject.AddComponent<UIToggle>().group = 2;
			}

			game._wandController = Scenes.Add<MagicWandController>(ui, "Wand", 560f, 200f);
			game._wandController._wandSound = "Wand";
			game._wandController.gameObject.AddComponent<UISprite>().spriteName = "magic_wand";
			game._wandController.gameObject.AddComponent<BoxCollider>();
			game._wandController._particles = game._wandController.gameObject.AddComponent<ParticleSystem>();
			// The wand's particles stay idle until something plays them.
			game._wandController._particles.playOnAwake = false;

			var flash = Scenes.Sprite(ui, "Flash", "white");
			flash.alpha = 0f;
			var fade = flash.gameObject.AddComponent<TweenAlpha>();
			// The flash starts invisible, and the tween fades it to 0 over 0.5 s once enabled.
			fade.to = 0f;
			fade.duration = 0.5f;
			fade.enabled = false;
			var save = game._imageCaptureController = Scenes.Add<ImageCaptureController>(ui, "Save", 560f, 60f);
			save.gameObject.AddComponent<UISprite>().spriteName = "camera";
			save.gameObject.AddComponent<BoxCollider>();
			save._flashTween = fade;
			save._logo = new Texture2D(8, 8) { name = "logo" };
			// SetPixels needs exactly width × height colours: 8 × 8 = 64.
			save._logo.SetPixels(Enumerable.Repeat(new Color(1f, 0.6f, 0f, 0.8f), 64).ToArray());
			save._logo.Apply();
		}

		static ColoringBookPageButton Arrow(GameObject ui, string name, float x)
		{
			// The sprite name becomes "arrow_previous" or "arrow_next".
			var arrow = Scenes.Sprite(ui, name, "arrow_" + name.ToLowerInvariant(), x, 40f);
			arrow.gameObject.AddComponent<BoxCollider>();
			var b = arrow.gameObject.AddComponent<ColoringBookPageButton>();
			b._flipPageSound = "PageButton";
			return b;
		}

		// The page turns about the spine: the flipper's scale goes from FROM to TO in half a second, then the book's PageFlipEnded.
		static TweenScale Flip(BookController book, Vector3 from, Vector3 to)
		{
			// Both flip tweens live on the same flipper object, so each is kept disabled until it
			// is started.
			var t = book._pageRotationCenter.AddComponent<TweenScale>();
			t.from = from;
			t.to = to;
			t.duration = 0.5f;
			t.enabled = false;
			// EventDelegate finds PageFlipEnded by name; if that method is renamed, the tween no
			// longer reports the end of a flip.
			t.onFinished.Add(new EventDelegate(book, "PageFlipEnded"));
			return t;
		}
	}
}
