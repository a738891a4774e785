/*
 * Settings row that logs a terms-and-conditions analytics event on touch and then opens the legal
 * text popup through the window manager. When no location provider exists, the title label keeps
 * whatever text it already had.
 */
using UnityEngine;

public class ListItemTermsAndConditions : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemTermsAndConditions");
        }

        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        AnalyticsManager.Instance.LogEvent("Terms and Conditions button clicked in Settings", 
                                          AnalyticsManager.TYPE_FLURRY, 
                                          AnalyticsManager.PRODUCT_MIDALIA);
        WindowsManager.Instance.ShowLegalTextInformationPopup();
    }
}
