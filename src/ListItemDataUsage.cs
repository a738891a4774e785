/*
 * Settings row for the data usage policy. Awake localizes the title and wires the list button. A
 * touch logs an analytics event, then opens the data-use text popup with no extra arguments and
 * the None location value.
 */
using UnityEngine;

public class ListItemDataUsage : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemDataPolicy");
        }

        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        AnalyticsManager.Instance.LogEvent("Data Usage button clicked in Settings", 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
        WindowsManager.Instance.ShowDataUseTextPopup(null, null, DataUseHelper.DataUseLocation.None);
    }
}
