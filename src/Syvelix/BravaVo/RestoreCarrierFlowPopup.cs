/*
 * Restores a carrier subscription by asking for a phone number, resolving its carrier, and
 * submitting a restore request. When PIN capture times out, it falls back to a PIN-entry popup.
 * Each step assigns handlers to CarrierIABManager's single-slot static callbacks just before
 * calling CarrierIAB, and clears them once a result arrives. Results reach the owner through
 * successEvent/failEvent for the phone step and successPinCodeEvent/failPinCodeEvent for the PIN
 * step, and through finishEvent when the user closes the phone or PIN popup. The owner answers
 * with OnSubscribeSuccess/OnSubscribeError or their PinCode variants, which update the popup that
 * is open.
 */
using System;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class RestoreCarrierFlowPopup : RestoreFlow
	{
		public Action successPinCodeEvent;

		public Action failPinCodeEvent;

		/// <summary>
		/// Fired when the user closes the phone or PIN popup; closing the not-received popup does
		/// not fire it.
		/// </summary>
		public Action finishEvent;

		private CarrierBillingPhoneInputPopup _carrierBillingPhoneInputPopup;

		private CarrierBillingPinInputPopup _carrierBillingPinInputPopup;

		private CarrierBillingPinNotReceivedOrangePopup _carrierBillingPinNotReceivedOrangePopup;

		/// <summary>
		/// SKU sent with the restore request; it can switch from ScenarioManager's Sku1 to Sku2 on
		/// a failed attempt.
		/// </summary>
		private string _sku;

		private List<string> _dddNineDigits;

		private bool _tryInterceptSMS;

		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		/// <summary>
		/// Counts submits plus retries, and is never reset. First submit sets 1, the first failure
		/// sets 2 and retries, and a second failure fires failEvent. A later submit starts at 3, so
		/// its first failure fires failEvent directly.
		/// </summary>
		private int callSku;

		/// <summary>
		/// Carrier id from the last GetCarrierSuccess, reused by the retry in PhoneInputPopupFail
		/// without resolving the carrier again.
		/// </summary>
		private string carrierId = string.Empty;

		public RestoreCarrierFlowPopup(string sku, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
		{
			// A non-empty Sku1 from ScenarioManager takes precedence over the sku argument.
			if (!string.IsNullOrEmpty(ScenarioManager.Instance.Sku1))
			{
				_sku = ScenarioManager.Instance.Sku1;
			}
			else
			{
				_sku = sku;
			}
			_dddNineDigits = dddNineDigits;
			_tryInterceptSMS = tryInterceptSMS;
			_flowTemplate = flowTemplate;
		}

		public override void Start()
		{
			// Start only opens the phone popup with empty prefills; nothing is sent until the user
			// submits.
			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(string.Empty, string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, string.Empty);
		}

		private void PhoneInputPopupSubmit(string ddd, string phone)
		{
			// Assignment, not +=, so any handler registered earlier on these slots is replaced.
			CarrierIABManager.getCarrierSuccess = GetCarrierSuccess;
			CarrierIABManager.getCarrierFailed = GetCarrierFailed;
			UnityEngine.Debug.Log("first run");
			// Area code and number are joined with no separator, e.g. "11" + "12345678" gives
			// "1112345678".
			CarrierIAB.GetCarrierId(ddd + phone);
			callSku++;
		}

		private void GetCarrierSuccess(string carrierId)
		{
			// Cleared first so later carrier callbacks no longer reach this flow.
			RemoveGetCarrierActions();
			this.carrierId = carrierId;
			_carrierBillingPhoneInputPopup.StartCountdown();
			// Reads the number back from the popup, since the retry path calls this method without
			// the submitted arguments.
			string ddd = _carrierBillingPhoneInputPopup.GetDDD();
			string phone = _carrierBillingPhoneInputPopup.GetPhone();
			CarrierIABManager.restoreSucceededEvent = PhoneInputPopupSuccess;
			CarrierIABManager.restorePinCodeCaptureTimedOutEvent = PhoneInputPopupTimeOut;
			CarrierIABManager.restoreFailedEvent = PhoneInputPopupFail;
			UnityEngine.Debug.Log("run " + callSku + "Sku: " + _sku);
			// One of three restore callbacks follows: success, PIN-capture timeout (hands over to
			// the PIN popup), or failure (may retry).
			CarrierIAB.RestoreSubscriptionSubmit(ddd, phone, carrierId, _sku, _tryInterceptSMS);
		}

		private void GetCarrierFailed(string error)
		{
			RemoveGetCarrierActions();
			// "NO_INTERNET" gets its own message; any other error is shown with the minimum-length
			// message.
			if (string.Equals(error, "NO_INTERNET"))
			{
				_carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("InternetNotFoundKey"));
			}
			else
			{
				_carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("TelephoneMinLength"));
			}
		}

		private void RemoveGetCarrierActions()
		{
			CarrierIABManager.getCarrierSuccess = null;
			CarrierIABManager.getCarrierFailed = null;
		}

		private void PhoneInputPopupSuccess()
		{
			RemovePhoneInputPopupActions();
			successEvent.Fire();
		}

		private void PhoneInputPopupTimeOut(string ddd, string phone)
		{
			RemovePhoneInputPopupActions();
			// On timeout the phone popup is closed and replaced by the PIN popup for the same
			// number.
			_carrierBillingPhoneInputPopup.Close();
			_carrierBillingPinInputPopup = WindowsManager.Instance.CreateCarrierBillingPinInputPopup(ddd, phone, PinCodeInputSubmit, PinCodeNotReceived, CorrectPhone, ResendPincode, ClosePinCodeInputPopup, _flowTemplate);
		}

		private void PhoneInputPopupFail(string error)
		{
			// Retries once with the stored carrierId; when Sku1 is set, the retry uses Sku2.
			if (callSku < 2)
			{
				callSku++;
				if (!string.IsNullOrEmpty(ScenarioManager.Instance.Sku1))
				{
					_sku = ScenarioManager.Instance.Sku2;
				}
				GetCarrierSuccess(carrierId);
			}
			else
			{
				RemovePhoneInputPopupActions();
				// Handlers are cleared only on the final failure; a retry re-registers them in
				// GetCarrierSuccess.
				failEvent.Fire(error);
			}
		}

		public override void OnSubscribeSuccess()
		{
			// Acts on the phone popup; a success reached through the PIN popup goes through
			// OnSubscribeByPinCodeSuccess instead.
			_carrierBillingPhoneInputPopup.Close();
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
		}

		public override void OnSubscribeError()
		{
			_carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("ErrorOcurredTelcel"));
		}

		private void RemovePhoneInputPopupActions()
		{
			CarrierIABManager.restoreSucceededEvent = null;
			CarrierIABManager.restorePinCodeCaptureTimedOutEvent = null;
			CarrierIABManager.restoreFailedEvent = null;
		}

		private void ClosePhoneInputPopup()
		{
			_carrierBillingPhoneInputPopup.Close();
			finishEvent.Fire();
		}

		private void PinCodeInputSubmit(string pinCode)
		{
			// Only success and failure are registered for the PIN step; the timeout slot was
			// cleared before the PIN popup opened.
			CarrierIABManager.restoreSucceededEvent = PinCodeInputPopupSuccess;
			CarrierIABManager.restoreFailedEvent = PinCodeInputPopupFail;
			CarrierIAB.RestoreSubmitPinCode(pinCode);
		}

		private void PinCodeInputPopupSuccess()
		{
			RemovePinCodeInputPopupActions();
			successPinCodeEvent.Fire();
		}

		private void PinCodeInputPopupFail(string error)
		{
			RemovePinCodeInputPopupActions();
			// The error text is dropped because failPinCodeEvent takes no argument.
			failPinCodeEvent.Fire();
		}

		public void OnSubscribeByPinCodeSuccess()
		{
			_carrierBillingPinInputPopup.Close();
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
		}

		public void OnSubscribeByPinCodeError()
		{
			_carrierBillingPinInputPopup.OnError(LocationProvider.Instance.GetString("ErrorOcurredTelcel"));
		}

		private void PinCodeNotReceived(string ddd, string phone)
		{
			_carrierBillingPinNotReceivedOrangePopup = WindowsManager.Instance.CreateCarrierBillingPinNotReceivedPopup(ddd, phone, ResendPincode, CorrectPhone, ClosePinCodeNotReceivedPopup);
		}

		private void CorrectPhone(string ddd, string phone)
		{
			// Null check because the not-received popup exists only after PinCodeNotReceived has
			// run.
			if (_carrierBillingPinNotReceivedOrangePopup != null)
			{
				_carrierBillingPinNotReceivedOrangePopup.Close();
			}
			_carrierBillingPinInputPopup.Close();
			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd, phone, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, string.Empty);
		}

		private void ResendPincode(string ddd, string phone)
		{
			if (_carrierBillingPinNotReceivedOrangePopup != null)
			{
				_carrierBillingPinNotReceivedOrangePopup.Close();
			}
			_carrierBillingPinInputPopup.Close();
			// Same as CorrectPhone except that the fourth argument to the phone popup is true
			// instead of false.
			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd, phone, _dddNineDigits, true, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate, string.Empty);
		}

		private void RemovePinCodeInputPopupActions()
		{
			CarrierIABManager.restoreSucceededEvent = null;
			CarrierIABManager.restoreFailedEvent = null;
		}

		private void ClosePinCodeInputPopup()
		{
			_carrierBillingPinInputPopup.Close();
			finishEvent.Fire();
		}

		private void ClosePinCodeNotReceivedPopup()
		{
			// Leaves the PIN popup open and fires no event.
			_carrierBillingPinNotReceivedOrangePopup.Close();
		}
	}
}
