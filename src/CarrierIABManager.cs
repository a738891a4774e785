/*
 * Receives the carrier plugin's results as public methods that each take one string, and turns
 * them into static Action events that UI code subscribes to. It survives scene loads so that
 * results arriving after a scene change still reach a listener. Some callbacks also update
 * subscription state directly through SubscriptionManager and KiwiManager before they notify, or
 * store the phone data that CarrierIAB later reads for Cancel. Most handlers do nothing when their
 * event has no subscriber.
 */
using System;
using System.Threading;
using UnityEngine;
using Prime31;
using Syvelix.BravaVo;

public class CarrierIABManager : MonoBehaviour
{
	/// <summary>
	/// Must stay equal to CarrierIAB's keys, because SetSubscribedJson writes the phone data that
	/// CarrierIAB.Cancel reads.
	/// </summary>
	const string DDD_PLAYER_PREFS_KEY = "carrier.ddd";
	const string PHONE_PLAYER_PREFS_KEY = "carrier.phone";
	const string CARRIER_PLAYER_PREFS_KEY = "carrier.id";
	
	public static Action purchaseSucceededEvent;
	public static Action<string,string> subscribePinCodeCaptureTimedOutEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action restoreSucceededEvent;
	public static Action<string,string> restorePinCodeCaptureTimedOutEvent;
	public static Action<string> restoreFailedEvent;
	public static Action cancelSucceededEvent;
	public static Action<string> cancelFailedEvent;
	public static Action smsSucceededEvent;
	public static Action smsFailedEvent;
	public static Action<string> getCarrierSuccess;
	public static Action<string> getCarrierFailed;
	public static Action sendPincodeSucceessEvent;
	public static Action sendPincodeErrorEvent;
	public static Action validPinCodeEvent;
	public static Action invalidPinCodeEvent;
	public static Action subscribeInOneClickSuccessEvent;
	public static Action subscribeInOneClickPendingEvent;
	public static Action subscribeInOneClickFailEvent;

	void Awake()
	{
		// Keeps this object alive across scene loads, so results that arrive later still have a
		// receiver.
		DontDestroyOnLoad(this);
	}

	public void CancelSucceeded( string empty )
	{
		// The sync and the switch to unsubscribed happen only when someone listens to
		// cancelSucceededEvent.
		if ( cancelSucceededEvent != null ) {
			KiwiManager.Instance.SyncSubscriptions ();
			SubscriptionManager.Instance.SetUnsubscribed();
			
			cancelSucceededEvent.fire();
		}
	}

	public void CancelFailed( string error )
	{
		if( cancelFailedEvent != null )
			cancelFailedEvent.fire( error );
	}
	public void GetCarrierSuccess(string carrierId)
	{
		if (getCarrierSuccess != null) {
			
			getCarrierSuccess.fire(carrierId);
		}
	}
	public void GetCarrierFailed(string error)
	{
		if (getCarrierFailed != null) {
			getCarrierFailed.fire(error);
		}
	}
	
	public void SendPincodeSuccess(string empty)
	{
		if (sendPincodeSucceessEvent != null) {
			sendPincodeSucceessEvent();
		}
	}

	public void SendPincodeError(string empty)
	{
		if (sendPincodeErrorEvent != null) {
			sendPincodeErrorEvent();
		}
	}

	public void SetSubscribed( string subscribed )
	{
		// Convert.ToBoolean accepts "true" or "false" in any letter case; other text throws
		// FormatException.
		SubscriptionManager.Instance.SetSubscribed(Convert.ToBoolean(subscribed));
	}

	public void SetSubscribedJson( string json ) {
		Debug.Log("SetSubscribedJson json: " + json);
		// Marks the user as subscribed before parsing, so unreadable JSON still leaves the user
		// subscribed but stores no phone data.
		SubscriptionManager.Instance.SetSubscribed(true);
		
		Syvelix.BravaVo.PhoneData phoneData = Syvelix.BravaVo.PhoneData.FromJson(json);
		if( phoneData != null )
		{
			PlayerPrefs.SetString( DDD_PLAYER_PREFS_KEY, phoneData.ddd );
			PlayerPrefs.SetString( PHONE_PLAYER_PREFS_KEY, phoneData.number );
			PlayerPrefs.SetString( CARRIER_PLAYER_PREFS_KEY, phoneData.carrierId );
			PlayerPrefs.Save();
		}
	}
	
