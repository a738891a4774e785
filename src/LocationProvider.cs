/*
 * Picks the content location the app uses and serves localized strings. Awake indexes the
 * inspector-assigned locations by code and builds the string map. ResolveContentLocation then
 * either reuses a country code stored in PlayerPrefs or asks KiwiManager for the country, stores
 * the matching location, sets ContentLocationResolved and starts ScenarioManager loading.
 * GetString reads from a key-to-text map filled from one language column.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

public class LocationProvider : MonoBehaviour
{
	#region Constants

	public const string InternetNotFoundKey = "InternetNotFoundKey";
	public const string ServerErrorKey  	= "ServerErrorKey";
	public const string CorruptedFileErrorKey = "CorruptedFileErrorKey";
	public const string GenericDownloadErrorKey = "GenericDownloadErrorKey";
	
	private const string ConnectionErrorCode = "ConnectionError";
	
	private const string CountryCodeKey = "CountryCodeKey";

	private const string GeoIpApi = "http://geo.example/api/1.0/services/geolocation";
	
	#endregion
	
	#region Inspector Variables
	
	public SupportedLocations 				_supportedLocations;
	
	public LocalizationData					_localizationData;
	
	#endregion
	
	#region Variables
	
	/// <summary>
	/// Null until ResolveContentLocation or SetContentLocation assigns it, so LocationCode can only
	/// be used after that.
	/// </summary>
	private  	LocationData								_currentContentLocation;
	
	private		bool										_contentLocationResolved 	= false;
	
	private	Dictionary<string, LocationData>	_locations 					= new Dictionary<string, LocationData>() ;
		
	private Dictionary<string, string>	_localizationMap			= new Dictionary<string, string>();

	#endregion
	
	#region Properties
	
	public	LocationData				CurrentContentLocation 	{ get { return _currentContentLocation; } }
	
	/// <summary>
	/// Requires a supported location whose code equals LocationGroup.Global.ToString(); the same
	/// entry is the fallback for unknown codes.
	/// </summary>
	public	LocationData				DefaultLocation			{ get { return _locations[LocationGroup.Global.ToString() ]; }}
	
	public	bool						ContentLocationResolved { get { return _contentLocationResolved; } }
	
	public  string						LocationCode 			{ get { return _currentContentLocation.LocationCode; } }
	
	#endregion
	
	#region Initializers
	
	private static LocationProvider _instance = null;
	
	public static LocationProvider Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = (LocationProvider) FindObjectOfType( typeof( LocationProvider ) );
				if( _instance == null )
					Debug.LogWarning( "LocationProvider: Something is realy wrong here!" );
			}
			return _instance;
		}
	}
	
	private void Awake()
	{
		_instance = this;
		
		foreach( LocationData location in _supportedLocations.Locations ) 
		{
			// A later location with the same code replaces an earlier one.
			_locations[ location.LocationCode ] = location;
		}
		
		Debug.Log("_currentContentLocation: " + _currentContentLocation);
			
		BuildLocalizationMap();
	}
	
	

	#endregion
	
	#region Methods
	
	public IEnumerator ResolveContentLocation( System.Action noInternet, System.Action serverError ) 
	{	
		// PlayerPrefs returns an empty string for a missing key, so this branch runs whenever no
		// code has been stored yet.
		if( PlayerPrefs.GetString( CountryCodeKey ) == string.Empty )
		{
			bool finish = false;
			// Assigning rather than adding replaces any handlers from an earlier call.
			KiwiManager.Instance.OnGetCountrySuccessEvent = delegate(string countryCode) {
				Debug.Log("OnGetCountrySuccessEvent: " + countryCode);
				SetContentLocation( countryCode  );
				_contentLocationResolved = true;
				ScenarioManager.Instance.loadAll();
				finish = true;
			};
			
			KiwiManager.Instance.OnGetCountryErrorEvent= delegate(string error) {
				// The error path leaves _contentLocationResolved false, so the KiwiManager check
				// that waits on it never starts.
				if( error == ConnectionErrorCode )
					noInternet();
				else
					serverError();
				finish = true;
			};
			
			KiwiManager.Instance.GetCountry();
			
			// Waits one frame at a time until one of the two delegates sets finish.
			while (!finish) {
				yield return null;
			}
		}
		else
		{
			_currentContentLocation 	= GetContentCountryFromPlayerPrefs();
			_contentLocationResolved 	= true;
			ScenarioManager.Instance.loadAll();
			yield return null;
		}
		
		// Rebuilds the string map on both paths once the location is settled.
		BuildLocalizationMap();
	}
	
	public void SetContentLocation( string countryCode )
	{
		string countryCodeUpcase = countryCode.ToUpper();
		
		_currentContentLocation = GetContentCountryByCountryCode( countryCodeUpcase );
		
		// Stores the resolved location's code rather than the raw input. For example, "zz" becomes
		// "ZZ", misses the lookup, and the Global location's code is saved.
		PlayerPrefs.SetString( CountryCodeKey, _currentContentLocation.LocationCode );
		PlayerPrefs.Save();
		
		Debug.Log( "ContentLocation: " + countryCodeUpcase );
	}
	
	private LocationData GetContentCountryByCountryCode( string contentCode )
	{
		try
		{	
			return _locations[contentCode];
		}
		catch(System.Exception e)
		{	
			Debug.Log( "Error: wrong country code. " + e.Message);
			return _locations[LocationGroup.Global.ToString()];	
		}
	}
	
	public LocationData GetContentCountryFromPlayerPrefs()
	{
		string countryCodeUpcase = PlayerPrefs.GetString( CountryCodeKey, LocationGroup.Global.ToString() );
		
		return GetContentCountryByCountryCode( countryCodeUpcase );
	}
		
	public string GetAudioLanguage()
	{
		// Always returns Spanish's string, so BuildLocalizationMap always loads that column.
		return Language.Spanish.ToString();
	}
	
	private void BuildLocalizationMap()
	{
		string language = GetAudioLanguage();
		
		int languageIndex = _localizationData.SupportedLanguages.IndexOf(language);
		
		if(languageIndex >= 0)
		{
			foreach(LocalizationEntry localizationEntry in _localizationData.Data)
			{		
				// Overwrites existing keys; keys not in the data keep their values from any
				// earlier build.
				_localizationMap[localizationEntry.Key] = localizationEntry.Value[languageIndex];
			}
		}
		else
		{
			Debug.LogError("Invalid language: " + language);
		}
	}
	
	public bool StringKeyExists(string key)
	{
		return _localizationMap.ContainsKey(key);
	}
	
	public string GetString( string key, string defaultKey )
	{
		if( StringKeyExists( key ) )
			return GetString( key );
		else
			return GetString( defaultKey );
	}
	
	public string GetString( string key )
	{
		try
		{
			string str = _localizationMap[key];
			
			// Turns the two-character sequence backslash-n stored in the data into a real newline.
			str = str.Replace("\\n", "\n");
			
			return str;
		}
		catch(System.Exception e)
		{
			Debug.LogError("Localization entry: " + key + " error - " + e.Message);
			
			// A missing key returns this placeholder text instead of throwing.
			return "Localization entry: " + key + " Not Found";
		}
	}
	
	public void ChangeLanguage(string language)
	{
		// The change is not stored. The next BuildLocalizationMap call, such as the one at the end
		// of ResolveContentLocation, reloads the GetAudioLanguage column.
		int languageIndex = _localizationData.SupportedLanguages.IndexOf(language);
		
		if(languageIndex >= 0)
		{
			foreach(LocalizationEntry localizationEntry in _localizationData.Data)
			{		
				_localizationMap[localizationEntry.Key] = localizationEntry.Value[languageIndex];
			}
		}
		else
		{
			Debug.LogError("Invalid language: " + language);
		}
	}
	#endregion
	
}
