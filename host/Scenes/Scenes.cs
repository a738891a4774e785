// The scene builders by scene name (Unity's build settings), and the small makers of objects and placeholder art that they share.
using System;
using System.Collections.Generic;
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public const string First = "EntryPoint";

		public static void Register()
		{
			Add(First, FirstScene.Build);
			Add(LoaderScene.Name, LoaderScene.Build);
			BundleScenes.Register();
			Add(MagicPianoGameScene.Name, MagicPianoGameScene.Build);
			Add(MemoryGameScene.Name, MemoryGameScene.Build);
			Add(ShadowsGameScene.Name, ShadowsGameScene.Build);
			Add(AnimalsGameScene.Name, AnimalsGameScene.Build);
			AnimalsGameScene.Photos();
			PuzzlesGameScene.Register();
			Add(ConnectDotsGameScene.Name, ConnectDotsGameScene.Build);
			Add(ColoringBookGameScene.Name, ColoringBookGameScene.Build);
			ColoringBookGameScene.Pages();
			Add(LearnToDrawGameScene.Name, LearnToDrawGameScene.Build);
			Add(WorldScene.Name, WorldScene.Build);
			Add(PlaygroundScene.Name, PlaygroundScene.Build);
			Add(VideoWagonScene.Name, VideoWagonScene.Build);
		}

		public static void Add(string name, Action build) => EngineLoop.Scenes[name] = () =>
		{
			Console.WriteLine("[scene] " + name + " at " + Time.time.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "s");
			build();
		};

		// A scene's root, named after it, with its SceneController and the sounds it plays, each as long as seconds(id) says.
		public static GameObject Root(string name, IEnumerable<string> sounds, Func<string, float> seconds)
		{
			var root = new GameObject(name);
			var audio = root.AddComponent<AudioDataCollection>();
			audio.Sounds = sounds.Select(id => new AudioData { Id = id, Audio = Sound(id, seconds(id)) }).ToArray();
			var scene = root.AddComponent<SceneController>();
			scene.Name = name;
			scene.PreLoadScenes = new SceneData.SceneCategory[0];
			scene._audioDataCollection = audio;
			return root;
		}

		// A mini-game's UI root, in the 768-high design units that the games' own position maths uses.
		public static GameObject GameUI(GameObject root)
		{
			var ui = Child(root, "UI");
			var uiRoot = ui.AddComponent<UIRoot>();
			uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
			uiRoot.manualHeight = 768;
			ui.transform.localScale = Vector3.one * ScreenUtils.MINIGAME_SCALE;
			ui.AddComponent<UIPanel>();
			return ui;
		}

		// A scene's back button, at X on the top left of its UI.
		public static BackButton Back(GameObject ui, float x = -560f)
		{
			var back = Add<BackButton>(ui, "Back", x, 320f);
			back._sprite = back.gameObject.AddComponent<UISprite>();
			back._sprite.spriteName = "back";
			back.gameObject.AddComponent<BoxCollider>();
			return back;
		}

		// A child on its parent's layer, as NGUI adds one.
		public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
		{
			var g = new GameObject(name) { layer = parent.layer };
			g.transform.SetParent(parent.transform, false);
			g.transform.localPosition = new Vector3(x, y, 0f);
			return g;
		}

		public static T Add<T>(GameObject parent, string name, float x = 0f, float y = 0f) where T : Component => Child(parent, name, x, y).AddComponent<T>();

		// A scene's camera, as NGUI sets up a UI camera (its view starts 10 units behind it); it draws every layer but the popups'.
		public static Camera Camera(GameObject parent, string name = "Camera")
		{
			var c = Add<Camera>(parent, name);
			c.tag = "MainCamera";
			c.orthographic = true;
			c.nearClipPlane = -10f;
			c.cullingMask = ~(1 << Popups.Layer);
			return c;
		}

		public static UILabel Label(GameObject parent, string name, float x = 0f, float y = 0f, string text = "")
		{
			var l = Add<UILabel>(parent, name, x, y);
			l.text = text;
			return l;
		}

		public static UISprite Sprite(GameObject parent, string name, string sprite, float x = 0f, float y = 0f)
		{
			var s = Add<UISprite>(parent, name, x, y);
			s.spriteName = sprite;
			return s;
		}

		public static UITexture Texture(GameObject parent, string name, string texture, float x = 0f, float y = 0f)
		{
			var t = Add<UITexture>(parent, name, x, y);
			t.mainTexture = new Texture2D(2, 2) { name = texture };
			return t;
		}

		// A clip whose one curve drives PROPERTY of the component TYPE on the animated object; its length is the last key's time.
		public static AnimationClip Clip(string name, Type type, string property, WrapMode wrap, params Keyframe[] keys)
		{
			var c = new AnimationClip { name = name, wrapMode = wrap };
			c.SetCurve("", type, property, new AnimationCurve(keys));
			return c;
		}

		public static Animation Animate(GameObject g, AnimationClip clip)
		{
			var a = g.AddComponent<Animation>();
			a.playAutomatically = false;
			a.AddClip(clip, clip.name);
			a.clip = clip;
			return a;
		}

		public static AudioClip Sound(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false, false);

		public static T Prefab<T>(string name) where T : Component => EngineLoop.Prefab(() => new GameObject(name, typeof(T))).GetComponent<T>();
	}
}
