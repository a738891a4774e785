/*
 * Serializable record for one content location: its code, language, group and an embedded scenario
 * text asset, exposed through read-only properties over inspector-set fields.
 */
using UnityEngine;

[System.Serializable]
public class LocationData
{
	public string 		_locationCode;
	public string		_locationLanguage;
	public string		_locationGroup;
	public TextAsset 	_embeddedScenario;
	
	public string LocationCode
	{
		get{ return _locationCode; }
	}
		
	public string LocationLanguage
	{
		get{ return _locationLanguage; }
	}

	public string LocationGroup
	{
		get{ return _locationGroup; }
	}
	
	public TextAsset EmbeddedScenario
	{
		get{ return _embeddedScenario; }
	}
}
