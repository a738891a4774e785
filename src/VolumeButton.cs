/*
 * Switches audio mute each time the button is released, plays the select sound and logs the new
 * state.
 */
using UnityEngine;

public class VolumeButton : GraphicalButton {
	private bool isMute;
	
	void OnPress(bool isDown) 
	{
		base.OnPress(isDown);
		if(!isDown)
		{
			// isMute starts false, so the first release mutes. The sound and logging need
			// AudioManager to be present.
			isMute = !isMute;
			if(AudioManager.Instance != null)
			{
				AudioManager.Instance.Play("Select");
				AudioManager.Instance.SetMute(isMute);
				//Analytics
				string analyticsName = "Audio activated in tab";
				if(isMute)
					analyticsName = "Audio deactivated in tab";
				AnalyticsManager.Instance.LogEvent(analyticsName,AnalyticsManager.TYPE_FLURRY,AnalyticsManager.PRODUCT_MIDALIA);				
			}  
		}    
	}
}
