/*
 * Plays the Puzzles and Connect the Dots games through touches and checks pieces, lines, sounds
 * and scene changes. Puzzles tests start on the content server, load the puzzles resource bundle
 * and open the game; OpenPuzzle then taps an entry of the hub list and returns its pieces. Connect
 * the Dots tests start without the server, open the game after four seconds and draw by moving one
 * finger from dot to dot. They read the drawn line back from its mesh in screen pixels.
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
	public class PuzzlesConnectDotsTests
	{
		// Shows a game scene as SceneManager does: loaded additively beside the current one, then LoadScene makes it current while its bundle counts as downloaded.
		static void Open(AppRun app, Category scene)
		{
			app.OpenGame(scene);
			app.Wait(0.2f);
		}

		/// <summary>
		/// Positions count as equal within a thousandth of a world unit, leaving room for float
		/// error after a drag.
		/// </summary>
		static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-3f;

		#region Puzzles
		// The app on the content server in World once it has started (its start unloads the resource bundles), with the puzzles resource bundle
		// downloaded as the Playground's button has it, then the game.
		static PuzzlesGameController Puzzles(AppRun app)
		{
			app.CloseOffers();
			BundlesManager.Instance.Load(Category.PuzzlesGame);
			// The game is opened only once the puzzles resources bundle is ready, waiting up to 90
			// seconds.
			Assert.True(app.WaitFor(() => BundlesManager.Instance.IsResourcesBundleReady(Category.PuzzlesGame), 90f));
			Open(app, Category.PuzzlesGame);
			return Object.FindObjectOfType<PuzzlesGameController>();
		}

		static PuzzlePiece[] Pieces() => Object.FindObjectsOfType<PuzzlePiece>();

		// Drags the piece by a world offset: the camera shows 2 world units on 800 screen pixels.
		static void Drop(PuzzlePiece piece, Vector3 by) => Shell.Drag(piece.gameObject, by.x * 400f, by.y * 400f);

		static PuzzlePiece[] OpenPuzzle(AppRun app, int n)
		{
			Shell.Tap(Shell.Find("PuzzlesGame/UI/Hub/List/Puzzle" + n));
			Assert.True(app.WaitFor(() => Pieces().Length > 0, 5f));
			app.Wait(0.5f);
			return Pieces();
		}

		[Fact]
		public void Puzzles_solved_by_drops_shows_the_picture_then_the_next_free_puzzle()
		{
			using var app = new AppRun(server: true);
			Puzzles(app);
			var pieces = OpenPuzzle(app, 1);
			Assert.Equal(3, pieces.Length);
			foreach (var p in pieces)
			{
				Drop(p, p._correctPosition - p.transform.position);
				app.Wait(0.5f);
				Assert.True(Near(p._correctPosition, p.transform.position));
			}
			Assert.Equal(1, Playing("Victory"));
			Assert.True(Shell.Find("puzzle_01(Clone)/Picture").activeInHierarchy);
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<PuzzleController>()?.name == "puzzle_02(Clone)", 15f));
			Assert.Null(GameObject.Find("puzzle_01(Clone)"));
			// Completing the puzzle shows its picture; within 15 seconds the next free puzzle
			// replaces it and the first is destroyed.
			Assert.DoesNotContain(EngineLoop.Errors, e => e is System.IndexOutOfRangeException);
		}

		[Fact]
		public void Puzzles_wrong_drop_returns_the_piece_to_where_it_was_taken()
		{
			using var app = new AppRun(server: true);
			Puzzles(app);
			var piece = OpenPuzzle(app, 2)[0];
			var from = piece.transform.position;
			// Half the way to the right spot plus 0.5 units up is a wrong drop; the piece stays
			// where dropped at first and is back at its start after a second.
			Drop(piece, (piece._correctPosition - from) * 0.5f + new Vector3(0f, 0.5f));
			Assert.False(Near(from, piece.transform.position));
			app.Wait(1f);
			Assert.True(Near(from, piece.transform.position));
			Drop(piece, piece._correctPosition - from);
			app.Wait(0.5f);
			Assert.True(Near(piece._correctPosition, piece.transform.position));
		}

		[Fact]
		public void Puzzles_locked_puzzle_with_no_subscription_does_not_open()
		{
			using var app = new AppRun(server: true);
			var game = Puzzles(app);
			Assert.True(Shell.Find("PuzzlesGame/UI/Hub/List/Puzzle4/Lock").activeInHierarchy);
			Shell.Tap(Shell.Find("PuzzlesGame/UI/Hub/List/Puzzle4"));
			app.Wait(3f);
			// Puzzle 4 carries a lock; tapping it leaves the puzzle panel hidden and no pieces
			// even after 3 seconds.
			Assert.False(game._puzzleGame.gameObject.activeSelf);
			Assert.Empty(Pieces());
		}

		[Fact]
		public void Puzzles_back_returns_from_a_puzzle_to_the_hub_and_from_the_hub_to_the_Playground()
		{
			using var app = new AppRun(server: true);
			var game = Puzzles(app);
			OpenPuzzle(app, 3);
			// The same back button goes from a puzzle to the hub and, tapped again, from the hub
			// to the Playground.
			Shell.Tap(game._backButton.gameObject);
			app.Wait(1.5f);
			Assert.True(game._puzzleHub.gameObject.activeSelf);
			Assert.False(game._puzzleGame.gameObject.activeSelf);
			Assert.Empty(Pieces());
			Shell.Tap(game._backButton.gameObject);
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "Playground", 3f));
		}

		[Fact]
		public void Puzzles_escape_returns_to_the_Playground()
		{
			using var app = new AppRun(server: true);
			Puzzles(app);
			Shell.Execute("key Escape");
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "Playground", 3f));
		}
		#endregion

		#region Connect the dots
		static ConnectDotsLevel Level() => Object.FindObjectsOfType<ConnectDotsLevel>().Single();

		// A world point as the screen pixel under it.
		static Vector2 Pixel(Vector3 world)
		{
			Vector2 p = Object.FindObjectOfType<ConnectDotsGameController>()._camera.WorldToScreenPoint(world);
			return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
		}

		/// <summary>
		/// Wraps the index, so At(n) is dot 0 again for a level of n dots, and the line can be
		/// closed by moving back to the start.
		/// </summary>
		static Vector3 At(int i) => Level().Dots[i % Level().Dots.Length].transform.position;

		static Vector2 Dot(int i) => Pixel(At(i));

		/// <summary>
		/// Uses that wrap too: Halfway(n - 1) is the midpoint between the last dot and dot 0.
		/// </summary>
		static Vector2 Halfway(int i) => Pixel((At(i) + At(i + 1)) / 2f);

		static void Touch(Vector2 at) { EngineLoop.TouchDown(at); Shell.Wait(0.1f); }

		static void Move(Vector2 to) { EngineLoop.TouchMove(to); Shell.Wait(0.1f); }

		static void Lift() { EngineLoop.TouchUp(); Shell.Wait(0.1f); }

		// The path that the drawn line's segments make, in screen pixels.
		static Vector2[] Line()
		{
			var ends = GameObject.Find("DrawnLine").GetComponent<MeshFilter>().sharedMesh.vertices.Select(Pixel).ToArray();
			// Consecutive equal pixels are dropped, so rounded vertices a, b, b, c read as the
			// path a, b, c.
			return ends.Where((p, i) => i == 0 || p != ends[i - 1]).ToArray();
		}

		static AppRun ConnectDots()
		{
			var app = new AppRun();
			app.Wait(4f);
			Open(app, Category.ConnectDotsGame);
			return app;
		}

		static void Complete(ConnectDotsLevel level)
		{
			Touch(Dot(0));
			// Ending on Dot(n), which wraps to dot 0, closes the loop; the first test expects n +
			// 1 points that end where they began.
			for (int i = 1; i <= level.Dots.Length; i++) Move(Dot(i));
			Lift();
		}

		[Fact]
		public void ConnectDots_completed_in_order_closes_the_line_and_shows_the_picture()
		{
			using var app = ConnectDots();
			var level = Level();
			int n = level.Dots.Length;
			Complete(level);
			Assert.True(level.Completed);
			Assert.Equal(Enumerable.Range(0, n + 1).Select(Dot), Line());
			app.Wait(1.6f);
			Assert.Empty(level.GetComponentsInChildren<ConnectDotsStarController>());
			Assert.Equal(1, Playing("DrawingFinish"));
			app.Wait(2f);
			Assert.True(level.ConnectDotsImageController.Image01Sprite.alpha > 0.99f);
		}

		[Fact]
		public void ConnectDots_tap_on_the_picture_swaps_its_two_images_with_a_sound()
		{
			using var app = ConnectDots();
			var level = Level();
			Complete(level);
			app.Wait(5f);
			var picture = level.ConnectDotsImageController;
			Shell.Press(picture.gameObject);
			app.Wait(0.3f);
			Assert.Equal(1, Playing(level.name));
			// Pressing the picture shows the second image and plays the clip named after the
			// level; releasing swaps the images back.
			Assert.Equal((0f, 1f), (picture.Image01Sprite.alpha, picture.Image02Sprite.alpha));
			Shell.Release(picture.gameObject);
			app.Wait(0.3f);
			Assert.Equal((1f, 0f), (picture.Image01Sprite.alpha, picture.Image02Sprite.alpha));
		}

		[Fact]
		public void ConnectDots_lifting_the_finger_leaves_only_the_fixed_segments()
		{
			using var app = ConnectDots();
			Touch(Dot(0));
			Move(Halfway(0));
			Lift();
			// A line that does not reach the next dot is erased on lift; once dot 1 is reached
			// that segment stays and only the loose end is removed.
			Assert.Empty(Line());
			Touch(Dot(0));
			Move(Dot(1));
			Move(Halfway(1));
			Assert.Equal(new[] { Dot(0), Dot(1), Halfway(1) }, Line());
			Lift();
			Assert.Equal(new[] { Dot(0), Dot(1) }, Line());
			Assert.Equal(1, Playing("Dot1"));
		}

		[Fact]
		public void ConnectDots_finger_away_from_the_dot_to_reach_draws_nothing()
		{
			using var app = ConnectDots();
			// Starting on dot 2 and going backward must not start a line.
			Touch(Dot(2));
			Move(Dot(1));
			Move(Dot(0));
			Assert.Empty(Line());
		}

		[Fact]
		public void ConnectDots_forward_shows_another_level_and_back_goes_to_the_Playground()
		{
			using var app = ConnectDots();
			var first = Level();
			Shell.Tap(Shell.Find("ConnectDotsGame/UI/Forward"));
			app.Wait(3f);
			Assert.NotSame(first, Level());
			// Forward brings a different level, centered at x 0; Back is tapped under Bundled so
			// the scene change passes the bundle check.
			Assert.Equal(0f, Level().transform.position.x);
			AppRun.Bundled(() => Shell.Tap(Shell.Find("ConnectDotsGame/UI/Back")));
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "Playground", 3f));
		}
		#endregion
	}
}
