/*
 * Holds a bundle's version, file CRC and bundle CRC and converts them to and from a JSON object
 * with MiniJSON, with FromJson handing the parsed dictionary to FromDictionary.
 */
using System.Collections.Generic;
using Syvelix.BravaVo;

public class AssetBundleProperties
{
	public int version;
	public long fileCrc;
	public uint bundleCrc;

	public AssetBundleProperties()
	{
		version = 0;
		fileCrc = 0;
		bundleCrc = 0;
	}

	public string ToJson()
	{
		var dic = new Dictionary<string, object>();
		dic["version"] = version;
		dic["fileCrc"] = fileCrc;
		dic["bundleCrc"] = bundleCrc;
		return MiniJSON.Json.Serialize(dic);
	}

	public static AssetBundleProperties FromJson(string json)
	{
		// A JSON value that is not an object makes the as cast yield null, so FromDictionary
		// returns all three fields at zero.
		var dic = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		return FromDictionary(dic);
	}

	public static AssetBundleProperties FromDictionary (Dictionary<string, object> dictionariedData)
	{
		var result = new AssetBundleProperties();

		if(dictionariedData != null)
		{
			result.version = (int)dictionariedData.GetLong("version");
			result.fileCrc = dictionariedData.GetLong("fileCrc");
			result.bundleCrc = (uint)dictionariedData.GetLong("bundleCrc");
		}

		return result;
	}
}
