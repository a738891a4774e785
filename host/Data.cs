// The data that Unity keeps as editor assets (supported locations, strings table), filled into their ScriptableObjects.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Data
	{
		public static SupportedLocations Locations()
		{
			var s = ScriptableObject.CreateInstance<SupportedLocations>();
			s._locations = new[] { Location("GLOBAL", "en-us", "GLOBAL"), Location("MX", "es-mx", "LATAM") };
			return s;
		}

		static LocationData Location(string code, string language, string group) =>
			new LocationData { _locationCode = code, _locationLanguage = language, _locationGroup = group, _embeddedScenario = new TextAsset("") { name = code } };

		public static LocalizationData Strings()
		{
			var d = ScriptableObject.CreateInstance<LocalizationData>();
			d.AddLanguages(new List<string> { "en-us", "es-mx" });
			foreach (var row in new[]
			{
				new[] { "InternetNotFoundKey", "No internet connection.", "Sin conexión a internet." },
				new[] { "ServerErrorKey", "The server is not answering.", "El servidor no responde." },
				new[] { "CorruptedFileErrorKey", "A download was damaged.", "Una descarga llegó dañada." },
				new[] { "LoadingMessage1", "Waking up the train...", "Despertando al tren..." },
				new[] { "LoadingMessage2", "Painting the wagons...", "Pintando los vagones..." },
				new[] { "LoadingMessage3", "Calling the friends...", "Llamando a los amigos..." },
				new[] { "LoadingMessage4", "Filling the balloons...", "Inflando los globos..." },
				new[] { "LoadingMessage5", "Tuning the songs...", "Afinando las canciones..." },
				new[] { "LoadingMessage6", "Counting the stars...", "Contando las estrellas..." },
				new[] { "LoadingMessage7", "Almost there!", "¡Ya casi!" },
			})
				d.AddEntry(new List<string>(row));
			return d;
		}
	}
}
