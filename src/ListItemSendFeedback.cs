/*
 * The send row of the feedback form. It localises its labels and relays its button's click to
 * TouchNotification, which FeedbackScreen sets to its send handler.
 */
using System;
using System.Text;
using UnityEngine;

public class ListItemSendFeedback : MonoBehaviour
{
	public UILabel             _title;
    public UILabel             _buttonText;
    public FeedbackScreenListButton _button;

    public Action TouchNotification;

    private void Awake()
    {
        // Apply Translations
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("FeedbackNoSpam");
            _buttonText.text = LocationProvider.Instance.GetString("FeedbackSend");
        }

        _button = _button.GetComponent<FeedbackScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    private void TouchNotificationHandler()
    {
        // The click is forwarded only when a handler is set; the button itself plays the select
        // sound.
        if (TouchNotification != null)
        {
            TouchNotification();
        }
    }
}