	public void SubscribeSucceeded(string empty)
	{
		// Unlike the cancel handler, this sync runs even when no listener is attached.
		KiwiManager.Instance.SyncSubscriptions ();
		
		if (purchaseSucceededEvent != null) {
			purchaseSucceededEvent.fire();
		}
	}

	public void SubscribePinCodeCaptureTimedOut( string json ) {
		
		if( subscribePinCodeCaptureTimedOutEvent != null )
		{
			string ddd = string.Empty;
			string phone = string.Empty;
			Debug.Log("SubscribePinCodeCaptureTimedOut json: " + json);
			
			// When the JSON cannot be parsed, listeners get empty strings for ddd and phone rather
			// than null.
			Syvelix.BravaVo.PhoneData phoneData = Syvelix.BravaVo.PhoneData.FromJson(json);
			if( phoneData != null )
			{
				ddd = phoneData.ddd;
				phone = phoneData.number;
			}
			subscribePinCodeCaptureTimedOutEvent( ddd, phone );
		}
	}
	
	public void SubscribeFailed(string error)
	{
		if (purchaseFailedEvent != null) {
			Debug.Log("SubscribeFailed Error: " + error);
			purchaseFailedEvent.fire( error );
		}
	}

	public void RestoreSucceeded(string empty)
	{
		if (restoreSucceededEvent != null) {
			restoreSucceededEvent.fire();
		}
	}
    public void RestorePinCodeCaptureTimedOut(string json)
    {
        if (restorePinCodeCaptureTimedOutEvent != null)
        {
            string ddd = string.Empty;
            string phone = string.Empty;

            Syvelix.BravaVo.PhoneData phoneData = Syvelix.BravaVo.PhoneData.FromJson(json);
            if (phoneData != null)
            {
                ddd = phoneData.ddd;
                phone = phoneData.number;
            }
            // Works like the subscribe timeout: empty strings when the JSON gives no phone data.
            restorePinCodeCaptureTimedOutEvent(ddd, phone);
        }
    }
	public void RestoreFailed(string error)
	{
		if (restoreFailedEvent != null) {
			restoreFailedEvent.fire (error);
		}
	}
	
	public void SubscribeInOneClickSuccess(string empty)
	{
		KiwiManager.Instance.SyncSubscriptions();
		// Blocks the thread that runs this handler for two seconds after starting the sync and
		// before listeners hear of the success.
		Thread.Sleep(2000);
		
		if ( subscribeInOneClickSuccessEvent != null ) {
			subscribeInOneClickSuccessEvent();
		}
	}

	public void SubscribeInOneClickPending(string empty)
	{
		if (subscribeInOneClickPendingEvent != null) {
			subscribeInOneClickPendingEvent();
		}
	}
	
	public void SubscribeInOneClickFail(string empty) {
		if (subscribeInOneClickFailEvent != null) {
			subscribeInOneClickFailEvent();
		}
	}

	public void SmsSucceededEvent(string empty)
	{
		if (smsSucceededEvent != null) {
			smsSucceededEvent();
		}
	}
	public void SmsFailedEvent(string empty)
	{
		if (smsFailedEvent != null) {
			smsFailedEvent();
		}
	}
	
	public void SyncCancelSucceeded( string empty )
	{		
		// A cancel reported by sync leaves the subscription in place while the user is still
		// within the free days.
		if( !SubscriptionManager.IsWithinFreeDays() )
		{							
			SubscriptionManager.Instance.SetUnsubscribed();			
		}
	}
	
	/// <summary>
	/// The argument is not used; only the event matters.
	/// </summary>
	public void ValidPinCode( string error )
	{
		if ( validPinCodeEvent != null ) {
			validPinCodeEvent();
		}
	}
	
	public void InvalidPinCode( string error )
	{
		if ( invalidPinCodeEvent != null ) {
			invalidPinCodeEvent();
		}
	}
	
	public void VerifyMsisdnSilentlyFailed() {
		
		// Offers the verifier SMS through a timed popup, with the alert text from ScenarioManager
		// and SendVerifierSms as the action.
		WindowsManager.Instance.ShowInformationTimerPopup( ScenarioManager.Instance.VerifierAlertMsg, 10, SendVerifierSms );
	}
	
	public void SendVerifierSms() {
		// Sends only when ScenarioManager has both a verifier destination and a keyword.
		CarrierIAB.SendVerifierSms();
	}
	
	public void ShowBravaVoCoPopup( string termsMessage ) {
		
		// Shows the terms text passed in by the plugin without changing it.
		WindowsManager.Instance.ShowBravaVoCoPopup( termsMessage, 10 );
	}
}
