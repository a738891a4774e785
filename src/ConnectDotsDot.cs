/*
 * Holds the sound name played when this dot is connected.
 */
using UnityEngine;

public class ConnectDotsDot : MonoBehaviour
{
	public string _soundName;
	
	public string SoundName
	{
		get{return _soundName;}
	}
}
