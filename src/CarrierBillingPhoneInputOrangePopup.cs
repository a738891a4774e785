/*
 * Collects a DDD and phone number for an Orange carrier-billing flow, checks them with the
 * inherited IsValidMsisdn and passes them to the caller's submit callback. SetupPopup must run
 * first: it wires the buttons, stores the callback and the nine-digit DDD list, and fills the
 * labels. Submit disables the submit button's collider, then either shows the waiting sprite and
 * calls OnSubmit, or re-enables the button through OnInvalidPhone. After a submission the caller
 * can start the countdown with StartCountdown, and OnError stops it and restores the close button,
 * keyboard and submit button.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

public class CarrierBillingPhoneInputOrangePopup : CarrierBillingPhoneInputPopup
{
	public Clickable _closeButton;
    public UILabel _freeDaysLabel;
	public UILabel _title;
    public UILabel _hint;
	public UILabel _ddd;
    public UILabel _phone;
    public UILabel _submitButtonLabel;
	public Clickable _submitButton;
    public UILabel _errorMessage;
	public UILabel _bottomText;
	public GameObject _keyboard;
	public GameObject _waitingSprite;
	public UILabel _countdown;
	private Action<string, string> OnSubmit;
	/// <summary>
	/// Stored by SetupPopup and passed to IsValidMsisdn on each submit.
	/// </summary>
	private List<string> _dddNineDigits;

	public void SetupPopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately, Action<string, string> submitCallback, Action closeCallback)
	{
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_submitButton.AddMethodToCallOnClick(Submit);

		OnSubmit = submitCallback;
		_dddNineDigits = dddNineDigits;

		_freeDaysLabel.text = LocationProvider.Instance.GetString("CarrierBillingFreeDaysOrange");
		_title.text = LocationProvider.Instance.GetString("TypePhoneNumber");
		_hint.text = LocationProvider.Instance.GetString("Phone").ToUpper();
		_submitButtonLabel.text = LocationProvider.Instance.GetString("Submit").ToUpper();
		_bottomText.text = LocationProvider.Instance.GetString("CarrierSubscriptionFootNote");
		_errorMessage.gameObject.SetActiveRecursively(false);
		_waitingSprite.gameObject.SetActiveRecursively(false);
		_countdown.gameObject.SetActiveRecursively(false);

        // The hint is hidden as soon as either prefilled value is non-empty; it stays visible only
        // when both are empty.
        if (!String.IsNullOrEmpty(ddd) || !String.IsNullOrEmpty(phone)) {
            _hint.gameObject.SetActiveRecursively(false);
        }

		_ddd.text = ddd;
		_phone.text = phone;

		// With submitImmediately, a prefilled number goes through the normal validation path, so
		// an invalid one shows the error instead of being sent.
		if(submitImmediately)
		{
			Submit();
		}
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
		string ddd = _ddd.text;
		string phone = _phone.text;

		// The collider is turned off first so a second tap cannot submit again. The invalid path
		// turns it back on, and after a valid submit only OnError does.
		_submitButton.collider.enabled = false;

		bool isValidNumber = IsValidMsisdn(ddd, phone, _dddNineDigits, _phone);

		if (isValidNumber) 
		{
			// The phone is read again because the label itself was passed to IsValidMsisdn, so
			// whatever the label holds after the check is what gets submitted.
			phone = _phone.text;
			_errorMessage.gameObject.SetActiveRecursively(false);
			_closeButton.gameObject.SetActiveRecursively(false);
			_keyboard.SetActiveRecursively(false);
			_waitingSprite.gameObject.SetActiveRecursively(true);
			OnSubmit.Invoke(ddd, phone);
		} 
		else 
		{
			OnInvalidPhone ();
		}		
	}

	public override void StartCountdown()
	{		
		_waitingSprite.gameObject.SetActiveRecursively(false);
		_countdown.gameObject.SetActiveRecursively(true);
		// The label shows 59 at once, and the coroutine then rewrites it once per elapsed second.
		_countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), "59");

		StartCoroutine(Countdown(59));		
	}

	private IEnumerator Countdown(int maxSeconds)
	{
		// Trace with maxSeconds 59: after about one second the text shows 59, after two seconds
		// 58, and after about sixty seconds 0. Seconds then becomes -1 and the loop ends, leaving
		// the label at 0.
		int seconds = maxSeconds;

		while(seconds >= 0)
		{
			float currentTime = 0;

			// Frame deltas are added up until at least one second has passed, so each step follows
			// elapsed time rather than a fixed number of frames.
			while(currentTime < 1)
			{
				currentTime += Time.deltaTime;

				yield return null;
			}

			_countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), seconds.ToString());

			seconds--;
		}
	}

	public override string GetDDD()
	{
		return _ddd.text;
	}

	public override string GetPhone()
	{
		return _phone.text;
	}

	protected override void OnInvalidPhone()
	{
        _submitButton.collider.enabled = true;
		_errorMessage.text = LocationProvider.Instance.GetString("TelephoneMinLength");
        _errorMessage.gameObject.SetActiveRecursively(true);
    }

	public override void OnError(string errorMessage)
	{
		// The countdown coroutine is stopped before its label is hidden, so a pending tick cannot
		// rewrite the text.
		StopAllCoroutines();
		
		_submitButton.collider.enabled = true;
		_errorMessage.text = errorMessage;
		_waitingSprite.gameObject.SetActiveRecursively(false);
		_countdown.gameObject.SetActiveRecursively(false);
		_errorMessage.gameObject.SetActiveRecursively(true);
        _closeButton.gameObject.SetActiveRecursively(true);
        _keyboard.SetActiveRecursively(true);
	}
}
