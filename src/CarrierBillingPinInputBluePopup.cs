/*
 * Collects a four-character PIN and passes it to the submit callback. It also offers buttons to go
 * back and correct the phone or to ask for a resend, and both pass the stored ddd and phone.
 * Submit checks only the length. On success it locks the input and the other buttons, shows the
 * waiting sprite, logs an analytics event and calls OnSubmit. The caller reports a failure through
 * OnError, which unlocks everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static Syvelix.BravaVo.SubscriptionAction;

public class CarrierBillingPinInputBluePopup : CarrierBillingPinInputPopup
{
	public Clickable _submitButton;
	
	public Clickable _closeButton;
	
	public Clickable _resendPinButton;
	
	public Clickable _correctPhoneButton;
			
	public UIPanel _panel;
	public UIInput _input;
	public UILabel _title;
	public UILabel _errorMessage;
	public UILabel _submitButtonLabel;
	public UILabel _resendButtonLabel;
	public UILabel _correctPhoneButtonLabel;
	public UILabel _bottomText;
	
	public GameObject _waitingSprite;
	
	private System.Action<string> OnSubmit;
	
	private System.Action<string, string> OnResendPinCode;
	
	private System.Action<string, string> OnCorrectPhone;
	
	/// <summary>
	/// Values from SetupPopup that are handed back to the correct-phone and resend callbacks.
	/// </summary>
	private string ddd;
	private string phone;
		
	public void SetupPopup(string ddd, string phone, System.Action<string> submitCallback, System.Action<string, string> correctPhoneCallback, System.Action<string, string> resendPinCodeCallback, System.Action closeCallback)
	{
		this.ddd = ddd;
		this.phone = phone;
		OnSubmit = submitCallback;
		OnCorrectPhone = correctPhoneCallback;
		OnResendPinCode = resendPinCodeCallback;

		_submitButton.AddMethodToCallOnClick(Submit);
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_correctPhoneButton.AddMethodToCallOnClick(CorrectPhone);
		_resendPinButton.AddMethodToCallOnClick(ResendPinCode);
		
		_title.text = LocationProvider.Instance.GetString("TypePinCode");
		_submitButtonLabel.text = LocationProvider.Instance.GetString("Subscribe");
		_bottomText.text = LocationProvider.Instance.GetString("DidNotReceivedPinCode");
		_correctPhoneButtonLabel.text = LocationProvider.Instance.GetString("CorrectPhoneNumber");
		_resendButtonLabel.text = LocationProvider.Instance.GetString("ResendPinCode");
		
		_errorMessage.gameObject.SetActiveRecursively(false);
		
		_closeButton.gameObject.SetActiveRecursively(true);
		_waitingSprite.gameObject.SetActiveRecursively(false);
	}
	
	public override System.Collections.IEnumerator Init () 
	{
		yield return null;
	}	
	
	public override System.Collections.IEnumerator Exit () 
	{
		yield return null;
	}
	
	protected override void Submit()
	{
		// Disabled before the check; InvalidPinCode enables it again.
		_submitButton.collider.enabled = false;
		
		string pinCode = _input.text;
		Debug.Log("pinCode length: "+pinCode.Length);
		// Only the length is tested, so any four characters pass; an empty input has length 0 and
		// is rejected.
		if (pinCode.Length != 4)
		{
			InvalidPinCode();
		}
		else
		{			
			// The other buttons are locked so no resend or phone correction can start while the
			// PIN is being checked.
			_input.enabled = false;
			_correctPhoneButton.collider.enabled = false;
			_resendPinButton.collider.enabled = false;
			
			_errorMessage.gameObject.SetActiveRecursively(false);
			
			_closeButton.gameObject.SetActiveRecursively(false);
			_waitingSprite.gameObject.SetActiveRecursively(true);

            AnalyticsManager.Instance.LogEvent("CF2_PIN_CHECK_AUTH_MANUAL_PIN_ENTERED", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO); // log
			
			OnSubmit(pinCode);
		}
	}
	
	protected override void InvalidPinCode()
	{

        _errorMessage.text = LocationProvider.Instance.GetString("PinCodeMinLength");

		_submitButton.collider.enabled = true;
		
		_errorMessage.gameObject.SetActiveRecursively(true);
	}
	
	private void CorrectPhone()
	{
		// For "EC" this changes the stored phone field itself before passing it on.
		validadteCountry();
		OnCorrectPhone(ddd, phone);
	}
	
	private void ResendPinCode()
	{
		validadteCountry();
		OnResendPinCode(ddd, phone);
	}
	
	/// <summary>
	/// Unlike the invalid-PIN path, this restores every button and the close button, and hides the
	/// waiting sprite.
	/// </summary>
	public override void OnError(string errorMessage)
	{
		_input.enabled = true;
		_submitButton.collider.enabled = true;
		_correctPhoneButton.collider.enabled = true;
		_resendPinButton.collider.enabled = true;
		
		_errorMessage.text = errorMessage;
		
		_errorMessage.gameObject.SetActiveRecursively(true);
		
		_closeButton.gameObject.SetActiveRecursively(true);
		_waitingSprite.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Prepends "0" to the stored phone when the location code is "EC"; other locations leave it
	/// unchanged.
	/// </summary>
	public void validadteCountry(){
		if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("EC")){
			phone = "0"+phone;
		}
	}
}
