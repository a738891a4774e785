// The MemoryGame scene: MemoryGameController with its card prefab (a back and a front picture in a holder that FlipUp/FlipDown turn over, a Mismatch shake),
// the 20 pictures, the -/+ level buttons, the title and Back. UI units are ScreenUtils' design units (UIRoot 768 high).
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class MemoryGameScene
	{
		public const string Name = "MemoryGame";
		internal static AnimationCurve Linear => AnimationCurve.Linear(0f, 0f, 1f, 1f);

		public static void Build()
		{
			var ui = Root(Name, 1f, "Handing", "Flip", "Right", "Wrong", "Victory", "Withdraw");
			var game = Scenes.Add<MemoryGameController>(ui, "Game");
			game._backButton = Scenes.Back(ui, -530f);
			game._title = Scenes.Label(ui, "Title", 0f, 330f);
			game._sprites = Enumerable.Range(1, 20).Select(i => Sprite.Create(new Texture2D(2, 2) { name = "memory_" + i.ToString("00") }, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f))).ToArray();
			game._prefabCard = EngineLoop.Prefab(Card).GetComponent<MemoryCard>();
			var level = game._levelController = Scenes.Add<MemoryGameLevelController>(ui, "Level", 480f, 330f);
			level._decLevelButton = LevelButton(level.gameObject, "Minus", -70f);
			level._incLevelButton = LevelButton(level.gameObject, "Plus", 70f);
		}

		// A mini-game scene's root (its sounds, each SECONDS long, with Back; its SceneController and camera) and the UI root that holds the game.
		internal static GameObject Root(string name, float seconds, params string[] sounds)
		{
			var root = Scenes.Root(name, sounds.Append("Back"), id => seconds);
			Scenes.Camera(root).orthographicSize = 1f;
			return Scenes.GameUI(root);
		}

		static MemoryGameLevelButton LevelButton(GameObject level, string name, float x)
		{
			var b = Scenes.Sprite(level, name, "level_" + name.ToLowerInvariant(), x).gameObject;
			b.AddComponent<BoxCollider>();
			b.AddComponent<UIImageButton>();
			var l = b.AddComponent<MemoryGameLevelButton>();
			l._applyAlphaTime = 0.3f;
			l._applyAlphaCurve = Linear;
			return l;
		}

		static GameObject Card()
		{
			var card = new GameObject("Card");
			var holder = Scenes.Child(card, "TextureHolder");
			var back = Scenes.Sprite(holder, "Back", "memory_card_back");
			back.width = back.height = 580;
			var front = Scenes.Add<SpriteRenderer>(holder, "Front");
			card.AddComponent<BoxCollider>().size = new Vector3(580f, 580f, 1f);
			var animator = card.AddComponent<MemoryCardAnimator>();
			animator._enterInGameTime = animator._pickUpTime = 0.5f;
			animator._enterInGameCurve = animator._pickUpCurve = Linear;
			var anim = Scenes.Animate(card, Scenes.Clip("Mismatch", typeof(Transform), "localEulerAngles.z", WrapMode.Once,
				new Keyframe(0f, 0f), new Keyframe(0.15f, 8f), new Keyframe(0.45f, -8f), new Keyframe(0.6f, 0f)));
			anim.AddClip(Turn("FlipUp", 0f, 180f), "FlipUp");
			anim.AddClip(Turn("FlipDown", 180f, 0f), "FlipDown");
			var c = card.AddComponent<MemoryCard>();
			c._textureHolder = holder;
			c._frontTexture = front;
			return card;
		}

		static AnimationClip Turn(string name, float from, float to)
		{
			var c = new AnimationClip { name = name, wrapMode = WrapMode.Once };
			c.SetCurve("TextureHolder", typeof(Transform), "localEulerAngles.y", AnimationCurve.Linear(0f, from, 0.4f, to));
			return c;
		}
	}
}
