// The Playground scene (the games wagon; MidaLia's form: NewPlaygroundController with PlaygroundGameButton): the back button, one button per game
// (picture, download arrow, download panel, spinner and progress slider), day and night, and the decorations: the aquarium whose fish jumps,
// the fish tank, an interactive Spine frog, a Spine sequence and a Spine tree that carries an apple on a slot. UI units are screen pixels.
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;
using Category = SceneData.SceneCategory;

namespace Host
{
	public static class PlaygroundScene
	{
		public const string Name = "Playground";
		static readonly Category[] Games = { Category.MemoryGame, Category.ShadowsGame, Category.AnimalsGame, Category.ConnectDotsGame, Category.MagicPianoGame, Category.ColoringBookGame, Category.PuzzlesGame, Category.LearnToDrawGame };

		public static void Build()
		{
			var root = Scenes.Root(Name, new[] { "Back", "Confirm", "Select", "AquariumTap", "FishUp", "FishRoll", "FishDown" }, id => 0.5f);

			var camera = Scenes.Camera(root);
			camera.orthographicSize = 1f;
			Scenes.Add<NewPlaygroundBackgroundController>(root, "Background");
			var ui = Scenes.Child(root, "UI");
			ui.AddComponent<UIRoot>();
			ui.AddComponent<UIPanel>();
			var hub = Scenes.Add<NewPlaygroundController>(ui, "Hub");
			hub._camera = camera;
			hub._dayColor = new Color(0.38f, 0.86f, 0.91f);
			hub._nightColor = new Color(0.04f, 0.06f, 0.32f);
			hub._backButton = Scenes.Back(ui);
			hub._minigameButtons = Games.Select((g, i) => Button(ui, g, -450f + 300f * (i % 4), 120f - 280f * (i / 4))).ToArray();

			// The decorations stand a unit behind the UI.
			var aquarium = Scenes.Add<AquariumController>(root, "Aquarium", -0.6f, -0.6f);
			aquarium.transform.localPosition += Vector3.forward;
			Tappable(aquarium.gameObject, "aquarium");
			var fish = Scenes.Sprite(aquarium.gameObject, "Fish", "fish").gameObject;
			fish.AddComponent<FishJumpSoundController>();
			var jump = Scenes.Clip("FishJump", typeof(Transform), "localPosition.y", WrapMode.Once, new Keyframe(0f, 0f), new Keyframe(0.6f, 0.4f), new Keyframe(1.2f, 0f));
			foreach (var (f, t) in new[] { ("PlayUpSound", 0.1f), ("PlayUpRoll", 0.6f), ("PlayDownSound", 1.1f) })
				jump.AddEvent(new AnimationEvent { functionName = f, time = t });
			aquarium._fishJumpAnimation = Scenes.Animate(fish, jump);

			var tank = Spine(root, "FishTank", "idle", true, 0.6f, -0.6f, ("idle", 2f), ("swim_left", 1.5f), ("swim_right", 1.5f), ("bubbles", 1f), ("flip", 2f));
			var fishTank = tank.gameObject.AddComponent<ClassicFishTankController>();
			fishTank._fishAnimation = tank;
			fishTank._normalAnimations = new[] { "swim_left", "swim_right", "bubbles" };
			fishTank._specialAnimation = "flip";
			fishTank._numberOfNormalAnimations = 3;
			fishTank._idleAnimationName = "idle";

			var frog = Spine(root, "Frog", "idle", true, 0f, -0.7f, ("idle", 2f), ("jump", 1f), ("land", 0.5f)).gameObject.AddComponent<SkinnableInteractiveSpineController>();
			frog._animationNameWhenClicked = "jump";
			frog._recoverTime = 1f;
			frog._animationNameRecover = "land";
			frog._animationIdle = "idle";

			Spine(root, "Bird", "fly", false, 0.8f, 0.7f, ("fly", 2f), ("peck", 1f), ("sing", 1.5f)).gameObject.AddComponent<SkinnableSpineAnimationSequencer>()._sequence = new[] { "fly", "peck", "sing" };

			var tree = Spine(root, "Tree", "sway", true, -0.9f, 0.3f, ("sway", 3f));
			tree.skeletonDataAsset.bones["apple"] = new Vector2(0.2f, 0.5f);
			var attacher = tree.gameObject.AddComponent<SpinePlaygroundAttatcher>();
			attacher._spineToAttatch = tree;
			attacher._attatchments = new[] { new PlaygroundAttatchment { _attatchObject = Scenes.Sprite(root, "Apple", "apple").gameObject, _attatchmentName = "apple" } };
		}

		// One game's button: its picture, the arrow of a game still to download, the panel and spinner shown while it downloads, its progress.
		static PlaygroundGameButton Button(GameObject parent, Category game, float x, float y)
		{
			var b = Scenes.Add<PlaygroundGameButton>(parent, game + "Button", x, y);
			b._scene = game;
			b._texturePanel = new[] { Tappable(b.gameObject, "game_" + game.ToString().Replace("Game", "").ToLowerInvariant()) };
			b._arrowPanel = new[] { Scenes.Texture(b.gameObject, "Arrow", "download_arrow", 80f, -80f) };
			b._downloadPanel = new[] { Scenes.Sprite(b.gameObject, "DownloadPanel", "download_panel") };
			var spinner = Scenes.Texture(b.gameObject, "Spinner", "download_spinner");
			b._downloadSpinner = new[] { spinner };
			b._spinner = spinner.gameObject;
			b._progressSlider = Scenes.Add<UISlider>(b.gameObject, "Progress", 0f, -110f);
			b._showingTime = b._hidingTime = 0.3f;
			b._showingCurve = b._hidingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			return b;
		}

		static UISprite Tappable(GameObject g, string sprite)
		{
			g.AddComponent<BoxCollider>();
			var s = g.AddComponent<UISprite>();
			s.spriteName = sprite;
			return s;
		}

		// A Spine figure playing FIRST (looping or not) from a placeholder skeleton whose animations last the given seconds.
		static SkeletonAnimation Spine(GameObject parent, string name, string first, bool loop, float x, float y, params (string name, float seconds)[] animations)
		{
			var s = Scenes.Add<SkeletonAnimation>(parent, name, x, y);
			s.transform.localPosition += Vector3.forward;
			s.gameObject.AddComponent<BoxCollider>();
			s.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			foreach (var (n, d) in animations) s.skeletonDataAsset.durations[n] = d;
			s._animationName = first;
			s.loop = loop;
			return s;
		}
	}
}
