/*
 * A UITexture painted through a colour ramp, a 256x1 texture: the alpha of each texel of mainTexture
 * (0 to 255) picks the ramp's texel in that column, so each area of a page can take its own colour.
 * Without a ramp (at first, or after ClearRampTexture) every area is white.
 */
using System.Linq;
using UnityEngine;

public class UIChangableColorTexture : UITexture
{
	private Texture2D _colorRamp;

	public Texture2D ColorRamp
	{
		get
		{
			if (_colorRamp == null)
			{
				_colorRamp = new Texture2D(256, 1, TextureFormat.RGB24, false);
				_colorRamp.filterMode = FilterMode.Point;
				_colorRamp.SetPixels(Enumerable.Repeat(Color.white, 256).ToArray());
				_colorRamp.Apply();
			}
			return _colorRamp;
		}
		set { _colorRamp = value; }
	}

	public void ClearRampTexture()
	{
		_colorRamp = null;
	}
}
