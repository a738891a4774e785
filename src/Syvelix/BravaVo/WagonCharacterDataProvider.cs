/*
 * Three singleton providers fetch and cache a location's content through DownloadManager. The
 * character provider loads the main character list, first from its cached copy and then from the
 * server, and records which characters are new or changed. The video and texture providers then
 * load each character's video JSON and thumbnail, keeping results and a per-character status keyed
 * by character id. The character and video Init methods read the current location code to name
 * their cache folders.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class WagonCharacterDataProvider
	{
		/// <summary>
		/// Filled with the lower-cased location code, while the local cache folder uses the code as
		/// returned.
		/// </summary>
		private const string UrlBase = "http://content.example/kids/{0}/data/";
		private const string CacheFolder = "WagonCharacterJson";
		private const string MainJsonName = "bravavo_main.json";

		public static WagonCharacterDataProvider _instance = new WagonCharacterDataProvider();

		public static WagonCharacterDataProvider Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Holds ids that are absent from the previous list or whose version changed.
		/// ProcessCharacterResponse fills it, and IsNew and HasNewContent read it.
		/// </summary>
		private HashSet<string> _charactersUpdated = new HashSet<string>();
		private string _cacheFolder;
		private bool _jsonsSizeDifferent;

		private CharacterResponse _characterResponse;
		public CharacterResponse CharacterResponse
		{
			get { return _characterResponse; }
		}

		public void Init()
		{
			_cacheFolder = CacheFolder + "/" + LocationProvider.Instance.CurrentContentLocation.LocationCode;

			if (!Directory.Exists(Application.persistentDataPath + "/" + _cacheFolder))
			{
				Directory.CreateDirectory(Application.persistentDataPath + "/" + _cacheFolder);
			}
		}

		public CharacterData GetCharacterById(string characterId)
		{
			if (_characterResponse != null && _characterResponse.data != null && _characterResponse.data.characters != null)
			{
				foreach (CharacterData character in _characterResponse.data.characters)
				{
					if (character.id == characterId)
					{
						return character;
					}
				}
			}

			return null;
		}

		public bool HasNewContent()
		{
			// True when any character is new or changed, or when the character count differs, so
			// removing a character alone also counts as new content.
			return _charactersUpdated.Count > 0 || _jsonsSizeDifferent;
		}

		public bool IsNew (string characterId)
		{
			return _charactersUpdated.Contains(characterId);
		}

		public IEnumerator Load()
		{
			string localPath = Application.persistentDataPath + "/" + _cacheFolder + "/" + MainJsonName;
			CharacterResponse localCharacterResponse = new CharacterResponse();
			string jsonUrl = string.Format(UrlBase, LocationProvider.Instance.CurrentContentLocation.LocationCode.ToLower()) + MainJsonName;
			// A cached file is loaded first with the flag false and becomes the current response,
			// which gives the server load below something to compare against.
			if (File.Exists(localPath)) 
			{
				IEnumerator downloadLocalMainJson = DownloadManager.Instance.DownloadCharacterResponse(localPath, jsonUrl, localCharacterResponse, false, new Action(() => {
					_characterResponse = localCharacterResponse;
				}), new Action(() => {
					Debug.LogError("Error loading main data from web");
				}));

				while (downloadLocalMainJson.MoveNext())
				{
					yield return downloadLocalMainJson.Current;
				}
			}

			CharacterResponse remoteCharacterResponse = new CharacterResponse();

			// The server load uses the same local path with the flag true. On success the current
			// response is compared with the new one before the new one replaces it.
			IEnumerator downloadMainJson = DownloadManager.Instance.DownloadCharacterResponse(localPath, jsonUrl, remoteCharacterResponse, true, new Action(() => {

				ProcessCharacterResponse(_characterResponse, remoteCharacterResponse);
			}), new Action(() => {
				Debug.LogError("Error loading main data from web");
			}));

			while (downloadMainJson.MoveNext())
			{
				yield return downloadMainJson.Current;
			}

		}

		private void ProcessCharacterResponse(CharacterResponse currentCharacterResponse, CharacterResponse newCharacterResponse)
		{
			// With no current response nothing is compared: the updated set and the size flag keep
			// their earlier values, and the new response is taken as it is.
			if (currentCharacterResponse != null)
			{
				_charactersUpdated.Clear();

				foreach (CharacterData character in newCharacterResponse.data.characters)
				{
					if (IsNew(currentCharacterResponse, character))
					{
						_charactersUpdated.Add(character.id);
					}

					// Example: current {a v1, b v1} and new {a v1, b v2, c v1} give updated {b, c}
					// and a size difference, 3 against 2. The assignment sits inside the loop, so
					// an empty new list leaves the flag unchanged.
					_jsonsSizeDifferent = newCharacterResponse.data.characters.Length != currentCharacterResponse.data.characters.Length;
				}
			}

			_characterResponse = newCharacterResponse;
		}

		/// <summary>
		/// A character counts as new unless the previous list has an entry with both the same id
		/// and the same version. A null previous response makes every character new.
		/// </summary>
		private bool IsNew (CharacterResponse characterResponse, CharacterData newCharacter)
		{
			if (characterResponse != null)
			{
				foreach( CharacterData character in characterResponse.data.characters ) 
				{
					if( newCharacter.id == character.id && newCharacter.version == character.version ) 
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	public class WagonTextureDataProvider
	{
		public static WagonTextureDataProvider _instance = new WagonTextureDataProvider();
		
		public static WagonTextureDataProvider Instance
		{
			get { return _instance; }
		}
		
		private const string CacheFolder = "WagonTextures";
		
		private Dictionary<string, Texture2D> _videoTextures = new Dictionary<string, Texture2D>();
		private Dictionary<string, WagonAssetStatus> _status = new Dictionary<string, WagonAssetStatus>();

		private bool _firstTry = true;
		
		private WagonTextureDataProvider()
		{
		}
		
		public void Init()
		{
			if (!Directory.Exists(Application.persistentDataPath + "/" + CacheFolder))
			{
				Directory.CreateDirectory(Application.persistentDataPath + "/" + CacheFolder);
			}
		}
		
		public WagonAssetStatus GetStatus(string characterId)
		{
			if (_status.ContainsKey(characterId))
			{
				return _status[characterId];
			}
			
			return WagonAssetStatus.LOADING;
		}
		
		public Texture2D GetVideoTextureById(string key)
		{
			// Reads the dictionary by indexer, so an id with no loaded texture throws
			// KeyNotFoundException.
			return _videoTextures[key];
		}
		
		public IEnumerator Load(CharacterData character)
		{
			_status[character.id] = WagonAssetStatus.LOADING;
			
			Uri uri = new Uri(character.imageUrl);
			// The cache file name is the last path segment of the image URL, kept in one folder
			// shared by all locations, so URLs ending in the same name share a file.
			string fileName = Path.GetFileName(uri.LocalPath);
			string localFilePath = Application.persistentDataPath + "/" + CacheFolder + "/" + fileName;

			// A 1x1 texture is created up front and passed to DownloadImage. It is named and
			// stored only on success.
			Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			
			IEnumerator downloadImage = DownloadManager.Instance.DownloadImage(localFilePath, character.imageUrl, texture, new Action(() => {
				
				_firstTry = false;
				
				texture.name = character.id;
				
				_videoTextures[character.id] = texture;
				_status[character.id] = WagonAssetStatus.SUCCESS;
				
			}), new Action(() => {
				
				_firstTry = false;
				
				_status[character.id] = WagonAssetStatus.ERROR;
			}));

			while (downloadImage.MoveNext())
			{
				yield return downloadImage.Current;
			}
		}
	}

	public class WagonVideoDataProvider
	{
		public static WagonVideoDataProvider _instance = new WagonVideoDataProvider();
		
		public static WagonVideoDataProvider Instance
		{
			get { return _instance; }
		}
		
		private const string JsonFolder = "WagonVideoJsons";
		private string _jsonFolder;
		
		private Dictionary<string, VideoResponse> _videoResponses = new Dictionary<string, VideoResponse>();
		private Dictionary<string, WagonAssetStatus> _status = new Dictionary<string, WagonAssetStatus>();
		
		public WagonVideoDataProvider()
		{
		}
		
		public void Init()
		{
			_jsonFolder = JsonFolder + "/" + LocationProvider.Instance.CurrentContentLocation.LocationCode;

			if (!Directory.Exists(Application.persistentDataPath + "/" + _jsonFolder))
			{
				Directory.CreateDirectory(Application.persistentDataPath + "/" + _jsonFolder);
			}
		}
		
		public WagonAssetStatus GetStatus(string characterId)
		{
			if (_status.ContainsKey(characterId))
			{
				return _status[characterId];
			}
			
			return WagonAssetStatus.LOADING;
		}
		
		public VideoResponse GetVideoResponseById(string key)
		{
			// A missing id is logged and answered with null instead of throwing.
			try {
				return _videoResponses[key];
			} catch (Exception e) 
			{
				Debug.Log(e.Message);
				return null;
			}
		}
		
		public IEnumerator Load(CharacterData character, bool forceUpdate)
		{
			_status[character.id] = WagonAssetStatus.LOADING;
			
			string localFilePath = JsonWebUrl2FileUrl(character.collectionUrl);
			
			VideoResponse videoResponse = new VideoResponse();
			
			IEnumerator downloadVideoResponse = DownloadManager.Instance.DownloadVideoResponse(localFilePath, character.collectionUrl, videoResponse, forceUpdate,new Action(() => {

				// The character's own id wins over the one in the JSON, so each stored response's
				// data id matches its dictionary key.
				if (String.Compare(character.id, videoResponse.data.id) != 0)
				{
					Debug.LogWarning("Wrong character id: \"" + videoResponse.data.id + "\" in json " + character.collectionUrl);
					videoResponse.data.id = character.id;
				}

				// The response and the SUCCESS status are stored before VideoManager is told to
				// add this character's videos.
				_videoResponses[character.id] = videoResponse;
				
				_status[character.id] = WagonAssetStatus.SUCCESS;
				
				VideoManager.Instance.AddCharacterVideos(character.id);
				
			}), new Action(() => {
				
				_status[character.id] = WagonAssetStatus.ERROR;
				
			}));

			while (downloadVideoResponse.MoveNext())
			{
				yield return downloadVideoResponse.Current;
			}
		}
		
		private string JsonWebUrl2FileUrl(string url)
		{
			// Keeps the last slash and what follows it: a URL ending in /c1.json maps to the
			// location's WagonVideoJsons folder plus /c1.json.
			return Application.persistentDataPath + "/" + _jsonFolder + url.Substring(url.LastIndexOf("/"));
		}
	}
}
