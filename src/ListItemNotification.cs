/*
 * Settings row for push notifications, stored under "push_state" with a default of 1, so
 * notifications read as on when nothing is saved. TogglePush converts the toggle state to 1 or 0,
 * passes it to the notification manager if one exists, logs it and saves it.
 */
using UnityEngine;

public class ListItemNotification : MonoBehaviour
{
    public UILabel _title;
    public ToggleButton _toggleButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemNotification");
        }

        _toggleButton.CurrentState = PlayerPrefs.GetInt("push_state", 1) == 1;
        _toggleButton._touchNotification = TogglePush;
    }

    private void TogglePush()
	{
        int state = _toggleButton.CurrentState ? 1 : 0;

        if (KiwiManager.Instance != null)
        {
            KiwiManager.Instance.AllowNotification(state);
        }

        Debug.Log("Allow Push Notifications: " + state);
        PlayerPrefs.SetInt("push_state", state);
    }
}
