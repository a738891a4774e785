/*
 * Parses the newer promo code reply into trial and subscription day counts. Input that is not a
 * JSON object leaves both at zero, which IsValid rejects.
 */
using System.Collections.Generic;
using MiniJSON;
using Syvelix.BravaVo;

/// <summary>
/// Promocode properties from JSON.
/// </summary>
public class PromocodePropertiesv2
{
	public int trial_days;
	public int subscription_days;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PromocodePropertiesv2"/> class.
	/// </summary>
	public PromocodePropertiesv2 ()
	{
		trial_days = 0;
		subscription_days = 0;
	}

	public bool IsValid ()
	{
		// Trial 0 with subscription 30 is valid; both counts at zero or below are not.
		return trial_days > 0 || subscription_days > 0;
	}
	
	public static PromocodePropertiesv2 FromJson(string json)
	{
		var dict = Json.Deserialize(json) as Dictionary<string, object>;
		return FromDictionary(dict);
	}
	
	public static PromocodePropertiesv2 FromDictionary(Dictionary<string, object> dictionairedData)
	{
		var newObj = new PromocodePropertiesv2();
		if (dictionairedData != null)
		{
			newObj.trial_days = (int)DictionaryUtils.GetLong (dictionairedData, "trial_days");
			newObj.subscription_days = (int)DictionaryUtils.GetLong (dictionairedData, "subscription_days");
		}
		return newObj;
	}
}
