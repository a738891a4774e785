/*
 * Wraps the settings back button and its sprite. SetTouchNotification forwards a callback to the
 * button fetched in Awake, and SetAlpha sets the sprite's alpha. Awake must run before
 * SetTouchNotification.
 */
using UnityEngine;

public class SettingsScreenBackButtonController : MonoBehaviour
{
	public System.Action TouchNotification;

	public SettingsScreenBackButton _button;
	public UISprite _sprite;

	private void Awake ()
	{
        _button = _button.GetComponent<SettingsScreenBackButton>();
	}

	public void SetTouchNotification (System.Action touchNotification)
	{
		_button.TouchNotification = touchNotification;
	}
	
	public void SetAlpha (float alpha)
	{
		_sprite.alpha = alpha;
	}
}
