/*
 * Carries the data sent to the native drawing activity. ToJson writes its five fields under
 * matching keys. If serialization throws, it logs the error and returns an empty string, which
 * LearnToDrawButton treats as having no lesson.
 */
using System;
using System.Collections.Generic;

using MiniJSON;

using Syvelix.BravaVo;

public class LearnToDrawInfo
{
	private string _title;
	private string _path;
	private int _frameCount;
	private string _fileName;
	private string _note;

	public LearnToDrawInfo()
	{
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

	public string path
	{
		get
		{
			return _path;
		}
		set
		{
			_path = value;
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

	public string fileName
	{
		get
		{
			return _fileName;
		}
		set
		{
			_fileName = value;
		}
	}

	public string note
	{
		get
		{
			return _note;
		}
		set
		{
			_note = value;
		}
	}

	public string ToJson()
	{
        try
        {
			var dict = new Dictionary<string, object>();

			dict["title"] = _title;
			dict["path"] = _path;
			dict["frameCount"] = _frameCount;
			dict["fileName"] = _fileName;
			dict["note"] = _note;

			string jsonData = MiniJSON.Json.Serialize(dict);

			return jsonData;
		}
        catch (Exception e)
		{
			UnityEngine.Debug.LogError("LearnToDrawInfo.ToJson Error: Could not convert it to json! " + e.Message);
			return string.Empty;
		}
	}
}
