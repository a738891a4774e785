/*
 * A palette button that tints its background sprite with its color on Start and, when clicked,
 * plays its sound and sends that color to every ColorChanged listener.
 */
using UnityEngine;
using System;

public class ColorButtonController : MonoBehaviour
{
	#region Inspector Fields
	public Color _buttonColor = Color.grey;
	public string _buttonSound = "";
	#endregion

	#region Private Members
	public Action<Color> ColorChanged = null;
	public UISprite _buttonBackGround = null;
	#endregion

	#region Properties
	public Color ButtonColor
	{
		get { return _buttonColor; }
	}
	#endregion

	#region Monobehaviour
	// Use this for initialization
	void Start () 
	{
		_buttonBackGround.color = _buttonColor;
	}

	protected void OnClick()
	{
		// With no listener attached a click does nothing, not even the sound.
		if ( ColorChanged != null )
		{
			AudioManager.Instance.PlayWithDynamicAudioSource(_buttonSound);

			if (ColorChanged != null)
				ColorChanged(_buttonColor);
		}
	}

	// Update is called once per frame
	void Update () 
	{
	}
	#endregion
}
