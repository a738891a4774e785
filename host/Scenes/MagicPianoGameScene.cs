// The MagicPianoGame scene: the carousel of the six modes, each mode's seven keys (finger touches), and in the piano mode the piano hero:
// song buttons, the 3-2-1 countdown, a note generator and a receiver above each key. UI units are screen pixels (UIRoot 800 high).
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;
using Mode = MagicPianoGameController.MagicPianoMode;
using Pitch = PianoHeroNote.SongPitch;

namespace Host
{
	public static class MagicPianoGameScene
	{
		public const string Name = "MagicPianoGame";
		// By carousel sector: the mode shown when the carousel stands at 0, 60, ... 300 degrees.
		static readonly Mode[] Modes = { Mode.PIANO, Mode.ANIMALS, Mode.NUMBERS, Mode.COLORS, Mode.LEAVES, Mode.STARS };
		/// <summary>
		/// The order sets the keys from left to right and the notes of the "Scale" song; Colours is
		/// matched to it by index.
		/// </summary>
		static readonly Pitch[] Pitches = { Pitch.C, Pitch.D, Pitch.E, Pitch.F, Pitch.G, Pitch.A, Pitch.B };
		/// <summary>
		/// The colours run C red, D orange, E yellow, F green, G light blue, A blue, B violet, and
		/// colour both a receiver and its generator's notes.
		/// </summary>
		static readonly Color[] Colours = { Color.red, new Color(1f, 0.5f, 0f), new Color(1f, 0.9f, 0f), Color.green, new Color(0f, 0.8f, 1f), Color.blue, new Color(0.6f, 0f, 0.8f) };

		/// <summary>
		/// The first letter is kept and the rest lowercased, so PIANO becomes "Piano" and ANIMALS
		/// becomes "Animals".
		/// </summary>
		static string Title(Mode m) => m.ToString()[0] + m.ToString().Substring(1).ToLowerInvariant();

		public static void Build()
		{
			// This registers the seven fixed sounds plus one per mode and pitch, 6 × 7 = 42 names
			// such as "PianoC" or "StarsB", 49 in all. Key builds its _soundName in the same
			// Title(mode) + pitch form. The lambda returns 1 for every id.
			var root = Scenes.Root(Name, new[] { "Back", "CarouselSelect", "Number03", "Number02", "Number01", "SongButton", "SongEnded" }
				.Concat(Modes.SelectMany(m => Pitches.Select(p => Title(m) + p))), id => 1f);

			var camera = Scenes.Camera(root);
			camera.orthographicSize = 1f;
			camera.backgroundColor = new Color(0.92f, 0.10f, 0.14f, 1f);
			var ui = Scenes.Child(root, "UI");
			ui.AddComponent<UIRoot>();
			var panel = ui.AddComponent<UIPanel>();
			var game = Scenes.Add<MagicPianoGameController>(ui, "Game");
			game._camera = camera;
			game._backButton = Scenes.Back(ui);

			// The carousel is 480 units above the UI centre, and its buttons are placed around it.
			var carousel = game._carouselController = Scenes.Add<CarouselController>(ui, "Carousel", 0f, 480f);
			carousel._camera = camera;
			carousel._carouselAnimationSpeedCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 2f));
			carousel._carouselButtons = Modes.Select((m, i) =>
			{
				// The angle starts at -90° and steps 60° clockwise, at a radius of 250. For
				// example, i=0 lands at (0, -250), the bottom; i=1 at about (-216.5, -125); i=3 at
				// (0, 250), the top.
				float a = (-90f - 60f * i) * Mathf.Deg2Rad;
				var b = Scenes.Add<CarouselButton>(carousel.gameObject, Title(m) + "Button", 250f * Mathf.Cos(a), 250f * Mathf.Sin(a));
				b.gameObject.AddComponent<UISprite>().spriteName = "carousel_" + m.ToString().ToLowerInvariant();
				b._camera = camera;
				b._carouselController = carousel;
				b._mode = m;
				// These are the neighbours in degrees, with +300 standing for -60 without going
				// negative. For example, i=2 gives 120 with left 180 and right 60; i=5 gives 300
				// with left 0 (360 % 360) and right 240.
				b._buttonDegree = 60 * i;
				b._leftButtonDegree = (60 * i + 60) % 360;
				b._rightButtonDegree = (60 * i + 300) % 360;
				return b.gameObject;
			}).ToArray();

