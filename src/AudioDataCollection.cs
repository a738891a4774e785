using UnityEngine;
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;

/// <summary>
/// Collection of sounds and music. One instance of this class is needed for each executable.
/// </summary>
public class AudioDataCollection : MonoBehaviour
{
	public AudioData[] Sounds;
	//states
	protected Dictionary<string, AudioData> _indexedAudioClips = new Dictionary<string, AudioData>();
	
	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Gets the background music, sound effects and voices using ids.
	/// </summary>
	//Busca por id que o ponto que chamar for
	public AudioData GetAudioDataById(string id)
	{
		try
		{
			return _indexedAudioClips[id];
		}
		//caso n for encontrada, retorna null
		catch (Exception)
		{
			return null;
		}
	}

	protected void Init()
	{
		foreach (var audioData in Sounds)
		{
			//indexando os dados no dictionary
			_indexedAudioClips[audioData.Id] = audioData;
		}
	}
}
