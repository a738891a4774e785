/*
 * Forwards a click to TouchNotification, playing the select sound first when an AudioManager
 * exists. Without a listener the click is ignored.
 */
using System;
using UnityEngine;

public class PromocodeScreenListButton : MonoBehaviour
{       
    public Action TouchNotification;

    void OnClick()
    {
        if(TouchNotification != null)
        {
            if(AudioManager.Instance != null)
            {
                AudioManager.Instance.Play("Select");
            }

            TouchNotification();
        }
    }
}
