/*
 * Wraps a native Android carrier-billing plugin behind static calls for subscription by phone
 * number, PIN code, SMS and one click, plus restore, cancel, carrier lookup and number
 * verification. The static constructor gets the plugin instance only on Android, so each method
 * checks the platform, or checks that the plugin is non-null, before calling it. The calls return
 * nothing, and their results arrive later through CarrierIABManager. Submit, restore and PIN-code
 * requests store the phone fields in PlayerPrefs so that Cancel can rebuild the same phone JSON
 * later. CarrierPurchase turns a purchase dictionary decoded from JSON into typed fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Syvelix.Unity.IAB;
using Syvelix.Unity.IAB.Billing;
using MiniJSON;
using Syvelix.BravaVo;

public class CarrierIAB
{

	/// <summary>
	/// These keys must match the ones CarrierIABManager uses, because both classes read and write
	/// the same stored phone data.
	/// </summary>
	const string DDD_PLAYER_PREFS_KEY			= "carrier.ddd";
	const string PHONE_PLAYER_PREFS_KEY			= "carrier.phone";
	const string CARRIER_PLAYER_PREFS_KEY		= "carrier.id";
	/// <summary>
	/// A one-shot flag: once it is 1, VerifyMsisdnSilently does nothing.
	/// </summary>
	const string MSISDN_VERIFIED_PREFS_KEY		= "msisdn.verfied"; 
	
	
    /// <summary>
    /// Stays null outside Android, which is why every call below is guarded.
    /// </summary>
    static private AndroidJavaObject _plugin = null;
		
	static CarrierIAB()
	{				
		if( Application.platform == RuntimePlatform.Android )
		{
			using( AndroidJavaClass jc = new AndroidJavaClass( "com.syvelix.bravavo.CarrierIABPlugin" ) )
			{				
	            _plugin = jc.CallStatic<AndroidJavaObject>( "instance" );  
			}  
		}
	}
	
	static public void ResolvePendingSubscription(){
				
		if( Application.platform == RuntimePlatform.Android )
		{
			_plugin.Call( "resolvePendingSubscription" );
		}
		
	}
	
	/* 
     * subscribe: is used for launch the subscribe flow  
	 * - ddd: is ddd the phone
	 * - phone: is the phone number
	 * - carrierId: id received from getCarrierId function, optional parameter
     */
	static public void SubscribeSubmit(string ddd, string phone, string carrierId, string sku, bool tryInterceptSms)
	{        	
		if( Application.platform == RuntimePlatform.Android )
		{
			Debug.Log( "SubscribeSubmit | DDD: " + ddd + ", PHONE: " + phone + ", CARRIER_ID: " + carrierId + ", SKU: " + sku + ", TRY_INTERCEPT_SMS: " + tryInterceptSms);
				
			// Stores the phone data before the plugin call, so Cancel and later flows have it even
			// if the subscription does not complete.
			PlayerPrefs.SetString( DDD_PLAYER_PREFS_KEY, ddd );
			PlayerPrefs.SetString( PHONE_PLAYER_PREFS_KEY, phone );
			PlayerPrefs.SetString( CARRIER_PLAYER_PREFS_KEY, carrierId );
			PlayerPrefs.Save();
				
			// For ddd "11", phone "12345678" and carrier "c1", this gives
			// {"ddd":"11","number":"12345678","carrierId":"c1"}; an empty phone sends an empty
			// string instead.
			string json = getJsonFromPhoneData(ddd, phone, carrierId);
			Debug.Log("SubscribeSubmit | JSON: " + json);
			_plugin.Call( "subscribe", json, sku, tryInterceptSms );	
		}
		
	}
	
	static public void SubscribeInOneClick(string sku)
	{
		if (Application.platform != RuntimePlatform.Android) {
			Debug.Log ("Flow available only to Android devices.");
		} else {
			Debug.Log ("SUBSCRIBE IN ONE CLICK SKU: " + sku);			
			// No phone data is needed here; the plugin works from the SKU alone.
			_plugin.Call ("subscribeInOneClick", sku);
		}	
	}
	
	/*
	 * sendPincode: is used to send the pin code to carrier id 
	 * - ddd: is ddd the phone
	 * - phone: is the phone number
	 * - carrierId: id received from getCarrierId function, optional parameter
     */
	static public void SendPincode(string ddd, string phone, string carrierId, string sku)
	{       
		if( Application.platform == RuntimePlatform.Android )
		{
			Debug.Log( "SendPincode | DDD: " + ddd + ", PHONE: " + phone + ", CARRIER_ID: " + carrierId + ", SKU: " + sku);
				
			// Overwrites any phone data stored by an earlier flow.
			PlayerPrefs.SetString( DDD_PLAYER_PREFS_KEY, ddd );
			PlayerPrefs.SetString( PHONE_PLAYER_PREFS_KEY, phone );
			PlayerPrefs.SetString( CARRIER_PLAYER_PREFS_KEY, carrierId );
			PlayerPrefs.Save();
				
			string json = getJsonFromPhoneData(ddd, phone, carrierId);
			_plugin.Call( "sendPincode", json, sku );
		}
		
	}
	
	/*
	 * cancel: is used to cancel subscription 
     */
	static public void Cancel()
	{
		
		// Reads whatever the last submit or SetSubscribedJson stored. If nothing was stored,
		// GetString returns empty strings, and the plugin gets an empty JSON string.
		string ddd = PlayerPrefs.GetString( DDD_PLAYER_PREFS_KEY );
		string phone = PlayerPrefs.GetString( PHONE_PLAYER_PREFS_KEY );
		string carrierId = PlayerPrefs.GetString(CARRIER_PLAYER_PREFS_KEY);
		
		if( Application.platform == RuntimePlatform.Android )
		{
			
			string json = getJsonFromPhoneData(ddd, phone, carrierId);
			_plugin.Call("cancel", json);
		}
		
		
	}
	
	static public void RestoreSubscriptionSubmit(string ddd, string phone, string carrierId, string sku, bool tryInterceptSms)
	{
		if( Application.platform == RuntimePlatform.Android )
		{		
			Debug.Log( "RestoreSubscriptionSubmit | DDD: " + ddd + ", PHONE: " + phone + ", CARRIER_ID: " + carrierId + ", SKU: " + sku + ", TRY_INTERCEPT_SMS: " + tryInterceptSms);
				
			PlayerPrefs.SetString( DDD_PLAYER_PREFS_KEY, ddd );
			PlayerPrefs.SetString( PHONE_PLAYER_PREFS_KEY, phone );
			PlayerPrefs.SetString( CARRIER_PLAYER_PREFS_KEY, carrierId );
			PlayerPrefs.Save();
				
			string json = getJsonFromPhoneData(ddd, phone, carrierId);
			Debug.Log("RestoreSubscriptionSubmit | JSON: " + json);
			_plugin.Call( "restoreSubscription", json, sku, tryInterceptSms);	
		}
	}
	
	static public void SubscribeSubmitPinCode(string pinCode)
	{
		if ( Application.platform == RuntimePlatform.Android ) {
			
			// Sends the code the user typed for the subscribe flow; the answer comes back through
			// the manager's ValidPinCode or InvalidPinCode.
			_plugin.Call ("subscribeSubmitPinCode", pinCode );
		}
	}
	
	static public void RestoreSubmitPinCode(string pinCode)
	{
		if ( Application.platform == RuntimePlatform.Android ) {
			
			// The restore flow has its own plugin method for the PIN code, so the plugin can tell
			// the two flows apart.
			_plugin.Call ("restoreSubmitPinCode", pinCode );
		}
	}
	
	static private string getJsonFromPhoneData( string ddd, string phone, string carrierId)
	{
		// An empty phone number short-circuits, so ddd and carrierId alone never produce JSON.
		if( string.IsNullOrEmpty(phone) ) {  return string.Empty; }
		var seriaData = new Dictionary<string, object>();
		seriaData["ddd"] = ddd;
		seriaData["number"] = phone;
		seriaData["carrierId"] = carrierId;
		// MiniJSON writes the dictionary as a flat JSON object with keys ddd, number and
		// carrierId.
		string result = Json.Serialize(seriaData);
		return result;
	}	

	static public void SendSMS(string sku)
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			_plugin.Call( "sendSMS", sku );
		}
	}
	
	static public void GetCarrierId(string msisdn)
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin.Call("getAsyncCarrierId", msisdn);
        }
	}
	
	static public void SetLocationCode()
	{
		if ( _plugin != null ) {
			// Sends the location code of the content currently selected, so this should run after
			// LocationProvider has a current location.
			_plugin.Call("setLocationCode", LocationProvider.Instance.CurrentContentLocation.LocationCode);
		}
	}

    static public void presubscribeBySMS(string msisdn)
    {
        if( Application.platform == RuntimePlatform.Android )
        {
            Debug.Log("Calling presubscribeBySMS");
            // Always uses the first SKU from ScenarioManager; no SKU is passed in.
            _plugin.Call("presubscribeBySMS", msisdn, ScenarioManager.Instance.Sku1);
        }
    }
		
	static public void VerifyMsisdnSilently() {
		
		if (( Application.platform == RuntimePlatform.Android ) && 
			( PlayerPrefs.GetInt(MSISDN_VERIFIED_PREFS_KEY, 0) != 1 ))
        {
			Debug.Log("Calling verifyMsisdnSilently");
            _plugin.Call("verifyMsisdnSilently", LocationProvider.Instance.CurrentContentLocation.LocationCode);
			
			// The flag is set right after the call, whatever the result, so silent verification
			// runs at most once per install.
			PlayerPrefs.SetInt(MSISDN_VERIFIED_PREFS_KEY, 1);
			PlayerPrefs.Save ();
        }
	
	}
	
	static public void SendVerifierSms() {
		
		// Both the verifier destination and the keyword from ScenarioManager must be non-empty, or
		// no SMS is sent.
		if (( Application.platform == RuntimePlatform.Android ) 
			&& ( !String.IsNullOrEmpty(ScenarioManager.Instance.VerifierLA) )
			&& ( !String.IsNullOrEmpty(ScenarioManager.Instance.VerifierKeyword) ))
        {
			Debug.Log("Calling SendSms LA: " + ScenarioManager.Instance.VerifierLA + "; Key: " + ScenarioManager.Instance.VerifierKeyword);
            _plugin.Call("sendSms", ScenarioManager.Instance.VerifierLA, ScenarioManager.Instance.VerifierKeyword);
        }
	
	}
	
	static public void CheckBravaVoMigration()
	{
		if ( _plugin != null ) {
			// Guarded by the plugin reference rather than by platform; on other platforms the
			// plugin is null either way.
			_plugin.Call("checkBravaVoMigration", LocationProvider.Instance.CurrentContentLocation.LocationCode);
		}
	}

}

