/*
 * Subscription controllers expose IsValid and Subscribe. The BR variant always runs the carrier
 * popup flow; the CO variant first tries SubscriptionCarrierFlow3G over a 3G connection with a
 * waiting popup and falls back to the popup flow on failure. Every success detaches the active
 * flow's callbacks, marks the user subscribed, then notifies the flow or shows a success popup.
 */
using System;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public abstract class SubscriptionController
	{
		public abstract bool IsValid();
		
		public abstract void Subscribe();
	}

	public class SubscriptionControllerMidaLiaBR : SubscriptionController
	{
		private SubscriptionCarrierFlowPopup _subscriptionCarrierFlowPopup;
		
		private bool _isValid = false;

		/// <summary>
		/// Valid only with a non-empty sku; the popup flow exists only then, so Subscribe must be
		/// called only after IsValid returns true.
		/// </summary>
		public SubscriptionControllerMidaLiaBR(string sku, List<string> dddNineDigits, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
		{
			if(!string.IsNullOrEmpty(sku)) {
				_isValid = true;
				
				_subscriptionCarrierFlowPopup = new SubscriptionCarrierFlowPopup(sku, dddNineDigits, true, flowTemplate);					
			}
		}
		
		public override bool IsValid() {
			return _isValid;
		}
		
		/// <summary>
		/// Callbacks are attached before Start so every flow event reaches this controller.
		/// </summary>
		public override void Subscribe() {
			AnalyticsManager.Instance.LogEvent("Subscribe button clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA_BR);		
			
			AddPopupActions();
			_subscriptionCarrierFlowPopup.Start();															
		}
		
		//called when subscribe finish on server
		private void PopupSuccess() {
			RemovePopupActions();
			SubscriptionUtils.ResetOrigin();
						
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			_subscriptionCarrierFlowPopup.OnSubscribeSuccess();
		}
		
		//called when subscribe finish on server
		private void PopupFail(string error) {
			SubscriptionUtils.ResetOrigin();
			
			if(string.Equals(error, "NO_INTERNET")) {
				_subscriptionCarrierFlowPopup.OnSubscribeError(LocationProvider.Instance.GetString("InternetNotFoundKey"));	
			}
			else {
				_subscriptionCarrierFlowPopup.OnSubscribeError();
			}
		}
		
		//called when pincode page finish
		private void PopupSuccessByPincode() {
			RemovePopupActions();
			SubscriptionUtils.ResetOrigin();
			
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeSuccess();
		}
		
		//called when pincode page finish
		private void PopupFailByPincode() {
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeError();
		}
				
		/// <summary>
		/// finishEvent detaches every callback when the popup flow ends, whatever the outcome.
		/// </summary>
		private void AddPopupActions() {
			_subscriptionCarrierFlowPopup.successEvent = PopupSuccess;
			_subscriptionCarrierFlowPopup.failEvent = PopupFail;
			
			_subscriptionCarrierFlowPopup.successPinCodeEvent = PopupSuccessByPincode;
			_subscriptionCarrierFlowPopup.failPinCodeEvent = PopupFailByPincode;
			
			_subscriptionCarrierFlowPopup.finishEvent = RemovePopupActions;
		}
		
		private void RemovePopupActions() {
			_subscriptionCarrierFlowPopup.successEvent = null;
			_subscriptionCarrierFlowPopup.failEvent = null;
			
			_subscriptionCarrierFlowPopup.successPinCodeEvent = null;
			_subscriptionCarrierFlowPopup.failPinCodeEvent = null;
			
			_subscriptionCarrierFlowPopup.finishEvent = null;
		}
	}
	
	public class SubscriptionControllerMidaLiaCO : SubscriptionController
	{
		private SubscriptionCarrierFlowPopup _subscriptionCarrierFlowPopup;
		private SubscriptionCarrierFlow3G _subscriptionCarrierFlow3G;
		
		private bool _isValid = false;
		private bool _readHeader = false;
				
		private WaitingPopup _waitingPopup;
		
		private string _waitingTitle;
		private string _waitingMessage;
		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		/// <summary>
		/// Valid only with a non-empty sku, which also creates both flows; only the exact string
		/// "true" for readHeader enables the 3G flow.
		/// </summary>
		public SubscriptionControllerMidaLiaCO(string sku, string parentalGate, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate, 
				string waitingTitle, string waitingMessage, string readHeader)
		{
			if(!string.IsNullOrEmpty(sku)) {
				
				UnityEngine.Debug.Log("subsCo");
				_isValid = true;
				
				_subscriptionCarrierFlow3G = new SubscriptionCarrierFlow3G(sku);
				_subscriptionCarrierFlowPopup = new SubscriptionCarrierFlowPopup(sku, parentalGate, null, true, flowTemplate);

				_waitingTitle = waitingTitle;
				_waitingMessage = waitingMessage;
				
				_flowTemplate = flowTemplate;
				
				UnityEngine.Debug.Log("readHeader: " + readHeader);
				
				if(!string.IsNullOrEmpty(readHeader) && readHeader.Equals("true")) {
					_readHeader = true;
					
					UnityEngine.Debug.Log("_readHeader: " + _readHeader);
				}
			}
		}
		
		public override bool IsValid() {
			return _isValid;
		}
		
		/// <summary>
		/// Uses SubscriptionCarrierFlow3G only when connected via 3G with readHeader on; otherwise,
		/// or when that flow fails, the carrier popup flow runs.
		/// </summary>
		public override void Subscribe() {
			AnalyticsManager.Instance.LogEvent("Subscribe button clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA_CO);		
			
			UnityEngine.Debug.Log ("validating");
			
			bool is3G = PlatformUtils.IsConnectedVia3G();
			
			UnityEngine.Debug.Log("_readHeader: " + _readHeader);
			
			if(is3G && _readHeader) {
				UnityEngine.Debug.Log ("3g");
				
				// The waiting popup stays up until the 3G flow reports success, pending or
				// failure.
				_waitingPopup = WindowsManager.Instance.CreateWaitingPopup(_waitingTitle, _waitingMessage, _flowTemplate);
				
					
				_subscriptionCarrierFlow3G.successEvent = Flow3GSuccess;
				_subscriptionCarrierFlow3G.pendingEvent = Flow3GPending;
				_subscriptionCarrierFlow3G.failEvent = Flow3GFail;

				_subscriptionCarrierFlow3G.Start();
			}
			else {
				UnityEngine.Debug.Log ("wifi");
				AddPopupActions();
				_subscriptionCarrierFlowPopup.Start();
			}
		}
		
		/// <summary>
		/// Marks the user subscribed and shows the carrier billing success popup directly, since
		/// the popup flow never started on this path.
		/// </summary>
		private void Flow3GSuccess() {
			RemoveFlow3GActions();
			_waitingPopup.Close();
			
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
			AnalyticsManager.Instance.LogEvent("Confirm subscription screen opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
		}
		
		/// <summary>
		/// Pending leaves the subscription state unchanged and shows a one-button alert instead.
		/// </summary>
		private void Flow3GPending() {
			RemoveFlow3GActions();
			_waitingPopup.Close();		
			
			WindowsManager.Instance.ShowAlertPopupOneButton(_flowTemplate);	
		}
		
		/// <summary>
		/// The error text is not used; any failure falls back to the carrier popup flow with its
		/// callbacks attached.
		/// </summary>
		private void Flow3GFail(string error) {
			RemoveFlow3GActions();
			_waitingPopup.Close();
			
			AddPopupActions();
			_subscriptionCarrierFlowPopup.Start();	
		}
		
		private void RemoveFlow3GActions() {
			_subscriptionCarrierFlow3G.successEvent = null;
			_subscriptionCarrierFlow3G.pendingEvent = null;
			_subscriptionCarrierFlow3G.failEvent = null;
		}
		
		//called when subscribe finish on server
		private void PopupSuccess() {
			RemovePopupActions();
			SubscriptionUtils.ResetOrigin();
						
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			_subscriptionCarrierFlowPopup.OnSubscribeSuccess();
		}
		
		//called when subscribe finish on server
		private void PopupFail(string error) {
			SubscriptionUtils.ResetOrigin();
			
			if(string.Equals(error, "NO_INTERNET")) {
				_subscriptionCarrierFlowPopup.OnSubscribeError(LocationProvider.Instance.GetString("InternetNotFoundKey"));	
			}
			else if(string.Equals(error, "USER_HAS_NO_CREDIT")) {
				_subscriptionCarrierFlowPopup.OnSubscribeError(LocationProvider.Instance.GetString("ErrorOcurredNoCredit"));
			}
			else {				
				_subscriptionCarrierFlowPopup.OnSubscribeError(LocationProvider.Instance.GetString("ErrorOcurred"));
			}
		}
		
		//called when pincode page finish
		private void PopupSuccessByPincode() {
			RemovePopupActions();
			SubscriptionUtils.ResetOrigin();
			
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeSuccess();
		}
		
		//called when pincode page finish
		private void PopupFailByPincode() {
			_subscriptionCarrierFlowPopup.OnSubscribeByPinCodeError();
		}
				
		/// <summary>
		/// Same callback set as the BR controller; finishEvent detaches them all when the popup
		/// flow ends.
		/// </summary>
		private void AddPopupActions() {
			_subscriptionCarrierFlowPopup.successEvent = PopupSuccess;
			_subscriptionCarrierFlowPopup.failEvent = PopupFail;
			
			_subscriptionCarrierFlowPopup.successPinCodeEvent = PopupSuccessByPincode;
			_subscriptionCarrierFlowPopup.failPinCodeEvent = PopupFailByPincode;
			
			_subscriptionCarrierFlowPopup.finishEvent = RemovePopupActions;
		}
		
		private void RemovePopupActions() {
			_subscriptionCarrierFlowPopup.successEvent = null;
			_subscriptionCarrierFlowPopup.failEvent = null;
			
			_subscriptionCarrierFlowPopup.successPinCodeEvent = null;
			_subscriptionCarrierFlowPopup.failPinCodeEvent = null;
			
			_subscriptionCarrierFlowPopup.finishEvent = null;
		}
	}
}
