/*
 * A full-screen sprite over everything: FadeOut tints it with the colour and raises its alpha to 1
 * (then runs FadeOutCallback), FadeIn lowers it back to 0, each over the given seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class FadeController : MonoBehaviour
{
	public UISprite _sprite;
	public float _fadeTime = 0.5f;

	public Action FadeOutCallback;

	public IEnumerator FadeOut(Color color)
	{
		return FadeOut(color, _fadeTime);
	}

	public IEnumerator FadeOut(Color color, float time)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			Paint(color, t / time);
			yield return null;
		}
		Paint(color, 1f);
		Extensions.Fire(FadeOutCallback);
	}

	public IEnumerator FadeIn(Color color)
	{
		return FadeIn(color, _fadeTime);
	}

	public IEnumerator FadeIn(Color color, float time)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			Paint(color, 1f - t / time);
			yield return null;
		}
		Paint(color, 0f);
	}

	private void Paint(Color color, float alpha)
	{
		color.a = alpha;
		_sprite.color = color;
	}
}
