// Stand-in for Unity's Android bridge (AndroidJavaObject/Class, AndroidJNI, AndroidJNIHelper): Java class a.b.C is the C# class Android.a.b.C in stubs/Android, reached by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal object _obj;
		internal Type _type;

		internal AndroidJavaObject() { }

		public AndroidJavaObject(string className, params object[] args)
		{
			_type = JavaType(className);
			_obj = Activator.CreateInstance(_type, Unwrap(args));
		}

		internal static Type JavaType(string name) => typeof(AndroidJavaObject).Assembly.GetType("Android." + name) ?? throw new Exception("java.lang.ClassNotFoundException: " + name);

		static object[] Unwrap(object[] args) => args.Select(a => a is AndroidJavaObject o ? o._obj : a).ToArray();

		static T Result<T>(object r) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)(r == null ? null : new AndroidJavaObject { _obj = r, _type = r.GetType() }) : (T)r;

		object Invoke(object target, string name, object[] args)
		{
			// Overloads are told apart only by argument count, and the first match wins; Unity
			// picks the Java method by a JNI signature built from the argument types and the
			// return type.
			MethodInfo m = _type.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance))
				.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length) ?? throw new Exception("java.lang.NoSuchMethodError: " + name);
			return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, Unwrap(args), null);
		}

		public void Call(string methodName, params object[] args) => Invoke(_obj, methodName, args);
		public T Call<T>(string methodName, params object[] args) => Result<T>(Invoke(_obj, methodName, args));
		public void CallStatic(string methodName, params object[] args) => Invoke(null, methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) => Result<T>(Invoke(null, methodName, args));
		public T GetStatic<T>(string fieldName) => Result<T>(_type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));
		public IntPtr GetRawObject() => AndroidJNI.Ref(_obj);
		public IntPtr GetRawClass() => AndroidJNI.Ref(_type);
		public void Dispose() => AndroidJNI.Free(_obj);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { _type = JavaType(className); }
	}

	public struct jvalue { public IntPtr l; }

	public static class AndroidJNI
	{
		static readonly Dictionary<IntPtr, object> _refs = new Dictionary<IntPtr, object>();
		static readonly Dictionary<object, IntPtr> _ids = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
		static long _next;

		internal static IntPtr Ref(object o)
		{
			if (o == null) return IntPtr.Zero;
			if (!_ids.TryGetValue(o, out IntPtr p)) _refs[_ids[o] = p = new IntPtr(++_next)] = o;
			return p;
		}

		internal static object Deref(IntPtr p) => p == IntPtr.Zero ? null : _refs[p];

		internal static void Free(object o)
		{
			if (o != null && _ids.Remove(o, out IntPtr p)) _refs.Remove(p);
		}

		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) =>
			Ref(((MethodInfo)Deref(methodID)).Invoke(Deref(obj), BindingFlags.DoNotWrapExceptions, null, args.Select(a => Deref(a.l)).ToArray(), null));
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			int n = 0;
			for (int i = 1; signature[i] != ')'; i++, n++)
			{
				while (signature[i] == '[') i++;
				if (signature[i] == 'L') i = signature.IndexOf(';', i);
			}
			// Only the parameter count read from the signature is matched here, not the parameter
			// and return types that the signature spells out for Unity's lookup.
			return AndroidJNI.Ref(((Type)AndroidJNI.Deref(javaClass)).GetMethods().FirstOrDefault(m => m.Name == methodName && !m.IsStatic && m.GetParameters().Length == n));
		}

		public static jvalue[] CreateJNIArgArray(object[] args) =>
			args.Select(a => new jvalue { l = a is AndroidJavaObject o ? o.GetRawObject() : AndroidJNI.Ref(a) }).ToArray();
	}
}
