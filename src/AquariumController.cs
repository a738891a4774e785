/*
 * Tapping plays the fish jump animation and a tap sound, unless it is already playing.
 */
using UnityEngine;

public class AquariumController : MonoBehaviour {

	public Animation _fishJumpAnimation;

	void OnClick () {
		if (!_fishJumpAnimation.isPlaying) {
				_fishJumpAnimation.Play();
            AudioManager.Instance.Play("AquariumTap");
		}
	}
}
