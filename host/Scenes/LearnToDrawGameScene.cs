// The LearnToDrawGame scene: the title, the back button and a scrolled list of three lesson buttons, one a lesson of the lessons zip's learn_to_draw.json.
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	public static class LearnToDrawGameScene
	{
		public const string Name = "LearnToDrawGame";

		public static void Build()
		{
			var root = Scenes.Root(Name, new[] { "Back", "Select" }, id => 0.5f);

			Scenes.Camera(root).orthographicSize = 1f;
			var ui = Scenes.Child(root, "UI");
			ui.AddComponent<UIRoot>();
			ui.AddComponent<UIPanel>();
			var game = Scenes.Add<LearnToDrawGameController>(ui, "Game");
			game._title = Scenes.Label(ui, "Title", 0f, 320f);
			game._backButton = Scenes.Back(ui);
			game._listParent = Scenes.Child(ui, "List");
			game._listParent.AddComponent<UIPanel>();
			game._listParent.AddComponent<UIScrollView>();
			game._learnToDrawButtonArray = Enumerable.Range(1, 3).Select(i =>
			{
				var b = Scenes.Sprite(game._listParent, "Lesson" + i, "learn_to_draw_0" + i, 400f * i - 800f);
				b.gameObject.AddComponent<BoxCollider>();
				return b.gameObject.AddComponent<LearnToDrawButton>();
			}).ToArray();
		}
	}
}
