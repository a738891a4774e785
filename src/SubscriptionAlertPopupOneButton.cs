/*
 * One-button popup about a pending carrier billing subscription. SetupPopup registers Close on
 * both the close and OK buttons and fills the texts from localization keys chosen by the flow
 * template. The Orange template sets only the message and button label, leaving the title as it
 * was; any other template also sets the title. LocationProvider.Instance is used without a null
 * check, so SetupPopup must run after the provider exists.
 */
using UnityEngine;
using System.Collections;
using static Syvelix.BravaVo.SubscriptionAction;

public class SubscriptionAlertPopupOneButton : AbstractPopup
{
    public Clickable _closeButton;
    
    public Clickable _okButton;
    
    public SubscriptionPopupFlowTemplate _flowTemplate;
    public UILabel _title;
    public UILabel _message;
    public UILabel _okButtonLabel;
    
    public void SetupPopup()
    {
        _closeButton.AddMethodToCallOnClick(Close);
        _okButton.AddMethodToCallOnClick(Close);
        
        if(_flowTemplate == SubscriptionPopupFlowTemplate.Orange)
        {
            _message.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionMessageOrange");
            _okButtonLabel.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionButtonLabelOrange");
        }
        else
        {
            _title.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionTitle");
            _message.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionMessage");
            _okButtonLabel.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionButtonLabel");
        }
    }
    
    #region implemented abstract members of AbstractPopup
    
    public override IEnumerator Init ()
    {
        yield return null;
    }
    
    public override IEnumerator Exit ()
    {
        yield return null;
    }
    
    #endregion
}
