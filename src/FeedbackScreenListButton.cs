/*
 * On click, plays the select sound and invokes TouchNotification; it does nothing at all when no
 * handler is set.
 */
using System;
using UnityEngine;

public class FeedbackScreenListButton : MonoBehaviour
{
    public Action TouchNotification;

    private void OnClick()
    {
        if (TouchNotification != null)
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.Play("Select");

            TouchNotification();
        }
    }
}
