/*
 * Small helpers: Fire calls a delegate only when it is not null, AlphaFade and PlayUntilTheEnd are
 * coroutines to yield on until they finish, and Shuffle reorders a list in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
	public static void Fire(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void Fire<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	public static IEnumerator AlphaFade(this UIPanel panel, float from, float to, float seconds)
	{
		for (float t = 0f; t < seconds; t += Time.deltaTime)
		{
			panel.alpha = Mathf.Lerp(from, to, t / seconds);
			yield return null;
		}
		// Sets the end value exactly, because the loop stops before t reaches seconds; with
		// seconds 0 the loop never runs and alpha jumps straight to to.
		panel.alpha = to;
	}

	public static IEnumerator PlayUntilTheEnd(this Animation animation)
	{
		animation.Play();
		while (animation.isPlaying)
		{
			yield return null;
		}
	}

	// Fisher-Yates, in place.
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
