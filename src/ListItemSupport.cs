/*
 * Settings row that opens a help-center address through Application.OpenURL. It uses the pt-br
 * path when the content location code is exactly "BR" and the default path otherwise.
 */
using UnityEngine;

public class ListItemSupport : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemSupportMidaLia");
        }
		
        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("BR"))
        {
            Application.OpenURL("http://support.kidsapp.example/hc/pt-br");
        }
        else
        {
            Application.OpenURL("http://support.kidsapp.example/hc/");
        }
    }
}
