/*
 * Offers two ways forward when a PIN did not arrive: resend the code or correct the phone number.
 * SetupPopup stores the DDD, the phone and both callbacks, wires the three buttons and localizes
 * the labels, so it must run before any click. Each action button forwards the stored DDD and
 * phone unchanged to its callback. The popup does not close itself on those clicks.
 */
using System;
using System.Collections;

public class CarrierBillingPinNotReceivedOrangePopup : AbstractPopup
{
	public Clickable _closeButton;
    public Clickable _resendPinCode;
    public Clickable _correctPhone;
    public UILabel _freeDaysLabel;
    public UILabel _message;
    public UILabel _resendPinCodeLabel;
    public UILabel _correctPhoneLabel;
    private String _ddd;
    private String _phone;
    private Action<String, String> OnResendPinCode;
    private Action<String, String> OnCorrectPhone;
    
    public void SetupPopup(String ddd, String phone, Action<String, String> resendPinCodeCallback, Action<String, String> correctPhoneCallback, Action closeCallback)
    {
        _ddd = ddd;
        _phone = phone;
        OnResendPinCode = resendPinCodeCallback;
        OnCorrectPhone = correctPhoneCallback;
        _closeButton.AddMethodToCallOnClick(closeCallback);
        _resendPinCode.AddMethodToCallOnClick(ResendPinCode);
        _correctPhone.AddMethodToCallOnClick(CorrectPhone);

        _freeDaysLabel.text = LocationProvider.Instance.GetString("CarrierBillingFreeDaysOrange");
        _message.text = LocationProvider.Instance.GetString("PinNotReceivedMessage");
        _resendPinCodeLabel.text = LocationProvider.Instance.GetString("ResendPinCode").ToUpper();
        _correctPhoneLabel.text = LocationProvider.Instance.GetString("CorrectPhoneNumber").ToUpper();
    }
    
    public override IEnumerator Init()
    {
        yield return null;
    }
    
    public override IEnumerator Exit()
    {
        yield return null;
    }

    /// <summary>
    /// The callback is invoked without a null check, so SetupPopup must have received non-null
    /// callbacks.
    /// </summary>
    private void ResendPinCode()
    {
        OnResendPinCode.Invoke(_ddd, _phone);
    }

    private void CorrectPhone()
    {
        OnCorrectPhone.Invoke(_ddd, _phone);
    }
}
