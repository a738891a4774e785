// Stand-in for Unity's engine: Application (levels through EngineLoop.Scenes), PlayerPrefs (a file under persistentDataPath) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		internal static string _level = "";
		static string Env(string name) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : null;
		/// <summary>
		/// Always Android in this stub, whatever the host runs on; Unity reports the platform the
		/// player is actually running on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static string persistentDataPath { get { var p = Path.GetFullPath(Env("APP_DATA") ?? "appdata"); Directory.CreateDirectory(p); return p; } }
		public static NetworkReachability internetReachability => Env("APP_OFFLINE") != null ? NetworkReachability.NotReachable
			: Env("APP_MOBILE_DATA") != null ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Taken from the APP_COUNTRY environment variable, with Spanish for a missing or unlisted
		/// code; Unity reads the device's language setting.
		/// </summary>
		public static SystemLanguage systemLanguage => (Env("APP_COUNTRY") ?? "MX").ToUpperInvariant() switch
		{
			"US" or "GB" or "CA" or "AU" => SystemLanguage.English, "BR" or "PT" => SystemLanguage.Portuguese, "FR" => SystemLanguage.French,
			"DE" => SystemLanguage.German, "IT" => SystemLanguage.Italian, "RU" => SystemLanguage.Russian, _ => SystemLanguage.Spanish
		};
		public static string loadedLevelName => _level;
		public static int loadedLevel => EngineLoop.Scenes.Keys.ToList().IndexOf(_level);
		public static void LoadLevel(string name) => Load(name, false);
		public static void LoadLevelAdditive(string name) => Load(name, true);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => Load(name, true);
		static AsyncOperation Load(string name, bool additive)
		{
			if (!EngineLoop.Scenes.ContainsKey(name) && !AssetBundle._loaded.Any(b => b._scenes.Contains(name)))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.\nTo add a level to the build settings use the menu File->Build Settings...");
				return null;
			}
			var op = new AsyncOperation();
			EngineLoop._loads.Add((name, additive, op));
			return op;
		}
		/// <summary>
		/// Only prints the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
		public static void Quit() { Console.WriteLine("[quit]"); EngineLoop.QuitRequested = true; }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> _prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		internal static Dictionary<string, object> Prefs
		{
			get
			{
				if (_prefs != null) return _prefs;
				_prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						_prefs[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
					}
				return _prefs;
			}
		}
		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetFloat(string key, float value) => Prefs[key] = value;
		public static void SetString(string key, string value) => Prefs[key] = value ?? "";
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) => Prefs.Remove(key);
		public static void DeleteAll() => Prefs.Clear();
		public static void Save()
		{
			if (_prefs == null) return;
			File.WriteAllLines(FilePath, _prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" +
				Uri.EscapeDataString(p.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString())));
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => EngineLoop.Resources.TryGetValue(path, out var o) && o ? o : null;
		public static Object Load(string path, Type type) => Load(path) is Object o && type.IsInstanceOfType(o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object[] FindObjectsOfTypeAll(Type type) =>
			EngineLoop._objects.Concat<Object>(EngineLoop._objects.SelectMany(g => g._components)).Concat(EngineLoop.Resources.Values).Concat(EngineLoop.BundleAssets.Values)
				.Where(o => o && type.IsInstanceOfType(o)).Distinct().ToArray();
		/// <summary>
		/// Empty here; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// Finishes at once in this stub; Unity's operation completes asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation { _done = true }; }
	}
}
