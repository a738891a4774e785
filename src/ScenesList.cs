/*
 * Asset holding the scene entries that SkinManager searches by category.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class ScenesList : ScriptableObject
{
	public SceneData[] _sceneData;
	
	public SceneData[] SceneData
	{
		get
		{
			return _sceneData;
		}
	}
}
