/*
 * Switches a star between normal, next and complete looks, each one a separate child object.
 * SetNext and SetCompleteWithPulse start the scale pulse, fade the sprites out in 0.1 steps, swap
 * the active child and fade back in. SetCompleteWithoutPulse swaps instantly and stops the pulse.
 */
using UnityEngine;
using System.Collections;

public class ConnectDotsStarController : MonoBehaviour
{
	public GameObject _starComplete;
	public GameObject _starNext;
	public GameObject _starNormal;
	public AnimationClip _scalePulseAnimation;
	public UISprite[] _images;

	private void Awake()
	{
		_starComplete.SetActive(false);
		_starNext.SetActive(false);

		// Registers the clip under its own name so that PlayScalePulse and StopScalePulse can
		// address it by that name.
		animation.AddClip(_scalePulseAnimation, _scalePulseAnimation.name);
	}

	public void SetCompleteWithPulse()
	{
		StartCoroutine(SetStatus(false));
	}

	public void SetCompleteWithoutPulse()
	{
		_starComplete.SetActive(true);
		_starNext.SetActive(false);
		_starNormal.SetActive(false);
		StopScalePulse();
	}

	public void SetNormal()
	{
		_starComplete.SetActive(false);
		_starNext.SetActive(false);
		_starNormal.SetActive(true);
	}

	public void SetNext()
	{
		StartCoroutine(SetStatus(true));
	}

	private void PlayScalePulse()
	{
		animation.Play(_scalePulseAnimation.name);
	}

	private void StopScalePulse()
	{
		animation.Stop(_scalePulseAnimation.name);
	}

	public void SetAlpha(float alpha)
	{
		foreach (UISprite image in _images) {
			image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
		}
	}

	private IEnumerator SetStatus(bool next)
	{
		PlayScalePulse();

		//Effect
		float alpha = 0.0f;
		while(alpha <= 0.8f)
		{
			SetAlpha(1.0f-alpha);
			alpha += 0.1f;
			yield return null;
		}
		_starComplete.SetActive(!next);
		_starNext.SetActive(next);
		SetAlpha(0.0f);
		_starNormal.SetActive(false);
		alpha = 0.0f;
		while(alpha <= 1.0f)
		{
			SetAlpha(0.0f+alpha);
			alpha += 0.1f;
			yield return null;
		}
		SetAlpha(1.0f);
	}

}
