/*
 * Builds 256-by-1 point-filtered color lookup textures. CreateTextureRamp starts from the target's
 * current ColorRamp, or all white if it has none, paints a five-pixel band of one color at the
 * position given by a source color's alpha, then stores the result back on the target, so repeated
 * calls accumulate bands. GenerateRandomPallet returns a fresh texture with twenty random colors
 * in bands ten pixels apart.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureRampGenerator {	
	public static void CreateTextureRamp(Color originalTextureColor, Color colorToSet, UIChangableColorTexture materialToSetGeneratedTexture)
	{
		Texture2D generatedTextureRamp = new Texture2D(256, 1, TextureFormat.RGB24, false);
		generatedTextureRamp.filterMode = FilterMode.Point;
		generatedTextureRamp.wrapMode = TextureWrapMode.Clamp;
		
		if(materialToSetGeneratedTexture.ColorRamp != null)
		{
			generatedTextureRamp.SetPixels(materialToSetGeneratedTexture.ColorRamp.GetPixels());
		}
		else
		{			
			for (int w = 0; w < generatedTextureRamp.width; w++)
			{
				for(int h = 0; h < generatedTextureRamp.height; h++)
				{	
					generatedTextureRamp.SetPixel(w, h, Color.white);
				}
			}
		}
		
		// Example: alpha 0.5 gives (int)127.5 = 127, so the lines below paint pixels 125 to 129.
		int pixelPositionToChange = ((int)(originalTextureColor.a * 255)); //converts alpha into an int between 0 and 255
		
		generatedTextureRamp.SetPixel(pixelPositionToChange, 0, colorToSet);
		generatedTextureRamp.SetPixel(pixelPositionToChange + 1, 0, colorToSet);
		generatedTextureRamp.SetPixel(pixelPositionToChange - 1, 0, colorToSet);
		generatedTextureRamp.SetPixel(pixelPositionToChange + 2, 0, colorToSet);
		generatedTextureRamp.SetPixel(pixelPositionToChange - 2, 0, colorToSet);
		
		//apply changes to the texture
		generatedTextureRamp.Apply();
		
		//Set material to use the new texture
		materialToSetGeneratedTexture.ColorRamp = generatedTextureRamp;
		
	}
	
	public static Texture2D GenerateRandomPallet() {
		
		Texture2D generatedTextureRamp = new Texture2D(256, 1, TextureFormat.RGB24, false);
		generatedTextureRamp.filterMode = FilterMode.Point;
		
		List<Color> randomColors = RandomColorGroup.GetRandomColorGroup(20);
		
		for(int i = 0; i < 20; i++) {
			Color color = randomColors[i];
			
			// Band centers run 0, 10, ... 190, so pixels past 192 are never written.
			generatedTextureRamp.SetPixel(i * 10, 0, color);
			generatedTextureRamp.SetPixel(i * 10 - 1, 0, color);
			generatedTextureRamp.SetPixel(i * 10 + 1, 0, color);
			generatedTextureRamp.SetPixel(i * 10 - 2, 0, color);
			generatedTextureRamp.SetPixel(i * 10 + 2, 0, color);
		}
		// Pixel writes only reach the GPU after Apply.
		generatedTextureRamp.Apply();
		return generatedTextureRamp;
	}
}
