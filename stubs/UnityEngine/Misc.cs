// Stand-in for Unity's engine: Debug, Screen, SystemInfo, shared enums and attributes.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }

	public class UnityException : Exception { public UnityException(string message) : base(message) { } }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message ?? "Null");
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.WriteLine("[error] " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Console.WriteLine("[exception] " + exception);
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Screen
	{
		internal static int _width = 1280, _height = 800;
		public static int width => _width;
		public static int height => _height;
		public static Resolution currentResolution => new Resolution { width = _width, height = _height, refreshRate = 60 };
		/// <summary>
		/// The new size takes effect at once and fullscreen is ignored. Unity switches the
		/// resolution only when the current frame finishes, and it also changes the fullscreen
		/// mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { _width = width; _height = height; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Every SystemInfo value here is a fixed constant, unlike Unity, which reports the actual
		/// device.
		/// </summary>
		public static string deviceModel => "Generic Android Phone";
		public static string deviceName => "android";
		public static int systemMemorySize => 2048;
		public static int graphicsMemorySize => 512;
		public static string graphicsDeviceName => "Software Renderer";
		public static string graphicsDeviceVendor => "None";
		public static string graphicsDeviceVersion => "OpenGL ES 2.0";
		public static int graphicsDeviceID => 0;
		public static int graphicsDeviceVendorID => 0;
		public static int graphicsShaderLevel => 30;
		public static int graphicsPixelFillrate => -1;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { internal Type[] _types; public RequireComponent(params Type[] types) { _types = types; } }
}
