// The console: typed commands stand in for the phone's screen, touches and keys (README.md, "Console", lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public static class Shell
	{
		public const float Dt = 1f / 30f;

		// What the phone does with a link handed to the app (`open URL`): the activity gets it as its new intent.
		public static Action<string> OpenUrl = url => { App.Activity("onNewIntent", url); Frames(1); };

		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static GameObject _pressed;
		static Vector3 _at;
		static Vector2 _finger;
		static bool _down, _dragged;

		// Runs commands until the end of input, `quit` or Application.Quit, then sends OnApplicationQuit.
		public static void Run(TextReader input)
		{
			string line;
			while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (line == "quit") break;
				try { Execute(line); }
				catch (Exception e) { Console.WriteLine("[error] " + e.Message); }
			}
			EngineLoop.Quit();
		}

		public static void Execute(string line)
		{
			var p = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string cmd = p[0], arg = p.Length > 1 ? p[1].Trim() : "";
			var a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (cmd)
			{
				case "wait": Wait(Num(a, 0)); break;
				case "tap": if (a.Length > 2 && float.TryParse(a[^1], NumberStyles.Float, Inv, out _) && float.TryParse(a[^2], NumberStyles.Float, Inv, out _)) Tap(Find(string.Join(' ', a.SkipLast(2))), Num(a, a.Length - 2), Num(a, a.Length - 1)); else Tap(Find(arg)); break;
				case "press": Press(Find(arg)); Frames(1); break;
				case "release": Release(Find(arg)); Frames(1); break;
				case "drag": Drag(Find(string.Join(' ', a.SkipLast(2))), Num(a, a.Length - 2), Num(a, a.Length - 1)); break;
				case "touch": TouchDown(new Vector2(Num(a, 0), Num(a, 1))); Frames(1); break;
				case "move": TouchMove(new Vector2(Num(a, 0), Num(a, 1))); Frames(1); break;
				case "lift": TouchUp(); Frames(1); break;
				case "key": EngineLoop.KeyPress(Enum.Parse<KeyCode>(arg, true)); Frames(1); break;
				case "type": var t = arg.Split(' ', 2); Type(t[0], t.Length > 1 ? t[1] : ""); break;
				case "open": if (OpenUrl != null) OpenUrl(arg); else Console.WriteLine("no handler for " + arg); break;
				case "show": Console.Write(Show(arg)); break;
				case "prefs": foreach (var kv in EngineLoop.Prefs.OrderBy(k => k.Key)) Console.WriteLine("  " + kv.Key + " = " + Convert.ToString(kv.Value, Inv)); break;
				case "hour": App.SetHour(arg); break;
				case "pause": EngineLoop.Pause(true); break;
				case "resume": EngineLoop.Pause(false); break;
				default: Console.WriteLine("[error] unknown command: " + cmd + " (wait, tap, press, release, drag, touch, move, lift, key, type, open, show, prefs, hour, pause, resume, quit)"); break;
			}
		}

		static float Num(string[] a, int i) => i >= 0 && i < a.Length && float.TryParse(a[i], NumberStyles.Float, Inv, out var f) ? f : throw new FormatException("a number is missing");

		public static void Wait(float seconds)
		{
			for (float t = 0f; t < seconds - 1e-4f && !EngineLoop.QuitRequested; t += Dt) EngineLoop.Frame(Dt);
		}

		static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Frame(Dt); }

		// An active object by hierarchy path ("A/B/C"), else any object of that name; "PATH#N": the N-th active object of that name (from 1; siblings come in `show` order).
		public static GameObject Find(string path)
		{
			int i = path.LastIndexOf('#');
			var g = i > 0 && int.TryParse(path[(i + 1)..], out int n) ? EngineLoop.Objects.Where(o => o.activeInHierarchy && o.name == path[..i].Split('/').Last()).ElementAtOrDefault(n - 1)
				: path.Length == 0 ? null : GameObject.Find(path) ?? EngineLoop.Objects.FirstOrDefault(o => o.name == path.Split('/').Last());
			return g ?? throw new ArgumentException("no object " + path);
		}

		#region NGUI events
		// Touches land as a finger would, as NGUI's UICamera delivers them: each camera, the one drawn last first, casts a ray at the screen point into
		// the colliders on the layers it draws, and the first collider met takes the events.
		static IEnumerable<(Camera cam, Ray ray, RaycastHit[] hits)> Rays(Vector2 pos) => Camera.allCameras.OrderByDescending(c => c.depth)
			.Select(c => { var ray = c.ScreenPointToRay(pos); return (c, ray, Physics.RaycastAll(ray, c.farClipPlane - c.nearClipPlane, c.cullingMask)); });

		// The front-most enabled collider's object at a screen point, and where the ray met it.
		static (GameObject, Vector3) Under(Vector2 pos) => Rays(pos).Where(r => r.hits.Length > 0).Select(r => (r.hits[0].collider.gameObject, r.hits[0].point)).FirstOrDefault();

		// What takes a finger on G (at AT, in its own units from its centre) at its screen point, as the camera that draws G's layer shows it: G, unless a collider
		// meets the ray in front of it (on a camera drawn above G's, or nearer on the same one; G without a collider of its own is met at its point). A disabled
		// collider lets the finger through to what lies behind it, if anything; then and when another object takes it, one line `[blocked] NAME by OTHER`.
		static GameObject Target(GameObject g, Vector3 at, bool quiet, out Vector2 pos)
		{
			var point = g.transform.TransformPoint(at);
			var own = g.GetComponents<Collider>();
			bool through = own.Length > 0 && own.All(c => !c.enabled);
			pos = ScreenPoint(g, point, out var home);
			GameObject taker = through ? null : g;
			if (home != null)
				foreach (var (cam, ray, hits) in Rays(pos).Where(r => through || r.cam == home || r.cam.depth > home.depth))
				{
					if (hits.Length == 0) continue;
					float mine = cam != home || through ? float.PositiveInfinity
						: hits.Where(h => h.collider.gameObject == g).Select(h => h.distance).DefaultIfEmpty(Vector3.Dot(point - ray.origin, ray.direction)).First();
					if (hits[0].distance < mine - 1e-4f) taker = hits[0].collider.gameObject;
					break;
				}
			if (taker != g && !quiet) Console.WriteLine("[blocked] " + g.name + " by " + (taker != null ? taker.name : "nothing"));
			return taker;
		}

		// Where the world POINT on G is on the screen, as the camera that draws G's layer (HOME) shows it.
		static Vector2 ScreenPoint(GameObject g, Vector3 point, out Camera home)
		{
			home = NGUITools.FindCameraForLayer(g.layer);
			return home != null ? home.WorldToScreenPoint(point) : new Vector2(Screen.width / 2f, Screen.height / 2f);
		}

		// The touch that UICamera delivers: its screen point, its movement, the object under it and where the finger met it.
		static void Touch(GameObject over, Vector2 pos, Vector2 delta, Vector3 point)
		{
			var t = UICamera.currentTouch ??= new UICamera.MouseOrTouch();
			t.lastPos = t.pos;
			t.pos = pos;
			t.delta = delta;
			t.totalDelta += delta;
			t.current = over;
			UICamera.lastTouchPosition = pos;
			UICamera.lastHit = new RaycastHit { point = point, collider = over != null ? over.GetComponent<Collider>() : null, normal = Vector3.back };
		}

		// The finger goes down on OVER (none: on nothing): OnPress(true).
		static void Down(GameObject over, Vector2 pos, Vector3 point)
		{
			UICamera.currentTouch = null;
			Touch(over, pos, Vector2.zero, point);
			UICamera.currentTouch.pressed = _pressed = over;
			_down = true;
			_dragged = false;
			if (over != null) over.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}

		// The finger comes up over OVER: OnPress(false) to what it held (without a press, to OVER), and a click when it comes up on that, without a drag.
		static void Up(GameObject over, Vector2 pos, Vector3 point)
		{
			Touch(over, pos, Vector2.zero, point);
			var held = _down ? _pressed : over;
			if (held != null) held.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (_down && held != null && held == over && !_dragged) held.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			_pressed = null;
			_down = false;
			UICamera.currentTouch.pressed = null;
		}

		// DX, DY: where on the object the finger lands, in its own units (pixels for a widget) from its centre; it is the hit point (UICamera.lastHit).
		// The finger also holds the mouse button there (Unity's mouse from touches) for the scripts that read Input.
		public static void Press(GameObject g, float dx = 0f, float dy = 0f)
		{
			_at = new Vector3(dx, dy, 0f);
			Down(Target(g, _at, false, out var pos), pos, g.transform.TransformPoint(_at));
			EngineLoop.MousePosition = pos;
			EngineLoop.MouseButton(0, true);
		}

		// Releasing where it was pressed, without a drag, is a click.
		public static void Release(GameObject g)
		{
			var over = Target(g, _at, _down, out var pos);
			EngineLoop.MouseButton(0, false);
			Up(over, pos, g.transform.TransformPoint(_at));
		}

		public static void Tap(GameObject g, float dx = 0f, float dy = 0f)
		{
			Press(g, dx, dy);
			Frames(1);
			Release(g);
			Frames(1);
		}

		// Press, a few OnDrag steps that add up to (dx, dy) screen pixels (a scroll view above the pressed object moves with them), release.
		public static void Drag(GameObject g, float dx, float dy, int steps = 5)
		{
			Press(g);
			var held = _pressed;
			var scroll = held != null ? held.GetComponentInParent<UIScrollView>() : null;
			for (int i = 0; i < steps; i++)
			{
				Frames(1);
				var d = new Vector2(dx, dy) / steps;
				var point = g.transform.TransformPoint(_at);
				Touch(held, ScreenPoint(g, point, out _) + d, d, point);
				EngineLoop.MousePosition += new Vector3(d.x, d.y, 0f);
				_dragged = true;
				if (held != null) held.SendMessage("OnDrag", d, SendMessageOptions.DontRequireReceiver);
				if (scroll != null) scroll.Drag();
			}
			Frames(1);
			Release(g);
			Frames(1);
		}

		// A finger on the screen (`touch`, `move`, `lift`): Input's touch, and UICamera's OnPress and OnClick to the front-most collider under it.
		public static void TouchDown(Vector2 pos)
		{
			EngineLoop.TouchDown(_finger = pos);
			var (over, point) = Under(pos);
			Down(over, pos, point);
		}

		public static void TouchMove(Vector2 pos)
		{
			EngineLoop.TouchMove(pos);
			if (_down) Touch(_pressed, pos, pos - _finger, UICamera.lastHit.point);
			_dragged = true;
			_finger = pos;
		}

		public static void TouchUp()
		{
			EngineLoop.TouchUp();
			var (over, point) = Under(_finger);
			Up(over, _finger, point);
		}
		#endregion

		static void Type(string path, string text)
		{
			var input = Find(path).GetComponentInChildren<UIInput>() ?? throw new ArgumentException("no UIInput at " + path);
			input.value = text;
			input.Submit();
			Frames(1);
		}

		#region show
		// The active objects under PATH (or every root), one a line, indented: name, then label text, sprite or texture, alpha, sound, animation, local position.
		public static string Show(string path = "")
		{
			var sb = new StringBuilder();
			var roots = path.Length > 0 ? new[] { Find(path) } : EngineLoop.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToArray();
			foreach (var r in roots) Show(sb, r, 0);
			return sb.ToString();
		}

		static void Show(StringBuilder sb, GameObject g, int depth)
		{
			if (!g.activeInHierarchy) return;
			sb.Append(' ', depth * 2).Append(g.name);
			if (g.GetComponent<UILabel>() is { } l && l.text.Length > 0) sb.Append(" \"").Append(Short(l.text)).Append('"');
			if (g.GetComponent<UISprite>() is { } s && !string.IsNullOrEmpty(s.spriteName)) sb.Append(" sprite=").Append(s.spriteName);
			if (g.GetComponent<UITexture>() is { } tx && tx.mainTexture != null) sb.Append(" texture=").Append(tx.mainTexture.name);
			if (g.GetComponent<SpriteRenderer>() is { sprite: { } sp }) sb.Append(" sprite=").Append(sp.name);
			if (g.GetComponent<Renderer>() is { } rd && rd.sharedMaterial?.mainTexture is { } mt) sb.Append(" texture=").Append(mt.name);
			if (g.GetComponent<Renderer>() is { enabled: false } || g.GetComponent<UIWidget>() is { enabled: false }) sb.Append(" off");
			if (g.GetComponent<UIRect>() is { } w && w.alpha < 1f) sb.Append(" alpha=").Append(w.alpha.ToString("0.##", Inv));
			if (g.GetComponent<UISlider>() is { } sl) sb.Append(" value=").Append(sl.value.ToString("0.##", Inv));
			if (g.GetComponent<Camera>() is { } cam) sb.Append(" colour=").Append(cam.backgroundColor);
			if (g.GetComponent<MeshFilter>() is { sharedMesh.vertices.Length: > 0 and var n }) sb.Append(" vertices=").Append(n);
			foreach (var a in g.GetComponents<AudioSource>().Where(a => a.isPlaying && a.clip != null)) sb.Append(" sound=").Append(a.clip.name);
			if (g.GetComponent<SkeletonAnimation>() is { AnimationName: { } spine }) sb.Append(" spine=").Append(spine);
			if (g.GetComponent<Animation>() is { isPlaying: true } anim) sb.Append(" anim=").Append(string.Join(",", anim.Cast<AnimationState>().Where(st => st.enabled).Select(st => st.name)));
			if (g.transform.localRotation != Quaternion.identity) sb.Append(" rot=").Append(g.transform.localEulerAngles);
			var p = g.transform.localPosition;
			if (p != Vector3.zero) sb.Append(" (").Append(p.x.ToString("0.#", Inv)).Append(',').Append(p.y.ToString("0.#", Inv)).Append(p.z != 0f ? "," + p.z.ToString("0.#", Inv) : "").Append(')');
			sb.Append('\n');
			foreach (Transform c in g.transform) Show(sb, c.gameObject, depth + 1);
		}

		static string Short(string s)
		{
			s = s.Replace("\n", "\\n");
			return s.Length > 48 ? s.Substring(0, 45) + "..." : s;
		}
		#endregion
	}
}
