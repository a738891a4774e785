/*
 * Subscribes through the carrier for one SKU. It tries one-click 3G billing first and falls back
 * to the manual popup flow. Subscribe picks 3G only when connected over 3G, and shows a waiting
 * popup that every 3G outcome closes. A 3G failure hands over to the popup flow. Popup handlers
 * are assigned before each popup Start and cleared on success or when the user closes the popup.
 * Failures keep them so the user can retry.
 */
using System;

namespace Syvelix.BravaVo
{
	public class SubscriptionControllerMidaLiaMX : SubscriptionController
	{
		private SubscriptionCarrierFlow3G _subscriptionCarrierFlow3G;

		private SubscriptionCarrierFlowPopup _subscriptionCarrierFlowPopup;

		private bool _isValid;

		private WaitingPopup _waitingPopup;

		private string _waitingTitle;

		private string _waitingMessage;

		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		public SubscriptionControllerMidaLiaMX(string sku, string waitingTitle, string waitingMessage, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
		{
			// All three strings must be non-empty; otherwise nothing is built and IsValid returns
			// false.
			if (!string.IsNullOrEmpty(sku) && !string.IsNullOrEmpty(waitingTitle) && !string.IsNullOrEmpty(waitingMessage))
			{
				_isValid = true;
				_subscriptionCarrierFlow3G = new SubscriptionCarrierFlow3G(sku);
				// The popup flow here gets no area-code list.
				_subscriptionCarrierFlowPopup = new SubscriptionCarrierFlowPopup(sku, null, true, flowTemplate);
				_waitingTitle = waitingTitle;
				_waitingMessage = waitingMessage;
				_flowTemplate = flowTemplate;
			}
		}

		public override bool IsValid()
		{
			return _isValid;
		}

		public override void Subscribe()
		{
			AnalyticsManager.Instance.LogEvent("Subscribe button clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA_MX);
			if (PlatformUtils.IsConnectedVia3G())
			{
				_waitingPopup = WindowsManager.Instance.CreateWaitingPopup(_waitingTitle, _waitingMessage, _flowTemplate);
				_subscriptionCarrierFlow3G.successEvent = Flow3GSuccess;
				_subscriptionCarrierFlow3G.pendingEvent = Flow3GPending;
				_subscriptionCarrierFlow3G.failEvent = Flow3GFail;
				_subscriptionCarrierFlow3G.Start();
			}
			else
			{
				AddPopupActions();
				_subscriptionCarrierFlowPopup.Start();
			}
		}

		private void Flow3GSuccess()
		{
			RemoveFlow3GActions();
			_waitingPopup.Close();
			SubscriptionManager.Instance.SetSubscribed(true, false);
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
			AnalyticsManager.Instance.LogEvent("Confirm subscription screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
		}

		private void Flow3GPending()
		{
			RemoveFlow3GActions();
			_waitingPopup.Close();
			// Pending only informs the user; the subscribed state is not set.
			WindowsManager.Instance.ShowAlertPopupOneButton(_flowTemplate);
		}

		private void Flow3GFail(string error)
		{
			// The 3G error text is discarded before falling back to the popup flow.
			RemoveFlow3GActions();
			_waitingPopup.Close();
			AddPopupActions();
			_subscriptionCarrierFlowPopup.Start();
		}

		private void RemoveFlow3GActions()
		{
			_subscriptionCarrierFlow3G.successEvent = null;
			_subscriptionCarrierFlow3G.pendingEvent = null;
			_subscriptionCarrierFlow3G.failEvent = null;
		}

		private void PopupSuccess()
		{
			RemovePopupActions();
			SubscriptionUtils.ResetOrigin();
			SubscriptionManager.Instance.SetSubscribed(true, false);
			_subscriptionCarrierFlowPopup.OnSubscribeSuccess();
		}

		private void PopupFail(string error)
		{
			// The origin is reset on every popup success or failure outside the PIN step.
			SubscriptionUtils.ResetOrigin();
			// "NO_INTERNET" is replaced by a localized message; any other error text is passed on
			// unchanged.
			if (string.Equals(error, "NO_INTERNET"))
			{
				_subscriptionCarrierFlowPopup.OnSubscribeError(LocationProvider.Instance.GetString("InternetNotFoundKey"));
			}
			else
			{
				_subscriptionCarrierFlowPopup.OnSubscribeError(error);
			}
		}

		private void PopupSuccessByPincode()
		{
			RemovePopupActions();
			SubscriptionUtils.ResetOrigin();
			SubscriptionManager.Instance.SetSubscribed(true, false);
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeSuccess();
		}

		/// <summary>
		/// Unlike PopupFail, a PIN failure neither resets the origin nor clears handlers.
		/// </summary>
		private void PopupFailByPincode()
		{
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeError();
		}

		private void AddPopupActions()
		{
			_subscriptionCarrierFlowPopup.successEvent = PopupSuccess;
			_subscriptionCarrierFlowPopup.failEvent = PopupFail;
			_subscriptionCarrierFlowPopup.successPinCodeEvent = PopupSuccessByPincode;
			_subscriptionCarrierFlowPopup.failPinCodeEvent = PopupFailByPincode;
			_subscriptionCarrierFlowPopup.finishEvent = RemovePopupActions;
		}

		private void RemovePopupActions()
		{
			_subscriptionCarrierFlowPopup.successEvent = null;
			_subscriptionCarrierFlowPopup.failEvent = null;
			_subscriptionCarrierFlowPopup.successPinCodeEvent = null;
			_subscriptionCarrierFlowPopup.failPinCodeEvent = null;
			_subscriptionCarrierFlowPopup.finishEvent = null;
		}
	}
}
