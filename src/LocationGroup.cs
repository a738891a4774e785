/*
 * Type-safe enum of the regional content groups. String lookups go through a dictionary keyed by
 * each element's ToString(), numeric lookups index an array, and both fall back to UnitedStates
 * for unknown input.
 */
using System.Collections.Generic;

public sealed class LocationGroup : TypeSafeEnum
{
	public static readonly LocationGroup Brazil 					= new LocationGroup(0, "BR");
	public static readonly LocationGroup Canada 					= new LocationGroup(1, "CA");		
	public static readonly LocationGroup GreatBritain 				= new LocationGroup(2, "GB");		
	public static readonly LocationGroup UnitedStates 				= new LocationGroup(3, "US");
	public static readonly LocationGroup Global 					= new LocationGroup(4, "GLOBAL");
	public static readonly LocationGroup LatinAmerica 				= new LocationGroup(5, "LATAM");
	public static readonly LocationGroup France 					= new LocationGroup(6, "FR");
	public static readonly LocationGroup Germany 					= new LocationGroup(7, "DE");
	public static readonly LocationGroup Australia					= new LocationGroup(8, "AU");
	public static readonly LocationGroup Spain						= new LocationGroup(9, "ES");
	
	/// <summary>
	/// Must stay below the element fields, since static initializers run in textual order. A new
	/// group must be added both here and in _elements.
	/// </summary>
	private static Dictionary<string, LocationGroup> _dictionary 	= new Dictionary<string, LocationGroup>
	{{Brazil.ToString(), 		Brazil}, 
		{Canada.ToString(), 	Canada}, 
		{GreatBritain.ToString(),GreatBritain},
		{UnitedStates.ToString(),UnitedStates},
		{Global.ToString(),		Global},
		{LatinAmerica.ToString(),LatinAmerica}, 
		{France.ToString(),		France},
		{Germany.ToString(),	Germany},
		{Australia.ToString(),	Australia},
		{Spain.ToString(),		Spain}};
	
	/// <summary>
	/// The array order matches the numeric values 0 to 9, which FromInt relies on.
	/// </summary>
	private static readonly LocationGroup[] _elements 					= new LocationGroup[]{Brazil, Canada, GreatBritain, UnitedStates, Global, LatinAmerica, France, Germany, Australia, Spain};
	
	private LocationGroup(int value, string name):base(value, name){}
	
	public static LocationGroup[] Elements {
		get { return _elements; }
	}
	
	public static LocationGroup FromString(string name){
		// Matching uses the default string comparer, so it is exact and case-sensitive.
		if(_dictionary.ContainsKey(name)) {
			return _dictionary[name];
		} else {
			return LocationGroup.UnitedStates;
		}
	}
	
	public static LocationGroup FromInt(int value){
		if(_elements.Length>value) {
			return _elements[value];
		} else {
			return LocationGroup.UnitedStates;
		}
	}
}
