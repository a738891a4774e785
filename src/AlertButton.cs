using UnityEngine;

public class AlertButton : MonoBehaviour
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
