/*
 * Asset holding the list of supported content locations that LocationProvider indexes.
 */
using UnityEngine;

public class SupportedLocations : ScriptableObject
{
	public 	LocationData[] 						_locations;
	
	public 	LocationData[]						Locations { get { return _locations; }}
}
