/*
 * Settings row that binds a toggle to the "auto_repeat" preference, stored in PlayerPrefs as 1 or
 * 0. Awake localizes the title and sets the toggle from the stored value. A missing key reads as
 * 0, so the option starts off. Awake also registers ToggleAutoRepeat as the toggle's callback; it
 * plays the select sound, writes the toggle state back and logs an on or off analytics event.
 */
using UnityEngine;

public class ListItemAutoRepeat : MonoBehaviour
{
    public UILabel _title;
    public ToggleButton _toggleButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemAutoRepeat");
        }

        _toggleButton.CurrentState = PlayerPrefs.GetInt("auto_repeat", 0) == 1;
        _toggleButton._touchNotification = ToggleAutoRepeat;
    }
	
	private void ToggleAutoRepeat()
	{
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Select");
        }

        // The value stored is whatever state the toggle reports when the callback runs: true
        // becomes 1 and false becomes 0.
        int autoRepeat = _toggleButton.CurrentState ? 1 : 0;
        PlayerPrefs.SetInt("auto_repeat", autoRepeat);
        
        string status = "Auto repeat mode activated in Settings";
        if(!_toggleButton.CurrentState)
        {
            status = "Auto repeat mode deactivated in Settings";
        }
        
        AnalyticsManager.Instance.LogEvent(status, 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
    }
}
