/*
 * Wraps the back button in a fadeable panel. It starts hidden, relays clicks to its own
 * TouchNotification, and fades between 0 and full alpha by a percentage the caller supplies.
 */
using System;
using UnityEngine;

public class PromocodeScreenBackButtonController : MonoBehaviour
{
    public Action TouchNotification;
    public UIPanel _panel;
    public PromocodeScreenBackButton _button;    
    /// <summary>
    /// Full alpha for both fades, so FadeIn(1) and FadeOut(0) both give an alpha of 1.
    /// </summary>
    private float _alpha = 1;

    void Awake()
    {
        SetAlpha(0);
        _button = _button.GetComponent<PromocodeScreenBackButton>();
        _button.TouchNotification = TouchNotificationHandler;        
    }

    private void TouchNotificationHandler()
    {
        if(TouchNotification != null)
        {
            TouchNotification();
        }
    }

	public void FadeIn(float percent)
	{		
		_panel.alpha = Mathf.Lerp(0, _alpha, percent);
	}

	public void FadeOut(float percent)
	{		
		_panel.alpha = Mathf.Lerp(_alpha, 0, percent);
	}

    public void SetAlpha(float alpha)
    {
        _panel.alpha = alpha;
    }
}
