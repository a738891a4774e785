/*
 * Asks a yes or no question; each button runs an optional caller action and then closes the popup.
 * SetupPopup fills the texts and registers the handlers, and Exit removes the same ones. The
 * button labels are localized, and they are turned upper case only when the flow template is
 * Orange.
 */
using System;
using System.Collections;
using static Syvelix.BravaVo.SubscriptionAction;
using UnityEngine;

public class OptInPopup : AbstractPopup
{
    /* PUBLIC - Components */
    public Clickable _noButton;
    public Clickable _yesButton;
    public UILabel _title;
    public UILabel _message;
    public UILabel _yesLabel;
    public UILabel _noLabel;
    public SubscriptionPopupFlowTemplate _flowTemplate;
    private Action _noAction;
    private Action _yesAction;
    
    public override IEnumerator Init()
    {
        yield return null;
    }

    public void SetupPopup(string title, string message, Action yesAction, Action noAction)
    {
        _title.text = title;
        _message.text = message;
        _noAction = noAction;
        _yesAction = yesAction;

        // Each action is registered before Close on its button, and Close is registered even when
        // the action is null.
        if(_noAction != null)
        {
            _noButton.AddMethodToCallOnClick(_noAction);
        }

        _noButton.AddMethodToCallOnClick(Close);

        if(_yesAction != null)
        {
            _yesButton.AddMethodToCallOnClick(_yesAction);
        }

        _yesButton.AddMethodToCallOnClick(Close);

        _yesLabel.text = LocationProvider.Instance.GetString("Yes");
        _noLabel.text = LocationProvider.Instance.GetString("No");

        // Only the Orange template gets upper-case labels; other templates keep the localized
        // casing.
        if (_flowTemplate == SubscriptionPopupFlowTemplate.Orange) {
            _yesLabel.text = _yesLabel.text.ToUpper();
            _noLabel.text = _noLabel.text.ToUpper();
        }
    }

    public override IEnumerator Exit()
    {        
        // Removal mirrors SetupPopup's registration, including the null checks.
        if(_noAction != null)
        {
           _noButton.RemoveMethodToCallOnClick(_noAction);
        }

        _noButton.RemoveMethodToCallOnClick(Close);

        if(_yesAction != null)
        {
            _yesButton.RemoveMethodToCallOnClick(_yesAction);
        }

        _yesButton.RemoveMethodToCallOnClick(Close);

        yield return null;
    }
}
