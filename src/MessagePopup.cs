/*
 * Shows a title, a message and one button that runs an optional caller action and then closes the
 * popup. The overload without button text uses the localized OK label. Exit removes the same
 * handlers that SetupPopup added.
 */
using System;
using System.Collections;
using UnityEngine;

public class MessagePopup : AbstractPopup
{
    /* PUBLIC - Components */
    public Clickable _okButton;
    public UILabel _title;
    public UILabel _message;
    public UILabel _okLabel;
    private Action _okAction;
    
    public override IEnumerator Init()
    {
        yield return null;
    }

    public void SetupPopup(string title, string message, Action okAction)
    {
        SetupPopup(title, message, LocationProvider.Instance.GetString("OK"), okAction);
    }

    public void SetupPopup(string title, string message, string buttonText, Action okAction)
    {
        _title.text = title;
        _message.text = message;
        _okAction = okAction;

        // A null action is skipped, but Close is registered either way, after the caller's action.
        if(_okAction != null)
        {
            _okButton.AddMethodToCallOnClick(_okAction);
        }

        _okButton.AddMethodToCallOnClick(Close);

        _okLabel.text = buttonText;
    }

    public override IEnumerator Exit()
    {        
        if(_okAction != null)
        {
            _okButton.RemoveMethodToCallOnClick(_okAction);
        }

        _okButton.RemoveMethodToCallOnClick(Close);

        yield return null;
    }
}
