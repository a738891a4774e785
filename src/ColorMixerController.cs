/*
 * Holds two color slots shown by sprites; each newly picked color pushes the older one into the
 * second slot, and a click averages the two, fills both slots with the result and reports it to
 * ColorChanged listeners.
 */
using UnityEngine;
using System;

public class ColorMixerController : MonoBehaviour
{
	#region Private Members
	public string _mixingSound = "";

	public UISprite _colorSprite1 = null;
	public UISprite _colorSprite2 = null;

	public Action<Color> ColorChanged = null;

	private Color _mixedColor = Color.white;
	#endregion
	#region Properties
	public Color ColorSlot1
	{
		get { return _colorSprite1.color; }
		set { _colorSprite1.color = value; }
	}

	public Color ColorSlot2
	{
		get { return _colorSprite2.color; }
		set { _colorSprite2.color = value; }
	}

	public Color MixedColor
	{
		get { return _mixedColor; }
	}
	#endregion

	protected void OnClick()
	{
		MixColors();

		Debug.Log(_mixedColor.r.ToString() + " " + _mixedColor.g.ToString() + " " + _mixedColor.b.ToString());
		_colorSprite1.color = _mixedColor;
		_colorSprite2.color = _mixedColor;
	}

	private void MixColors()
	{
		// Each RGB channel is the mean of the two slots, so r 1.0 and 0.2 give 0.6; the
		// three-argument Color constructor sets alpha to 1.
		_mixedColor = new Color((ColorSlot1.r + ColorSlot2.r)/2, 
		                        (ColorSlot1.g + ColorSlot2.g)/2, 
		                        (ColorSlot1.b + ColorSlot2.b)/2);
		
		AudioManager.Instance.PlayWithDynamicAudioSource(_mixingSound);
		if (ColorChanged != null)
			ColorChanged(_mixedColor);
	}

	public void NewColorClicked(Color color)
	{
		// Slot 1 shifts into slot 2 before the new color is stored, so the last two picks are the
		// ones mixed.
		ColorSlot2 = ColorSlot1;
		ColorSlot1 = color;
	}

	#region Monobehaviour
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	#endregion

}
