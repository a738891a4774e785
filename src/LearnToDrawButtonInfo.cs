/*
 * Holds one lesson's title, frame count and video file format read from JSON, defaulting to empty
 * strings and zero. FromJson parses text into a dictionary for FromDictionary, which fills fields
 * only from a non-null dictionary, so unparseable input yields a default instance rather than
 * null.
 */
using System.Collections.Generic;

using Syvelix.BravaVo;

public class LearnToDrawButtonInfo
{
	private string _title;
	private int _frameCount;
	private string _videoFileFormat;

	public LearnToDrawButtonInfo()
	{
		_title = string.Empty;
		_frameCount = 0;
		_videoFileFormat = string.Empty;
	}

	public string title
	{
		get
		{
			return _title;
		}
		set
		{
			_title = value;
		}
	}

	public int frameCount
	{
		get
		{
			return _frameCount;
		}
		set
		{
			_frameCount = value;
		}
	}

	public string videoFileFormat
	{
		get
		{
			return _videoFileFormat;
		}
		set
		{
			_videoFileFormat = value;
		}
	}

	public static LearnToDrawButtonInfo FromJson(string json)
	{
		Dictionary<string, object> dictionariedData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

		return FromDictionary(dictionariedData);
	}

	public static LearnToDrawButtonInfo FromDictionary(Dictionary<string, object> dictionariedData)
	{
		LearnToDrawButtonInfo learnToDrawButtonInfo = new LearnToDrawButtonInfo();

		if (dictionariedData != null)
		{
			learnToDrawButtonInfo.title = DictionaryUtils.GetString(dictionariedData, "title");
			// GetLong returns a long that is narrowed to int; values outside int range wrap.
			learnToDrawButtonInfo.frameCount = (int) DictionaryUtils.GetLong(dictionariedData, "frameCount");
			learnToDrawButtonInfo.videoFileFormat = DictionaryUtils.GetString(dictionariedData, "videoFileFormat");
		}

		return learnToDrawButtonInfo;
	}
}
