/*
 * Saves a photo of the current page: it copies the page texture, replaces each pixel with its
 * entry in the page's color ramp, darkens it by the outline's alpha, blends the logo into the
 * bottom-right corner and hands the PNG bytes to ScreenshotManager.Save. The page comes from
 * DrawingColorManagerChanged, and clicks before any page has been reported do nothing. Enabling
 * the object either deactivates it at resolution level 2 or reads the stored photo index.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class ImageCaptureController : MonoBehaviour
{
	#region Inspector Fields
	private const string Folder = "BravaVo - Colorir";

	private int _lastPhotoIndice = 0;

	public TweenAlpha _flashTween = null;
	public Texture2D _logo = null;

	static private string PhotoIndiceSaveCode = "PhotoIndiceSaveCode";
	#endregion

	private DrawingColorManager _drawManager = null;
	
	public void DrawingColorManagerChanged(DrawingColorManager manager)
	{
		_drawManager = manager;
	}
	
	public void OnClick ()
	{
		if ( _drawManager != null )
		{
			FlashScreen();

			//cria uma nova copia da foto com o poster sobre ela
			Texture2D drawing = ((Texture2D)_drawManager.DrawingTexture.mainTexture);
			// The copy keeps the shown page unchanged; it can be destroyed right after the save
			// starts because the coroutine receives only the encoded byte array.
			Texture2D toSave = new Texture2D(drawing.width, drawing.height);
			toSave.filterMode = FilterMode.Point;
			toSave.SetPixels(drawing.GetPixels());

			ColorTexture(toSave, _drawManager.DrawingTexture.ColorRamp);
			
			DrawOutline(toSave, (Texture2D)_drawManager.OutLine.mainTexture);
			DrawLogo(toSave, _logo);

			StartCoroutine( ScreenshotManager.Save ("BravaVoPhoto", Folder, false, toSave.EncodeToPNG() ) );
			Destroy(toSave);
		}
	}

	private void ColorTexture(Texture2D textureToColor, Texture2D ColorScheme)
	{
		for ( int i = 0; i < textureToColor.width; i++ )
		{
			for ( int j = 0; j < textureToColor.height; j++ )
			{
				// The pixel's alpha picks the ramp column: alpha 0.5 gives (int)127.5 = 127, so
				// the color at (127, 0) replaces the pixel.
				int ramp = (int) ( textureToColor.GetPixel(i, j).a * 255 );
				Color newColor = ColorScheme.GetPixel(ramp, 0);
				textureToColor.SetPixel(i, j, newColor);
			}
		}
		textureToColor.Apply();
	}

	private void DrawOutline(Texture2D textureToDraw, Texture2D outLineTexture)
	{
		for ( int i = 0; i < textureToDraw.width; i++ )
		{
			for ( int j = 0; j < textureToDraw.height; j++ )
			{
				// Outline and drawing are read at the same coordinates, so the outline is expected
				// to match the drawing's size.
				Color outline = outLineTexture.GetPixel(i, j);
				Color background = textureToDraw.GetPixel(i, j);
				
				//Ensinando a fazer alfa no computador
				float red = background.r * (1 - outline.a) + Color.black.r * outline.a;
				float green = background.g * (1 - outline.a) + Color.black.g * outline.a;
				float blue = background.b * (1 - outline.a) + Color.black.b * outline.a;
				
				// Black has zero channels, so each channel is background times (1 - outline
				// alpha): alpha 0.25 over red 0.8 leaves 0.6, and the result is opaque.
				Color blendedColor = new Color(red, green, blue);
				
				textureToDraw.SetPixel(i, j, blendedColor);
			}
		}
		textureToDraw.Apply();
	}

	private void DrawLogo(Texture2D textureToDraw, Texture2D logoTexture)
	{
		for ( int i = 0; i < logoTexture.width; i++ )
		{
			for ( int j = 0; j < logoTexture.height; j++ )
			{
				Color logo = logoTexture.GetPixel(i, j);
				// The logo's right edge meets the drawing's right edge and its first row is row 0,
				// the bottom of a Unity texture: a 128-wide logo on a 1024-wide drawing starts at
				// x 896.
				Color background = textureToDraw.GetPixel(textureToDraw.width-logoTexture.width+i, j);
				
				//Ensinando a fazer alfa no computador
				float red = background.r * (1 - logo.a) + logo.r * logo.a;
				float green = background.g * (1 - logo.a) + logo.g * logo.a;
				float blue = background.b * (1 - logo.a) + logo.b * logo.a;
				
				// Alpha-over blend: logo alpha 1 replaces the pixel and alpha 0 keeps it.
				Color blendedColor = new Color(red, green, blue);
				
				textureToDraw.SetPixel(textureToDraw.width-logoTexture.width+i, j, blendedColor);
			}
		}
		textureToDraw.Apply();
	}

	private void FlashScreen()
	{
		_flashTween.ResetToBeginning();
		_flashTween.Play(forward:true);
	}

	#region Monobehaviour

	void OnEnable()
	{
		// At resolution level 2 the capture object switches itself off, so it stops receiving
		// clicks.
		if(PortabilityConstraints.GetResolutionLevel() == 2)
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			CreatePersistentPath();
			LoadPhotoIndice();
		}
	}

	private void CreatePersistentPath()
    {
    }

	// Update is called once per frame
	void Update () 
	{
	}
	#endregion

	#region Save Persistence
	private void LoadPhotoIndice()
	{
		// Falls back to 0 when no index has been stored.
		_lastPhotoIndice = PlayerPrefs.GetInt(PhotoIndiceSaveCode, 0);
	}
	private void SavePhotoIndice()
	{
		PlayerPrefs.SetInt(PhotoIndiceSaveCode, _lastPhotoIndice);
	}
	#endregion
}
