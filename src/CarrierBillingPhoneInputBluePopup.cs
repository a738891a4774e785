/*
 * Collects a phone number for a carrier-billing subscription and passes it to the caller.
 * SetupPopup fills localised texts chosen by the current location code, wires the buttons,
 * pre-fills the inputs and can submit at once. Submit locks the form and checks the length with
 * the base IsValidMsisdn. For location "EC" it drops a leading zero. It then either calls OnSubmit
 * and shows a waiting sprite, or reopens the form through OnInvalidPhone. While waiting, the
 * caller drives StartCountdown; OnError restores the form and shows the given text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static Syvelix.BravaVo.SubscriptionAction;

public class CarrierBillingPhoneInputBluePopup : CarrierBillingPhoneInputPopup 
{
	public Clickable _submitButton;
	
	public Clickable _closeButton;
	
	public UIPanel _panel;
	public UIInput _dddInput;
	public UIInput _phoneInput;
	public UILabel _title;
	public UILabel _message;
	public UILabel _errorMessage;
	public UILabel _submitButtonLabel;
	public UILabel _bottomText;
	public UILabel _phone;
	
	public GameObject _waitingSprite;
	public UILabel _countdown;
	
	public Clickable _clickHereButton;
	
	/// <summary>
	/// Receives (ddd, phone) once a number passes validation; SetupPopup must set it before Submit
	/// can run.
	/// </summary>
	private System.Action<string, string> OnSubmit;
	
	private List<string> _dddNineDigits;

    /// <summary>
    /// Number as last submitted, after any "EC" zero removal; GetPhone returns it and it is null
    /// until the first successful submit.
    /// </summary>
    private string _phoneUser;
	
	public void SetupPopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately, System.Action<string, string> submitCallback, System.Action closeCallback, string sku)
	{
		
		OnSubmit = submitCallback;
		Debug.Log("sku setup "+sku);
		
		_dddNineDigits = dddNineDigits;
		
		_submitButton.AddMethodToCallOnClick(Submit);
		_closeButton.AddMethodToCallOnClick(closeCallback);
		
		_phone.text = LocationProvider.Instance.GetString("Phone");
		_title.text = LocationProvider.Instance.GetString("TypePhoneNumber");
		if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("CO")){
			_message.text = LocationProvider.Instance.GetString("CarrierSubscriptionBodyNoteCO");
			_clickHereButton.AddMethodToCallOnClick(ClickHere);
		}else{
			_message.text = LocationProvider.Instance.GetString("CarrierSubscriptionBodyNote");
		}

        // The footnote key is the prefix plus the location code, with "Diaria" added when sku
        // contains "daily"; sku must therefore be non-null.
        string footnoteKey = "CarrierSubscriptionFootNoteMidaLia" + LocationProvider.Instance.CurrentContentLocation.LocationCode;
		if(sku.Contains("daily")){
			Debug.Log("Diaria "+sku.Contains("daily"));
            footnoteKey += "Diaria";
		}
		_bottomText.text = LocationProvider.Instance.GetString(footnoteKey, "BravaVoCarrierSubscriptionFootNote");
		
		if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("PE")){
			_submitButtonLabel.text = LocationProvider.Instance.GetString("SubmitPE");
		}else{
			_submitButtonLabel.text = LocationProvider.Instance.GetString("Submit");
		}
		
		// Starts in the idle layout: message and close shown, error, waiting sprite and countdown
		// hidden.
		_message.gameObject.SetActiveRecursively(true);
		_errorMessage.gameObject.SetActiveRecursively(false);
		
		_closeButton.gameObject.SetActiveRecursively(true);
		_waitingSprite.gameObject.SetActiveRecursively(false);
		_countdown.gameObject.SetActiveRecursively(false);
		
		// The area-code field is optional and is only filled when both the value and the field
		// exist.
		if (!string.IsNullOrEmpty(ddd) && _dddInput != null)
		{
			_dddInput.text = ddd;
		}
		
		_phoneInput.text = phone;
		
		// With submitImmediately, the pre-filled values go through the same validation at once.
		if (submitImmediately)
		{
			Submit();
		}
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
		string ddd = string.Empty;
		string phone = _phoneInput.text;
		
		if (_dddInput != null)
		{
			ddd = _dddInput.text;
			// Inputs and the submit collider are disabled before validation; OnInvalidPhone and
			// OnError turn them back on.
			_dddInput.enabled = false;
		}
		_phoneInput.enabled = false;
		_submitButton.collider.enabled = false;
				
		Debug.Log("msisdn: "+phone);
		bool isValidMsisdn = IsValidMsisdn(ddd, phone, _dddNineDigits, _phoneInput);
		
		if (isValidMsisdn)
		{
			phone = _phoneInput.text;
			
			Debug.Log("phone: "+phone);
			
			if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("EC")){
				// For "EC", a number of exactly PhoneDigits characters that starts with "0" keeps
				// the 9 characters after the zero; for example, with PhoneDigits 10, "0991234567"
				// becomes "991234567". Any other first character is rejected.
				if(!string.IsNullOrEmpty(phone) && phone.Length == ScenarioManager.Instance.PhoneDigits){
					if(phone.Substring(0,1).Equals("0")){
						phone = phone.Substring(1, 9);
					}else{
						//Invalid_phone
						OnInvalidPhone();
						return;
					}
				}
			}
			
			Debug.Log("phone: "+phone);
			
            _phoneUser = phone;
			
			_message.gameObject.SetActiveRecursively(false);
			_errorMessage.gameObject.SetActiveRecursively(false);
			
			_closeButton.gameObject.SetActiveRecursively(false);
			_waitingSprite.gameObject.SetActiveRecursively(true);
			
			Debug.Log("phone_digits: "+ddd+", "+phone);
			// The submit button stays disabled and close stays hidden; the caller must follow with
			// StartCountdown or OnError.
			OnSubmit(ddd, phone);
		}
		else
		{
			OnInvalidPhone();
		}
	}
	
	public override void StartCountdown()
	{
		_waitingSprite.gameObject.SetActiveRecursively(false);
		_countdown.gameObject.SetActiveRecursively(true);
		// 59 is shown right away; the coroutine then rewrites the label.
		_countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), "59");
		
		StartCoroutine(Countdown(59));
	}
	
	/// <summary>
	/// About once per elapsed second it shows the current count and lowers it by one. It stops
	/// after showing 0, which makes maxSeconds+1 passes.
	/// </summary>
	private IEnumerator Countdown(int maxSeconds)
	{
		int seconds = maxSeconds;
		
		while (seconds >= 0)
		{
			float currentTime = 0f;
			
			// Time is summed from zero on each pass, so the overshoot of one second is not carried
			// into the next.
			while (currentTime < 1f)
			{
				currentTime += Time.deltaTime;
				yield return null;
			}
			
			_countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), seconds.ToString());
				
			seconds -= 1;
		}
	}
	
	public override string GetDDD()
	{
		// Always empty; only the phone is reported back.
		return string.Empty;
	}
	
	public override string GetPhone()
	{
		return _phoneUser;
	}
	
	protected override void OnInvalidPhone()
	{
		if (_dddInput != null)
		{
			_dddInput.enabled = true;
		}
		_phoneInput.enabled = true;
		_submitButton.collider.enabled = true;

		// One message covers every invalid case, including an "EC" number without a leading zero.
		_errorMessage.text = LocationProvider.Instance.GetString("TelephoneMinLength");

		
		_message.gameObject.SetActiveRecursively(false);
		_errorMessage.gameObject.SetActiveRecursively(true);
	}
	
	public override void OnError(string errorMessage)
	{
		// Stops the countdown and any other coroutine this component started.
		StopAllCoroutines();
		
		if (_dddInput != null)
		{
			_dddInput.enabled = true;
		}
		_phoneInput.enabled = true;
		_submitButton.collider.enabled = true;
		
		_errorMessage.text = errorMessage;
		
		_message.gameObject.SetActiveRecursively(false);
		_errorMessage.gameObject.SetActiveRecursively(true);
		
		// The close button comes back, and both the waiting sprite and the countdown are hidden.
		_closeButton.gameObject.SetActiveRecursively(true);
		_waitingSprite.gameObject.SetActiveRecursively(false);
		_countdown.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Opens an external page whose address ends with the lower-cased location code; it is only
	/// wired up for "CO".
	/// </summary>
	public void ClickHere() {
		Application.OpenURL("http://m.terms.example/terms_kids_"+LocationProvider.Instance.CurrentContentLocation.LocationCode.ToLower());
	}
}
