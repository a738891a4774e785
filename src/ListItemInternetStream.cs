/*
 * Settings row whose toggle is inverted relative to VideoManager.StreamVideos: toggle on means
 * streaming off. Awake loads the negated flag into the toggle, and ToggleStreaming writes the
 * negated toggle state back. So a toggle reading true sets StreamVideos to false.
 */
using UnityEngine;

public class ListItemInternetStream : MonoBehaviour
{
    public UILabel _title;
    public ToggleButton _toggleButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemInternetStream");
        }

        _toggleButton.CurrentState = !VideoManager.Instance.StreamVideos;
        _toggleButton._touchNotification = ToggleStreaming;
    }
	
	private void ToggleStreaming()
	{
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Select");
        }

        VideoManager.Instance.StreamVideos = !_toggleButton.CurrentState;
    }
}
