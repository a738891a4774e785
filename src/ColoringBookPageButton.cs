/*
 * A page-turn button that forwards clicks through TouchNotification with a sound, and can be
 * disabled by turning off its collider and dimming its sprite to half alpha.
 */
using UnityEngine;
using System;

public class ColoringBookPageButton : MonoBehaviour 
{
	#region Members
	public Action TouchNotification = null;
	public string _flipPageSound = "";
	#endregion
	#region Monobehaviour

	private void OnClick()
	{
		TouchNotification();
		AudioManager.Instance.PlayWithDynamicAudioSource(_flipPageSound);
	}
	public void DisableButton()
	{
		collider.enabled = false;
		this.gameObject.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	}

	public void EnableButton()
	{
		collider.enabled = true;
		this.gameObject.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	#endregion
}
