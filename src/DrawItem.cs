/*
 * Holds the two asset names for one page, the colorable image and its outline, which
 * DrawPageLoader uses to load textures.
 */
using UnityEngine;

public class DrawItem : ScriptableObject
{
	#region Private members
	public string _colorImage = null;
	public string _outlineImage = null;
	#endregion
	#region properties
	public string ColorImage
	{
		get { return _colorImage; }
		set { _colorImage = value; }
	}

	public string OutlineImage
	{
		get { return _outlineImage; }
		set { _outlineImage = value; }
	}
	#endregion
}
