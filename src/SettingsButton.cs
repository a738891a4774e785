/*
 * On click, plays the select sound if an audio manager exists, opens the settings screen through
 * WindowsManager and logs an analytics event.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class SettingsButton : GraphicalButton
{

    void OnClick()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Select");
        }

		WindowsManager.Instance.ShowSettingsScreen();
	
	    AnalyticsManager.Instance.LogEvent("Settings screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);  
	}
}
