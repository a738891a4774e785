// The data that Unity keeps as editor assets (src/Data: the location list with each location's embedded scenario, the strings table), filled into their ScriptableObjects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace Host
{
	public static class Data
	{
		static string Read(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));

		// A plain text shipped as data (the legal and data-use texts), as the TextAsset a prefab holds.
		public static TextAsset Text(string name) => new TextAsset(Read(name)) { name = name };

		public static SupportedLocations Locations()
		{
			var s = ScriptableObject.CreateInstance<SupportedLocations>();
			s._locations = ((List<object>)Json.Deserialize(Read("locations.json"))).Cast<Dictionary<string, object>>().Select(l => new LocationData
			{
				_locationCode = (string)l["code"], _locationLanguage = (string)l["language"], _locationGroup = (string)l["group"],
				_embeddedScenario = new TextAsset(Json.Serialize(l["scenario"])) { name = (string)l["code"] }
			}).ToArray();
			return s;
		}

		// strings.tsv: a header row (key, then one language code a column), then one row a key.
		public static LocalizationData Strings()
		{
			var d = ScriptableObject.CreateInstance<LocalizationData>();
			var rows = Read("strings.tsv").Split('\n').Where(r => r.Length > 0).Select(r => r.TrimEnd('\r').Split('\t').ToList()).ToList();
			d.AddLanguages(rows[0].Skip(1).ToList());
			foreach (var row in rows.Skip(1))
				d.AddEntry(row);
			return d;
		}
	}
}
