/*
 * Settings row that either subscribes or cancels, based on SubscriptionManager's Subscribed flag.
 * The flag is read in Awake for the title and again on each touch for the action. Subscribing
 * closes settings and opens the subscription popup. Cancelling asks for confirmation, then shows a
 * loading popup, registers success and failure callbacks on the carrier billing manager and starts
 * the carrier cancel. Either callback clears both registrations, hides the loading popup, closes
 * settings and shows a one-button result alert.
 */
using UnityEngine;

public class ListItemSubscriptionPanel : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    public SettingsScreenBackButton _settingsBackButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            if (SubscriptionManager.Instance.Subscribed)
            {
                _title.text = LocationProvider.Instance.GetString("SettingsMenuItemCancelSubscription");
            }
            else
            {
                _title.text = LocationProvider.Instance.GetString("SettingsMenuItemSubscribe");
            }
        }

        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }
	
	/// <summary>
	/// The branch is evaluated on each touch rather than taken from the state seen in Awake.
	/// </summary>
	public void TouchNotificationHandler()
	{
        if (SubscriptionManager.Instance.Subscribed)
        {
            AnalyticsManager.Instance.LogEvent("Cancel subscription button clicked in Settings", 
                                               AnalyticsManager.TYPE_FLURRY, 
                                               AnalyticsManager.PRODUCT_MIDALIA);
            // Only the right-hand "Yes" button carries CancelSubscription; "No" passes null and
            // only dismisses the alert.
            WindowsManager.Instance.ShowAlertPopup("SettingsMenuItemCancelSubscription",
                                                   "AlertPopupCancelSubscription",
                                                   "No",
                                                   "Yes",
                                                   null,
                                                   CancelSubscription);
        }
        else
        {
            AnalyticsManager.Instance.LogEvent("Subscribe button clicked in Settings", 
                                               AnalyticsManager.TYPE_FLURRY, 
                                               AnalyticsManager.PRODUCT_MIDALIA);
            Subscribe();
        }
	}

    private void Subscribe()
	{
        CloseSettings();
        WindowsManager.Instance.ShowBravaVoPopup();
	}

	private void CancelSubscription ()
	{
        WindowsManager.Instance.ShowLoadingPopup();
        // The callbacks are assigned, replacing any earlier handlers, before Cancel starts, so a
        // result reported during the call still reaches this object.
        CarrierIABManager.cancelFailedEvent = CancelFailed;
		CarrierIABManager.cancelSucceededEvent = CancelSucceeded;
		CarrierIAB.Cancel();
	}

	private void CancelSucceeded ()
	{
		CancelCommonPart();
        CloseSettings();
        // The OK action closes settings once more through the back button after the alert is
        // dismissed.
        WindowsManager.Instance.ShowAlertPopupOneButton("AlertPopupOneButtonSubscriptionCancelledTitle",
                                                        "AlertPopupOneButtonSubscriptionCancelledMsg",
                                                        "OK", 
                                                        CloseSettings);
	}
	
	/// <summary>
	/// The failure text is ignored; the alert shows fixed localized error keys, and its OK button
	/// has no action.
	/// </summary>
	private void CancelFailed (string text)
	{
		CancelCommonPart();
        CloseSettings();
		WindowsManager.Instance.ShowAlertPopupOneButton("AlertPopupOneButtonSubscriptionErrorTitle",
                                                        "AlertPopupOneButtonSubscriptionErrorMsg",
                                                        "OK",
                                                        null);
	}
	
	private void CancelCommonPart()
	{
		// Both static callbacks are cleared so a later carrier result no longer calls into this
		// object.
		CarrierIABManager.cancelFailedEvent   = null;
		CarrierIABManager.cancelSucceededEvent = null;
        WindowsManager.Instance.HideLoadingPopup();
	}
    
    private void CloseSettings()
    {
        _settingsBackButton.TouchNotification();
    }
}
