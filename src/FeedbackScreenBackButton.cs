/*
 * On click it plays the "Select" sound when an audio manager exists and then notifies the
 * listener. Nothing happens when no listener is set.
 */
using UnityEngine;

public class FeedbackScreenBackButton : MonoBehaviour
{
	public System.Action TouchNotification;
	
	private void OnClick(){
			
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
