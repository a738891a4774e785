/*
 * Abstract base for the phone-entry popups of the carrier-billing flow. Subclasses supply
 * submission, countdown, invalid-phone and error handling, and the accessors. All of them share
 * the length check in IsValidMsisdn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class CarrierBillingPhoneInputPopup : AbstractPopup 
{	
	protected abstract void Submit ();
	
	public abstract void StartCountdown ();
	
	public abstract string GetDDD ();
	
	public abstract string GetPhone ();
	
	protected abstract void OnInvalidPhone ();
	
	public abstract void OnError (string errorMessage);
	
	/// <summary>
	/// A number is valid only when it is non-empty and exactly ScenarioManager.Instance.PhoneDigits
	/// characters long. ddd, dddNineDigits and phoneInput are not used, and the characters are not
	/// checked to be digits. A failed check logs an analytics event.
	/// </summary>
	protected bool IsValidMsisdn (string ddd, string phone, List<string> dddNineDigits, MonoBehaviour phoneInput)
	{
		bool isValidMsisdn = false;
		Debug.Log("phone_digits: "+ScenarioManager.Instance.PhoneDigits+", phone: "+phone+", length: " +phone.Length);
        Debug.Log("MIDALIA_MX or MIDALIA_CO: ");
        Debug.Log("ScenarioManager.Instance.PhoneDigits o: " + ScenarioManager.Instance.PhoneDigits);

        if (!String.IsNullOrEmpty(phone) && phone.Length == ScenarioManager.Instance.PhoneDigits)
        {
            isValidMsisdn = true;
        }
        
		Debug.Log("phone_digits: "+isValidMsisdn);
		
        if (!isValidMsisdn)
        {
            AnalyticsManager.Instance.LogEvent("CF2_PHONE_INVALID_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
        }
        Debug.Log("isValidMsisdn: " + isValidMsisdn);
        return isValidMsisdn;
	}
}
