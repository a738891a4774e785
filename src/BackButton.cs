/*
 * Forwards a click to TouchNotification subscribers after widening the sprite.
 */
using System;
using UnityEngine;

public class BackButton : MonoBehaviour
{
	public Action TouchNotification;
	public UISprite _sprite;
	
	private void Awake()
	{
		_sprite.width = 400;
	}
	
	public void OnClick()
	{
		TouchNotification();
	}
}
