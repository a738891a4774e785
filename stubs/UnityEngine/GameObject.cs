// Stand-in for Unity's engine: GameObject (components, activation, tags, messages, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _keep, _prefab, _wasActive;
		Transform _transform;
		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_prefab = EngineLoop._prefabDepth > 0;
			_transform = new Transform();
			EngineLoop.Attach(this, _transform);
			EngineLoop.Register(this);
			foreach (var t in components) AddComponent(t);
		}
		public Transform transform => _transform;
		public GameObject gameObject => this;
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here. Unity throws a UnityException when the tag is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			EngineLoop.ActiveChanged(this);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (var t in _transform.GetComponentsInChildren<Transform>(true)) t.gameObject._activeSelf = state;
			EngineLoop.ActiveChanged(this);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in r._types) if (GetComponent(t) == null) AddComponent(t);
			return EngineLoop.Attach(this, (Component)Activator.CreateInstance(type, true));
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() where T : Component => _components.OfType<T>().Where(c => !c._destroyed).ToArray();
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var c in _transform._children.ToArray())
				foreach (var g in c.gameObject.Tree(includeInactive)) yield return g;
		}
		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();
		public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		IEnumerable<GameObject> Ancestors() { for (var t = _transform; t != null; t = t.parent) yield return t.gameObject; }
		public Component GetComponentInParent(Type type) => Ancestors().Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		public T GetComponentInParent<T>() where T : Component => (T)GetComponentInParent(typeof(T));

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => EngineLoop.Send(new[] { this }, methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => EngineLoop.Send(Tree(false), methodName, parameter, options);

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var g in EngineLoop.Live())
			{
				if (!g.activeInHierarchy) continue;
				var t = g._transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
				if (i < 0 && (!rooted || t == null)) return g;
			}
			return null;
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Animation animation => GetComponent<Animation>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Camera camera => GetComponent<Camera>();
	}
}
