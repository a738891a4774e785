/*
 * Parses one collection object. FromDictionary reads its id through DictionaryUtils and turns each
 * element of its videos array into a VideoData, keeping their order. A null dictionary, a missing
 * key or a non-array videos value leaves the empty id and empty array set by the constructor.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	// A character's collection: its id and its videos.
	public class VideoCollection
	{
		private string _id;
		private VideoData[] _videos;

		public string id
		{
			set { _id = value; }
			get { return _id; }
		}

		public VideoData[] videos
		{
			set { _videos = value; }
			get { return _videos; }
		}

		public VideoCollection()
		{
			_id = string.Empty;
			_videos = new VideoData[0];
		}

		public static VideoCollection FromDictionary(Dictionary<string, object> dictionariedData)
		{
			VideoCollection collection = new VideoCollection();

			if (dictionariedData != null)
			{
				collection.id = DictionaryUtils.GetString(dictionariedData, "id");

				List<object> videos = dictionariedData.ContainsKey("videos") ? dictionariedData["videos"] as List<object> : null;
				if (videos != null)
				{
					// An element that is not a JSON object reaches VideoData.FromDictionary as
					// null.
					collection.videos = videos.ConvertAll(v => VideoData.FromDictionary(v as Dictionary<string, object>)).ToArray();
				}
			}

			return collection;
		}
	}
}