public class CarrierPurchase
{
	public enum CarrierPurchaseState
	{
		Active       = 0, 
		WaitingRenew = 1
	}
	public string activedDate { get; private set; }
	public string expirationDate { get; private set; }
	public string externalProductId { get; private set; }
	public string externalTransactionId { get; private set; }
	public string currency { get; private set; }
	public int price { get; private set; }
	public CarrierPurchaseState purchaseState { get; private set; }

    /// <summary>
    /// A missing key leaves that field at its default: null for strings, 0 for price and Active for
    /// the state.
    /// </summary>
    public CarrierPurchase(Dictionary<string, object> dict)
    {
        if (dict.ContainsKey("activedDate"))
        {
            activedDate = dict["activedDate"].ToString();
        }

        if (dict.ContainsKey("expirationDate"))
        {
            expirationDate = dict["expirationDate"].ToString();
        }

        if (dict.ContainsKey("externalProductId"))
        {
            externalProductId = dict["externalProductId"].ToString();
        }

        if (dict.ContainsKey("externalTransactionId"))
        {
            externalTransactionId = dict["externalTransactionId"].ToString();
        }

        if (dict.ContainsKey("currency"))
        {
            // Unlike the other fields, currency becomes null when the value is not a string.
            currency = dict["currency"] as string;
        }

        if (dict.ContainsKey("price"))
        {
            // Parses the text of the value, so 499 or "499" gives 499; text with a decimal point,
            // such as "4.99", throws FormatException.
            price = int.Parse(dict["price"].ToString());
        }

        if (dict.ContainsKey("subscriptionStatus"))
        {
            string purchaseStateValue = dict["subscriptionStatus"].ToString();
            // Only the exact text "ACTIVE" counts as active; any other status, including a
            // different letter case, becomes WaitingRenew.
            if (purchaseStateValue == "ACTIVE")
            {
                purchaseState = CarrierPurchaseState.Active;
            }
            else
            {
                purchaseState = CarrierPurchaseState.WaitingRenew;
            }
        }
    }
	public static List<CarrierPurchase> fromList(List<object> items)
	{
		List<CarrierPurchase> purchases = new List<CarrierPurchase>();
		
		// Each item is cast to a dictionary, so any other item type makes the loop throw
		// InvalidCastException.
		foreach (Dictionary<string, object> dict in items)
		{
			purchases.Add(new CarrierPurchase(dict));
		}
		
		return purchases;
	}

	public override string ToString()
	{
		return string.Format("<CarrierPurchase> activedDate: {0}, expirationDate: {1}, externalProductId: {2}, externalTransactionId: {3}, purchaseState: {4}, price: {5}, currency: {6}", activedDate, expirationDate, externalProductId, externalTransactionId, purchaseState, price, currency);
	}
}
