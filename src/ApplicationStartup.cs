/*
 * Plays the logo animation to its end when the scene starts, then loads the startup scene
 * configured in SceneManager.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class ApplicationStartup : MonoBehaviour {
	
	public Animation _logoAnimation;
	
	void Start () {
		StartCoroutine (Init());
	}
		
	public IEnumerator Init() {
		yield return StartCoroutine(_logoAnimation.PlayUntilTheEnd());
		SceneManager.Instance.LoadScene(SceneManager.Instance.StartupScene, false);
		yield return null;
	}
}
