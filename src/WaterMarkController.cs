/*
 * Each frame, hides the logo while a scene is loading or the current scene is "World", and shows
 * it again once neither holds.
 */
using System;
using UnityEngine;

public class WaterMarkController : MonoBehaviour {
	public GameObject _logo;

	void Update() {
		if (_logo.activeInHierarchy) {
			if (SceneManager.IsLoading || SceneManager.Instance.CurrentSceneName.Equals ("World")) {
				_logo.SetActive(false);
			}
		} else if (!_logo.activeInHierarchy) {
			if (!SceneManager.IsLoading && !SceneManager.Instance.CurrentSceneName.Equals ("World")) {
				_logo.SetActive (true);
			}
		}
	}
}
