// Stand-in for Unity's engine: Object, Component, Behaviour and MonoBehaviour (life cycle, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal int _id = ++_nextId;
		internal bool _destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }
		internal virtual Object Copy() { var o = (Object)MemberwiseClone(); o._id = ++_nextId; return o; }
		public override string ToString() => _destroyed ? "null" : name + " (" + GetType().FullName + ")";
		static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && IsNull(this);
		public override int GetHashCode() => _id;

		public static Object Instantiate(Object original) => EngineLoop.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineLoop.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.Clone(original, null, null);
		public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);
		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object goes straight to
		/// EngineLoop.DestroyNow. Unity refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => EngineLoop.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._keep = true;
		}
		public static Object FindObjectOfType(Type type) => EngineLoop.FindAll(type).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type) => EngineLoop.FindAll(type).ToArray();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => EngineLoop.FindAll(typeof(T), includeInactive).Cast<T>().ToArray();
	}

	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken, _enableCalled, _started, _held;
		public GameObject gameObject => _go;
		public Transform transform => _go.transform;
		public override string name { get => _go.name; set => _go.name = value; }
		public string tag { get => _go.tag; set => _go.tag = value; }
		public Component GetComponent(Type type) => _go.GetComponent(type);
		public T GetComponent<T>() where T : Component => _go.GetComponent<T>();
		public T[] GetComponents<T>() where T : Component => _go.GetComponents<T>();
		public T GetComponentInChildren<T>() where T : Component => _go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => _go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() where T : Component => _go.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.BroadcastMessage(methodName, parameter, options);
		public Renderer renderer => _go.renderer;
		public Collider collider => _go.collider;
		public Animation animation => _go.animation;
		public AudioSource audio => _go.audio;
		public Camera camera => _go.camera;
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal virtual void Tick(float dt) { }
		internal virtual bool Enabled => true;
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled != value) { _enabled = value; EngineLoop.EnabledChanged(this); } }
		}
		public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
		internal override bool Enabled => _enabled;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);
		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = EngineLoop.FindMethod(GetType(), methodName, value != null);
			return m == null ? null : EngineLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c._method == methodName);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, c => true);
		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineLoop._invokes.RemoveAll(i => i.Owner == this);
		public void CancelInvoke(string methodName) => EngineLoop._invokes.RemoveAll(i => i.Owner == this && i.Method == methodName);
		public bool IsInvoking() => EngineLoop._invokes.Any(i => i.Owner == this);
		public bool IsInvoking(string methodName) => EngineLoop._invokes.Any(i => i.Owner == this && i.Method == methodName);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _it;
		internal string _method;
		internal object _wait;
		internal float _until;
		internal int _frame;
		internal bool _done;
		internal Coroutine _parent;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		internal float _progress;
		public bool isDone => _done;
		public float progress => _done ? 1f : _progress;
	}
}
