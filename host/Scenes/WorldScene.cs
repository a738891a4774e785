// The World scene (plain forms: LocomotiveController, VideoWagonController, PlaygroundWagonController, LupiController, LightController, ParachuteController):
// the camera with its zooms, the pivot the circles turn around, sky, mountains, gradients and layers for day and night, the train and its prefabs, the TV button and the parents' tab.
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Build creates the World root with its camera, backgrounds, sky, mountains, layer manager,
	/// train, parachute intro and UI anchors. The helpers below make the prefabs and the sprite,
	/// mesh and circle pieces they share.
	/// </summary>
	public static class WorldScene
	{
		public const string Name = "World";
		static readonly Color Night = new Color(0.35f, 0.4f, 0.7f);

		public static void Build()
		{
			// Every World sound lasts 1 s, which is 100 samples at Scenes.Sound's rate.
			var root = Scenes.Root(Name, new[] { "EnterWagon", "LupiWhistle", "LupiHumm", "LupiAham", "TrainLightOn", "TrainLightOff", "Select", "ClickTv" }, id => 1f);
			root.AddComponent<WorldManager>();

			var camera = Scenes.Camera(root);
			camera.orthographicSize = 1f;
			// The camera stands 2 units up and 10 back; with orthographic size 1, its view is 2
			// units high, from y 1 to y 3.
			camera.transform.localPosition = new Vector3(0f, 2f, -10f);
			var zoom = camera.gameObject.AddComponent<WorldCameraController>();
			// The zoom clips move the camera's z between -10 and -4 in 0.6 s. ZoomIn is the
			// Animation's default clip, and ZoomOut is added by name.
			zoom._zoomIn = Scenes.Clip("ZoomIn", typeof(Transform), "localPosition.z", WrapMode.Once, new Keyframe(0f, -10f), new Keyframe(0.6f, -4f));
			zoom._zoomOut = Scenes.Clip("ZoomOut", typeof(Transform), "localPosition.z", WrapMode.Once, new Keyframe(0f, -4f), new Keyframe(0.6f, -10f));
			Scenes.Animate(camera.gameObject, zoom._zoomIn).AddClip(zoom._zoomOut, "ZoomOut");
			Scenes.Child(root, "WorldLayersPivot");

			var back = Scenes.Add<BackgroundController>(root, "Background");
			back._solidBackground = Mesh(back.gameObject, "Solid");
			var sky = Scenes.Add<SkyController>(root, "Sky");
			sky.Cloud01 = Art("cloud01");
			sky.Cloud02 = Art("cloud02");
			// A cloud is a root SpriteRenderer on a 180-degree circle with no vertical offset.
			sky._cloudPrefab = EngineLoop.Prefab(() => Circle(Pic(null, "Cloud", "cloud01").gameObject, 0f, 180).gameObject);
			// Star positions are in world units under the sky object.
			sky._stars = new[] { Pic(sky.gameObject, "Star1", "star", -1f, 0.8f).gameObject, Pic(sky.gameObject, "Star2", "star", 0.9f, 0.7f).gameObject };
			var hills = Scenes.Add<MountainsController>(root, "Mountains");
			// Each public field of type Sprite gets art named after the field in lower case, so a
			// new Sprite field is filled without further code here.
			foreach (var f in typeof(MountainsController).GetFields())
				if (f.FieldType == typeof(Sprite)) f.SetValue(hills, Art(f.Name.ToLowerInvariant()));
			hills._mountainPrefab = EngineLoop.Prefab(() => Circle(Pic(null, "Mountain", "mountain01").gameObject, 0.3f, 180).gameObject);

			var layers = Scenes.Add<LayerManager>(root, "Layers");
			// The trees layer prefab holds two trees on 180-degree circles raised 0.35, with
			// radius offset 2.4 and angle offsets 60 and 110 (60 + 50 × i); they are the only
			// circles set to initialise themselves.
			layers._worldLayers = new[] { Layer(layers.gameObject, "Trees", () =>
			{
				var g = new GameObject("Trees");
				for (int i = 0; i < 2; i++)
				{
					var tree = Pic(g, "Tree" + (i + 1), "tree");
					var c = Circle(tree.gameObject, 0.35f, 180);
					c._autoInitialize = true;
					c._radiusOffset = 2.4f;
					c._angleOffset = 60f + 50f * i;
					tree.gameObject.AddComponent<DayCycleColorController>()._nightColor = Night;
				}
				return g;
			}) };
			layers._dayLayers = new[] { Layer(layers.gameObject, "DaySky", () => Stripes("DayStripes", new Color(0.38f, 0.86f, 0.91f), new Color(0.99f, 0.98f, 0.74f))) };
			layers._nightLayers = new[] { Layer(layers.gameObject, "NightSky", () => Stripes("NightStripes", new Color(0.04f, 0.06f, 0.32f), new Color(0.16f, 0.28f, 0.58f))) };

			var train = Scenes.Add<LocomotiveController>(root, "Train");
			train._locomotivePrefab = EngineLoop.Prefab(Locomotive);
			train._wagonPrefab = EngineLoop.Prefab(Wagon);
			train._playgroundPrefab = EngineLoop.Prefab(Playground);

			var intro = Scenes.Add<ParachuteController>(root, "Parachute");
			intro._lupi = Pic(intro.gameObject, "ParachuteLupi", "lupi_parachute").gameObject;
			intro._background = Mesh(intro.gameObject, "IntroSky");

			var tvAnchor = Scenes.Add<UIAnchor>(root, "TvAnchor");
			tvAnchor.side = UIAnchor.Side.BottomLeft;
			var tv = Scenes.Sprite(tvAnchor.gameObject, "TvButton", "tv_button").gameObject.AddComponent<RandomTvButton>();
			tv._anchor = tvAnchor;

			var tabAnchor = Scenes.Add<UIAnchor>(root, "ParentMenuAnchor");
			tabAnchor.side = UIAnchor.Side.Right;
			var tab = Scenes.Sprite(tabAnchor.gameObject, "ParentMenu", "parent_tab").gameObject.AddComponent<ParentMenu>();
			// The tab's threshold, -0.75, lies midway between its left and right x of -1.2 and
			// -0.3.
			tab.leftX = -1.2f;
			tab.rightX = -0.3f;
			tab.thresholdX = -0.75f;
			tab.speed = 4f;
			var settings = Scenes.Sprite(tab.gameObject, "SettingsButton", "settings").gameObject.AddComponent<SettingsButton>();
			settings.sprites = new[] { new GraphicalButton.SpritePair { normal = Scenes.Sprite(settings.gameObject, "Normal", "settings_normal"), pressed = Scenes.Sprite(settings.gameObject, "Pressed", "settings_pressed") } };
			var volume = Scenes.Sprite(tab.gameObject, "VolumeButton", "volume", 0f, -0.3f).gameObject.AddComponent<VolumeButton>();
			// Volume gets two sprite pairs, sound_on first and sound_off second, each with a
			// pressed sprite whose name ends in _pressed.
			volume.sprites = new[] { "sound_on", "sound_off" }.Select(n => new GraphicalButton.SpritePair { normal = Scenes.Sprite(volume.gameObject, n, n), pressed = Scenes.Sprite(volume.gameObject, n + "_pressed", n + "_pressed") }).ToArray();
		}

		/// <summary>
		/// A root sprite on a 90-degree circle raised 0.4, Lupi 0.15 above it with an Animator, and
		/// the light texture 0.2 to the right.
		/// </summary>
		static GameObject Locomotive()
		{
			var g = Pic(null, "Locomotive", "locomotive").gameObject;
			Circle(g, 0.4f);
			g.AddComponent<WagonController>();
			var lupi = Pic(g, "Lupi", "lupi", 0f, 0.15f);
			lupi.gameObject.AddComponent<Animator>();
			lupi.gameObject.AddComponent<LupiController>();
			Scenes.Texture(g, "Light", "train_light", 0.2f, 0f).gameObject.AddComponent<LightController>();
			return g;
		}

		static GameObject Wagon()
		{
			var g = new GameObject("Wagon");
			Circle(g, 0.4f);
			var w = g.AddComponent<VideoWagonController>();
			w._sprite = Pic(g, "Body", "wagon_body");
			w.SpriteWithWhiteBackground = Pic(g, "BodyWhite", "wagon_body_white");
			// The white body starts hidden and is tagged NotDisable, like the flags and badge
			// below.
			w.SpriteWithWhiteBackground.gameObject.SetActive(false);
			w.SpriteWithWhiteBackground.tag = "NotDisable";
			w._imageObject = Mesh(g, "Image");
			w._spinObject = Spinner(g);
			w._reloadButtonObject = Pic(g, "Reload", "reload").gameObject;
			w.FlagNewVideoAvailable = Pic(g, "FlagNew", "flag_new", 0f, 0.2f);
			w.FlagReadyVideoAvailable = Pic(g, "FlagReady", "flag_ready", 0f, 0.2f);
			w.FlagReadyAndNewVideoAvailable = Pic(g, "FlagReadyAndNew", "flag_ready_new", 0f, 0.2f);
			w._badge = Scenes.Sprite(g, "Badge", "badge_new", 0.15f, 0.15f).gameObject;
			w._badgeLabel = Scenes.Label(w._badge, "BadgeLabel");
			// The flags and the badge that the wagon switches on stay as it leaves them when the World becomes current again.
			foreach (var flag in new[] { w.FlagNewVideoAvailable.gameObject, w.FlagReadyVideoAvailable.gameObject, w.FlagReadyAndNewVideoAvailable.gameObject, w._badge, w._badgeLabel.gameObject })
				flag.tag = "NotDisable";
			w._glowObject = Glow(g);
			return g;
		}

		/// <summary>
		/// Same circle as the locomotive and wagon, plus a spinner, a title label and a hidden
		/// glow.
		/// </summary>
		static GameObject Playground()
		{
			var body = Pic(null, "Playground", "playground");
			var g = body.gameObject;
			Circle(g, 0.4f);
			var p = g.AddComponent<PlaygroundWagonController>();
			p._sprite = body;
			p._spinObject = Spinner(g);
			p._title = Scenes.Label(g, "Title");
			p._glowObject = Glow(g);
			return g;
		}

		static GameObject Spinner(GameObject parent)
		{
			var s = Pic(parent, "Spinner", "spinner").gameObject;
			// Spin loops from 0 to -360 degrees in 1 s, one full turn each second.
			Scenes.Animate(s, Scenes.Clip("Spin", typeof(Transform), "localEulerAngles.z", WrapMode.Loop, new Keyframe(0f, 0f), new Keyframe(1f, -360f)));
			return s;
		}

		static GameObject Glow(GameObject parent)
		{
			var g = Pic(parent, "Glow", "wagon_glow").gameObject;
			g.SetActive(false);
			return g;
		}

		/// <summary>
		/// Wraps a prefab in a WorldLayer asset made at run time and hangs it on a new
		/// LayerController under parent.
		/// </summary>
		static LayerController Layer(GameObject parent, string name, System.Func<GameObject> prefab)
		{
			var l = Scenes.Add<LayerController>(parent, name);
			l._worldLayer = ScriptableObject.CreateInstance<WorldLayer>();
			l._worldLayer._layerObject = EngineLoop.Prefab(prefab);
			return l;
		}

		static GameObject Stripes(string name, Color top, Color bottom)
		{
			var b = new GameObject(name).AddComponent<WorldBackground>();
			b._stripes = new[] { new WorldBackground.Stripe { _color = top, _height = 1f }, new WorldBackground.Stripe { _color = bottom, _height = 0f } };
			b._fadeInColor = b._fadeOutColor = Color.white;
			return b.gameObject;
		}

		/// <summary>
		/// Circles start with _autoInitialize off and a 90-degree arc unless one is given.
		/// </summary>
		static CircleController Circle(GameObject g, float yOffset, int arc = 90)
		{
			var c = g.AddComponent<CircleController>();
			c._autoInitialize = false;
			c._yOffSet = yOffset;
			c._arcAngle = arc;
			return c;
		}

		/// <summary>
		/// Each art sprite covers a whole new 40 by 30 texture named after it, with a centred
		/// pivot; at Sprite.Create's default 100 pixels per unit, it is 0.4 by 0.3 units.
		/// </summary>
		static Sprite Art(string name) => Sprite.Create(new Texture2D(40, 30) { name = name }, new Rect(0f, 0f, 40f, 30f), new Vector2(0.5f, 0.5f));

		static SpriteRenderer Pic(GameObject parent, string name, string sprite, float x = 0f, float y = 0f)
		{
			// With no parent, the renderer gets a new root object at the origin, and x and y are
			// not used.
			var r = parent == null ? new GameObject(name).AddComponent<SpriteRenderer>() : Scenes.Add<SpriteRenderer>(parent, name, x, y);
			r.sprite = Art(sprite);
			return r;
		}

		static GameObject Mesh(GameObject parent, string name)
		{
			var r = Scenes.Add<MeshRenderer>(parent, name);
			r.gameObject.AddComponent<MeshFilter>();
			r.sharedMaterial = new Material("Unlit/Texture") { name = name };
			return r.gameObject;
		}
	}
}
