using System.Collections.Generic;
using MiniJSON;

namespace Syvelix.BravaVo
{
	// The phone data the carrier plugin sends back, in the JSON CarrierIAB writes:
	// {"ddd":"11","number":"12345678","carrierId":"c1"}.
	public class PhoneData
	{
		public string ddd;
		public string number;
		public string carrierId;

		// Null when the text is not a JSON object.
		public static PhoneData FromJson(string json)
		{
			Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
			if (dictionary == null)
			{
				return null;
			}
			PhoneData data = new PhoneData();
			data.ddd = dictionary.GetString("ddd");
			data.number = dictionary.GetString("number");
			data.carrierId = dictionary.GetString("carrierId");
			return data;
		}
	}
}
