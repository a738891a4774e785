/*
 * Bridges the app to a native Android subscription plugin. Awake fetches the plugin singleton, and
 * the public methods forward register, restore, check, sync, notification and country requests to
 * it; each one does nothing off Android, where _plugin is never set. Start waits for
 * LocationProvider to resolve the content location before the first subscription check. The
 * string-argument handlers clear two PlayerPrefs pending flags, update SubscriptionManager, show
 * WindowsManager popups or raise events. Country results go out through OnGetCountrySuccessEvent
 * and OnGetCountryErrorEvent, which LocationProvider assigns.
 */
using System.Text;
using System.Collections.Generic;


using UnityEngine;

using Syvelix.Commons.Unity.API;

public class KiwiManager : MonoBehaviour
{
	#region Constants
		
	private const string KiwiRestoreInvalidTitleKey = "KiwiRestoreInvalidTitle";
	private const string KiwiRestoreInvalidMessageKey = "KiwiRestoreInvalidMessage";

	public const string KiwiSubscriptionFailedTitleKey = "KiwiSubscriptionFailedTitle";
	public const string KiwiSubscriptionFailedMessageKey = "KiwiSubscriptionFailedMessage";

	#endregion
	
	#region Variables

	/// <summary>
	/// Set only on Android in Awake and null elsewhere, which is why every method that touches it
	/// returns early off Android.
	/// </summary>
	private AndroidJavaObject _plugin;

	public System.Action SubscriptionInvalid;
	
	/// <summary>
	/// Set when a check finds no subscription while the pending-subscription flag was 1; nothing in
	/// this class clears it again.
	/// </summary>
	private bool 		_pendingInvalidSubscritionMessage = false;
	#endregion
	
	#region Initializers
	
	private static KiwiManager _instance = null;
	
	public bool PendingInvalidSubscriptionmessage { get { return _pendingInvalidSubscritionMessage; } }
	
	public static KiwiManager Instance
	{
		get
		{
			if( _instance == null )
			{
				// Fallback for callers that run before this object's Awake has assigned _instance.
				_instance = (KiwiManager) FindObjectOfType( typeof( KiwiManager ) );
				if( _instance == null )
					Debug.LogWarning( "KiwiManager: Something is realy wrong here!" );
			}
			return _instance;
		}
	}
	
	private void Awake( )
	{
		// Keeps this object and its plugin reference alive across scene loads.
		DontDestroyOnLoad( this );
		
		_instance = this;
		
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		AndroidJavaClass pluginClass	= new AndroidJavaClass( "com.syvelix.bravavo.KiwiPlugin" );
		_plugin 						= pluginClass.CallStatic<AndroidJavaObject>( "instance" );

		// Only the Java class handle is released; the plugin instance obtained from it stays in
		// _plugin.
		pluginClass.Dispose();
	}
	
	#endregion
	
	#region Commom Methods
	
	private void Start( )
	{
		StartCoroutine( WaitAndCheckSubscription( ) );
	}
	
	System.Collections.IEnumerator WaitAndCheckSubscription()
	{
		Debug.Log("[KiwiManager] enter1");
		// Polls once per frame. The flag is set only on the success or stored-code paths of
		// LocationProvider.ResolveContentLocation, so after a country lookup error no check starts
		// from here.
		while( LocationProvider.Instance.ContentLocationResolved == false )
			yield return null;
		
		Debug.Log("[KiwiManager] go sync");
		Debug.Log("[KiwiManager] SyncSubscription");
		Debug.Log("[KiwiManager] CheckSubscription");
		CheckSubscriptions( );
	}

	public System.Collections.IEnumerator LateRegisterTest( )
	{
		yield return new WaitForSeconds( 3 );
	}

