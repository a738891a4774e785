/*
 * Drives carrier-billing subscription through a chain of popups: an optional parental gate, phone
 * number entry, and PIN entry with a "PIN not received" branch. Each step assigns handlers to the
 * static callback slots on CarrierIABManager, then makes one CarrierIAB call. The reply handler
 * clears those slots again, so a late or repeated reply does not reach a finished step. The
 * assignments use =, so any handler set elsewhere is replaced. The outcome leaves through
 * successEvent/failEvent, successPinCodeEvent/failPinCodeEvent, and finishEvent when the user
 * closes a popup. The public On... methods act on popups this flow has already created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class SubscriptionCarrierFlowPopup : SubscriptionFlow
    {

        /// <summary>
        /// Fired with no arguments after a PIN-based purchase succeeds or fails.
        /// </summary>
        public Action successPinCodeEvent;
        public Action failPinCodeEvent;
        /// <summary>
        /// Fired when the user closes the phone or PIN popup, which ends the flow without a result.
        /// </summary>
        public Action finishEvent;
        public Action nextWindow;

        /// <summary>
        /// Each popup field is set only when that popup is created. A method that uses a popup
        /// needs the matching step to have run first.
        /// </summary>
        CarrierBillingPhoneInputPopup _carrierBillingPhoneInputPopup;
        ParentalGateBluePopup _parentalGatePopup;
        CarrierBillingPinInputPopup _carrierBillingPinInputPopup;
        CarrierBillingPinNotReceivedOrangePopup _carrierBillingPinNotReceivedOrangePopup;

        string _sku;
        string _parentalGate;

        List<string> _dddNineDigits;

        /// <summary>
        /// This value is passed to CarrierIAB.SubscribeSubmit as its last argument.
        /// </summary>
        bool _tryInterceptSMS = false;

        SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

        public SubscriptionCarrierFlowPopup (string sku, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
            Debug.Log("SubscriptionCarrierFlowPopup normal");
            _sku = sku;
            _dddNineDigits = dddNineDigits;
            _tryInterceptSMS = tryInterceptSMS;
            _flowTemplate = flowTemplate;
        }

        /// <summary>
        /// The gate appears only when parentalGate is exactly "true" (ordinal, case-sensitive).
        /// Null, empty or any other value skips it.
        /// </summary>
        public SubscriptionCarrierFlowPopup (string sku, string parentalGate, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
            : this (sku, dddNineDigits, tryInterceptSMS, flowTemplate)
        {
            if (parentalGate != null) {
                _parentalGate = parentalGate;
            }
        }

        /// <summary>
        /// Assigned as the parental gate's Next callback. The phone popup opens with an empty
        /// product value here, unlike the direct path in Start, which passes _sku.
        /// </summary>
        public void NextWindow ()
        {
            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(string.Empty, string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, string.Empty);
        }

        public override void Start()
        {
            Debug.Log("SubscriptionCarrierFlowPopup _parentalGate: " + _parentalGate);
            // The null-or-empty test protects the Equals call. Without a gate, the phone popup
            // opens directly with _sku.
            if (!string.IsNullOrEmpty(_parentalGate) && _parentalGate.Equals("true")) {
                _parentalGatePopup = WindowsManager.Instance.CreateParentalGateBluePopup(string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup);
                _parentalGatePopup.Next = NextWindow;
            } else {
                _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(string.Empty, string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, _sku);
            }

            AnalyticsManager.Instance.LogEvent("Type your number screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
        }

        void ParentalGatePopupSubmit(string number)
        {
        }

        public void OnParentalGateSuccess()
        {
            _parentalGatePopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
        }

        /// <summary>
        /// For content location "CO", the number goes to presubscribeBySMS and the popup closes. No
        /// carrier lookup or later callbacks follow in this class. For other locations, the lookup
        /// handlers must be registered before GetCarrierId runs, so that the reply finds them.
        /// </summary>
        void PhoneInputPopupSubmit(string ddd, string phone)
        {
            AnalyticsManager.Instance.LogEvent("CF2_PHONE_AUTH_MANUAL", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            
            if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("CO")) {
                Debug.Log("Calling CarrierIAB.presubscribeBySMS");

                // The area code and phone number are joined with no separator. For example, "11"
                // and "987654321" become "11987654321".
                CarrierIAB.presubscribeBySMS(ddd + phone);
                _carrierBillingPhoneInputPopup.Close();
                return;
            }
            
            CarrierIABManager.getCarrierSuccess = GetCarrierSuccess;
            CarrierIABManager.getCarrierFailed = GetCarrierFailed;

            Debug.Log("phone_digits: "+ddd+", "+phone);
            CarrierIAB.GetCarrierId(ddd + phone);
        }

        /// <summary>
        /// The lookup slots are cleared first, so the purchase handlers are the only ones still
        /// live. The number is then read again from the popup and sent as separate area code and
        /// phone values. That reply can succeed, fail, or time out waiting for PIN capture.
        /// </summary>
        void GetCarrierSuccess(string carrierId)
        {
            RemoveGetCarrierActions();
            //Start Countdown
            _carrierBillingPhoneInputPopup.StartCountdown();

            string ddd = _carrierBillingPhoneInputPopup.GetDDD();
            string phone = _carrierBillingPhoneInputPopup.GetPhone();
            AnalyticsManager.Instance.LogEvent("CF2_AUTH_MANUAL_WAITING_VALID_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            
            CarrierIABManager.purchaseSucceededEvent = PhoneInputPopupSuccess;
            CarrierIABManager.subscribePinCodeCaptureTimedOutEvent = PhoneInputPopupTimeOut;
            CarrierIABManager.purchaseFailedEvent = PhoneInputPopupFail;

            CarrierIAB.SubscribeSubmit(ddd, phone, carrierId, _sku, _tryInterceptSMS);
        }

        /// <summary>
        /// "NO_INTERNET" maps to the no-internet text. Any other error is shown as the
        /// minimum-length message. The phone popup stays open, so the user can try again.
        /// </summary>
        void GetCarrierFailed (string error)
        {
            RemoveGetCarrierActions();
            

            AnalyticsManager.Instance.LogEvent("CF2_AUTH_MANUAL_PHONE_INVALID_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);

            Debug.Log("error on get Carrier: "+error);
            if (string.Equals(error, "NO_INTERNET"))
            {
                _carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("InternetNotFoundKey"));
            } else {
                Debug.Log(
                    "CarrierIAB: TelephoneMinLength");
                _carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("TelephoneMinLength"));
            }
        }

        void RemoveGetCarrierActions()
        {
            CarrierIABManager.getCarrierSuccess = null;
            CarrierIABManager.getCarrierFailed = null;
        }

        /// <summary>
        /// Each purchase outcome clears its three handlers before acting, so only one of success,
        /// failure or timeout is handled.
        /// </summary>
        void PhoneInputPopupSuccess()
        {
            RemovePhoneInputPopupActions();
            successEvent.Fire();
        }

        /// <summary>
        /// When automatic PIN capture times out, the phone popup is replaced by the PIN popup. The
        /// PIN popup receives the same area code and phone, so the user can resend or correct the
        /// number.
        /// </summary>
        void PhoneInputPopupTimeOut(string ddd, string phone)
        {
            RemovePhoneInputPopupActions();
            _carrierBillingPhoneInputPopup.Close();
            _carrierBillingPinInputPopup = WindowsManager.Instance.CreateCarrierBillingPinInputPopup(ddd, phone, PinCodeInputSubmit, PinCodeNotReceived, CorrectPhone, ResendPincode, ClosePinCodeInputPopup, _flowTemplate);
            AnalyticsManager.Instance.LogEvent("CF2_WAITING_PIN_TIMEOUT", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            AnalyticsManager.Instance.LogEvent("Type PINCODE screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
        }

        void PhoneInputPopupFail (string error)
        {
            RemovePhoneInputPopupActions();
            failEvent.Fire(error);
        }

        /// <summary>
        /// These public methods assume the phone popup exists, meaning Start ran without the gate
        /// or NextWindow has run.
        /// </summary>
        public void OnSubscribeSuccess()
        {
            _carrierBillingPhoneInputPopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
            AnalyticsManager.Instance.LogEvent("Confirm subscription screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
        }

        public void OnSubscribeError()
        {
            OnSubscribeError(null);
        }

        /// <summary>
        /// A null or empty message becomes the "ErrorOcurredTelcel" text. "NO_INTERNET" becomes the
        /// no-internet text. Any other message is shown verbatim on the phone popup.
        /// </summary>
        public void OnSubscribeError(string errorMessage)
        {
            Debug.Log("OnSubscribeError: errorMessage " + errorMessage);
            if ( string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = LocationProvider.Instance.GetString("ErrorOcurredTelcel");
            } else {
                if ( string.Equals(errorMessage, "NO_INTERNET") ) {
                    errorMessage = LocationProvider.Instance.GetString("InternetNotFoundKey");
                }
            }
            _carrierBillingPhoneInputPopup.OnError(errorMessage);
        }

        /// <summary>
        /// subscribePinCodeCaptureTimedOutEvent is cleared here too, because that slot is
        /// registered only for the phone step.
        /// </summary>
        void RemovePhoneInputPopupActions()
        {
            CarrierIABManager.purchaseSucceededEvent = null;
            CarrierIABManager.subscribePinCodeCaptureTimedOutEvent = null;
            CarrierIABManager.purchaseFailedEvent = null;
        }

        /// <summary>
        /// The same close handler is passed to the parental gate popup, and it always closes the
        /// phone popup field.
        /// </summary>
        void ClosePhoneInputPopup()
        {
            AnalyticsManager.Instance.LogEvent("CF2_PHONE_EXIT", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            _carrierBillingPhoneInputPopup.Close();
            finishEvent.Fire();
        }

        /// <summary>
        /// Four handlers are registered before the PIN is sent. The valid and invalid handlers only
        /// log. An invalid PIN therefore leaves the purchase handlers in place, and another PIN can
        /// be submitted without registering them again.
        /// </summary>
        void PinCodeInputSubmit(string pinCode)
        {
            CarrierIABManager.purchaseSucceededEvent = PinCodeInputPopupSuccess;
            CarrierIABManager.purchaseFailedEvent = PinCodeInputPopupFail;
            
            CarrierIABManager.validPinCodeEvent = ValidPinCode;
            CarrierIABManager.invalidPinCodeEvent = InvalidPinCode;
            
            CarrierIAB.SubscribeSubmitPinCode(pinCode);
        }

        void PinCodeInputPopupSuccess()
        {
            RemovePinCodeInputPopupActions();
            successPinCodeEvent.Fire();
        }

        void PinCodeInputPopupFail (string error)
        {
            RemovePinCodeInputPopupActions();
            failPinCodeEvent.Fire();
        }

        public void OnSubscribeByPinCodeSuccess()
        {
            _carrierBillingPinInputPopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
            AnalyticsManager.Instance.LogEvent("Confirm subscription screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
        }

        public void OnSubscribeByPinCodeError()
        {
            _carrierBillingPinInputPopup.OnError(LocationProvider.Instance.GetString("CarrierSubscriptionFailed"));
        }

        /// <summary>
        /// The "not received" popup opens over the PIN popup, which stays open underneath. Both
        /// choices offered there lead back to phone entry.
        /// </summary>
        void PinCodeNotReceived(string ddd, string phone)
        {
            _carrierBillingPinNotReceivedOrangePopup = WindowsManager.Instance.CreateCarrierBillingPinNotReceivedPopup(ddd, phone, ResendPincode, CorrectPhone, ClosePinCodeNotReceivedPopup);
        }

        /// <summary>
        /// The fourth argument is false here and true in ResendPincode. That argument is the only
        /// difference between the two. Both close the optional "not received" popup and the PIN
        /// popup, then reopen phone entry with the number already filled in.
        /// </summary>
        void CorrectPhone (string ddd, string phone)
        {
            AnalyticsManager.Instance.LogEvent("CF2_PIN_PHONE_CORRECT_PHONE", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            if (_carrierBillingPinNotReceivedOrangePopup != null)
            {
                _carrierBillingPinNotReceivedOrangePopup.Close();
            }
            _carrierBillingPinInputPopup.Close();

            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd, phone, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, _sku);
        }

        void ResendPincode (string ddd, string phone)
        {
            AnalyticsManager.Instance.LogEvent("CF2_PIN_WAITING_RESEND_PINCODE", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            if (_carrierBillingPinNotReceivedOrangePopup != null)
            {
                _carrierBillingPinNotReceivedOrangePopup.Close();
            }
            _carrierBillingPinInputPopup.Close();

            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd, phone, _dddNineDigits, true, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, _sku);
        }

        public void ValidPinCode()
        {
            AnalyticsManager.Instance.LogEvent("CF2_PIN_VALID_PIN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
        }
        
        public void InvalidPinCode()
        {
            AnalyticsManager.Instance.LogEvent("CF2_PIN_INVALID_PIN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
        }

        /// <summary>
        /// The purchase and PIN-validity slots registered in PinCodeInputSubmit are cleared
        /// together once a result arrives.
        /// </summary>
        void RemovePinCodeInputPopupActions()
        {
            CarrierIABManager.purchaseSucceededEvent = null;
            CarrierIABManager.purchaseFailedEvent = null;
            
            CarrierIABManager.validPinCodeEvent = null;
            CarrierIABManager.invalidPinCodeEvent = null;
        }

        void ClosePinCodeInputPopup()
        {
            AnalyticsManager.Instance.LogEvent("CF2_PIN_EXIT", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            _carrierBillingPinInputPopup.Close();
            finishEvent.Fire();
        }

        /// <summary>
        /// Unlike the other close handlers, this one does not fire finishEvent. The user returns to
        /// the PIN popup still open beneath it.
        /// </summary>
        void ClosePinCodeNotReceivedPopup()
        {
            AnalyticsManager.Instance.LogEvent("CF2_PIN_NOT_RECEIVED_EXIT", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
            _carrierBillingPinNotReceivedOrangePopup.Close();
        }
    }
}
