/*
 * Settings row whose touch logs a rate-app analytics event and then opens a fixed store page
 * address through Application.OpenURL. The title is localized, but the address is the same for
 * every location.
 */
using UnityEngine;

public class ListItemQualification : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemQualification");
        }

        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        AnalyticsManager.Instance.LogEvent("Rate app button clicked in Settings", 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.kidsvideos");
    }
}
