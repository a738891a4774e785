/*
 * Picks and chains subscription flows. The constructor validates its inputs, builds the flows and,
 * on the carrier path, saves the area-code list, carrier SKU, waiting texts and template to
 * PlayerPrefs. Subscribe starts the Google flow or, after an optional opt-in, picks Fortumo for
 * location FR, the automatic Android flow when a SIM is present, or the manual popup flow. An
 * Android failure falls through to SMS, and an SMS failure to the popup flow. Each flow's events
 * are wired just before its Start.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public class SubscriptionControllerBravaVo : SubscriptionController
	{
		private SubscriptionCarrierFlowAndroid _subscriptionCarrierFlowAndroid;

		private SubscriptionCarrierFlowSMS _subscriptionCarrierFlowSMS;

		private SubscriptionCarrierFlowPopup _subscriptionCarrierFlowPopup;

		private SubscriptionGoogleFlow _subscriptionGoogleFlow;

		private SubscriptionFortumoFlow _subscriptionFortumoFlow;

		private bool _isValid;

		private WaitingPopup _waitingPopup;

		private string _waitingTitle;

		private string _waitingMessage;

		private bool _isCarrierFlow;

		private bool _hasOptin;

		private string _optinTitle;

		private string _optinMessage;

		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		/// <summary>
		/// PlayerPrefs keys written by the constructor on the carrier path.
		/// </summary>
		public static string DDD_NINE_DIGITS_KEY = "DDD_NINE_DIGITS_KEY";

		public static string CARRIER_SKU_KEY = "CARRIER_SKU_KEY";

		public static string WAITING_TITLE_KEY = "WAITING_TITLE_KEY";

		public static string WAITING_MESSAGE_KEY = "WAITING_MESSAGE_KEY";

		public static string FLOW_TEMPLATE_KEY = "FLOW_TEMPLATE_KEY";

		public SubscriptionControllerBravaVo(string carrierSku, string googleSku, List<string> dddNineDigits, string waitingTitle, string waitingMessage, bool isCarrierFlow, bool hasOptin, string optinTitle, string optinMessage, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
		{
			// The carrier path needs a carrier SKU plus either a Fortumo SKU, which skips the
			// other checks, or all of the following: a non-empty area-code list, both waiting
			// texts, and opt-in texts when opt-in is on. For example, "a.fortumo.1" with a null
			// list is accepted.
			if (isCarrierFlow && !string.IsNullOrEmpty(carrierSku) && (IsFortumoSKU(carrierSku) || (ValidateDDDNineDigits(dddNineDigits, carrierSku) && ValidateWaitingPopupParameters(waitingTitle, waitingMessage) && ValidateOptinPopupParameters(hasOptin, optinTitle, optinMessage))))
			{
				_isValid = true;
				_subscriptionCarrierFlowAndroid = new SubscriptionCarrierFlowAndroid(carrierSku, dddNineDigits);
				_subscriptionCarrierFlowSMS = new SubscriptionCarrierFlowSMS(carrierSku);
				_subscriptionCarrierFlowPopup = new SubscriptionCarrierFlowPopup(carrierSku, dddNineDigits, true, flowTemplate);
				_subscriptionFortumoFlow = new SubscriptionFortumoFlow(carrierSku);
				// For a Fortumo SKU, a Google SKU adds the fallback that FortumoNotSupported
				// starts.
				if (IsFortumoSKU(carrierSku) && !string.IsNullOrEmpty(googleSku))
				{
					_subscriptionGoogleFlow = new SubscriptionGoogleFlow(googleSku);
				}
				_waitingTitle = waitingTitle;
				_waitingMessage = waitingMessage;
				_isCarrierFlow = isCarrierFlow;
				_hasOptin = hasOptin;
				_optinTitle = optinTitle;
				_optinMessage = optinMessage;
				_flowTemplate = flowTemplate;
				// Settings are persisted only on the carrier path; the Google-only path saves
				// nothing.
				string dddNineDigitsJson = Json.Serialize(dddNineDigits);
				PlayerPrefs.SetString(DDD_NINE_DIGITS_KEY, dddNineDigitsJson);
				PlayerPrefs.SetString(CARRIER_SKU_KEY, carrierSku);
				PlayerPrefs.SetString(WAITING_TITLE_KEY, waitingTitle);
				PlayerPrefs.SetString(WAITING_MESSAGE_KEY, waitingMessage);
				PlayerPrefs.SetInt(FLOW_TEMPLATE_KEY, (int)flowTemplate);
			}
			else if (!isCarrierFlow && !string.IsNullOrEmpty(googleSku))
			{
				_isValid = true;
				_subscriptionGoogleFlow = new SubscriptionGoogleFlow(googleSku);
			}
		}

		private bool IsFortumoSKU(string carrierSku)
		{
			// Case-sensitive substring test: "x.fortumo.1" matches, "x.Fortumo.1" does not. It is
			// only reached after carrierSku is checked non-empty.
			return carrierSku.Contains("fortumo");
		}

		private bool ValidateDDDNineDigits(List<string> dddNineDigits, string carrierSku)
		{
			// A null or empty list fails.
			if (dddNineDigits != null && dddNineDigits.Count > 0)
			{
				return true;
			}
			return false;
		}

		private bool ValidateWaitingPopupParameters(string title, string message)
		{
			if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
			{
				return true;
			}
			return false;
		}

		private bool ValidateOptinPopupParameters(bool hasOptin, string title, string message)
		{
			// With opt-in off any texts pass; with it on, both title and message must be
			// non-empty.
			if (!hasOptin || (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message)))
			{
				return true;
			}
			return false;
		}

		public override bool IsValid()
		{
			// True only when the constructor accepted its inputs and built the flows Subscribe
			// relies on.
			return _isValid;
		}

		public override void Subscribe()
		{
			AnalyticsManager.Instance.LogEvent("Subscribe button clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			Dictionary<string, string> analyticsMetadata = new Dictionary<string, string>();
			analyticsMetadata.Add("name", _flowTemplate.ToString());
			// The second event carries the flow template name as metadata.
			AnalyticsManager.Instance.LogEvent("Scenario - Flow Template", analyticsMetadata, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);
			if (_isCarrierFlow)
			{
				if (_hasOptin)
				{
					// StartCarrierFlow is handed to the confirmation dialog as its callback, so
					// the carrier flow starts from there, not here.
					WindowsManager.Instance.ShowSubscriptionConfirmation(_optinTitle, _optinMessage, StartCarrierFlow, _flowTemplate);
				}
				else
				{
					StartCarrierFlow();
				}
			}
			else
			{
				_subscriptionGoogleFlow.Start();
			}
		}

		private void StartCarrierFlow()
		{
			bool hasSimcard = PlatformUtils.HasSimcard();
			string chipPart = (hasSimcard ? "_HAS_CHIP" : "_NO_CHIP");
			string internetPart = (PlatformUtils.IsConnected() ? "_HAS_INTERNET" : "_NO_INTERNET");
			// The event name is built from both checks; for example, a SIM with no connection
			// gives "CF2_HAS_CHIP_NO_INTERNET_CHECK_GOOGLE_API".
			AnalyticsManager.Instance.LogEvent("CF2" + chipPart + internetPart + "_CHECK_GOOGLE_API", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			// Location is checked first, so FR always takes Fortumo whatever the SIM state.
			if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR"))
			{
				AnalyticsManager.Instance.LogEvent("Fortumo Flow - Started", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
				_subscriptionFortumoFlow.successEvent = FortumoFlowSuccess;
				_subscriptionFortumoFlow.failEvent = FortumoFlowFail;
				_subscriptionFortumoFlow.notSupportedEvent = FortumoNotSupported;
				_subscriptionFortumoFlow.Start();
			}
			else if (hasSimcard)
			{
				// This waiting popup is shared with the SMS fallback; Android success or either
				// SMS outcome closes it.
				_waitingPopup = WindowsManager.Instance.CreateWaitingPopup(_waitingTitle, _waitingMessage, _flowTemplate);
				_subscriptionCarrierFlowAndroid.successEvent = AndroidFlowSuccess;
				_subscriptionCarrierFlowAndroid.failEvent = AndroidFlowFail;
				_subscriptionCarrierFlowAndroid.Start();
			}
			else
			{
				AddPopupActions();
				_subscriptionCarrierFlowPopup.Start();
			}
		}

		private void AndroidFlowSuccess()
		{
			RemoveAndroidFlowActions();
			_waitingPopup.Close();
			WindowsManager.Instance.ShowAlertPopupOneButton(_flowTemplate);
			SubscriptionManager.Instance.SetSubscribed(true, false);
		}

		private void AndroidFlowFail(string error)
		{
			RemoveAndroidFlowActions();
			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_SMS_ERROR", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			// Falls back to SMS without closing the waiting popup, which stays up during the SMS
			// attempt.
			_subscriptionCarrierFlowSMS.successEvent = SMSFlowSuccess;
			_subscriptionCarrierFlowSMS.failEvent = SMSFlowFail;
			_subscriptionCarrierFlowSMS.Start();
		}

		private void SMSFlowSuccess()
		{
			RemoveSMSFlowActions();
			AnalyticsManager.Instance.LogEvent("CF2_SEND_SMS_PROCESSING_SMS_SENT", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			_waitingPopup.Close();
			SubscriptionManager.Instance.SetSubscribed(true, false);
			WindowsManager.Instance.ShowAlertPopupOneButton(_flowTemplate);
		}

		private void SMSFlowFail(string error)
		{
			RemoveSMSFlowActions();
			AnalyticsManager.Instance.LogEvent("CF2_SEND_SMS_PHONE_SMS_ERROR", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			_waitingPopup.Close();
			// After SMS fails, the manual popup flow takes over with freshly assigned handlers.
			AddPopupActions();
			_subscriptionCarrierFlowPopup.Start();
		}

		private void PopupSuccess()
		{
			RemovePopupActions();
			AnalyticsManager.Instance.LogEvent("CF2_WAITING_CHECK_AUTH_MANUAL_PIN_RECEIVED", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			AnalyticsManager.Instance.LogEvent("CF2_CHECK_AUTH_MANUAL_SUCCESS", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			SubscriptionManager.Instance.SetSubscribed(true, false);
			_subscriptionCarrierFlowPopup.OnSubscribeSuccess();
		}

		/// <summary>
		/// Handlers stay registered so the user can retry from the open popup.
		/// </summary>
		private void PopupFail(string error)
		{
			AnalyticsManager.Instance.LogEvent("CF2_CHECK_AUTH_MANUAL_PIN_ERROR", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			_subscriptionCarrierFlowPopup.OnSubscribeError();
		}

		/// <summary>
		/// Fortumo success and failure only log and unhook; the subscribed state is not set here.
		/// </summary>
		private void FortumoFlowSuccess()
		{
			RemoveFortumoFlowActions();
			AnalyticsManager.Instance.LogEvent("Fortumo Flow - Success", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
		}

		private void FortumoFlowFail(string error)
		{
			RemoveFortumoFlowActions();
			AnalyticsManager.Instance.LogEvent("Fortumo Flow - Fail", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
		}

		private void FortumoNotSupported(string error)
		{
			RemoveFortumoFlowActions();
			// Falls back to Google only if the constructor built that flow for a Fortumo SKU;
			// otherwise it shows a localized failure message.
			if (_subscriptionGoogleFlow != null)
			{
				_subscriptionGoogleFlow.Start();
			}
			else
			{
				WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("KiwiSubscriptionFailedTitle"), LocationProvider.Instance.GetString("KiwiSubscriptionFailedMessage"), null);
			}
			Debug.Log("Fortumo Subscription not supported");
			AnalyticsManager.Instance.LogEvent("Fortumo Flow - NotSupported", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
		}

		private void PopupSuccessByPincode()
		{
			RemovePopupActions();
			AnalyticsManager.Instance.LogEvent("CF2_CHECK_AUTH_MANUAL_SUCCESS", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			SubscriptionManager.Instance.SetSubscribed(true, false);
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeSuccess();
		}

		/// <summary>
		/// Like PopupFail, this keeps the handlers for another PIN attempt.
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
			// Closing a popup clears every handler, so later results from that popup no longer
			// reach this controller.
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

		private void RemoveSMSFlowActions()
		{
			_subscriptionCarrierFlowSMS.successEvent = null;
			_subscriptionCarrierFlowSMS.failEvent = null;
		}

		private void RemoveAndroidFlowActions()
		{
			_subscriptionCarrierFlowAndroid.successEvent = null;
			_subscriptionCarrierFlowAndroid.failEvent = null;
		}

		private void RemoveFortumoFlowActions()
		{
			_subscriptionFortumoFlow.successEvent = null;
			_subscriptionFortumoFlow.failEvent = null;
			_subscriptionFortumoFlow.notSupportedEvent = null;
		}
	}
}
