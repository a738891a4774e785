/*
 * Debug helper that logs how many Texture objects are loaded, recording each one's name and size,
 * then logs every second entry of that list.
 */
using System.Collections.Generic;

using UnityEngine;

public class MaterialDebugger
{
	public static void ListMaterial( )
	{
		object[] textures = Resources.FindObjectsOfTypeAll( typeof( Texture ) );

		List<string> textureList = new List<string>( );

		foreach( var tex in textures )
		{
			var t = tex as Texture;

			if( t != null )
			{
				textureList.Add( t.name + "(" + t.width + "x" + t.height + ")" );
			}
		}
		
		Debug.Log("Textures: " + textureList.Count);

		for( int i = 0; i < textureList.Count; i=i+2 )
		{
			Debug.Log(textureList[i]);
		}
	}
}
