/*
 * Tests of the memory, shadows and animals mini games. Open waits until the only SceneController
 * up is the given one (Loader by default) and nothing is loading, then calls AppRun.OpenGame.
 * Cards, toys and photos are then tapped or dragged through Shell, and PianoTests.Playing counts
 * how often each sound is playing. The animals test first fetches the game's resource bundle from
 * the server, closing the offers, and opens from World instead.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Category = SceneData.SceneCategory;
using Object = UnityEngine.Object;
using static Game.Tests.PianoTests;

namespace Game.Tests
{
	public class MemoryShadowsAnimalsTests
	{
		// Shows the game as SceneManager does once FROM is the one scene up and the game's bundle is ready: loaded beside it, then made the current scene.
		static void Open(AppRun app, Category scene, string from = "Loader")
		{
			// SequenceEqual against a one-element array requires exactly one SceneController, and
			// its name must be FROM.
			Assert.True(app.WaitFor(() => Object.FindObjectsOfType<SceneController>().Select(s => s.Name).SequenceEqual(new[] { from }) && !SceneManager.IsLoading, 60f));
			app.OpenGame(scene);
		}

		#region Memory
		/// <summary>
		/// Cards in state None are left out as not dealt.
		/// </summary>
		static MemoryCard[] Dealt() => Object.FindObjectsOfType<MemoryCard>().Where(c => c.State != MemoryCard.CardState.None).ToArray();

		/// <summary>
		/// Grouping the dealt cards by Identifier gives the pairs; 4 dealt cards make 2 groups.
		/// </summary>
		static MemoryCard[][] Pairs() => Dealt().GroupBy(c => c.Identifier).Select(g => g.ToArray()).ToArray();

		static void Turn(AppRun app, params MemoryCard[] cards)
		{
			foreach (var c in cards) Shell.Tap(c.gameObject);
			// A half-second wait after all the taps lets the turns settle before states are read.
			app.Wait(0.5f);
		}

		static UISprite Level(string button) => Shell.Find("Level/" + button).GetComponent<UISprite>();

		[Fact]
		public void MemoryGame_matching_pairs_stay_face_up_to_victory_and_a_new_deal()
		{
			using var app = new AppRun();
			Open(app, Category.MemoryGame);
			app.Wait(1f);
			var pairs = Pairs();
			Assert.Equal(2, pairs.Length);
			Assert.All(Dealt(), c => Assert.Equal(MemoryCard.CardState.FaceDown, c.State));
			Turn(app, pairs[0]);
			Assert.All(pairs[0], c => Assert.Equal(MemoryCard.CardState.FaceUp, c.State));
			// Turning the first pair plays Right once. The second and last pair plays Victory, and
			// 6.5 s later a new deal of 4 cards lies face down.
			Assert.Equal(1, Playing("Right"));
			Turn(app, pairs[1]);
			Assert.Equal(1, Playing("Victory"));
			app.Wait(6.5f);
			Assert.Equal(4, Dealt().Length);
			Assert.All(Dealt(), c => Assert.Equal(MemoryCard.CardState.FaceDown, c.State));
		}

		[Fact]
		public void MemoryGame_wrong_pair_turns_back_and_a_third_card_waits()
		{
			using var app = new AppRun();
			Open(app, Category.MemoryGame);
			app.Wait(1f);
			var pairs = Pairs();
			// Once the first two cards fail to match, the third tap is ignored: that card stays
			// face down while Wrong plays, and 1.5 s later every card is face down again.
			Turn(app, pairs[0][0], pairs[1][0], pairs[1][1]);
			Assert.Equal(MemoryCard.CardState.FaceDown, pairs[1][1].State);
			Assert.NotEqual(0, Playing("Wrong"));
			app.Wait(1.5f);
			Assert.All(Dealt(), c => Assert.Equal(MemoryCard.CardState.FaceDown, c.State));
		}

		[Fact]
		public void MemoryGame_deals_the_saved_size_and_greys_plus_at_the_top()
		{
			using var app = new AppRun();
			// This is stored before the game opens, so the first deal uses it: 20 cards in 10
			// pairs. At that size Plus is dimmed to 0.5, and tapping it keeps 20.
			PlayerPrefs.SetInt("NumberOfPlayableCards", 20);
			Open(app, Category.MemoryGame);
			app.Wait(1f);
			Assert.Equal(20, Dealt().Length);
			Assert.Equal(10, Pairs().Length);
			Assert.Equal(0.5f, Level("Plus").alpha);
			Shell.Tap(Level("Plus").gameObject);
			app.Wait(1.5f);
			Assert.Equal(20, Dealt().Length);
		}
		#endregion

		#region Shadows
		static ShadowsGameLevelController Shadows => Object.FindObjectOfType<ShadowsGameLevelController>();

		/// <summary>
		/// Only the first NumberOfPlayableToys entries of PlayableToys are in play.
		/// </summary>
		static Toy[] Toys() => Shadows.PlayableToys.Take(Shadows.NumberOfPlayableToys).ToArray();

		// Drags the toy by screen pixels until it is over the object.
		static void DragTo(Toy toy, Component to)
		{
			// The world-space gap is converted to screen pixels: divided by the mini-game scale,
			// then multiplied by the screen height over the base height. For example, a gap of 2
			// at a scale of 0.01 on a 1440-high screen with a base of 720 gives 2 / 0.01 × 2 = 400
			// pixels.
			var d = (to.transform.position - toy.transform.position) / ScreenUtils.MINIGAME_SCALE * (Screen.height / ScreenUtils.Instance.BaseHeight);
			Shell.Drag(toy.gameObject, d.x, d.y);
		}

		[Fact]
		public void ShadowsGame_toys_dropped_on_their_shadows_reach_victory_and_a_round_with_more_toys()
		{
			using var app = new AppRun();
			Open(app, Category.ShadowsGame);
			app.Wait(1.5f);
			Assert.Equal(3, Toys().Length);
			for (int i = 0; i < 3; i++)
			{
				// Each round drags the matching toy onto the one shadow still Ready. After three
				// rounds Victory plays, and 6 s later five toys are ready, with two shadows ready.
				var shadow = Shadows.PlayableShadows.Single(s => s != null && s.State == Shadow.ShadowState.Ready);
				DragTo(Toys().Single(t => t.Shadow == shadow), shadow);
				app.Wait(1.5f);
			}
			Assert.Equal(1, Playing("Victory"));
			app.Wait(6f);
			Assert.Equal(5, Toys().Length);
			Assert.All(Toys(), t => Assert.Equal(Toy.ToyState.Ready, t.State));
			Assert.Equal(2, Shadows.PlayableShadows.Count(s => s != null && s.State == Shadow.ShadowState.Ready));
		}

		[Fact]
		public void ShadowsGame_toy_dropped_on_another_shadow_shakes_and_returns_and_elsewhere_returns()
		{
			using var app = new AppRun();
			Open(app, Category.ShadowsGame);
			app.Wait(1.5f);
			var shadow = Shadows.PlayableShadows[0];
			// A toy whose own shadow is not the first is dropped on that first shadow: UnmatchToy
			// plays, and within 1.5 s the toy is back home and Ready.
			var toy = Toys().First(t => t.Shadow != shadow);
			var home = toy.transform.localPosition;
			DragTo(toy, shadow);
			Assert.Equal(1, Playing("UnmatchToy"));
			app.Wait(1.5f);
			Assert.Equal(home, toy.transform.localPosition);
			Assert.Equal(Toy.ToyState.Ready, toy.State);
			// A 100-pixel drag to the right, onto no shadow, plays ReturnToOrigin instead of
			// UnmatchToy. The shadow stays Ready.
			Shell.Drag(toy.gameObject, 100f, 0f);
			Assert.Equal(0, Playing("UnmatchToy"));
			Assert.Equal(1, Playing("ReturnToOrigin"));
			app.Wait(0.5f);
			Assert.Equal(home, toy.transform.localPosition);
			Assert.Equal(Shadow.ShadowState.Ready, shadow.State);
		}
		#endregion

		[Fact]
		public void AnimalsGame_tap_shows_the_next_photo_with_its_sound_and_closes_at_its_end_or_on_a_tap()
		{
			using var app = new AppRun(server: true);
			app.CloseOffers();
			BundlesManager.Instance.Load(Category.AnimalsGame);
			Assert.True(app.WaitFor(() => BundlesManager.Instance.IsResourcesBundleReady(Category.AnimalsGame), 90f));
			Open(app, Category.AnimalsGame, "World");
			var cat = Shell.Find("Cat").GetComponent<AnimalCard>();
			var photo = Object.FindObjectOfType<RealAnimalCard>();
			var fade = Object.FindObjectOfType<AnimalsGameController>()._fade;
			var origin = photo.transform.position;
			for (int i = 0; i < 2; i++)
			{
				// n is the photo index before the tap. The index then advances as n % 5 + 1, so 2
				// is followed by 3 and 5 by 1.
				int n = cat.CurrentIdx;
				Shell.Tap(cat.gameObject);
				app.Wait(0.6f);
				// The photo moves to the origin with the fade shown and its sound Cat_n playing.
				Assert.Equal(Vector3.zero, photo.transform.position);
				Assert.Equal("animal_card_photo_cat_0" + n, photo._imageTexture.mainTexture.name);
				Assert.Equal(1, Playing("Cat_" + n));
				Assert.True(fade.activeSelf);
				Assert.Equal(n % 5 + 1, cat.CurrentIdx);
				// The first photo closes on its own within 2.6 s, the second on a tap. Either way
				// it returns to where it started, its sound stops and the fade hides.
				if (i == 0) app.Wait(2f);
				else Shell.Tap(photo.gameObject);
				app.Wait(0.6f);
				Assert.Equal(origin, photo.transform.position);
				Assert.Equal(0, Playing("Cat_" + n));
				Assert.False(fade.activeSelf);
			}
		}

		[Theory]
		[InlineData(Category.MemoryGame, "tap Back")]
		[InlineData(Category.ShadowsGame, "key Escape")]
		[InlineData(Category.AnimalsGame, "tap Back")]
		public void Back_and_Escape_return_from_each_game_to_the_Playground(Category game, string command)
		{
			using var app = new AppRun();
			Open(app, game);
			// The command runs with bundles counted as downloaded, since going back loads a scene.
			// Back must play once, and Playground must be current 1.5 s later.
			AppRun.Bundled(() => Shell.Execute(command));
			Assert.Equal(1, Playing("Back"));
			app.Wait(1.5f);
			Assert.Equal("Playground", SceneManager.Instance.CurrentSceneName);
		}
	}
}
