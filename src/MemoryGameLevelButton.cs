/*
 * Wraps an NGUI image button that forwards clicks through TouchNotification. On Enable or Disable
 * it fades its sprite alpha to 1 or 0.5 over _applyAlphaTime, following _applyAlphaCurve. Setup
 * must run first, because it caches the components that both use.
 */
using UnityEngine;

using Syvelix.BravaVo;

public class MemoryGameLevelButton : MonoBehaviour {
	public System.Action TouchNotification;
	
	private enum ButtonState {
		AnimatingAlpha,
		None
	}
	private ButtonState _state = ButtonState.None;
	
	private float _initialAlpha;
	private float _finalAlpha;

	private UIImageButton _uiImageButton;
	private UISprite _uiSprite;

	private float _currentTime = 0.0f;
	public float _applyAlphaTime;
	public AnimationCurve _applyAlphaCurve;

	private void OnClick() {
		TouchNotification();
	}

	private void Update () {
		switch (_state) {
			case ButtonState.AnimatingAlpha:
				AnimateAlpha();
				break;
			default:
				break;
		}
	}

	public void Setup() {
		_uiImageButton = gameObject.GetComponent<UIImageButton>();
		_uiSprite = gameObject.GetComponent<UISprite>();
	}

	private void AnimateAlpha() {
		if (_currentTime >= _applyAlphaTime) {
			_state = ButtonState.None;
		} else {
			// The start alpha is read on the first animated frame, so a fade begun mid-fade
			// continues from the current alpha; with a linear curve, 0.25 of 0.5 s fading 1 to 0.5
			// gives 0.75.
			if (_currentTime == 0) {
				_initialAlpha = _uiSprite.alpha;
			}

			_currentTime += Time.deltaTime;

			float progress = _applyAlphaCurve.Evaluate(_currentTime / _applyAlphaTime);
			_uiSprite.alpha = Mathf.Lerp(_initialAlpha, _finalAlpha, progress);
		}
	}

	private void SetAlpha(float alpha) {
		_state = ButtonState.AnimatingAlpha;
		_currentTime = 0.0f;
		_finalAlpha = alpha;
	}

	public void Disable() {
		_uiImageButton.isEnabled = false;
		SetAlpha(.5f);
	}

	public void Enable() {
		_uiImageButton.isEnabled = true;
		SetAlpha(1.0f);
	}
}
