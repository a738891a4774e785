/*
 * Shows a one-line message with an icon and an optional button, on a background sized to fit.
 * SetupPopup fills in the content and lays it out, SetTimer can close the popup after a delay, and
 * Exit fades the panel out.
 */
using System.Collections;
using UnityEngine;

public class InformationPopup : AbstractPopup
{
    // Reusable game component references
    public UIPanel          _panel;
    public UISprite         _icon;
    public UILabel          _text;
    public AutoResizeButton _button;
    public UISprite         _background;
    public float            _fadeOutTime = 1.0f;

    public void SetupPopup(string message, string buttonText, System.Action callback)
    {
        _text.text = message;
        
        // Without button text the button is hidden and the callback is not used.
        if (!string.IsNullOrEmpty(buttonText))
        {
            _button.SetButtonText(buttonText);
            _button.Callback = callback;
            _button.Close = Close;
        }
        else _button.Hide();

        Resize();
    }
    
    public void SetTimer(float time)
    {
        StartCoroutine( AutoClose(time) );
    }

    private IEnumerator AutoClose(float time)
    {
        yield return new WaitForSeconds(time);
        Close();
    }
    
    private IEnumerator FadeOut()
    {
        float currentTime = 0;
        while (currentTime < _fadeOutTime)
        {
            // Alpha falls linearly from 1 toward 0 over _fadeOutTime.
            _panel.alpha = 1 - currentTime / _fadeOutTime;

            currentTime += Time.deltaTime;
            yield return null;
        }
    }

	/// <summary>
	/// Lays out the icon, text and button from left to right, with icon-width gaps. For example,
	/// text 200, icon 20 and a 100-wide button give a width of 200 + 40 + 40 + 100 = 380, with the
	/// icon at -170, the text centre at -50 and the button 120 from the background centre. Without
	/// the button the width is 260.
	/// </summary>
	private void Resize()
	{
		var textSize   = _text.width * _text.relativeSize.x * _text.transform.localScale.x;
		var iconSize   = _icon.width * _icon.relativeSize.x * _icon.transform.localScale.x;
		var buttonSize = !_button.IsHidden()? _button.Width : 0;

		var totalSize  = textSize + 2 * iconSize;
		
		totalSize += !_button.IsHidden()? 2 * iconSize : iconSize;
		totalSize += buttonSize;

		var intSize    = (int)totalSize;

		_background.width = intSize;

		_icon.transform.localPosition = new Vector3(-intSize/2f + iconSize, 0.0f, _icon.transform.localPosition.z);
		_text.transform.localPosition = new Vector3(-intSize/2f + 2 * iconSize + textSize/2, 0.0f, _text.transform.localPosition.z);
		_button.transform.localPosition = _background.transform.localPosition + new Vector3(totalSize/2 - buttonSize/2 - iconSize, 0.0f,-0.1f);
	}

    #region AbstractPopup implementation
    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {
        yield return StartCoroutine( FadeOut() );
    }
    #endregion
}
