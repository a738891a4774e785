/*
 * Settings row that opens the promo code screen through the window manager when touched. Its title
 * uses the same localization key the promo code screen uses for its own heading.
 */
using UnityEngine;

public class ListItemPromocodeScreen : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    public SettingsScreenBackButton _settingsBackButton;
	
    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("PromocodeMenuTitle");
        }
		
        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        WindowsManager.Instance.ShowPromocodeScreen();
    }
    
    private void CloseSettings()
    {
        _settingsBackButton.TouchNotification();
    }
}
