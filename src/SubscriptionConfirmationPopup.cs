/*
 * Confirmation popup for subscribing. SetupPopup sets the given title and message and wires Close
 * on the quit button. On the confirm button it registers the caller's action, if not null, before
 * Close, and labels it from the "Subscribe" key, upper-cased for the Orange template. Exit removes
 * exactly the handlers SetupPopup added, using the stored confirm action, so the stored reference
 * must not change between setup and exit.
 */
using UnityEngine;
using System.Collections;
using static Syvelix.BravaVo.SubscriptionAction;

public class SubscriptionConfirmationPopup : AbstractPopup
{
    public Clickable _quitButton;

    public Clickable _confirmButton;
    
    public UILabel _title;   
    public UILabel _message;
    public UILabel _confirmButtonLabel;

    public SubscriptionPopupFlowTemplate _flowTemplate;
    
    private System.Action _quitAction;
    private System.Action _confirmAction;
    
    public override IEnumerator Init()
    {
        yield return null;
    }
    
    public void SetupPopup(string title, string message, System.Action confirmAction)
    {
        _title.text = title;
        _message.text = message;
        _confirmAction = confirmAction;

        _quitButton.AddMethodToCallOnClick(Close);

        if (_confirmAction != null)
        {
            _confirmButton.AddMethodToCallOnClick(_confirmAction);
        }
        _confirmButtonLabel.text = LocationProvider.Instance.GetString("Subscribe");

        if(_flowTemplate == SubscriptionPopupFlowTemplate.Orange)
        {
            // ToUpper follows the current culture's casing rules.
            _confirmButtonLabel.text = _confirmButtonLabel.text.ToUpper();
        }

        _confirmButton.AddMethodToCallOnClick(Close);
    }

    public override IEnumerator Exit()
    {
        // Removal mirrors SetupPopup, so a popup reused after Exit needs SetupPopup again before
        // its buttons do anything.
        _quitButton.RemoveMethodToCallOnClick(Close);
        if (_confirmAction != null)
        {
            _confirmButton.RemoveMethodToCallOnClick(_confirmAction);
        }
        _confirmButton.RemoveMethodToCallOnClick(Close);

        yield return null;
    }
}
