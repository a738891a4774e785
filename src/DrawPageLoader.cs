/*
 * Loads and unloads the two textures of one page using the asset names in its DrawItem.
 */
using UnityEngine;

public class DrawPageLoader : MonoBehaviour
{
	#region Inspector Variables
	public UIChangableColorTexture _colorTexture = null;
	public UITexture _outlineTexture = null;
	private	DrawItem _myItem = null;
	#endregion

	#region Properties
	public UIChangableColorTexture ColorTexture
	{
		get
		{
			return _colorTexture;
		}
	}
	public UITexture OutlineTexture
	{
		get { return _outlineTexture; }
	}

	public DrawItem MyItem
	{
		get { return _myItem; }
		set { _myItem = value; }
	}
	#endregion

	#region Texture Handling
	public void LoadTextures()
	{
		// Names are looked up in the coloring book asset bundle; when a load returns null, that
		// widget's texture and depth stay as they were.
		Texture2D colorTextureRef = (Texture2D)BundlesManager.Instance.ColoringBookResource.Bundle.Load(_myItem.ColorImage);
		if ( colorTextureRef != null )
		{
			_colorTexture.mainTexture = colorTextureRef;
			_colorTexture.depth = 6;
		}
		Texture2D outlineTextureRef = (Texture2D)BundlesManager.Instance.ColoringBookResource.Bundle.Load(_myItem.OutlineImage);
		if ( outlineTextureRef != null )
		{
			_outlineTexture.mainTexture = outlineTextureRef;
			// The outline gets depth 7 against 6 for the color layer, so NGUI draws it on top.
			_outlineTexture.depth = 7;
		}
	}

	/// <summary>
	/// Releases the texture assets the two widgets currently show, so a hidden page stops holding
	/// them in memory.
	/// </summary>
	public void UnloadTextures()
	{
		if (_colorTexture != null)
			Resources.UnloadAsset(_colorTexture.mainTexture);

		if (_outlineTexture != null)
			Resources.UnloadAsset(_outlineTexture.mainTexture);
	}
	#endregion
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
