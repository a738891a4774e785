/*
 * The design size that NGUI's root scales to the screen: 768 units tall, and as wide as the
 * screen's aspect ratio makes it. MINIGAME_SCALE turns design units into world units in the
 * mini-games (the root's scale, 2 / 768, so the screen is 2 world units tall).
 */
using UnityEngine;

public class ScreenUtils
{
	public const float MINIGAME_SCALE = 2f / 768f;

	public static readonly ScreenUtils Instance = new ScreenUtils();

	public float BaseHeight
	{
		get { return 768f; }
	}

	public float BaseWidth
	{
		get { return BaseHeight * Screen.width / Screen.height; }
	}
}
