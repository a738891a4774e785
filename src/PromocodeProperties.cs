/*
 * Parses a promo code reply into two day counts using MiniJSON. Input that does not deserialize to
 * a JSON object leaves both counts at zero.
 */
using System.Collections.Generic;
using MiniJSON;
using Syvelix.BravaVo;

/// <summary>
/// Promocode properties from JSON.
/// </summary>
public class PromocodeProperties
{
	public int free_days;
	public int subscription_free_days;

	/// <summary>
	/// Initializes a new instance of the <see cref="PromocodeProperties"/> class.
	/// </summary>
	public PromocodeProperties ()
	{
		free_days = 0;
		subscription_free_days = 0;
	}

	public static PromocodeProperties FromJson(string json)
	{
		var dict = Json.Deserialize(json) as Dictionary<string, object>;
		return FromDictionary(dict);
	}

	public static PromocodeProperties FromDictionary(Dictionary<string, object> dictionairedData)
	{
		var newObj = new PromocodeProperties();
		if (dictionairedData != null)
		{
			// The JSON parser delivers numbers as long, hence the read through GetLong and the
			// cast to int.
			newObj.free_days = (int)DictionaryUtils.GetLong (dictionairedData, "free_days");
			newObj.subscription_free_days = (int)DictionaryUtils.GetLong (dictionairedData, "subscription_free_days");
		}
		return newObj;
	}
}
