/*
 * Editor asset storing a language list and rows of translations, where each row's values line up
 * by index with SupportedLanguages.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationData : ScriptableObject {
	
	public 	List<string> 				_supportedLanguages;
	public 	List<LocalizationEntry> 	_data;
	
	public List<string> SupportedLanguages
	{
		get { return _supportedLanguages; }
		set { _supportedLanguages = value; }
	}
	
	public List<LocalizationEntry> Data
	{
		get { return _data; }
		set { _data = value; }
	}
	
	public void AddLanguages(List<string> languages)
	{
		_supportedLanguages = languages;
		// Also discards all existing entries, so languages must be set before any rows are added.
		_data 				= new List<LocalizationEntry>();
	}
	
	public void AddEntry(List<string> content)
	{
		// A row is the key followed by one cell per language. With 3 languages, a 4-cell row
		// becomes key content[0] and values content[1..3]; a row of any other length is logged and
		// dropped.
		if(content.Count == _supportedLanguages.Count + 1)
		{
			LocalizationEntry entry = new LocalizationEntry();
			entry.Key = content[0];
			entry.Value = content.GetRange(1, content.Count - 1);
			
			_data.Add(entry);
		}
		else
		{
			Debug.LogError("Trying to add wrong entry.");
		}
	}
}

[System.Serializable]
public class LocalizationEntry
{
	public 	string 				_key;
	public 	List<string> 		_value;
	
	public LocalizationEntry()
	{
		_value = new List<string>();
	}
		
	public string Key
	{
		get { return _key; }
		set { _key = value; }
	}
	
	public List<string> Value
	{
		get { return _value; }
		set { _value = value; }
	}
}
