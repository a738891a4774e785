// The first scene (EntryPoint): the managers that the code finds with FindObjectOfType or reaches as singletons, SceneManager, and ApplicationStartup with its logo.
using System;
using System.Linq;
using UnityEngine;
using Category = SceneData.SceneCategory;

namespace Host
{
	public static class FirstScene
	{
		// Created in this order, so each Awake finds what it asks for (the Android side answers to KiwiManager, CarrierIABManager and ScenarioManager by name).
		public static void Build()
		{
			Manager<AnalyticsManager>();
			Manager<FlurryManager>();
			Manager<SkinManager>();
			Manager<DayCycleManager>();
			var location = Manager<LocationProvider>();
			location._supportedLocations = Data.Locations();
			location._localizationData = Data.Strings();
			Manager<KiwiManager>();
			Manager<CarrierIABManager>();
			Manager<ScenarioManager>();
			Manager<SubscriptionManager>();
			Manager<LoadDataManager>();
			Manager<VideoManager>();
			Manager<DownloadManager>();
			var bundles = Manager<BundlesManager>();
			bundles._bundlesList = ScriptableObject.CreateInstance<BundlesList>();
			bundles._bundlesList._versionCode = 1;
			bundles._prefabResourceBundle = Scenes.Prefab<ResourceBundleManager>("ResourceBundle");
			Manager<ZipManager>()._prefabResourceBundle = Scenes.Prefab<ResourceZipManager>("ResourceZip");
			var audio = Manager<AudioManager>();
			audio.DayBackgroundMusic = Scenes.Sound("DayMusic", 60f);
			audio.NightBackgroundMusic = Scenes.Sound("NightMusic", 60f);
			audio._loadingBackgroundMusic = Scenes.Sound("LoadingMusic", 60f);
			var windows = Manager<WindowsManager>();
			windows._camera = Scenes.Camera(windows.gameObject);
			windows._camera.tag = "Untagged";
			// The popups' camera draws their layer over the scenes' cameras; SceneManager's startup camera draws under those.
			windows._camera.cullingMask = 1 << Popups.Layer;
			windows._camera.depth = 1f;
			Popups.Build(windows);

			var scenes = Manager<SceneManager>();
			scenes._scenesList = List();
			scenes._fadeControllerPrefab = EngineLoop.Prefab(() =>
			{
				var g = new GameObject("FadeController");
				var fade = g.AddComponent<FadeController>()._sprite = Scenes.Sprite(g, "Fade", "white");
				fade.color = new Color(0f, 0f, 0f, 0f);
				return g;
			}).GetComponent<FadeController>();
			scenes._camera = Scenes.Camera(scenes.gameObject);
			scenes._camera.depth = -1f;
			scenes._verboseMode = true;

			var startup = Manager<ApplicationStartup>();
			var logo = Scenes.Texture(startup.gameObject, "Logo", "SyvelixLogo");
			logo.alpha = 0f;
			startup._logoAnimation = Scenes.Animate(logo.gameObject, Scenes.Clip("LogoIntro", typeof(UITexture), "alpha", WrapMode.Once,
				new Keyframe(0f, 0f), new Keyframe(0.8f, 1f), new Keyframe(2.4f, 1f), new Keyframe(3f, 0f)));
		}

		static T Manager<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

		// Every scene of the MidaLia skin by category, named after it; those downloaded in bundles carry their bundle name.
		public static ScenesList List()
		{
			var list = ScriptableObject.CreateInstance<ScenesList>();
			list._sceneData = Enum.GetValues<Category>().Select(c =>
			{
				bool bundled = c is not (Category.EntryPoint or Category.Loader or Category.LocalizedAudio or Category.Content);
				return new SceneData { _name = c.ToString(), _category = c, _type = bundled ? SceneData.SkinType.MidaLia : SceneData.SkinType.Universal, _bundleName = bundled ? c.ToString() : "" };
			}).ToArray();
			return list;
		}
	}
}
