// The VideoWagon scene: its SceneController and sounds, WagonManager with the shelf (a scroll view with its three background parts, the first positions up and down),
// the banner and the back button under the UIRoot, and the video box prefab (thumb, preview, icons per state, progress bar, New/Ready badge, the unavailable frame).
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Build assembles the VideoWagon scene around one WagonManager: a 720-high UI root, a shelf
	/// scroll view kept outside it, and the video box prefab that VideoBox builds.
	/// </summary>
	public static class VideoWagonScene
	{
		public const string Name = "VideoWagon";

		public static void Build()
		{
			// Each sound is 0.5 s, that is 50 samples at Scenes.Sound's 100 a second.
			var root = Scenes.Root(Name, new[] { "Back", "Select", "Confirm" }, id => 0.5f);

			var wagon = Scenes.Add<WagonManager>(root, "WagonManager");
			wagon._camera = Scenes.Camera(root);
			wagon._dayColor = new Color(0.55f, 0.8f, 0.95f);
			wagon._nightColor = new Color(0.1f, 0.12f, 0.35f);
			wagon._shelfY = 150;
			wagon._distanceBetweenVideoBoxes = 40f;
			var ui = Scenes.Child(root, "UI");
			var uiRoot = ui.AddComponent<UIRoot>();
			uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
			// Unlike the mini-games' 768-high UI from Scenes.GameUI, this root is fixed at 720 and
			// is not scaled by the mini-game scale.
			uiRoot.maximumHeight = uiRoot.manualHeight = 720;
			ui.AddComponent<UIPanel>();
			wagon._root = ui.transform;

			// The shelf lies outside the UIRoot's scale: WagonManager places its grid by world position (SetParent keeps it).
			var shelf = Scenes.Child(root, "Shelf");
			// The clip range is centred on the shelf and 1152 wide, so its edges fall at x ±576,
			// where the left and right parts stand.
			shelf.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1152f, 720f);
			wagon._scrollView = shelf.AddComponent<UIScrollView>();
			// The side parts are 128 wide and the centre part 256, all 600 high.
			wagon._leftBackground = Part(shelf, "ShelfLeft", -576f, 128);
			wagon._centerBackgroundSprite = Part(shelf, "ShelfCenter", 0f, 256);
			wagon._rightBackground = Part(shelf, "ShelfRight", 576f, 128);
			wagon._hierarchy = Scenes.Child(shelf, "Videos").transform;
			// Both first positions share x = -400; the upper row starts at y 150 and the lower at
			// y -130.
			wagon._shelfFirstPositionUp = Scenes.Child(shelf, "FirstUp", -400f, 150f).transform;
			wagon._shelfFirstPositionDown = Scenes.Child(shelf, "FirstDown", -400f, -130f).transform;
			wagon._bannerLocation = Scenes.Add<UITexture>(ui, "Banner", 0f, 310f);
			wagon._tumbsMask = new Texture2D(2, 2) { name = "thumb_mask" };
			wagon._shaderTumb = Shader.Find("Unlit/Transparent Masked");
			var back = Scenes.Sprite(ui, "BackButton", "back_button", -560f, 300f);
			wagon._backButton = back.gameObject.AddComponent<BackButton>();
			wagon._backButton._sprite = back;
			// The prefab's root holds the VideoBoxController, which is taken from it because
			// WagonManager's field is of that type.
			wagon._videoBoxPrefab = EngineLoop.Prefab(VideoBox).GetComponent<VideoBoxController>();
		}

		static UISprite Part(GameObject shelf, string name, float x, int width)
		{
			var s = Scenes.Sprite(shelf, name, name.ToLowerInvariant(), x, 0f);
			s.width = width;
			s.height = 600;
			return s;
		}

		/// <summary>
		/// Every part sits at the box's centre except the progress bar, 70 below, and the badge at
		/// (100, 70); the thumb frame is 240 by 180.
		/// </summary>
		static GameObject VideoBox()
		{
			var g = new GameObject("VideoBox");
			var box = g.AddComponent<VideoBoxController>();
			var thumb = Scenes.Sprite(g, "Thumb", "thumb_frame");
			thumb.width = 240;
			thumb.height = 180;
			box._thumb = thumb.gameObject;
			box._preview = Scenes.Add<UITexture>(g, "Preview");
			var unavailable = Scenes.Add<VideoUnavailableController>(g, "Unavailable");
			unavailable._frame = Scenes.Sprite(unavailable.gameObject, "Frame", "unavailable_frame");
			box._unavailable = unavailable;
			// The slider is added to the bar's own sprite object, so the bar and its value live on
			// one object.
			box._downloadProgressBar = Scenes.Sprite(g, "ProgressBar", "progress_bar", 0f, -70f).gameObject.AddComponent<UISlider>();
			box._playIcon = Scenes.Sprite(g, "PlayIcon", "icon_play").gameObject;
			box._addIcon = Scenes.Sprite(g, "DownloadIcon", "icon_download").gameObject;
			box._downloadingIcon = Scenes.Sprite(g, "DownloadingIcon", "icon_downloading").gameObject;
			box._lockIcon = Scenes.Sprite(g, "LockIcon", "icon_lock").gameObject;
			var badge = Scenes.Add<BadgeController>(g, "Badge", 100f, 70f);
			badge._badgeNew = Scenes.Sprite(badge.gameObject, "New", "badge_new").gameObject;
			badge._badgeReady = Scenes.Sprite(badge.gameObject, "Ready", "badge_ready").gameObject;
			badge._badgeLabel = Scenes.Label(badge.gameObject, "Label");
			box._badgeController = badge;
			return g;
		}
	}
}
