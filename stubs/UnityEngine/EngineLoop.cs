// Stand-in for Unity's engine: the player loop (EngineLoop, this stand-in's own driver for the host and tests) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Time
	{
		internal static float _time, _real, _delta = 1f / 30f, _unscaledDelta = 1f / 30f;
		internal static int _frames;
		public static float time => _time;
		public static float deltaTime => _delta;
		public static float unscaledDeltaTime => _unscaledDelta;
		/// <summary>
		/// Sum of the dt values passed to Frame, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup => _real;
		public static int frameCount => _frames;
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
	}

	public static partial class EngineLoop
	{
		internal sealed class InvokeItem { public MonoBehaviour Owner; public string Method; public float At, Rate; }

		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
		public static readonly Dictionary<string, Object> BundleAssets = new Dictionary<string, Object>();
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested { get; internal set; }
		public static IEnumerable<GameObject> Objects => Live();
		public static IReadOnlyDictionary<string, object> Prefs => PlayerPrefs.Prefs;

		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<Component> _live = new List<Component>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<InvokeItem> _invokes = new List<InvokeItem>();
		internal static readonly List<(string name, bool additive, AsyncOperation op)> _loads = new List<(string, bool, AsyncOperation)>();
		static readonly List<(int frame, Action action)> _later = new List<(int, Action)>();
		static readonly List<(Object obj, float at)> _doomed = new List<(Object, float)>();
		static readonly List<Component> _heldList = new List<Component>();
		internal static int _frame, _prefabDepth, _hold;

		public static void Reset()
		{
			foreach (var g in _objects.ToArray()) if (g != null && g.transform.parent == null) DestroyNow(g);
			_objects.Clear(); _live.Clear(); _coroutines.Clear(); _invokes.Clear(); _loads.Clear(); _later.Clear(); _doomed.Clear(); _heldList.Clear();
			Scenes.Clear(); Resources.Clear(); BundleAssets.Clear(); Errors.Clear();
			_frame = _prefabDepth = _hold = 0;
			_contacts.Clear();
			Time._time = Time._real = 0f; Time._frames = 0; Time.timeScale = 1f;
			QuitRequested = false;
			Input.Reset();
			Screen.SetResolution(1280, 800, true);
			PlayerPrefs._prefs = null;
			Application._level = "";
			AssetBundle._loaded.Clear();
		}

		public static void Build(Action build, string sceneName = null)
		{
			Hold(build);
			if (sceneName != null) Application._level = sceneName;
		}

		public static GameObject Prefab(Func<GameObject> make)
		{
			_prefabDepth++;
			try { return make(); } finally { _prefabDepth--; }
		}

		public static void Later(int frames, Action action) => _later.Add((_frame + frames, action));

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += dt) Frame(dt);
		}

		public static void Frame(float dt = 1f / 30f)
		{
			Thread.Sleep(3);
			_frame++;
			Time._frames = _frame;
			Time._unscaledDelta = dt;
			Time._delta = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
			Time._time += Time._delta; Time._real += dt;
			foreach (var l in _later.Where(l => l.frame <= _frame).ToArray()) { _later.Remove(l); Try(l.action); }
			Input.NextFrame();
			Triggers();
			Starts();
			Each("Update");
			foreach (var i in _invokes.ToArray())
			{
				if (i.Owner._destroyed) { _invokes.Remove(i); continue; }
				if (Time._time < i.At) continue;
				if (i.Rate < 0f) _invokes.Remove(i); else i.At += Mathf.Max(i.Rate, 1e-4f);
				var m = FindMethod(i.Owner.GetType(), i.Method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
				Call(i.Owner, m, null);
			}
			Coroutines(false);
			foreach (var c in _live.ToArray()) if (c._enableCalled && !c._destroyed) c.Tick(Time._delta);
			Starts();
			Each("LateUpdate");
			Coroutines(true);
			foreach (var d in _doomed.Where(d => d.at <= Time._time).ToArray()) { _doomed.Remove(d); DestroyNow(d.obj); }
			while (_loads.Count > 0) { var l = _loads[0]; _loads.RemoveAt(0); Load(l.name, l.additive, l.op); }
		}

		public static void Pause(bool paused)
		{
			if (paused) PlayerPrefs.Save();
			Send(Live().ToArray(), "OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
		}

		public static void Quit()
		{
			Send(Live().ToArray(), "OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
			PlayerPrefs.Save();
		}

		static void Load(string name, bool additive, AsyncOperation op)
		{
			if (!additive)
				foreach (var g in Live().Where(g => g.transform.parent == null && !g._keep).ToArray()) DestroyNow(g);
			Scenes.TryGetValue(name, out var build);
			Hold(() => build?.Invoke());
			if (op != null) op._done = true;
			if (additive) return;
			Application._level = name;
			Send(Live().ToArray(), "OnLevelWasLoaded", Application.loadedLevel, SendMessageOptions.DontRequireReceiver);
		}

		internal static IEnumerable<GameObject> Live() => _objects.Where(g => !g._destroyed && !g._prefab);

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive = false) => type == typeof(GameObject)
			? Live().Where(g => includeInactive || g.activeInHierarchy)
			: _live.Where(c => !c._destroyed && type.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy));

		internal static Type TypeByName(string name) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null);

		internal static void Register(GameObject g)
		{
			_objects.Add(g);
			g._wasActive = !g._prefab;
		}

		internal static Component Attach(GameObject g, Component c)
		{
			c._go = g;
			g._components.Add(c);
			if (g._prefab) return c;
			_live.Add(c);
			if (_hold > 0) { c._held = true; _heldList.Add(c); }
			else Wake(c);
			return c;
		}

		static void Hold(Action a)
		{
			_hold++;
			try { a(); }
			catch (Exception e) { Log(e); }
			finally
			{
				if (--_hold == 0)
				{
					var list = _heldList.ToArray();
					_heldList.Clear();
					foreach (var c in list) c._held = false;
					foreach (var c in list) Wake(c);
				}
			}
		}

		static void Wake(Component c)
		{
			if (c._held || c._destroyed || c._go._prefab || !c._go.activeInHierarchy) return;
			if (!c._awoken) { c._awoken = true; Message(c, "Awake"); }
			if (!c._enableCalled && c.Enabled && !c._destroyed && c._go.activeInHierarchy) { c._enableCalled = true; c.OnEngineEnable(); Message(c, "OnEnable"); }
		}

		static void Sleep(Component c)
		{
			if (!c._enableCalled) return;
			c._enableCalled = false;
			Message(c, "OnDisable");
			c.OnEngineDisable();
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b._go == null || b._held || !b._awoken || !b._go.activeInHierarchy) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}

		internal static void ActiveChanged(GameObject g)
		{
			if (g._prefab || g._destroyed) return;
			foreach (var o in g.Tree(true).ToArray())
			{
				bool now = o.activeInHierarchy;
				if (now == o._wasActive) continue;
				o._wasActive = now;
				foreach (var c in o._components.ToArray())
				{
					if (now) Wake(c);
					else
					{
						Sleep(c);
						if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
					}
				}
			}
		}

		// Trigger contact: when a trigger collider starts to overlap another collider, both objects get OnTriggerEnter(the other).
		static HashSet<(Collider, Collider)> _contacts = new HashSet<(Collider, Collider)>();
		/// <summary>
		/// A trigger collider fires against any enabled collider whose world bounding box overlaps
		/// its own, with no Rigidbody needed, and only OnTriggerEnter is sent; Unity needs a
		/// Rigidbody on one of the pair, tests real shapes and also sends OnTriggerStay and
		/// OnTriggerExit.
		/// </summary>
		static void Triggers()
		{
			var all = FindAll(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			if (all.Any(c => c.isTrigger))
			{
				var box = all.ToDictionary(c => c, c => c.bounds);
				foreach (var a in all.Where(c => c.isTrigger))
					foreach (var b in all)
					{
						Bounds p = box[a], q = box[b];
						var pair = a._id < b._id ? (a, b) : (b, a);
						if (a == b || p.min.x > q.max.x || q.min.x > p.max.x || p.min.y > q.max.y || q.min.y > p.max.y || p.min.z > q.max.z || q.min.z > p.max.z || !now.Add(pair) || _contacts.Contains(pair)) continue;
						a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
					}
			}
			_contacts = now;
		}

		static void Starts()
		{
			foreach (var c in _live.ToArray())
			{
				if (c._started || !c._enableCalled || c._destroyed) continue;
				c._started = true;
				if (Message(c, "Start") is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, "Start");
			}
		}

		static void Each(string message)
		{
			foreach (var c in _live.ToArray())
				if (c._started && c._enableCalled && !c._destroyed) Message(c, message);
		}

		internal static void Destroy(Object o, float t)
		{
			if (o == null) return;
			_doomed.Add((o, t > 0f ? Time._time + t : float.NegativeInfinity));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o._destroyed) return;
			if (o is GameObject g)
			{
				foreach (var x in g.Tree(true).ToArray())
				{
					foreach (var c in x._components.ToArray()) Kill(c);
					x._destroyed = true;
					_objects.Remove(x);
				}
				g.transform._parent?._children.Remove(g.transform);
				g.transform._parent = null;
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c) { Kill(c); c._go._components.Remove(c); }
			else o._destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c._destroyed) return;
			if (!c._go._prefab) Sleep(c);
			if (c._awoken) Message(c, "OnDestroy");
			c._destroyed = true;
			_live.Remove(c);
			if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); _invokes.RemoveAll(i => i.Owner == mb); }
		}

		#region Messages
		static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			if (_methods.TryGetValue((type, name, withArg), out var m)) return m;
			var all = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
				all.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition));
			m = all.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? (withArg ? all.FirstOrDefault() : null);
			return _methods[(type, name, withArg)] = m;
		}

		static object Message(Component c, string name) => Call(c, FindMethod(c.GetType(), name, false), null);

		internal static object Call(object target, MethodInfo m, object arg)
		{
			if (m == null) return null;
			var ps = m.GetParameters();
			try
			{
				if (ps.Length == 0) return m.Invoke(target, null);
				var t = ps[0].ParameterType;
				if (arg == null && t.IsValueType) arg = Activator.CreateInstance(t);
				else if (arg != null && !t.IsInstanceOfType(arg) && arg is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) arg = Convert.ChangeType(arg, t);
				return m.Invoke(target, new[] { arg });
			}
			catch (Exception e) { Log(e); return null; }
		}

		internal static void Send(IEnumerable<GameObject> targets, string name, object arg, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in targets)
			{
				if (g._destroyed || !g.activeInHierarchy) continue;
				foreach (var c in g._components.ToArray())
				{
					var m = c is MonoBehaviour && !c._destroyed ? FindMethod(c.GetType(), name, arg != null) : null;
					if (m == null) continue;
					any = true;
					Call(c, m, arg);
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Log(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Debug.LogException(e);
		}

		static void Try(Action a) { try { a(); } catch (Exception e) { Log(e); } }
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it, string method)
		{
			if (it == null) return null;
			if (!owner._go.activeInHierarchy || owner._destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { _owner = owner, _it = it, _method = method };
			_coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c._it.MoveNext(); }
			catch (Exception e) { Log(e); more = false; }
			if (c._done) return;
			if (!more) { Finish(c); return; }
			var y = c._it.Current;
			c._frame = _frame;
			c._wait = y;
			if (y is WaitForSeconds w) c._until = Time._time + w._seconds;
			else if (y is IEnumerator e)
			{
				var child = c._owner._destroyed ? null : StartCoroutine(c._owner, e, null);
				c._wait = child;
				if (child != null && !child._done) child._parent = c;
				else c._wait = null;
			}
			else if (y is Coroutine ch && !ch._done) ch._parent = c;
		}

		static void Finish(Coroutine c)
		{
			c._done = true;
			_coroutines.Remove(c);
			var p = c._parent;
			c._parent = null;
			if (p != null && !p._done && p._wait == c) Step(p);
		}

		static void Coroutines(bool endOfFrame)
		{
			foreach (var c in _coroutines.ToArray())
			{
				if (c._done) continue;
				bool ready = c._wait switch
				{
					WaitForEndOfFrame => endOfFrame,
					_ when endOfFrame => false,
					WaitForSeconds => Time._time >= c._until && _frame > c._frame,
					Coroutine ch => ch._done,
					AsyncOperation op => op.isDone,
					WWW www => www.isDone,
					_ => _frame > c._frame
				};
				if (ready) Step(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in _coroutines.Where(c => c._owner == owner && which(c)).ToArray()) { c._done = true; _coroutines.Remove(c); }
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
			_invokes.Add(new InvokeItem { Owner = owner, Method = method, At = Time._time + time, Rate = rate });
		#endregion
	}
}
