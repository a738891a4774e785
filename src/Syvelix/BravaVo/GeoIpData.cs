/*
 * Holds a parsed geolocation response. FromJson reads a MiniJSON object into a new instance and
 * sets each field only when its key is present. Copy overwrites every field from another instance.
 */
using System.Collections.Generic;

using MiniJSON;

namespace Syvelix.BravaVo
{
	public class GeoIpData
	{
		public string ip;
		public double latitude;
		public double longitude;
		public int status_code;
		public string status_message;
		public string city_name;
		public string country_code;
		public string country_name;
		public string region_name;
		public string region_code;
		
		/// <summary>
		/// Every field starts empty or zero, so keys missing from the JSON keep these values
		/// instead of null.
		/// </summary>
		public GeoIpData()
		{
			this.ip = string.Empty;
			this.latitude = 0.0;
			this.longitude = 0.0;
			this.status_code = 0;
			this.status_message = string.Empty;
			this.city_name = string.Empty;
			this.country_code = string.Empty;
			this.country_name = string.Empty;
			this.region_name = string.Empty;
			this.region_code = string.Empty;
		}
		
		public void Copy(GeoIpData data)
		{	
			this.ip = data.ip;
			this.latitude = data.latitude;
			this.longitude = data.longitude;
			this.status_code = data.status_code;
			this.status_message = data.status_message;
			this.city_name = data.city_name;
			this.country_code = data.country_code;
			this.country_name = data.country_name;
			this.region_name = data.region_name;
			this.region_code = data .region_code;
		}
		
		public static GeoIpData FromJson( string json )
		{
			// For a JSON object, MiniJSON returns a Dictionary<string, object>, boxing fractional
			// numbers as double and integers as long.
			Dictionary<string, object> dict = Json.Deserialize( json ) as Dictionary<string, object>;
			
			GeoIpData geoIpData = new GeoIpData();
			
			if( dict.ContainsKey ("ip") )
				geoIpData.ip = dict["ip"] as string;
			
			if( dict.ContainsKey( "latitude" ) )
				geoIpData.latitude = System.Convert.ToDouble(dict["latitude"]);
			
			if( dict.ContainsKey( "longitude" ) )
				geoIpData.longitude = System.Convert.ToDouble(dict["longitude"]);
			
			if( dict.ContainsKey( "status_code" ) )
				geoIpData.status_code = (int)(long)dict["status_code"];

			if( dict.ContainsKey( "status_message" ) )
				geoIpData.status_message = dict["status_message"] as string;
			
			if( dict.ContainsKey( "city_name" ) )
				geoIpData.city_name = dict["city_name"] as string;
			
			if( dict.ContainsKey( "country_code" ) )
				geoIpData.country_code = dict["country_code"] as string;
			
			if( dict.ContainsKey( "country_name" ) )
				geoIpData.country_name = dict["country_name"] as string;
			
			if( dict.ContainsKey( "region_name" ) )
				geoIpData.region_name = dict["region_name"] as string;
			
			if( dict.ContainsKey( "region_code" ) )
				geoIpData.region_code = dict["region_code"] as string;
			
			return geoIpData;
		}
	}
}
