/*
 * Settings panel that shows either a subscription status block or a subscribe button.
 * UpdateContent picks the status text for a carrier subscription, another active subscription, the
 * free-days period or no subscription. It then shows the status container when subscribed or
 * within free days, and the button container otherwise. Awake calls it once; it is public so the
 * panel can be refreshed. Touching the button closes settings through the back button and opens
 * the subscription popup.
 */
using UnityEngine;

public class ListItemIsSubscribedPanel : MonoBehaviour
{
    public SettingsScreenBackButton _settingsBackButton;
    
    public GameObject _buttonContainer;
    public UILabel _buttonText;
    public SettingsScreenListButton _button;

    public GameObject _statusContainer;
    public UILabel _statusLabel;
    public UILabel _statusContent;

    private void Awake()
    {
        UpdateContent();
    }
	
	/// <summary>
	/// Relies on the back button's TouchNotification already being assigned, since it is invoked
	/// directly to close settings before the popup opens.
	/// </summary>
	public void TouchNotificationHandler()
    {
        _settingsBackButton.TouchNotification();
        WindowsManager.Instance.ShowBravaVoPopup();
	}
	
	public void UpdateContent ()
	{
        if (LocationProvider.Instance != null)
        {
            _statusLabel.text = LocationProvider.Instance.GetString("SettingsMenuItemSubscription");
            if (SubscriptionManager.Instance.Subscribed)
            {
                if (SubscriptionManager.Instance.CurrentSubscriptionType == SubscriptionManager.SubscriptionType.Carrier)
                {
                    _statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsSubscribedCarrier");
                }
                else
                {
                    _statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsSubscribed");
                }
            }
            else if(SubscriptionManager.IsWithinSubscriptionFreeDays())
            {
                 _statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsSubscribedWithFreeDays");
            }
            else
            {
                _statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsNotSubscribed");
            }
            
            _buttonText.text = LocationProvider.Instance.GetString("SettingsMenuItemSubscribe");

            // The handler is wired only inside the localization check; each UpdateContent call
            // reassigns it rather than adding a second one.
            _button = _button.GetComponent<SettingsScreenListButton>();
            _button.TouchNotification = TouchNotificationHandler;
        }

        // Visibility is decided outside the localization check, so the containers still switch
        // when no texts were set.
        if (SubscriptionManager.Instance.Subscribed || SubscriptionManager.IsWithinSubscriptionFreeDays())
        {
            _statusContainer.SetActiveRecursively(true);
            _buttonContainer.SetActiveRecursively(false);
        }
        else
        {
            _statusContainer.SetActiveRecursively(false);
            _buttonContainer.SetActiveRecursively(true);
        }
    }
}
