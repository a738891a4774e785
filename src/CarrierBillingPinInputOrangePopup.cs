/*
 * Collects a four-digit PIN for the Orange carrier-billing flow and passes it to the caller.
 * SetupPopup must run first: it stores the DDD, the phone and three callbacks, and it localizes
 * the labels. Submit disables the submit collider and sends any PIN whose length is not four to
 * InvalidPinCode. Otherwise it hides the close button and keyboard, shows the waiting sprite and
 * invokes OnSubmit. The not-received button hands the stored DDD and phone back to the caller, and
 * OnError restores the controls after a failed submission.
 */
using System;
using System.Collections;
using UnityEngine;

public class CarrierBillingPinInputOrangePopup : CarrierBillingPinInputPopup
{
	public Clickable _closeButton;
    public Clickable _submitButton;
	public Clickable _pinCodeNotReceivedButton;
    public UILabel _freeDaysLabel;
    public UILabel _title;
    public UILabel _hint;
    public UILabel _pinCode;
    public UILabel _submitButtonLabel;
    public UILabel _pinCodeNotReceivedLabel;
    public UILabel _errorMessage;
	public UILabel _bottomText;
	public GameObject _keyboard;
	public GameObject _waitingSprite;
    /// <summary>
    /// Stored only so PinCodeNotReceived can pass them back to the caller.
    /// </summary>
    private String _ddd;
    private String _phone;
    private Action<String> OnSubmit;
    private Action<String, String> OnPinCodeNotReceived;

    public void SetupPopup(String ddd, String phone, Action<String> submitCallback, Action<String, String> pinCodeNotReceivedCallback, Action closeCallback)
    { 
        _ddd = ddd;
        _phone = phone;
        OnSubmit = submitCallback;
        OnPinCodeNotReceived = pinCodeNotReceivedCallback;
        _closeButton.AddMethodToCallOnClick(closeCallback);
        _submitButton.AddMethodToCallOnClick(Submit);
		_pinCodeNotReceivedButton.AddMethodToCallOnClick(PinCodeNotReceived);

        _freeDaysLabel.text = LocationProvider.Instance.GetString("CarrierBillingFreeDaysOrange");
        _title.text = LocationProvider.Instance.GetString("TypePinCode");
        _hint.text = LocationProvider.Instance.GetString("PinKey");
        _submitButtonLabel.text = LocationProvider.Instance.GetString("Subscribe").ToUpper();
		_pinCodeNotReceivedLabel.text = LocationProvider.Instance.GetString("DidNotReceivedPinCode");
		_bottomText.text = LocationProvider.Instance.GetString("CarrierSubscriptionFootNote");
        _errorMessage.gameObject.SetActiveRecursively(false);
		_waitingSprite.gameObject.SetActiveRecursively(false);
    }

	public override IEnumerator Init()
	{
		yield return null;
	}
	
	public override IEnumerator Exit()
	{
		yield return null;
	}
	
	protected override void Submit() 
	{
        // Disabled before the length check; InvalidPinCode and OnError are the paths that enable
        // it again.
        _submitButton.collider.enabled = false;
        
		string pinCode = _pinCode.text;
		
		// Only the length is checked here: "123" goes to InvalidPinCode and "1234" is submitted.
		if (pinCode.Length != 4) 
		{
			InvalidPinCode ();
			return;
		}
		
        _closeButton.gameObject.SetActiveRecursively(false);
        _errorMessage.gameObject.SetActiveRecursively(false);
        _keyboard.SetActiveRecursively(false);
		_waitingSprite.gameObject.SetActiveRecursively(true);
		OnSubmit.Invoke (pinCode);
	}
	
	protected override void InvalidPinCode()
    {
        _errorMessage.text = LocationProvider.Instance.GetString("PinCodeMinLength");
        _submitButton.collider.enabled = true;
        _errorMessage.gameObject.SetActiveRecursively(true);
    }
	
    private void PinCodeNotReceived()
    {
        OnPinCodeNotReceived.Invoke(_ddd, _phone);
    }

    /// <summary>
    /// This reverts Submit's visual changes and shows the message. There is no coroutine to stop,
    /// unlike in the phone popup.
    /// </summary>
    public override void OnError(String errorMessage)
    {
        _errorMessage.text = errorMessage;
        _waitingSprite.gameObject.SetActiveRecursively(false);
        _closeButton.gameObject.SetActiveRecursively(true);
		_submitButton.collider.enabled = true;
        _errorMessage.gameObject.SetActiveRecursively(true);
        _keyboard.SetActiveRecursively(true);
    }
}
