/*
 * Every second, starts a coroutine that fades a random star in over 1.5 seconds and back out over
 * 1.5 seconds, so several pulses can overlap.
 */
using UnityEngine;
using System.Collections;
using System;

public class ConnectDotsBackgroundStarsController : MonoBehaviour
{
	public UISprite[] _stars;

	private float _currentTime;
	private float _time = 1;
	System.Random random = new System.Random();

	private void Update()
	{
		if(_currentTime < _time)
		{
			_currentTime += Time.deltaTime;
		}
		else
		{
			StartCoroutine(PulseStar());
			_currentTime = 0;
		}
	}

	private IEnumerator PulseStar()
	{
		// Only indices 0 to 23 are drawn, so the array needs at least 24 stars.
		UISprite star = _stars[random.Next(0,24)];
		float currentTime = 0;
		float time = 1.5f;
		
		while(currentTime <= time * 2)
		{
			if(currentTime <= time)
			{
				star.color = new Color(star.color.r, star.color.g, star.color.b, currentTime/time);
				currentTime += Time.deltaTime;
				yield return null;
			}
			else
			{
				star.color = new Color(star.color.r, star.color.g, star.color.b, (time - (currentTime - time))/time);
				currentTime += Time.deltaTime;
				yield return null;
			}
		}
	}
}
