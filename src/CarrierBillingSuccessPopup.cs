/*
 * Shows the carrier-billing success message. It picks the Orange or the default texts according to
 * _flowTemplate. Both buttons run the optional close callback and then close the popup.
 */
using UnityEngine;
using static Syvelix.BravaVo.SubscriptionAction;
public class CarrierBillingSuccessPopup : AbstractPopup 
{
	private System.Action _closeCallback;
	public Clickable _submitButton;
	public Clickable _closeButton;
    public SubscriptionPopupFlowTemplate  _flowTemplate;
	
	public UIPanel _panel;
	public UILabel _title;
	public UILabel _message;
	public UILabel _submitButtonLabel;
	
	public void SetupPopup(System.Action closeCallback = null)
	{
        // _flowTemplate is a public field, so it must be set before SetupPopup for the right texts
        // to show.
        if (_flowTemplate == SubscriptionPopupFlowTemplate.Orange) {
            _title.text = LocationProvider.Instance.GetString("CarrierSubscriptionSuccessTitleOrange");
            _message.text = LocationProvider.Instance.GetString("CarrierSubscriptionSuccessBodyMidaLiaOrange");
            _submitButtonLabel.text = LocationProvider.Instance.GetString("CarrierSubscriptionSuccessButtonOrange");
        } else {
            _title.text = LocationProvider.Instance.GetString("CarrierSubscriptionSuccessTitle");
            _message.text = LocationProvider.Instance.GetString("CarrierSubscriptionSuccessBodyMidaLia");
            _submitButtonLabel.text = LocationProvider.Instance.GetString("CarrierSubscriptionSuccessButton");
		}
		_closeCallback = closeCallback;
		
		_submitButton.AddMethodToCallOnClick(CloseSuccessPopup);
		_closeButton.AddMethodToCallOnClick(CloseSuccessPopup);
		
	}
	
	public override System.Collections.IEnumerator Init () 
	{
		yield return null;
	}	
	
	public override System.Collections.IEnumerator Exit () 
	{
		yield return null;
	}
	
	private void CloseSuccessPopup()
	{
		// The callback is optional (null by default) and runs before Close.
		if(_closeCallback!=null){
			_closeCallback();
		}
		
		Close();
	}
}
