/*
 * Holds one character's video catalogue parsed from JSON by MiniJSON. VideoResponse.FromJson turns
 * a string into a dictionary, and FromDictionary builds the response, handing its data object to
 * VideoCollection. VideoData maps one video entry. Every field starts as an empty string, zero or
 * false, and a null dictionary yields an object holding those defaults rather than null.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Syvelix.BravaVo;

namespace Syvelix.BravaVo
{
	/// <summary>
	/// One video entry. Its two dates are kept as the raw long values read from the dictionary,
	/// with no conversion here.
	/// </summary>
	public class VideoData
	{
		private string _id;
		private string _name;
		private string _description;
		private string _tag;
		private string _accountType;

		private string _imageUrl;
		private string _videoStreamUrl;
		private string _videoDownloadUrl;
		private string _videoHQDownloadUrl;

		private long _inclusionDate;
		private long _publishDate;

		private int _duration;

		public string id
		{	
			set { _id = value; }
			get { return _id; }
		}

		public string name
		{	
			set { _name = value; }
			get { return _name; }
		}

		public string description
		{	
			set { _description = value; }
			get { return _description; }
		}

		public string tag
		{	
			set { _tag = value; }
			get { return _tag; }
		}

		public string accountType
		{	
			set { _accountType = value; }
			get { return _accountType; }
		}

		public string imageUrl
		{	
			set { _imageUrl = value; }
			get { return _imageUrl; }
		}

		public string videoStreamUrl
		{	
			set { _videoStreamUrl = value; }
			get { return _videoStreamUrl; }
		}

		public string videoDownloadUrl
		{	
			set { _videoDownloadUrl = value; }
			get { return _videoDownloadUrl; }
		}

		public string videoHQDownloadUrl
		{	
			set { _videoHQDownloadUrl = value; }
			get { return _videoHQDownloadUrl; }
		}

		public long inclusionDate
		{	
			set { _inclusionDate = value; }
			get { return _inclusionDate; }
		}

		public long publishDate
		{	
			set { _publishDate = value; }
			get { return _publishDate; }
		}

		public int duration
		{	
			set { _duration = value; }
			get { return _duration; }
		}

		public VideoData()
		{
			_id = string.Empty;
			_name = string.Empty;
			_description = string.Empty;
			_tag = string.Empty;
			_accountType = string.Empty;

			_imageUrl = string.Empty;
			_videoStreamUrl = string.Empty;
			_videoDownloadUrl = string.Empty;
			_videoHQDownloadUrl = string.Empty;

			_inclusionDate = 0;
			_publishDate = 0;

			_duration = 0;
		}

		/// <summary>
		/// Each field is read through DictionaryUtils by its JSON key name. Duration arrives as a
		/// long and is narrowed to int with an explicit cast.
		/// </summary>
		public static VideoData FromDictionary(Dictionary<string, System.Object> dictionariedData) 
		{
			VideoData data = new VideoData();

			if (dictionariedData != null)
			{
				data.id = DictionaryUtils.GetString(dictionariedData, "id");
				data.name = DictionaryUtils.GetString(dictionariedData, "name");
				data.description = DictionaryUtils.GetString(dictionariedData, "description");
				data.tag = DictionaryUtils.GetString(dictionariedData, "tag");
				data.accountType = DictionaryUtils.GetString(dictionariedData, "accountType");

				data.imageUrl = DictionaryUtils.GetString(dictionariedData, "imageUrl");
				data.videoStreamUrl = DictionaryUtils.GetString(dictionariedData, "videoStreamUrl");
				data.videoDownloadUrl = DictionaryUtils.GetString(dictionariedData, "videoDownloadUrl");
				data.videoHQDownloadUrl = DictionaryUtils.GetString(dictionariedData, "videoHQDownloadUrl");

				data.inclusionDate = DictionaryUtils.GetLong(dictionariedData, "inclusionDate");
				data.publishDate = DictionaryUtils.GetLong(dictionariedData, "publishDate");

				data.duration = (int) DictionaryUtils.GetLong(dictionariedData, "duration");
			}

			return data;

		}
	}

	public class VideoResponse
	{
		private bool _success;
		private string _message;
		private VideoCollection _data;
		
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

		public VideoCollection data
		{	
			set { _data = value; }
			get { return _data; }
		}

		/// <summary>
		/// Data starts as an empty VideoCollection, so a new response, or one built from a null
		/// dictionary, has a non-null data object.
		/// </summary>
		public VideoResponse()
		{
			_success = false;
			_message = string.Empty;
			_data = new VideoCollection();
		}

		/// <summary>
		/// Overwrites all three fields from another response, so this existing instance, and
		/// everything that holds it, sees the other response's contents.
		/// </summary>
		public void Copy(VideoResponse response){
			_success = response.success;
			_message = response.message;
			_data = response.data;
		}

		public static VideoResponse FromJson(string json)
		{
			// The as cast gives null when the JSON root is not an object. FromDictionary then
			// returns a default response with success false.
			Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
			
			return VideoResponse.FromDictionary(dictionary);
		}

		public static VideoResponse FromDictionary(Dictionary<string, System.Object> dictionariedData) 
		{
			VideoResponse response = new VideoResponse();
			
			if (dictionariedData != null)
			{
				response.success = DictionaryUtils.GetBool(dictionariedData, "success");
				response.message = DictionaryUtils.GetString(dictionariedData, "message");
				// The data key is read with the indexer, so a dictionary lacking it throws
				// KeyNotFoundException. A value that is not an object is passed on as null.
				response.data = VideoCollection.FromDictionary(dictionariedData["data"] as Dictionary<string, object>);
			}

			return response;
		}
	}
}