	public void RegisterSubscription( string sku )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		_plugin.Call( "registerSubscription", sku );
	}

	public void RestoreSubscription( string sku )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		_plugin.Call( "restoreSubscription", sku );
	}

	public void AllowNotification( int state )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		_plugin.Call( "allowNotification", state );
	}

	public string GetGoogleAccountEmail( )
	{
		if( Application.platform != RuntimePlatform.Android )
			return string.Empty;

		return _plugin.Call<string>( "getGoogleAccountEmail" );
	}

	public void CheckSubscriptions( )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		// The sync request always goes to the plugin before the check request, so every check also
		// triggers a sync.
		SyncSubscriptions( );

		_plugin.Call( "checkSubscriptions" );
	}

	public void SyncSubscriptions( )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		Debug.Log( "synSubscription" );

		_plugin.Call( "synSubscription" );
	}

	public void RegisterOnRegisteredSubscription( string message )
	{
		SetAsUnpendingKiwiRegistry();
		SetAsUnpendingSubscritpion();

		Debug.Log( "[KiwiManager] OnRegisteredSubscription: " + message );
	}

	public void RegisterOnRestoredSubscription( string message )
	{
		SetAsUnpendingKiwiRegistry();
		SetAsUnpendingSubscritpion();

		Debug.Log( "[KiwiManager] OnRestoredSubscription: " + message );
	}

	public void RegisterOnInvalidSubscription( string message )
	{
		// Only the registry flag is cleared unconditionally; the subscription flag and the
		// SubscriptionInvalid event depend on the stored pending state below.
		SetAsUnpendingKiwiRegistry();
		// Kiwi erros on invalid subscription even with confirmation page
		// pendency on Kiwi must be cleared
		
		if(PlayerPrefs.GetInt("FortumoPendingSubscriptionKey", 0) == 1)
		{
			SetAsUnpendingSubscritpion();
			// Fired only when a subscription was pending, and only after that flag has been
			// cleared.
			SubscriptionInvalid.Fire();
		}
		Debug.Log( "[KiwiManager] OnInvalidSubscription: " + message );
	}

	public void RegisterOnProcessingSubscription( string message )
	{
		SetAsUnpendingKiwiRegistry();
		Debug.Log( "[KiwiManager] OnProcessingSubscription: " + message );
	}

	public void RestoreOnRegisteredSubscription( string message )
	{
		// Restore results mark the app subscribed and clear the pending subscription flag, but
		// leave the registry flag untouched.
		SetAsUnpendingSubscritpion();
		SubscriptionManager.Instance.SetSubscribed( true, false );
		WindowsManager.Instance.ShowCarrierBillingSuccessPopup(Syvelix.BravaVo.SubscriptionAction.SubscriptionPopupFlowTemplate.Blue, null);
		Debug.Log( "[KiwiManager] RestoreOnRegisteredSubscription: " + message );
	}

	public void RestoreOnRestoredSubscription( string message )
	{
		SetAsUnpendingSubscritpion();
		SubscriptionManager.Instance.SetSubscribed(true, false);
		WindowsManager.Instance.ShowCarrierBillingSuccessPopup(Syvelix.BravaVo.SubscriptionAction.SubscriptionPopupFlowTemplate.Blue, null);
		Debug.Log( "[KiwiManager] RestoreOnRestoredSubscription: " + message );
	}

	public void RestoreOnInvalidSubscription( string message )
	{
		SetAsUnpendingSubscritpion();
		// Invalid and processing restore results both show the same restore-invalid popup.
		WindowsManager.Instance.ShowMessagePopup(
			LocationProvider.Instance.GetString(KiwiRestoreInvalidTitleKey),
			LocationProvider.Instance.GetString(KiwiRestoreInvalidMessageKey), null
			);
		Debug.Log( "[KiwiManager] RestoreOnInvalidSubscription: " + message );
	}

	public void RestoreOnProcessingSubscription( string message )
	{
		SetAsUnpendingSubscritpion();
		WindowsManager.Instance.ShowMessagePopup(
			LocationProvider.Instance.GetString(KiwiRestoreInvalidTitleKey),
			LocationProvider.Instance.GetString(KiwiRestoreInvalidMessageKey), null
			);
		Debug.Log( "[KiwiManager] RestoreOnProcessingSubscription: " + message );
	}
	
	public void OnCheckSubscriptionsSucceeded(string sku)
	{
		try
		{
			if(string.IsNullOrEmpty(sku))
			{
				Debug.Log("[KiwiManager] CheckSubscriptions: no subscription");
				
				SubscriptionManager.Instance.SetSubscribed(false, false);
				// Must be read before SetAsUnpendingSubscritpion below zeroes the flag.
				if (PlayerPrefs.GetInt("FortumoPendingSubscriptionKey", 0) == 1)
				{
					_pendingInvalidSubscritionMessage = true;
					
				}
				
				SetAsUnpendingSubscritpion();
			}
			else
			{
				Debug.Log("[KiwiManager] CheckSubscriptions: " + sku);
				
				// Fortumo interpreted as a cancelled subscription in Kiwi level
				// Converts to a Google Pay possible cancellation
				bool googlePayCancelled = (sku.Contains("fortumo") || sku.Contains("mozca") ) ? false : true;
				
				SubscriptionManager.Instance.SetSubscribed( true, googlePayCancelled);
				
				SetAsUnpendingSubscritpion();
			}
		}
		catch(System.Exception)
		{
			Debug.Log("[KiwiManager] CheckSubscriptions error");
		}
	}

	public void OnCheckSubscriptionsFailed( string message )
	{
		Debug.Log( "[KiwiManager] CheckSubscriptions error" );
	}

	private void ShowSuccessPopup( )
	{
	}

	private void SuccessPopupClosed( )
	{
	}

	private void SetAsUnpendingSubscritpion()
	{
		// Save writes PlayerPrefs to disk at once, so the cleared flag survives an abrupt exit.
		PlayerPrefs.SetInt( "FortumoPendingSubscriptionKey", 0 );
		PlayerPrefs.Save();
	}

	private void SetAsUnpendingKiwiRegistry()
	{
		PlayerPrefs.SetInt( "FortumoPendingKiwiRegisterKey", 0 );
		PlayerPrefs.Save();
	}
		
	// Geo ip
	public void GetCountry()
	{
		if(Application.platform != RuntimePlatform.Android )
		{
			return;
		}
		
		Debug.Log("Calling getCountry");
		_plugin.Call( "getCountry" );
	}
	
	void OnGetCountrySuccess(string countryId)
	{
		Debug.Log("OnGetCountrySuccess");
		// Forwards the result to whichever delegate was last assigned; LocationProvider replaces
		// it on each resolve.
		OnGetCountrySuccessEvent.Fire(countryId);
	}

	public System.Action<string> OnGetCountrySuccessEvent;
	
	void OnGetCountryError(string error)
	{
		Debug.Log("OnGetCountryError");
		OnGetCountryErrorEvent.Fire(error);
	}

	public System.Action<string> OnGetCountryErrorEvent;

	#endregion

}
