// The Loader scene: its SceneController and sounds, LoaderManager, and LoadingController with its labels and animations.
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class LoaderScene
	{
		public const string Name = "Loader";

		public static void Build()
		{
			// The root registers a single sound, "Vignette", and the lambda returns 2.5 for every
			// id.
			var root = Scenes.Root(Name, new[] { "Vignette" }, id => 2.5f);

			var camera = Scenes.Camera(root);
			// With this tag, Camera.main does not return this camera, whatever tag Scenes.Camera
			// gave it.
			camera.tag = "Untagged";
			var ui = Scenes.Child(root, "UI");
			ui.AddComponent<UIRoot>();
			ui.AddComponent<UIPanel>();
			var logo = Scenes.Texture(ui, "SyvelixLogo", "SyvelixLogo", 0f, 250f);
			var spinner = Scenes.Sprite(ui, "Spinner", "spinner", 0f, -250f);
			var bar = Scenes.Sprite(ui, "ProgressBar", "progress_bar", 0f, -300f);
			var error = Scenes.Label(ui, "ErrorLabel", 0f, -200f);
			// The error label starts hidden; LoaderManager holds it through _errorLabel.
			error.gameObject.SetActive(false);

			var loading = Scenes.Add<LoadingController>(ui, "Loading");
			loading._camera = camera;
			loading._messageLabel = Scenes.Label(loading.gameObject, "Message", 0f, 200f);
			loading._progressLabel = Scenes.Label(bar.gameObject, "Progress");
			var world = Scenes.Sprite(loading.gameObject, "LittleWorld", "little_world", 0f, -500f);
			// The little world plays once, rising from y -500 to y -120 over 1.5 seconds.
			loading._riseLittleWorldAnimation = Scenes.Animate(world.gameObject, Scenes.Clip("RiseLittleWorld", typeof(Transform), "localPosition.y", WrapMode.Once,
				new Keyframe(0f, -500f), new Keyframe(1.5f, -120f)));
			// The locomotive sits at x 0 and the wagon 160 units to its left, both riding on the
			// little world.
			loading._trainAnimations = new[] { Train(world.gameObject, "Locomotive", 0f), Train(world.gameObject, "Wagon", -160f) };

			// LoaderManager sits on the scene root and gets the same camera and loading controller
			// as the UI, plus the logo, spinner and bar objects it can show or hide.
			var loader = root.AddComponent<LoaderManager>();
			loader._camera = camera;
			loader._errorLabel = error;
			loader._loadingController = loading;
			loader._syvelixLogo = logo.gameObject;
			loader._spinner = spinner.gameObject;
			loader._progressBar = bar.gameObject;
		}

		/// <summary>
		/// Each car's sprite name is its lowercased name (Locomotive becomes "locomotive"). Each
		/// car loops a bob from y 180 up to 186 and back every 0.8 seconds.
		/// </summary>
		static Animation Train(GameObject world, string name, float x) => Scenes.Animate(Scenes.Sprite(world, name, name.ToLowerInvariant(), x, 180f).gameObject,
			Scenes.Clip("TrainRide", typeof(Transform), "localPosition.y", WrapMode.Loop, new Keyframe(0f, 180f), new Keyframe(0.4f, 186f), new Keyframe(0.8f, 180f)));
	}
}
