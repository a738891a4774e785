/*
 * Localizes this settings list item's title when a location provider exists, and wires its button
 * so a touch opens the info-service popup.
 */
using UnityEngine;

public class ListItemInfoService : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake()
    {
        // Without a provider, the label keeps the text it already had.
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("FortumoSettingsMenuItemInfoService");
        }
		
        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        WindowsManager.Instance.ShowFortumoFRInfoServicePopup();
    }
}
