// Stand-in for Unity's engine: Input (touches, mouse, keys), fed through EngineLoop by the host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278, End, LeftControl = 306, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public struct Touch
	{
		internal int _id;
		internal Vector2 _pos, _delta;
		internal TouchPhase _phase;
		public int fingerId => _id;
		public Vector2 position => _pos;
		public Vector2 deltaPosition => _delta;
		public TouchPhase phase => _phase;
	}

	public static class Input
	{
		internal static readonly List<Touch> _touches = new List<Touch>();
		internal static readonly List<(int id, TouchPhase phase, Vector2 pos)> _touchEvents = new List<(int, TouchPhase, Vector2)>();
		internal static readonly List<(int button, bool down)> _mouseEvents = new List<(int, bool)>();
		internal static readonly List<KeyCode> _keyPresses = new List<KeyCode>();
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
		internal static Vector3 _mouse;

		/// <summary>
		/// This flag is stored but never read by NextFrame, so several fingers are still tracked
		/// when it is false. Unity reports only one touch in that case.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static int touchCount => _touches.Count;
		public static Touch[] touches => _touches.ToArray();
		public static Touch GetTouch(int index) => _touches[index];
		public static Vector3 mousePosition => _mouse;
		public static bool GetMouseButton(int button) => _held.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => _down.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => _up.Contains(KeyCode.Mouse0 + button);
		public static bool GetKey(KeyCode key) => _held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
		public static bool GetKey(string name) => GetKey(Key(name));
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
		/// <summary>
		/// An unknown name gives KeyCode.None, and so false, where Unity throws an
		/// ArgumentException. Unity key names such as "left ctrl" or "up" also give None here,
		/// because they match no KeyCode member once spaces are removed.
		/// </summary>
		static KeyCode Key(string name) => System.Enum.TryParse<KeyCode>(name.Replace(" ", ""), true, out var k) ? k : KeyCode.None;
		static readonly Dictionary<string, KeyCode[]> _buttons = new Dictionary<string, KeyCode[]>
		{
			["Fire1"] = new[] { KeyCode.Mouse0, KeyCode.LeftControl }, ["Fire2"] = new[] { KeyCode.Mouse1 }, ["Fire3"] = new[] { KeyCode.Mouse2 },
			["Jump"] = new[] { KeyCode.Space }, ["Submit"] = new[] { KeyCode.Return, KeyCode.Space }, ["Cancel"] = new[] { KeyCode.Escape },
		};
		static KeyCode[] Button(string name) => _buttons.TryGetValue(name, out var k) ? k : throw new UnityException("Input Button " + name + " is not setup.");
		public static bool GetButtonDown(string name) => Button(name).Any(GetKeyDown);
		public static bool GetButtonUp(string name) => Button(name).Any(GetKeyUp);
		public static bool anyKeyDown => _down.Count > 0;

		internal static void Reset()
		{
			_touches.Clear(); _touchEvents.Clear(); _mouseEvents.Clear(); _keyPresses.Clear(); _held.Clear(); _down.Clear(); _up.Clear();
			_mouse = Vector3.zero;
		}

		internal static void NextFrame()
		{
			_down.Clear(); _up.Clear();
			// A key fed by KeyPress is held for exactly one frame and released on the next, unlike
			// Unity, where a key stays held while it is physically down. Mouse buttons, by
			// contrast, stay held until a release event.
			foreach (var k in _held.Where(k => k < KeyCode.Mouse0).ToArray()) { _held.Remove(k); _up.Add(k); }
			foreach (var k in _keyPresses) { _held.Add(k); _down.Add(k); }
			_keyPresses.Clear();
			_touches.RemoveAll(t => t._phase == TouchPhase.Ended || t._phase == TouchPhase.Canceled);
			for (int i = 0; i < _touches.Count; i++) { var t = _touches[i]; t._phase = TouchPhase.Stationary; t._delta = Vector2.zero; _touches[i] = t; }
			var seen = new HashSet<int>();
			while (_touchEvents.Count > 0 && seen.Add(_touchEvents[0].id))
			{
				var (id, phase, pos) = _touchEvents[0];
				_touchEvents.RemoveAt(0);
				int i = _touches.FindIndex(x => x._id == id);
				if (i < 0) { if (phase != TouchPhase.Began) continue; _touches.Add(new Touch { _id = id, _pos = pos, _phase = phase }); }
				else { var t = _touches[i]; t._delta = pos - t._pos; t._pos = pos; t._phase = phase; _touches[i] = t; }
				if (id == 0 && simulateMouseWithTouches)
				{
					_mouse = pos;
					if (phase == TouchPhase.Began) Press(KeyCode.Mouse0, true);
					else if (phase == TouchPhase.Ended) Press(KeyCode.Mouse0, false);
				}
			}
			if (_mouseEvents.Count > 0) { var (b, down) = _mouseEvents[0]; _mouseEvents.RemoveAt(0); Press(KeyCode.Mouse0 + b, down); }
		}

		static void Press(KeyCode k, bool down)
		{
			if (down && _held.Add(k)) _down.Add(k);
			else if (!down && _held.Remove(k)) _up.Add(k);
		}
	}

	public static partial class EngineLoop
	{
		public static void TouchDown(Vector2 position, int fingerId = 0) => Input._touchEvents.Add((fingerId, TouchPhase.Began, position));
		public static void TouchMove(Vector2 position, int fingerId = 0) => Input._touchEvents.Add((fingerId, TouchPhase.Moved, position));
		public static void TouchUp(int fingerId = 0)
		{
			int i = Input._touchEvents.FindLastIndex(e => e.id == fingerId);
			Input._touchEvents.Add((fingerId, TouchPhase.Ended, i >= 0 ? Input._touchEvents[i].pos : Input._touches.Find(t => t._id == fingerId)._pos));
		}
		public static Vector3 MousePosition { get => Input._mouse; set => Input._mouse = value; }
		public static void MouseButton(int button, bool down) => Input._mouseEvents.Add((button, down));
		public static void KeyPress(KeyCode key) => Input._keyPresses.Add(key);
	}
}
