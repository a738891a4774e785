// The scenes that come in the loader's bundles: LocalizedAudio (the voice clips of the audio language, for AudioManager) and Content<group> (the subscription offers' banner art, for ContentTextureManager).
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class BundleScenes
	{
		public static void Register()
		{
			Scenes.Add("LocalizedAudio", LocalizedAudio);
			foreach (var group in LocationGroup.Elements)
				Scenes.Add(ContentTextureManager.GetContentSceneName(group.ToString()), Content);
		}

		static void LocalizedAudio() => new GameObject("LocalizedAudio").AddComponent<LocalizedAudioDataCollection>().Sounds =
			new[] { 1, 2, 3, 4, 5, 7, 9 }.Select(n => "LupiSpeak0" + n).Concat(new[] { "MemoryIntro", "MatchShadowsIntro", "ConnectDotsIntro" })
				.Select(id => new AudioData { Id = id, Audio = Scenes.Sound(id, 2f) }).ToArray();

		static void Content()
		{
			var content = new GameObject("Content").AddComponent<ContentTextureManager>();
			content._purpleSubscriptionPopupContentTexture = Banner("purple");
			content._whiteSubscriptionPopupContentTexture = Banner("white");
			content._orangeSubscriptionPopupContentTexture = Banner("orange");
		}

		static UISprite Banner(string color)
		{
			var s = Scenes.Prefab<UISprite>("ContentTexture");
			s.spriteName = "content_" + color;
			return s;
		}
	}
}
