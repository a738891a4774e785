// The ConnectDotsGame scene: six levels (a shape's dots and its picture of two images), the star that marks each dot, the starry sky
// with a comet, the title and the back, backward and forward buttons. The levels are in world units: the camera shows 2 units of
// height, so the dot at (x, y) of the level in the middle is under the screen pixel (640 + 400x, 400 + 400y).
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class ConnectDotsGameScene
	{
		public const string Name = "ConnectDotsGame";
		/// <summary>
		/// Each array holds flat x, y pairs in world units. The dot counts are 3 for Tent, 4 for
		/// Box, 5 for House, 4 for Kite, 7 for Fish and 4 for Boat.
		/// </summary>
		static readonly (string name, float[] dots)[] Levels =
		{
			("Tent", new[] { 0f, 0.6f, 0.6f, -0.5f, -0.6f, -0.5f }),
			("Box", new[] { -0.5f, 0.5f, 0.5f, 0.5f, 0.5f, -0.5f, -0.5f, -0.5f }),
			("House", new[] { 0f, 0.7f, 0.6f, 0.2f, 0.6f, -0.6f, -0.6f, -0.6f, -0.6f, 0.2f }),
			("Kite", new[] { 0f, 0.7f, 0.5f, 0f, 0f, -0.7f, -0.5f, 0f }),
			("Fish", new[] { -0.7f, 0f, -0.2f, 0.4f, 0.4f, 0.2f, 0.7f, 0.5f, 0.7f, -0.5f, 0.4f, -0.2f, -0.2f, -0.4f }),
			("Boat", new[] { -0.7f, 0f, 0.7f, 0f, 0.4f, -0.4f, -0.4f, -0.4f }),
		};

		public static void Build()
		{
			// Dot1 to Dot7 cover Fish, the level with the most dots. Each level's name is also a
			// sound id, used by its picture.
			var root = Scenes.Root(Name, new[] { "Back", "Star01", "DrawingFinish" }.Concat(Enumerable.Range(1, 7).Select(i => "Dot" + i)).Concat(Levels.Select(l => l.name)), id => 1f);

			var camera = Scenes.Camera(root);
			camera.orthographicSize = 1f;
			var ui = Scenes.GameUI(root);

			var game = Scenes.Add<ConnectDotsGameController>(root, "Game");
			game._camera = camera;
			game._title = Scenes.Label(ui, "Title", 0f, 340f);
			game._backButton = Scenes.Back(ui);
			game._backwardButton = Button(ui, "Backward", -560f);
			game._forwardButton = Button(ui, "Forward", 560f);
			// The curve rises from 1 to 2 halfway through and falls back to 1 at the end.
			game._levelAnimationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 2f), new Keyframe(1f, 1f));
			game.minPixelMove = 0.05f;
			game._starControllerPrefab = Star();

			var levels = Scenes.Child(root, "Levels");
			game._levels = Levels.Select(l =>
			{
				var level = Scenes.Add<ConnectDotsLevel>(levels, l.name, 0f, 0f);
				// Dot k takes values 2k and 2k + 1 and is named "Dot" + (k + 1). House's first dot
				// sits at (0, 0.7), which falls under screen pixel (640, 680).
				level._dots = Enumerable.Range(0, l.dots.Length / 2).Select(k =>
					Scenes.Add<ConnectDotsDot>(level.gameObject, "Dot" + (k + 1), l.dots[2 * k], l.dots[2 * k + 1])).ToArray();
				// Each dot's sound name equals its object name, matching the Dot ids registered
				// with the root.
				foreach (var d in level._dots) d._soundName = d.name;
				var picture = level._connectDotsImageController = Scenes.Add<ConnectDotsImageController>(level.gameObject, "Picture");
				picture._soundName = l.name;
				// The picture images are named after the lower-cased level name, such as "tent_1"
				// and "tent_2".
				picture._image01Sprite = Scenes.Texture(picture.gameObject, "Image1", l.name.ToLowerInvariant() + "_1");
				picture._image02Sprite = Scenes.Texture(picture.gameObject, "Image2", l.name.ToLowerInvariant() + "_2");
				// The collider spans 1.6 × 1.6 world units.
				picture.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 1f);
				Scenes.Animate(picture.gameObject, Pulse("PictureIdle", 1f, 1.05f, 2f));
				// All six levels share one position, moved 1 unit along z.
				level.transform.localPosition = new Vector3(0f, 0f, 1f);
				return level;
			}).ToArray();

			var sky = Scenes.Child(root, "Sky");
			sky.AddComponent<ConnectDotsBackgroundStarsController>()._stars = Enumerable.Range(0, 24)
				.Select(i => Scenes.Sprite(sky, "Star" + (i + 1), "sky_star", -1.5f + 0.6f * (i % 6) + 0.15f * (i / 6 % 2), -0.9f + 0.6f * (i / 6))).ToArray();
			var comet = Scenes.Add<ConnectDotsComet>(sky, "Comet", 0f, 1.5f);
			comet._commetSprite = comet.gameObject.AddComponent<UISprite>();
			comet._commetSprite.spriteName = "comet";
			sky.AddComponent<ConnectDotsBackgroundCometsController>()._comet = comet;
		}

		static Clickable Button(GameObject ui, string name, float x)
		{
			// Both buttons sit at y = −320, at x = −560 and x = 560.
			var s = Scenes.Sprite(ui, name, "arrow_" + name.ToLowerInvariant(), x, -320f);
			s.gameObject.AddComponent<BoxCollider>();
			return s.gameObject.AddComponent<Clickable>();
		}

		// The star laid on each dot: normal, next (the one to reach) or complete, and its pulse.
		static ConnectDotsStarController Star() => EngineLoop.Prefab(() =>
		{
			var g = new GameObject("Star");
			// The Animation component does not start its clip on its own.
			g.AddComponent<Animation>().playAutomatically = false;
			var star = g.AddComponent<ConnectDotsStarController>();
			star._starComplete = Scenes.Sprite(g, "Complete", "star_complete").gameObject;
			star._starNext = Scenes.Sprite(g, "Next", "star_next").gameObject;
			star._starNormal = Scenes.Sprite(g, "Normal", "star_normal").gameObject;
			// The order of `_images` follows the three state objects: complete, next, normal.
			star._images = new[] { star._starComplete, star._starNext, star._starNormal }.Select(o => o.GetComponent<UISprite>()).ToArray();
			// The star pulses from scale 1 up to 1.3 and back every 0.6 s.
			star._scalePulseAnimation = Pulse("ScalePulse", 1f, 1.3f, 0.6f);
			return g;
		}).GetComponent<ConnectDotsStarController>();

		static AnimationClip Pulse(string name, float from, float to, float seconds)
		{
			// The value goes from `from` to `to` at half time and back to `from` at the end. The
			// loop therefore joins without a jump.
			var keys = new[] { new Keyframe(0f, from), new Keyframe(seconds / 2f, to), new Keyframe(seconds, from) };
			var c = Scenes.Clip(name, typeof(Transform), "localScale.x", WrapMode.Loop, keys);
			// The y curve reuses the same keys, so x and y scale together while z stays unchanged.
			c.SetCurve("", typeof(Transform), "localScale.y", new AnimationCurve(keys));
			return c;
		}
	}
}
