/*
 * Settings row that binds a toggle to the "baby_mode" preference, stored in PlayerPrefs as 1 or 0.
 * A missing key reads as 0, so the mode starts off. Awake sets the toggle from the stored value
 * and registers ToggleBabyMode. That method plays the select sound, saves the toggle's current
 * state and logs whether the mode was turned on or off.
 */
using UnityEngine;

public class ListItemBabyMode : MonoBehaviour
{
    public UILabel _title;
    public ToggleButton _toggleButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemBabyMode");
        }

        _toggleButton.CurrentState = PlayerPrefs.GetInt("baby_mode", 0) == 1;
        _toggleButton._touchNotification = ToggleBabyMode;
    }
	
	private void ToggleBabyMode()
	{
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Select");
        }

        int babyMode = _toggleButton.CurrentState ? 1 : 0;
        PlayerPrefs.SetInt("baby_mode", babyMode);
        
        string status = "Baby mode activated in Settings";
        if(!_toggleButton.CurrentState)
        {
            status = "Baby mode deactivated in Settings";
        }
        
        AnalyticsManager.Instance.LogEvent(status, 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
    }
}
