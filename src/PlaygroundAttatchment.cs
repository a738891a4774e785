/*
 * Serializable pair of a GameObject and the name used to find the Spine slot it fills.
 */
using UnityEngine;

[System.Serializable]
public class PlaygroundAttatchment
{
	public GameObject _attatchObject;
	public string _attatchmentName = string.Empty;

	public PlaygroundAttatchment ()
	{
	}

	public string AttatchmentName{ get{ return _attatchmentName; } }

	public GameObject AttatchObject{ get{ return _attatchObject; } }
}
