/*
 * Type-safe enum of the five content languages, with lookups by string and by numeric value that
 * fall back to English.
 */
using System.Collections.Generic;

public sealed class Language : TypeSafeEnum
{
	public static readonly Language English 		= new Language(0, "en-us");
	public static readonly Language Spanish 		= new Language(1, "es-mx");
	public static readonly Language Portuguese 		= new Language(2, "pt-br");
	public static readonly Language French 			= new Language(3, "fr-fr");
	public static readonly Language German			= new Language(4, "de-de");
	
	/// <summary>
	/// Declared after the elements because static fields initialize in textual order. Its keys are
	/// each element's ToString().
	/// </summary>
	private static Dictionary<string, Language> _dictionary = new Dictionary<string, Language>
	{{English.ToString(), English}, 
		{Spanish.ToString(), Spanish}, 
		{Portuguese.ToString(), Portuguese},
		{French.ToString(), French},
		{German.ToString(), German}};
	
	private static readonly Language[] _elements = new Language[]{English, Spanish, Portuguese, French, German};
	
	private Language(int value, string name):base(value, name){}
	
	public static Language[] Elements {
		get { return _elements; }
	}
	
	public static Language FromString(string name){
		if(_dictionary.ContainsKey(name)) {
			return _dictionary[name];
		} else {
			return Language.English;
		}
	}
	
	public static Language FromInt(int value){
		// The numeric value doubles as the array index. For example, FromInt(7) fails the check 5
		// > 7 and returns English.
		if(_elements.Length>value) {
			return _elements[value];
		} else {
			return Language.English;
		}
	}
}
