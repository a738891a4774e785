/*
 * Base of the popups that WindowsManager.ShowPopup puts in a WindowWrapper. Open runs Init; Close
 * runs Exit, then tells the onClosed callback (when given) and destroys the wrapper with the popup
 * in it. A second Close is ignored.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class AbstractPopup : MonoBehaviour
{
	private Action<WindowWrapper> _onClosed;
	private WindowWrapper _wrapper;
	private bool _closing;

	public abstract IEnumerator Init();

	public abstract IEnumerator Exit();

	public void Open(Action<WindowWrapper> onClosed, WindowWrapper wrapper)
	{
		_onClosed = onClosed;
		_wrapper = wrapper;
		StartCoroutine(Init());
	}

	public void Close()
	{
		if (_closing)
		{
			return;
		}
		_closing = true;
		StartCoroutine(CloseCoroutine());
	}

	private IEnumerator CloseCoroutine()
	{
		yield return StartCoroutine(Exit());
		Extensions.Fire(_onClosed, _wrapper);
		Destroy(_wrapper.gameObject);
	}
}
