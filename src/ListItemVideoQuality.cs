/*
 * Settings row for high-quality video. The toggle's initial state comes from a portability check
 * rather than straight from PlayerPrefs. A touch plays the select sound and writes
 * "UseHighQualityVideos" as 1 or 0. It then saves PlayerPrefs at once and logs whether the option
 * was turned on or off.
 */
using UnityEngine;

public class ListItemVideoQuality : MonoBehaviour
{
    public UILabel _title;
    public ToggleButton _toggleButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemHighQualityVideo");
        }

        _toggleButton.CurrentState = Syvelix.BravaVo.PortabilityConstraints.UseHighResolutionVideos();
        _toggleButton._touchNotification = ToggleHighQuality;
    }
	
	private void ToggleHighQuality()
	{
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Select");
        }

        PlayerPrefs.SetInt("UseHighQualityVideos", _toggleButton.CurrentState ? 1 : 0);
        // Save writes PlayerPrefs to storage now instead of leaving it until the application
        // quits.
        PlayerPrefs.Save();
        
        string status = "High quality activated in Settings";
        if(!_toggleButton.CurrentState)
        {
            status = "High quality deactivated in Settings";
        }
        
        AnalyticsManager.Instance.LogEvent(status, 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
    }
}
