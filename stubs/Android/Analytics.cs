// Stand-in for the app's Java analytics bridge (Flurry and Mixpanel) and the java.util/java.lang classes it is given: each event or Mixpanel call prints `[analytics] NAME {k: v, ...}`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Android.java.util;

namespace Android.com.syvelix.bravavo.analytics
{
	static class AnalyticsManager
	{
		static void Print(string name, IEnumerable<(object, object)> p = null) => Console.WriteLine("[analytics] " + name + " {" + string.Join(", ", (p ?? []).Select(e => e.Item1 + ": " + e.Item2)) + "}");
		static IEnumerable<(object, object)> Parse(string s) => s.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('/', 2)).Select(a => ((object)a[0], (object)(a.Length > 1 ? a[1] : "")));
		static IEnumerable<(object, object)> Of(HashMap m) => m.Map.Select(e => (e.Key, e.Value));

		public static void Init(object activity) { }

		// The first run's time, in milliseconds since 1970, as Android's firstInstallTime.
		public static float GetInstallDate()
		{
			string f = Path.Combine(Application.persistentDataPath, "install");
			if (!File.Exists(f))
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(f, "");
			}
			return (float)(File.GetLastWriteTimeUtc(f) - DateTime.UnixEpoch).TotalMilliseconds;
		}

		public static void logEvent(string eventId, int typeMask, int product, int productMask) => Print(eventId);
		public static void logEvent(string eventId, HashMap p, int typeMask, int product, int productMask) => Print(eventId, Of(p));
		public static void logEventMixpanel(string eventId, string p, int product, int productMask) => Print(eventId, Parse(p));
		public static void logFlurryTimedEvent(string eventId, int product, int productMask) => Print("logFlurryTimedEvent", [("event", eventId)]);
		public static void logFlurryTimedEvent(string eventId, HashMap p, int product, int productMask) => Print("logFlurryTimedEvent", [("event", eventId), .. Of(p)]);
		public static void logFlurryEndTimedEvent(string eventId, int product, int productMask) => Print("logFlurryEndTimedEvent", [("event", eventId)]);
		public static void ResetMixPanelExtraProperties() => Print("ResetMixPanelExtraProperties");
		public static void ResetExtraProperties() => Print("ResetExtraProperties");
		public static void setMixpanelExtraProperties(string p, int product, int productMask) => Print("setMixpanelExtraProperties", Parse(p));
		public static void setMixpanelSuperProperty(string p, int product, int productMask) => Print("setMixpanelSuperProperty", Parse(p));
		public static void setMixpanelSuperPropertyOnce(string p, int product, int productMask) => Print("setMixpanelSuperPropertyOnce", Parse(p));
		public static void flushMixpanel() => Print("flushMixpanel");
	}
}

namespace Android.java.util
{
	class HashMap
	{
		internal readonly Dictionary<object, object> Map = new Dictionary<object, object>();

		public object put(object key, object value)
		{
			// In this stub a null key throws, because Dictionary rejects one, unlike
			// java.util.HashMap, which accepts a null key.
			Map.TryGetValue(key, out object old);
			Map[key] = value;
			return old;
		}
	}
}

namespace Android.java.lang
{
	record String(string Value)
	{
		public override string ToString() => Value;
	}
}
