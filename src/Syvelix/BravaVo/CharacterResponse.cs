/*
 * Parses a character list response from JSON through MiniJSON. CharacterResponse.FromJson
 * deserializes the text, FromDictionary reads success, message and the data object,
 * CharacterCollection reads its characters array, and CharacterData reads each entry's fields
 * through DictionaryUtils. Each level starts from defaults (empty strings, 0, false, an empty
 * array), so a missing part leaves those defaults in place.
 */
using System.Collections.Generic;
using MiniJSON;

namespace Syvelix.BravaVo
{
	public class CharacterData
	{
		private string _id;
		private int _version;
		private string _imageUrl;
		private string _collectionUrl;
		private string _bannerImageUrl;

		public string id
		{
			set { _id = value; }
			get { return _id; }
		}

		public int version
		{
			set { _version = value; }
			get { return _version; }
		}

		public string imageUrl
		{
			set { _imageUrl = value; }
			get { return _imageUrl; }
		}

		public string collectionUrl
		{
			set { _collectionUrl = value; }
			get { return _collectionUrl; }
		}

		public string bannerImageUrl
		{
			set { _bannerImageUrl = value; }
			get { return _bannerImageUrl; }
		}

		public CharacterData()
		{
			// These defaults only survive a null dictionary, because with a dictionary,
			// DictionaryUtils also gives "" and 0 for missing keys.
			_id = string.Empty;
			_version = 0;
			_imageUrl = string.Empty;
			_collectionUrl = string.Empty;
			_bannerImageUrl = string.Empty;
		}

		public static CharacterData FromDictionary(Dictionary<string, System.Object> dictionariedData)
		{
			CharacterData data = new CharacterData();

			if (dictionariedData != null)
			{
				data.id = DictionaryUtils.GetString(dictionariedData, "id");
				// The version is read as a long, which also accepts a number sent as text, and is
				// then narrowed to int.
				data.version = (int) DictionaryUtils.GetLong(dictionariedData, "version");
				data.imageUrl = DictionaryUtils.GetString(dictionariedData, "imageUrl");
				data.collectionUrl = DictionaryUtils.GetString(dictionariedData, "collectionUrl");
				data.bannerImageUrl = DictionaryUtils.GetString(dictionariedData, "bannerImageUrl");
			}

			return data;
		}
	}

	public class CharacterCollection
	{
		private CharacterData[] _characters;

		public CharacterData[] characters
		{
			set { _characters = value; }
			get { return _characters; }
		}

		public CharacterCollection()
		{
			_characters = new CharacterData[0];
		}

		public static CharacterCollection FromDictionary(Dictionary<string, System.Object> dictionariedData)
		{
			CharacterCollection collection = new CharacterCollection();

			if (dictionariedData != null)
			{
				// A missing key, or a value that is not a JSON array, leaves the empty array from
				// the constructor.
				List<object> characters = dictionariedData.ContainsKey("characters") ? dictionariedData["characters"] as List<object> : null;
				if (characters != null)
				{
					// Each element becomes one CharacterData in the same order; an element that is
					// not an object reaches FromDictionary as null and gives a CharacterData with
					// default fields, not a null entry.
					collection.characters = characters.ConvertAll(c => CharacterData.FromDictionary(c as Dictionary<string, object>)).ToArray();
				}
			}

			return collection;
		}
	}

	public class CharacterResponse
	{
		private bool _success;
		private string _message;
		private CharacterCollection _data;

		public bool success
		{
			set { _success = value; }
			get { return _success; }
		}

		public string message
		{
			set { _message = value; }
			get { return _message; }
		}

		public CharacterCollection data
		{
			set { _data = value; }
			get { return _data; }
		}

		public CharacterResponse()
		{
			_success = false;
			_message = string.Empty;
			_data = new CharacterCollection();
		}

		/// <summary>
		/// Shallow copy: data is the same CharacterCollection object as the source's, not a
		/// duplicate, and a null response throws.
		/// </summary>
		public void Copy(CharacterResponse response)
		{
			_success = response.success;
			_message = response.message;
			_data = response.data;
		}

		public static CharacterResponse FromJson(string json)
		{
			// Text whose root is not a JSON object gives a null dictionary here, and then a
			// default response.
			Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;

			return CharacterResponse.FromDictionary(dictionary);
		}

		public static CharacterResponse FromDictionary(Dictionary<string, System.Object> dictionariedData)
		{
			CharacterResponse response = new CharacterResponse();

			if (dictionariedData != null)
			{
				// success is true only for a JSON true or the text "true" in any case; a missing
				// key or any other value gives false.
				response.success = DictionaryUtils.GetBool(dictionariedData, "success");
				response.message = DictionaryUtils.GetString(dictionariedData, "message");
				// GetDictionary gives null when data is absent or not an object, and
				// CharacterCollection.FromDictionary then returns an empty collection, so data is
				// never null after parsing.
				response.data = CharacterCollection.FromDictionary(dictionariedData.GetDictionary("data"));
			}

			return response;
		}
	}
}
