// The PuzzlesGame scene: the hub of eight puzzle buttons (the first three free, the others locked with no subscription), the four boards,
// nine ants; and the puzzles resource bundle's prefabs puzzle_01..08, each with its board (a slot where each piece belongs), its pieces,
// nine spawn places beside the board and the whole picture. UI units are design pixels (UIRoot 768 high: a screen pixel is 0.96 of one).
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Registers the PuzzlesGame builder and one prefab per entry of Pieces. Build creates the
	/// scene's objects and fills the PuzzlesGameController's fields. Prefab lays a puzzle's pieces
	/// out on a grid over a 480-pixel board.
	/// </summary>
	public static class PuzzlesGameScene
	{
		public const string Name = "PuzzlesGame";
		/// <summary>
		/// Piece count of each puzzle by index. Index i names prefab puzzle_0(i+1), and its count
		/// picks both the board Build gives it and the grid Prefab cuts; each of 3, 4, 6 and 9
		/// appears twice.
		/// </summary>
		static readonly int[] Pieces = { 3, 4, 6, 9, 3, 4, 6, 9 };
		static readonly Vector2[] Spawns = { new(-400f, 220f), new(400f, 220f), new(-400f, -220f), new(400f, -220f), new(-560f, 0f), new(560f, 0f), new(-400f, 0f), new(400f, 0f), new(-560f, 220f) };

		/// <summary>
		/// Builds a prefab name from a zero-based index: 0 gives puzzle_01 and 7 gives puzzle_08.
		/// The fixed "0" fits only one-digit numbers, which the eight entries of Pieces keep to.
		/// </summary>
		static string Puzzle(int i) => "puzzle_0" + (i + 1);

		public static void Register()
		{
			Scenes.Add(Name, Build);
			for (int i = 0; i < Pieces.Length; i++) EngineLoop.BundleAssets[Puzzle(i)] = Prefab(Puzzle(i), Pieces[i]);
		}

		public static void Build()
		{
			// Victory lasts 2 seconds and every other sound 0.5. Scenes.Sound makes 100 samples a
			// second, so these clips hold 200 and 50 samples.
			var root = Scenes.Root(Name, new[] { "Back", "Select", "PiecePop", "Grab", "Match", "Mismatch", "ReturnToOrigin", "Victory", "AntPressed01", "AntPressed02", "AntRunning" }, id => id == "Victory" ? 2f : 0.5f);

			Scenes.Camera(root).orthographicSize = 1f;
			var ui = Scenes.GameUI(root);

			var game = Scenes.Add<PuzzlesGameController>(ui, "Game");
			game._title = Scenes.Label(ui, "Title", 0f, 340f);
			game._backButton = Scenes.Back(ui);

			game._puzzleHub = Scenes.Add<UIPanel>(ui, "Hub");
			game._listParent = Scenes.Child(game._puzzleHub.gameObject, "List");
			game._listParent.AddComponent<UIPanel>();
			game._listParent.AddComponent<UIScrollView>();
			// Two rows of four: column i % 4 gives x of -420, -140, 140 or 420, and row i / 4
			// gives y of 130 or -130, so Puzzle6 (i = 5) sits at (-140, -130).
			game._puzzleButtons = Pieces.Select((n, i) =>
			{
				var b = Scenes.Sprite(game._listParent, "Puzzle" + (i + 1), Puzzle(i) + "_thumb", -420f + 280f * (i % 4), 130f - 260f * (i / 4));
				b.gameObject.AddComponent<BoxCollider>().size = new Vector3(240f, 220f, 1f);
				var button = b.gameObject.AddComponent<PuzzlesButton>();
				button._free = i < 3;
				button._lockSprite = Scenes.Sprite(b.gameObject, "Lock", "lock", 80f, -70f);
				return button;
			}).ToArray();

			game._puzzleGame = Scenes.Add<UIPanel>(ui, "PuzzleGame");
			GameObject Board(int n)
			{
				var board = Scenes.Add<UIPanel>(game._puzzleGame.gameObject, "Board" + n).gameObject;
				Scenes.Sprite(board, "Frame", "board_" + n).width = 520;
				return board;
			}
			game._board3Pieces = Board(3);
			game._board4Pieces = Board(4);
			game._board6Pieces = Board(6);
			game._board9Pieces = Board(9);
			// Keys the four boards by piece count; the lookup on the next line throws if Pieces
			// ever holds a count other than 3, 4, 6 or 9.
			var boards = new[] { 3, 4, 6, 9 }.Zip(new[] { game._board3Pieces, game._board4Pieces, game._board6Pieces, game._board9Pieces }).ToDictionary(p => p.First, p => p.Second);
			game._puzzlesInfo = Pieces.Select((n, i) => new PuzzlesGameController.PuzzleInfo { _name = Puzzle(i), _numberOfPieces = n, _board = boards[n] }).ToArray();

			game._antPoolController = Scenes.Add<AntPoolController>(game._puzzleGame.gameObject, "Ants");
			game._antPoolController._ants = Enumerable.Range(1, 9).Select(i =>
			{
				var ant = Scenes.Add<AntController>(game._antPoolController.gameObject, "Ant" + i);
				ant._panel = ant.gameObject.AddComponent<UIPanel>();
				ant._sprite = Scenes.Sprite(ant.gameObject, "Sprite", "ant");
				ant._sprite.width = 60;
				ant._sprite.height = 40;
				ant.gameObject.AddComponent<BoxCollider>().size = new Vector3(60f, 40f, 1f);
				return ant;
			}).ToArray();

			// The input blocker stands in front of the hub and the board.
			game._inputBlocker = Scenes.Child(ui, "InputBlocker");
			game._inputBlocker.transform.localPosition = new Vector3(0f, 0f, -1f);
			// The collider covers the whole 1366 by 768 design area, and at z -1 it stands nearer
			// the camera, so clicks hit it before the hub or board behind it.
			game._inputBlocker.AddComponent<BoxCollider>().size = new Vector3(1366f, 768f, 1f);
		}

		// A puzzle: its pieces cut the 480-pixel board into a grid; each piece's place is where it stands in the prefab.
		static GameObject Prefab(string name, int count) => EngineLoop.Prefab(() =>
		{
			var root = new GameObject(name);
			var puzzle = root.AddComponent<PuzzleController>();
			puzzle._board = Scenes.Child(root, "Board");
			var boardArea = puzzle._board.AddComponent<BoxCollider>();
			boardArea.size = new Vector3(480f, 480f, 1f);
			puzzle._panel = Scenes.Add<UIPanel>(root, "Pieces");
			// 3 pieces make 3 columns by 1 row, 4 make 2 by 2, 6 make 3 by 2 and 9 make 3 by 3;
			// every count but 4 uses three columns.
			int cols = count == 4 ? 2 : 3, rows = count / cols;
			float w = 480f / cols, h = 480f / rows;
			var pop = Scale("PopPiece", new Keyframe(0f, 0.6f), new Keyframe(0.25f, 1f));
			var pick = Scale("PickPiece", new Keyframe(0f, 1f), new Keyframe(0.1f, 1.1f), new Keyframe(0.2f, 1f));
			var mismatch = Scenes.Clip("MismatchPiece", typeof(Transform), "localEulerAngles.z", WrapMode.Once, new Keyframe(0f, 0f), new Keyframe(0.1f, 10f), new Keyframe(0.2f, -10f), new Keyframe(0.3f, 0f));
			puzzle._pieces = Enumerable.Range(0, count).Select(k =>
			{
				// Centre of cell k, filled row by row from the top left: with 6 pieces (w 160, h
				// 240), k = 4 is column 1, row 1, giving x = -240 + 160 × 1.5 = 0 and y = 240 -
				// 240 × 1.5 = -120.
				float x = -240f + w * (k % cols + 0.5f), y = 240f - h * (k / cols + 0.5f);
				// Slot and piece share one position, so a piece's home is simply where the prefab
				// places it.
				Scenes.Sprite(puzzle._board, "Slot" + (k + 1), "slot", x, y);
				var sprite = Scenes.Sprite(puzzle._panel.gameObject, "Piece" + (k + 1), name + "_piece" + (k + 1), x, y);
				sprite.width = (int)w;
				sprite.height = (int)h;
				var piece = sprite.gameObject.AddComponent<PuzzlePiece>();
				piece._sprite = sprite;
				piece._collider = sprite.gameObject.AddComponent<BoxCollider>();
				piece._collider.size = new Vector3(w, h, 1f);
				piece._boardCollider = boardArea;
				// PopPiece becomes the default clip and does not play by itself; PickPiece and
				// MismatchPiece are added under their own names.
				var anim = Scenes.Animate(sprite.gameObject, pop);
				anim.AddClip(pick, pick.name);
				anim.AddClip(mismatch, mismatch.name);
				return piece;
			}).ToArray();
			puzzle._spawnPositions = Spawns.Select((p, k) => Scenes.Child(root, "Spawn" + (k + 1), p.x, p.y).transform).ToArray();
			puzzle._imagePanel = Scenes.Add<UIPanel>(root, "Picture");
			Scenes.Texture(puzzle._imagePanel.gameObject, "Image", name).width = 480;
			return root;
		});

		/// <summary>
		/// Puts the same keys on localScale x and y, so the piece grows evenly and z is left alone;
		/// PopPiece takes it from 0.6 to 1 in 0.25 s.
		/// </summary>
		static AnimationClip Scale(string name, params Keyframe[] keys)
		{
			var c = Scenes.Clip(name, typeof(Transform), "localScale.x", WrapMode.Once, keys);
			c.SetCurve("", typeof(Transform), "localScale.y", new AnimationCurve(keys));
			return c;
		}
	}
}
