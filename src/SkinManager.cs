/*
 * Maps scene categories to scene names for the current skin, using the scene list read from
 * SceneManager in Start.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class SkinManager : MonoBehaviour
{
	private static SkinManager _instance = null;
	
	private ScenesList _scenesList;
	
	private SceneData.SkinType _currentSkin = SceneData.SkinType.MidaLia;
	
	public SceneData.SkinType CurrentSkin {
		get {
			return _currentSkin;
		}
	}
	
	/// <summary>
	/// Finds the instance in the scene on first use and logs a warning if there is none.
	/// </summary>
	public static SkinManager Instance {
		get {
			if (_instance == null) {
				_instance = (SkinManager) FindObjectOfType(typeof(SkinManager));
				
				if(_instance == null) {
					Debug.LogWarning("SkinManager: Something is realy wrong here!");		
				}
			}						
			return _instance;
		}
	}
	
	// Use this for initialization
	void Start ()
	{					
		_scenesList = SceneManager.Instance.ScenesList;									
	}
	
	/// <summary>
	/// Returns the first entry in list order whose category matches and whose type is the current
	/// skin or Universal; returns an empty string if none matches.
	/// </summary>
	public string GetSceneName(SceneData.SceneCategory sceneCategory) {
		
		foreach(SceneData sceneData in _scenesList.SceneData) {
			if(sceneData.Category == sceneCategory) {
				if(sceneData.Type == _currentSkin || sceneData.Type == SceneData.SkinType.Universal) {
					return sceneData.Name;
				}	
			}
		}
						
		return string.Empty;	
	}	
	
	public bool UseBannerV3() {
		return _currentSkin != SceneData.SkinType.Vintage && _currentSkin != SceneData.SkinType.MidaLia;		
	}
}
