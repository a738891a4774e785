// The AnimalsGame scene: AnimalsGameController with the scroll of animal cards, the fade, the photo card prefab, the title and Back;
// each animal's five sounds. Photos(): the animals resource bundle's photos, which the bundle file lists by name.
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Photos registers the photo textures by name, and Build assembles the scene; both draw on the
	/// same four animal names.
	/// </summary>
	public static class AnimalsGameScene
	{
		public const string Name = "AnimalsGame";
		/// <summary>
		/// The order here fixes the order of the cards, of the sound ids and of the photo names.
		/// Each name becomes lower case in sprite and photo names, and stays as written in sound
		/// ids such as "Cat_1".
		/// </summary>
		static readonly string[] Animals = { "Cat", "Dog", "Cow", "Duck" };

		public static void Photos()
		{
			foreach (var a in Animals)
				for (int n = 1; n <= 5; n++)
				{
					// For "Cat" and n = 3 this gives "animal_card_photo_cat_03". The literal "_0"
					// yields two digits only because n never passes 5.
					string name = "animal_card_photo_" + a.ToLowerInvariant() + "_0" + n;
					// The texture is keyed by its own name, so calling Photos twice overwrites the
					// same 20 entries instead of adding more.
					EngineLoop.BundleAssets[name] = new Texture2D(2, 2) { name = name };
				}
		}

		public static void Build()
		{
			// The sound ids run Cat_1 … Duck_5 and then "Select", 21 ids in all.
			var ui = MemoryGameScene.Root(Name, 2f, Animals.SelectMany(a => Enumerable.Range(1, 5).Select(n => a + "_" + n)).Append("Select").ToArray());
			var game = Scenes.Add<AnimalsGameController>(ui, "Game");
			game._backButton = Scenes.Back(ui, -530f);
			game._title = Scenes.Label(ui, "Title", 0f, 330f);
			var list = game._listParent = Scenes.Child(game.gameObject, "List");
			list.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1228f, 420f);
			list.AddComponent<UIScrollView>();
			game._cardList = Animals.Select((a, i) =>
			{
				// The offset 380·i − 444 places Cat at −444, Dog at −64, Cow at 316 and Duck at
				// 696.
				var s = Scenes.Sprite(list, a, "animal_card_" + a.ToLowerInvariant(), 380f * i - 444f);
				s.width = s.height = 340;
				// The collider matches the 340-unit sprite, so a touch anywhere on the card
				// reaches AnimalCard.
				s.gameObject.AddComponent<BoxCollider>().size = new Vector3(340f, 340f, 1f);
				var card = s.gameObject.AddComponent<AnimalCard>();
				card._animalName = a;
				return card;
			}).ToArray();
			game._fade = Scenes.Child(game.gameObject, "Fade");
			// The fade panel starts fully transparent.
			game._fade.AddComponent<UIPanel>().alpha = 0f;
			Scenes.Sprite(game._fade, "Black", "black");
			game._prefabRealCard = EngineLoop.Prefab(() =>
			{
				var g = new GameObject("RealAnimalCard");
				Scenes.Sprite(g, "Frame", "animal_card_frame");
				g.AddComponent<BoxCollider>().size = new Vector3(600f, 600f, 1f);
				var r = g.AddComponent<RealAnimalCard>();
				r._imageTexture = Scenes.Add<UITexture>(g, "Photo");
				// Showing and hiding each take half a second along the same linear curve.
				r._showingTime = r._hidingTime = 0.5f;
				r._showingCurve = r._hidingCurve = MemoryGameScene.Linear;
				return g;
			}).GetComponent<RealAnimalCard>();
		}
	}
}
