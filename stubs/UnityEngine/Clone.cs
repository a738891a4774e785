// Stand-in for Unity's engine: Instantiate's copy of an object tree, with Unity's serialization rules for field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		static readonly Assembly _engine = typeof(Object).Assembly;
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				var copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject made = null;
			Hold(() =>
			{
				made = CloneTree(root, null, map);
				made.name = root.name + "(Clone)";
				if (position.HasValue) made.transform.localPosition = position.Value;
				if (rotation.HasValue) made.transform.localRotation = rotation.Value;
				foreach (var pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, c.GetType());
				foreach (var g in made.Tree(true)) g._wasActive = !g._prefab && g.activeInHierarchy;
			});
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject g, Transform parent, Dictionary<object, object> map)
		{
			var n = new GameObject(g.name) { tag = g.tag, layer = g.layer, _activeSelf = g._activeSelf };
			map[g] = n;
			var t = n.transform;
			map[g.transform] = t;
			t.localPosition = g.transform.localPosition;
			t.localRotation = g.transform.localRotation;
			t.localScale = g.transform.localScale;
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			foreach (var c in g._components)
			{
				if (c is Transform || c._destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
				map[c] = nc;
				Attach(n, nc);
			}
			foreach (var child in g.transform._children) CloneTree(child.gameObject, t, map);
			return n;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, Type type, int depth = 0)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == _engine;
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == _engine && t.IsValueType
				|| t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a:
					var type = a.GetType().GetElementType();
					if (type.IsPrimitive || type.IsEnum) return a.Clone();
					var na = Array.CreateInstance(type, a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
					return na;
			}
			var vt = v.GetType();
			if (vt.IsValueType) return v;
			if (v is IList list && vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var x in list) nl.Add(CopyValue(x, map, depth));
				return nl;
			}
			// Plain serializable classes are copied only seven levels deep here, and deeper values
			// stay shared with the original; Unity's serializer stops at ten levels.
			if (depth < 7 && vt.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
			{
				var n = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(v, n, map, vt, depth + 1);
				return n;
			}
			return v;
		}
	}
}
