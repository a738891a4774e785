/*
 * Three parameterless hooks, each playing one named fish jump sound through the shared
 * AudioManager.
 */
using UnityEngine;

public class FishJumpSoundController : MonoBehaviour {

	private void PlayUpSound () {
        AudioManager.Instance.Play("FishUp");
	}
	
	private void PlayDownSound () {
        AudioManager.Instance.Play("FishDown");
	}

    private void PlayUpRoll()
    {
        AudioManager.Instance.Play("FishRoll");
    }
}
