/*
 * Paints a page in response to taps: it turns the tap point into a pixel of the page texture,
 * reads that pixel's color and passes it to TextureRampGenerator together with the pallet's
 * current color and the page texture. It can also swap in a randomly generated ramp, blending from
 * the old ramp over one second. PalletManager and ImagePanel are set from outside and the texture
 * is found in Start, so all three must be in place before either path is used.
 */
using UnityEngine;
using System.Collections;

public class DrawingColorManager : MonoBehaviour 
{
	#region Inspector variables
	public string _paintSound = "";
	private UIPanel _imagePanel = null;
	public UITexture _outLine = null;
	#endregion

	#region Private Members
	private PalletManager _palletManager = null;
	private UIChangableColorTexture _texture = null;
	private Texture2D _finalRandomColor = null;
	#endregion
	#region Properties
	public UIPanel ImagePanel
	{
		get { return _imagePanel; }
		set { _imagePanel = value; }
	}
	public UITexture OutLine
	{
		get { return _outLine; }
	}
	
	public UIChangableColorTexture DrawingTexture
	{
		get { return _texture; }
	}
	#endregion

	public void SetPalletManager(PalletManager palletManager)
	{
		_palletManager = palletManager;
	}
	// Use this for initialization
	void Start () 
	{
		_texture = base.GetComponent<UIChangableColorTexture>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnClick()
	{
		Texture2D pageTexture = _texture.mainTexture as Texture2D;

		//Calculando porcentagem do clique na imagem
		Vector3 intersectionPoint = UICamera.lastHit.point - this.gameObject.transform.position;
		// Turns the hit into a 0 to 1 fraction of the collider box, which assumes the object's
		// position is the box center: a 2 by 2 box at the origin hit at (0.5, -0.5) is (1.5, 0.5)
		// from its corner, giving (0.75, 0.25), which on a 512 by 512 texture picks pixel (384,
		// 128).
		Vector3 distanceToMin = intersectionPoint + this.gameObject.collider.bounds.size/2;
		Vector3 textureDimensions = this.gameObject.collider.bounds.size;
		Vector2 percentage = new Vector2(distanceToMin.x / textureDimensions.x, distanceToMin.y / textureDimensions.y);

		int posX = (int) (pageTexture.width * percentage.x);
		int posY = (int) (pageTexture.height * percentage.y);

		Color toChange = pageTexture.GetPixel(posX, posY);

		TextureRampGenerator.CreateTextureRamp(toChange, _palletManager.CurrentColor, _texture);

		AudioManager.Instance.PlayWithDynamicAudioSource(_paintSound);

		// Refreshing the panel makes the changed ramp appear at once.
		_imagePanel.Refresh();
	}

	#region Random Colors
	public void SetRandomColors()
	{
		// If an earlier random transition is still running, its target ramp is applied before it
		// is stopped, so the new animation starts from a finished palette rather than a partial
		// blend.
		if ( _finalRandomColor != null )
		{
			_texture.ColorRamp = _finalRandomColor;
		}

		StopAllCoroutines();
		_finalRandomColor = TextureRampGenerator.GenerateRandomPallet();
		StartCoroutine(AnimateRandomColorTransition(_finalRandomColor, _texture));
	}

	private IEnumerator AnimateRandomColorTransition(Texture2D finalColors, UIChangableColorTexture texture)
	{
		// Both 256 by 1 work textures use point filtering so neighbouring ramp entries are not
		// blended; copying the current ramp requires it to hold 256 pixels.
		Texture2D originalColors = new Texture2D(256, 1, TextureFormat.ARGB32, false);
		originalColors.filterMode = FilterMode.Point;
		Texture2D transitionedColors = new Texture2D(256, 1, TextureFormat.ARGB32, false);
		transitionedColors.filterMode = FilterMode.Point;
		originalColors.SetPixels(texture.ColorRamp.GetPixels());

		float time = 0.0f;
		float animationTime = 1.0f;
		while ( time < animationTime )
		{
			System.Collections.Generic.List<Color> newColors = new System.Collections.Generic.List<Color>();
			for (int i = 0; i < texture.ColorRamp.width; i++)
			{
				Color original = originalColors.GetPixel(i,0);
				Color final = finalColors.GetPixel(i,0);

				// Linear blend by elapsed fraction: at 0.25 s an entry going from r 0.2 to 0.6
				// gets 0.3; the three-argument constructor gives every entry alpha 1.
				newColors.Add( new Color( Mathf.Lerp(original.r, final.r, time/ animationTime), 
						                  Mathf.Lerp(original.g, final.g, time/ animationTime), 
				                          Mathf.Lerp(original.b, final.b, time/ animationTime)  ) );
			}

			transitionedColors.SetPixels(newColors.ToArray());
			transitionedColors.Apply();
			texture.ColorRamp = transitionedColors;

			time += Time.deltaTime;
			_imagePanel.Refresh();
			yield return null;
		}

		// The loop ends before the fraction reaches 1, so the target ramp is set explicitly, then
		// both work textures are destroyed.
		texture.ColorRamp = finalColors;
		_imagePanel.Refresh();
		Destroy(originalColors);
		Destroy(transitionedColors);

		yield return null;
	}
	#endregion
}
