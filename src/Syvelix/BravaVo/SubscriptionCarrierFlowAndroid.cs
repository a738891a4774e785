/*
 * Subscribes through the carrier without user input when the device reports its own number. Start
 * normalizes that number into an area code plus phone number and resolves the carrier from it. It
 * then asks CarrierIAB to send a PIN code for the SKU, swapping single-slot CarrierIABManager
 * callbacks in and out at each step. A missing number, an unresolved carrier or a send error fires
 * failEvent with an empty string, and a sent PIN fires successEvent. Each step also logs an
 * analytics event.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Syvelix.BravaVo
{
	public class SubscriptionCarrierFlowAndroid : SubscriptionFlow
	{
		private string _msisdn;

		private string _sku;

		/// <summary>
		/// Area codes whose numbers take a leading 9; GetMsisdn inserts it into 8-digit numbers
		/// from these areas.
		/// </summary>
		private List<string> _dddNineDigits;

		public SubscriptionCarrierFlowAndroid(string sku, List<string> dddNineDigits)
		{
			_sku = sku;
			_dddNineDigits = dddNineDigits;
		}

		public override void Start()
		{
			string msisdn = GetMsisdn();
			// Null or empty means the device number was missing or did not fit the accepted
			// lengths.
			if (!string.IsNullOrEmpty(msisdn))
			{
				AnalyticsManager.Instance.LogEvent("CF2_CHECK_GOOGLE_API_AUTH_HAS_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
				_msisdn = msisdn;
				CarrierIABManager.getCarrierSuccess = GetCarrierSuccess;
				CarrierIABManager.getCarrierFailed = GetCarrierFail;
				CarrierIAB.GetCarrierId(_msisdn);
			}
			else
			{
				AnalyticsManager.Instance.LogEvent("CF2_CHECK_GOOGLE_API_SEND_SMS_NO_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
				failEvent.Fire(string.Empty);
			}
		}

		private void GetCarrierSuccess(string carrierId)
		{
			RemoveGetCarrierActions();
			AnalyticsManager.Instance.LogEvent("CF2_AUTH_VALID_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			CarrierIABManager.sendPincodeSucceessEvent = SendPinCodeSuccess;
			CarrierIABManager.sendPincodeErrorEvent = SendPinCodeError;
			// _msisdn comes from GetMsisdn, so its first two characters are the area code and the
			// rest is the number.
			string ddd = _msisdn.Substring(0, 2);
			string phone = _msisdn.Substring(2, _msisdn.Length - 2);
			CarrierIAB.SendPincode(ddd, phone, carrierId, _sku);
		}

		private void GetCarrierFail(string error)
		{
			RemoveGetCarrierActions();
			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_SMS_INVALID_MSISDN", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			failEvent.Fire(string.Empty);
		}

		private void SendPinCodeSuccess()
		{
			RemoveSendPinCodeActions();
			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_PINCODE_SUCCESS", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			successEvent.Fire();
		}

		private void SendPinCodeError()
		{
			RemoveSendPinCodeActions();
			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_SMS_SEND_PINCODE_ERROR", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			failEvent.Fire(string.Empty);
		}

		private void RemoveSendPinCodeActions()
		{
			CarrierIABManager.sendPincodeSucceessEvent = null;
			CarrierIABManager.sendPincodeErrorEvent = null;
		}

		private void RemoveGetCarrierActions()
		{
			CarrierIABManager.getCarrierSuccess = null;
			CarrierIABManager.getCarrierFailed = null;
		}

		private string GetMsisdn()
		{
			string deviceNumber = PlatformUtils.GetMsisdn();
			string msisdn = null;
			if (!string.IsNullOrEmpty(deviceNumber))
			{
				// Keeps digits only; after that only 12 or 13 digits are accepted, and the first
				// two are skipped.
				deviceNumber = Regex.Replace(deviceNumber, "[^0-9]", string.Empty);
				if (deviceNumber.Length == 12 || deviceNumber.Length == 13)
				{
					string ddd = deviceNumber.Substring(2, 2);
					string phone = deviceNumber.Substring(4, deviceNumber.Length - 4);
					// Example: "991112345678" gives area "11" and "12345678". If "11" is listed
					// the result is "11912345678", otherwise "1112345678". A 9-digit number is
					// kept only for a listed area; anything else returns null.
					if (phone.Length == 8 && _dddNineDigits.Contains(ddd))
					{
						msisdn = ddd + "9" + phone;
					}
					else if (phone.Length == 8 || (phone.Length == 9 && _dddNineDigits.Contains(ddd)))
					{
						msisdn = ddd + phone;
					}
				}
			}
			return msisdn;
		}
	}
}
