/*
 * Builds lists of random colors by walking through nine fixed groups of packed RGB integers in
 * turn and picking one random entry from each group it visits. Consecutive entries in the result
 * therefore come from consecutive groups, starting at a random group.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomColorGroup
{
	static private int[] redColors = new int[]{13458524,15761536,16416882,15308410,16752762,14423100,16711680,
											   11674146,9109504};
				
	static private int[] pinkColors = new int[]{16761035,16758465,16738740,16716947,13047173,14381203};

	static private int[] orangeColors = new int[]{16752762,16744272,16737095,16729344,16747520,16753920};

	static private int[] yellowColors = new int[]{16766720, 16776960, 16777184, 16775885, 16448210, 16773077, 
												  16770229, 16767673, 15657130, 15787660, 12433259};

	static private int[] purpleColors = new int[]{15132410, 14204888, 14524637, 15631086, 14315734, 16711935, 
												  12211667, 9662683,  10053324, 9055202,  9699539,  10040012,
												  9109643 , 8388736,  4915330,  6970061,  4734347,  8087790};

	static private int[] greenColors = new int[]{11403055, 8388352,  8190976, 65280 , 3329330, 10025880, 
												 9498256,  64154,    65407,   3978097, 3050327 , 2263842,  
												 32768,    25600,    10145074,7048739, 8421376 , 5597999,  
												 6737322,  9419919 , 2142890 , 35723  , 32896};

	static private int[] blueColors = new int[]{65535,14745599,11529966,8388564,4251856,4772300,52945,6266528,
												4620980,11584734,11591910,11393254,8900331,8900346,49151,
												2003199,6591981,8087790,4286945,255,205,139,128,1644912};

	static private int[] brownColors = new int[]{16775388,16772045,16770244,16768685,16113331,14596231,13808780,
												 12357519,16032864,14329120,12092939,13468991,13789470,9127187,
												 10506797,10824234,8388608};

	static private int[] greyColors = new int[]{14474460,13882323,12632256,11119017,8421504,6908265,7833753,
												7372944,3100495};

	/// <summary>
	/// Unpacks 0xRRGGBB with masks and shifts: 0x804020 gives r 128/255 ≈ 0.502, g 64/255 ≈ 0.251
	/// and b 32/255 ≈ 0.125, with alpha set to 1.
	/// </summary>
	static private Color HexToRGB(int pColor)
	{
		Color rgb;
		rgb.r = ((pColor & 0xFF0000) >> 16)/255f;
		rgb.g = ((pColor & 0xFF00)   >> 8 )/255f;
		rgb.b = ((pColor & 0xFF))/255f;
		rgb.a = 1.0f;
		return rgb;
	}

	public static List<Color> GetRandomColorGroup(int size)
	{
		List<int[]> colorGroups = new List<int[]>();
		colorGroups.Add(redColors);
		colorGroups.Add(pinkColors);
		colorGroups.Add(orangeColors);
		colorGroups.Add(yellowColors);
		colorGroups.Add(purpleColors);
		colorGroups.Add(greenColors);
		colorGroups.Add(blueColors);
		colorGroups.Add(brownColors);
		colorGroups.Add(greyColors);

		List<Color> finalColorGroup = new List<Color>();
		
		// Integer Random.Range excludes 19, so the offset is 0 to 18; after the modulo by 9 it
		// only chooses the starting group, and offsets 0, 9 and 18 all start at redColors.
		int offset = UnityEngine.Random.Range(0, 19);
		
		for ( int i = 0; i < size; i++ )
		{
			// Groups cycle from the offset: with offset 11 and size 3, entries come from groups 2,
			// 3 and 4, which are orangeColors, yellowColors and purpleColors; sizes above 9
			// revisit groups, and size 0 returns an empty list.
			int[] sample = colorGroups[(i + offset)%colorGroups.Count];
			finalColorGroup.Add( HexToRGB( sample[ UnityEngine.Random.Range(0, sample.Length)] ) );
		}
		
		return finalColorGroup;
	}
}
