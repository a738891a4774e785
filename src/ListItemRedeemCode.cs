/*
 * Localizes the redeem button caption and relays taps from the list button to TouchNotification,
 * which may be left null.
 */
using UnityEngine;
using System;

public class ListItemRedeemCode : MonoBehaviour {
    public UILabel _buttonText;
    public PromocodeScreenListButton _button;

    public Action TouchNotification;

    void Awake () {
        if (LocationProvider.Instance != null) {
            _buttonText.text = LocationProvider.Instance.GetString("PromocodeRedeemCode");                
        }

        _button = _button.GetComponent<PromocodeScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }
    
    private void TouchNotificationHandler()
    {
        if(TouchNotification != null)
        {
            TouchNotification();
        }
    }
}
