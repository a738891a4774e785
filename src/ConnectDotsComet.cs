/*
 * Exposes the comet's sprite so the comets controller can tint it.
 */
using UnityEngine;

public class ConnectDotsComet : MonoBehaviour
{
	public UISprite _commetSprite;
	
	public UISprite CommetSprite
	{
		get{return _commetSprite;}
	}
}