			// One mode controller is built per mode, each named by Title, and kept in a dictionary
			// so the game's six fields can pick them out.
			var modes = Modes.ToDictionary(m => m, m =>
			{
				var mode = Scenes.Add<MagicPianoGameModeController>(ui, Title(m));
				mode._camera = camera;
				mode._root = mode.gameObject;
				// Only the piano mode stays active after Build. The other five are built with
				// plain keys and then deactivated.
				if (m == Mode.PIANO) mode._buttons = PianoHero(mode.gameObject, camera, carousel, panel);
				else
				{
					// The keys are spaced 180 apart: i=0 at x -540, i=3 at 0, i=6 at 540, all at y
					// -220. PianoHero puts its structures at the same x and the key at (0, -220)
					// inside each, so the piano keys land in the same places.
					mode._buttons = Pitches.Select((p, i) => Key(mode.gameObject, p.ToString(), 180f * i - 540f, -220f, Title(m), p, camera, carousel, panel)).ToArray();
					mode.gameObject.SetActive(false);
				}
				return mode;
			});
			game._pianoGame = modes[Mode.PIANO];
			game._animalsGame = modes[Mode.ANIMALS];
			game._colorsGame = modes[Mode.COLORS];
			game._leavesGame = modes[Mode.LEAVES];
			game._numbersGame = modes[Mode.NUMBERS];
			game._starsGame = modes[Mode.STARS];
		}

		// A key that a finger plays: its sprite turns on while touched and it plays MODE+PITCH; the resizer gives it a seventh of the panel.
		static GameObject Key(GameObject parent, string name, float x, float y, string mode, Pitch p, Camera camera, CarouselController carousel, UIPanel panel)
		{
			// The sprite names keep the pitch as its enum name, so Animals with C gives
			// "animals_C_off", and _spriteOn gives "animals_C_on".
			var sprite = Scenes.Sprite(parent, name, mode.ToLowerInvariant() + "_" + p + "_off", x, y);
			sprite.gameObject.AddComponent<BoxCollider>();
			// The collider is added first, so the sprite can keep it sized to its 360-high widget.
			sprite.autoResizeBoxCollider = true;
			sprite.height = 360;
			var key = sprite.gameObject.AddComponent<MagicPianoButton>();
			key._camera = camera;
			key._carouselController = carousel;
			key._spriteOn = mode.ToLowerInvariant() + "_" + p + "_on";
			key._spriteOff = sprite.spriteName;
			// The sound name, such as "AnimalsC", is one of the names Build registered on the
			// root.
			key._soundName = mode + p;
			sprite.gameObject.AddComponent<PianoButtonResizer>()._panel = panel;
			return sprite.gameObject;
		}

		// The piano mode's keys, each in a PianoButtonStructure with the note generator above it and the receiver between them; the songs, the countdown.
		static GameObject[] PianoHero(GameObject mode, Camera camera, CarouselController carousel, UIPanel panel)
		{
			// One note prefab is shared by all seven generators. Each note fades in from alpha 0
			// and grows from 0.6 scale over 0.3 seconds.
			var note = EngineLoop.Prefab(() =>
			{
				var g = new GameObject("Note") { tag = "PianoKey" };
				g.AddComponent<UISprite>().spriteName = "note";
				g.AddComponent<BoxCollider>().size = new Vector3(80f, 60f, 1f);
				var f = g.AddComponent<FallingNote>();
				f._alphaAnimation = g.AddComponent<TweenAlpha>();
				f._alphaAnimation.from = 0f;
				f._alphaAnimation.duration = 0.3f;
				f._scaleAnimation = g.AddComponent<TweenScale>();
				f._scaleAnimation.from = new Vector3(0.6f, 0.6f, 1f);
				f._scaleAnimation.duration = 0.3f;
				return g;
			});
			var hero = Scenes.Add<PianoHeroMusicController>(mode, "PianoHero");
			hero._songEndedSound = "SongEnded";
			hero._songVelocity = 0.25f;
			// Select is lazy, so this array is filled only when ToArray runs on the next
			// statement. That happens before the countdown takes it as _keyBallsAlphas.
			var balls = new TweenAlpha[Pitches.Length];
			hero._pianoButtons = Pitches.Select((p, i) =>
			{
				// Inside each structure, the key is at y -220, the ball at -100, the receiver at
				// 20 and the generator at 300. The generator therefore stands 280 above the
				// receiver.
				var s = Scenes.Add<PianoButtonStructure>(mode, p.ToString(), 180f * i - 540f);
				s._pianoButton = Key(s.gameObject, "Key", 0f, -220f, "Piano", p, camera, carousel, panel);
				s._pianoButton.AddComponent<PianoHeroKey>()._pitch = p;
				s._noteReceiver = Scenes.Add<NoteReceiver>(s.gameObject, "Receiver", 0f, 20f);
				s._noteReceiver._color = Colours[i];
				var area = s._noteReceiver.gameObject.AddComponent<BoxCollider>();
				area.size = new Vector3(100f, 40f, 1f);
				// As a trigger, the receiver's 100×40 area reports overlaps with the notes' 80×60
				// colliders without pushing them.
				area.isTrigger = true;
				s._noteReceiver._noteGlow = Scenes.Sprite(s._noteReceiver.gameObject, "Glow", "note_glow").gameObject;
				s._noteReceiver._noteGlow.SetActive(false);
				s._noteGenerator = Scenes.Add<NoteGenerator>(s.gameObject, "Generator", 0f, 300f);
				s._noteGenerator._notePrefab = note;
				s._noteGenerator._noteColor = Colours[i];
				var ball = Scenes.Sprite(s.gameObject, "Ball", "key_ball", 0f, -100f);
				ball.alpha = 0f;
				// The ball tween has no finished callback and fades in from 0 over 0.25 seconds
				// once played.
				balls[i] = Tween<TweenAlpha>(ball.gameObject, 0.25f, null, null);
				balls[i].from = 0f;
				return s;
			}).ToArray();
			// "Scale" plays all seven pitches from C to B; "Twinkle" plays seven notes. The
			// buttons are stacked at x 560, y 200 and y 80. Their shared UIToggle group keeps only
			// one song selected at a time.
			hero._songButtons = new[] { Song("Scale", Pitches), Song("Twinkle", Pitch.C, Pitch.C, Pitch.G, Pitch.G, Pitch.A, Pitch.A, Pitch.G) }.Select((song, i) =>
			{
				var b = Scenes.Add<PianoHeroSongButton>(mode, song.SongName, 560f, 200f - 120f * i);
				b._song = song;
				b._buttonSound = "SongButton";
				b.gameObject.AddComponent<UISprite>().spriteName = "song_" + song.SongName.ToLowerInvariant();
				b.gameObject.AddComponent<BoxCollider>();
				b.gameObject.AddComponent<UIToggle>().group = 1;
				return b;
			}).ToArray();

			var count = hero._countDownAnimationController = Scenes.Add<CountDownAnimationController>(mode, "CountDown");
			count._carouselController = carousel;
			// The 1280×800 collider sits at z -1, in front of the keys. It stays inactive until
			// the countdown turns it on.
			count._inputBlocker = Scenes.Add<BoxCollider>(count.gameObject, "InputBlocker").gameObject;
			count._inputBlocker.GetComponent<BoxCollider>().size = new Vector3(1280f, 800f, 1f);
			count._inputBlocker.transform.localPosition = new Vector3(0f, 0f, -1f);
			count._inputBlocker.SetActive(false);
			(count._number3Scale, count._number3Alpha) = Number(count, 3);
			(count._number2Scale, count._number2Alpha) = Number(count, 2);
			(count._number1Scale, count._number1Alpha) = Number(count, 1);
			count._keyBallsAlphas = balls;
			// The key objects are returned in pitch order and become the piano mode's _buttons.
			return hero._pianoButtons.Select(s => s._pianoButton).ToArray();
		}

		// A number of the countdown: it grows in, then fades out; each tween's end calls the controller's NumberNScaleEdned / NumberNAlphaEdned.
		static (TweenScale, TweenAlpha) Number(CountDownAnimationController count, int n)
		{
			var sprite = Scenes.Sprite(count.gameObject, "Number0" + n, "number_0" + n);
			// At zero scale the number stays invisible until its scale tween plays.
			sprite.transform.localScale = Vector3.zero;
			// The callback is looked up by method name on the controller, for example
			// "Number3ScaleEdned" for n=3.
			var scale = Tween<TweenScale>(sprite.gameObject, 0.5f, count, "Number" + n + "ScaleEdned");
			scale.from = Vector3.zero;
			var alpha = Tween<TweenAlpha>(sprite.gameObject, 0.5f, count, "Number" + n + "AlphaEdned");
			alpha.to = 0f;
			return (scale, alpha);
		}

		// A tween that waits, disabled, to be played.
		static T Tween<T>(GameObject g, float duration, MonoBehaviour target, string finished) where T : UITweener
		{
			var t = g.AddComponent<T>();
			t.duration = duration;
			// The tween starts disabled so it does not play as soon as the scene starts; it waits
			// to be played.
			t.enabled = false;
			if (target != null) t.onFinished.Add(new EventDelegate(target, finished));
			return t;
		}

		// A song whose notes come one a second, the first half a second after it starts.
		static PianoHeroSong Song(string name, params Pitch[] notes)
		{
			var song = ScriptableObject.CreateInstance<PianoHeroSong>();
			song.SongName = name;
			// The first note gets 0.5 and each later note 1. "Scale" gives 0.5, 1, 1, 1, 1, 1, 1.
			song._notes = notes.Select((p, i) => new PianoHeroNote { _pitch = p, _noteTime = i == 0 ? 0.5f : 1f }).ToArray();
			return song;
		}
	}
}
