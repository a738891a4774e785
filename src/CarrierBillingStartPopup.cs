/*
 * First step of carrier billing, offering subscribe and restore. Each button closes the popup and
 * then calls its callback with an empty string and false. SetupPopup must run first so the
 * callbacks and labels are set.
 */
using UnityEngine;

public class CarrierBillingStartPopup : AbstractPopup 
{
	private System.Action<string, bool> OnSubscribe;
	private System.Action<string, bool> OnRestoreSubscription;
	
	public UIPanel _panel;
	
	public Clickable _subscribeButton;
	
	public Clickable _restoreSubscriptionButton;
	
	public UILabel _title;
	
	public UILabel _subscribeButtonLabel;
	
	public UILabel _restoreSubscriptionButtonLabel;
	
	public void SetupPopup(System.Action<string, bool> subscribeCallback, System.Action<string, bool> restoreSubscriptionCallback)
	{
		OnSubscribe = subscribeCallback;
		OnRestoreSubscription = restoreSubscriptionCallback;

		_subscribeButton.AddMethodToCallOnClick(Subscribe);
		_restoreSubscriptionButton.AddMethodToCallOnClick(RestoreSubscription);
		
		_title.text = LocationProvider.Instance.GetString("Subscription");
		_subscribeButtonLabel.text = LocationProvider.Instance.GetString("Subscribe");
		_restoreSubscriptionButtonLabel.text = LocationProvider.Instance.GetString("RestoreSubscription");
	}
	
	public override System.Collections.IEnumerator Init () 
	{
		yield return null;
	}	
	
	public override System.Collections.IEnumerator Exit () 
	{
		yield return null;
	}
	
	/// <summary>
	/// The popup is closed before the callback runs; calling a callback that was never set throws a
	/// NullReferenceException.
	/// </summary>
	public void RestoreSubscription()
	{
		Close();
		
		OnRestoreSubscription(string.Empty, false);
	}
	
	public void Subscribe()
	{
		Close();
		
		OnSubscribe(string.Empty, false);
	}
}
