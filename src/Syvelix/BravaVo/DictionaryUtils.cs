/*
 * Typed reads from MiniJSON objects (and from scenario contexts): a missing or null key gives "",
 * 0, false or null. Numbers and text convert into each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syvelix.BravaVo
{
	public static class DictionaryUtils
	{
		public static string GetString(this Dictionary<string, object> dictionary, string key)
		{
			object value;
			// Convert.ToString with the invariant culture keeps numbers culture-free: a MiniJSON
			// double 1.5 gives "1.5" even where the device uses a decimal comma.
			return dictionary.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
		}

		public static string GetString(this Dictionary<string, string> dictionary, string key)
		{
			string value;
			return dictionary.TryGetValue(key, out value) && value != null ? value : string.Empty;
		}

		public static long GetLong(this Dictionary<string, object> dictionary, string key)
		{
			object value;
			if (!dictionary.TryGetValue(key, out value) || value == null)
			{
				return 0;
			}
			long result;
			if (value is string)
			{
				// Text that is not a whole number, such as "12.5" or "abc", fails TryParse and
				// leaves result 0; a sign and surrounding whitespace are accepted.
				long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
				return result;
			}
			// Other values go through Convert: a double is rounded to the nearest long, with
			// halves going to even (2.5 gives 2), a bool gives 1 or 0, and a type it cannot
			// convert throws.
			return Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		public static bool GetBool(this Dictionary<string, object> dictionary, string key)
		{
			object value;
			// A null value is not checked here, but it is not bool and "as string" gives null,
			// which TryParse rejects, so the result is still false.
			if (!dictionary.TryGetValue(key, out value))
			{
				return false;
			}
			bool result;
			// The text "1" gives false; only "true" in any case counts.
			return value is bool ? (bool)value : bool.TryParse(value as string, out result) && result;
		}

		public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dictionary, string key)
		{
			object value;
			// A key holding a non-object, such as an array, also gives null.
			return dictionary.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
		}
	}
}
