/*
 * On click, plays the select sound if an audio manager exists, then runs the assigned callback.
 * With no callback assigned, a click does nothing, not even the sound.
 */
using UnityEngine;

public class SettingsScreenListButton : MonoBehaviour 
{
	public System.Action TouchNotification;
	
	void OnClick() 
	{	
		if (TouchNotification != null)
		{
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.Play("Select");
            }
			
			TouchNotification();
		}
	}
}
