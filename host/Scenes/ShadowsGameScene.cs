// The ShadowsGame scene: ShadowsGameController and its level controller, ten toys (sprite, collider, animator, UnmatchToy shake) each with its shadow
// (sprite, collider the drop is tested against, animator), ten toy positions below and the shadow slots above for one, two and three shadows.
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Build wires a ShadowsGameController with ten toy positions, slot sets for one to three
	/// shadows, and ten toys, each made by Toy together with its shadow.
	/// </summary>
	public static class ShadowsGameScene
	{
		public const string Name = "ShadowsGame";
		static readonly string[] Toys = { "Ball", "Bear", "Boat", "Car", "Drum", "Duck", "Kite", "Plane", "Robot", "Train" };

		public static void Build()
		{
			var ui = MemoryGameScene.Root(Name, 1f, "GrabToy", "ReturnToOrigin", "UnmatchToy", "MatchToy", "ShadowPop", "Victory");
			var game = Scenes.Add<ShadowsGameController>(ui, "Game");
			game._backButton = Scenes.Back(ui, -530f);
			var level = game._levelController = game.gameObject.AddComponent<ShadowsGameLevelController>();
			// Five per row, 240 apart: i % 5 gives x from -480 to 480, and i < 5 picks the upper
			// row at y -100, so position 7 has x = 0, y = -290.
			level._toyPositions = Enumerable.Range(0, 10).Select(i => Scenes.Child(game.gameObject, "ToyPosition" + i, 240f * (i % 5) - 480f, i < 5 ? -100f : -290f).transform).ToArray();
			// Set n holds n slots at y 180, 350 apart and centred: n = 3 gives x -350, 0, 350; n =
			// 2 gives -175, 175; n = 1 gives 0.
			level._shadowPositions = Enumerable.Range(1, 3).Select(n => new ShadowPositionsStructure { _name = n + " shadows",
				_shadowPositions = Enumerable.Range(0, n).Select(i => Scenes.Child(game.gameObject, "ShadowPosition" + n + i, 350f * i - 175f * (n - 1), 180f).transform).ToArray() }).ToArray();
			game._toyList = Toys.Select(t => Toy(game.gameObject, t)).ToArray();
		}

		static Toy Toy(GameObject game, string name)
		{
			// The shadow's 200-square collider is larger than the toy's 180-square one.
			var shadow = Scenes.Sprite(game, name + "Shadow", "shadow_" + name.ToLowerInvariant()).gameObject;
			shadow.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
			var s = shadow.AddComponent<ShadowAnimator>();
			s._linearCurve = MemoryGameScene.Linear;
			s._enterInGameTime = 0.4f;
			s._scaleBackToNormalTime = 0.2f;
			s._matchTime = 0.3f;

			var toy = Scenes.Sprite(game, name, "toy_" + name.ToLowerInvariant()).gameObject;
			toy.AddComponent<BoxCollider>().size = new Vector3(180f, 180f, 1f);
			var t = toy.AddComponent<ToyAnimator>();
			t._linearCurve = t._easeInCurve = t._easeOutCurve = t._grabCurve = MemoryGameScene.Linear;
			t._enterInGameTime = t._saveInChestTime = 0.5f;
			t._grabTime = 0.2f;
			t._returnToOriginTime = 0.4f;
			t._matchTime = 0.3f;
			// UnmatchToy swings the toy to 12 degrees, then to -12, and back to 0 over 0.4 s.
			Scenes.Animate(toy, Scenes.Clip("UnmatchToy", typeof(Transform), "localEulerAngles.z", WrapMode.Once,
				new Keyframe(0f, 0f), new Keyframe(0.1f, 12f), new Keyframe(0.3f, -12f), new Keyframe(0.4f, 0f)));
			var c = toy.AddComponent<Toy>();
			// The Shadow component goes on the shadow object and is linked to the toy's Toy
			// component.
			c._shadow = shadow.AddComponent<Shadow>();
			return c;
		}
	}
}
