/*
 * A button that runs, on NGUI's OnClick, every method added to it, in the order they were added.
 * A method removed while the click is being delivered still runs for that click.
 */
using System;
using UnityEngine;

public class Clickable : MonoBehaviour
{
	private Action _methodsToCallOnClick;

	public void AddMethodToCallOnClick(Action method)
	{
		_methodsToCallOnClick += method;
	}

	public void RemoveMethodToCallOnClick(Action method)
	{
		_methodsToCallOnClick -= method;
	}

	void OnClick()
	{
		Extensions.Fire(_methodsToCallOnClick);
	}
}
