/*
 * Runs a subscription restore through one of two flows chosen by content location, attaching its
 * callbacks before starting. Success marks the user subscribed and then tells the flow; pincode
 * callbacks exist only for the carrier popup flow, which also detaches the callbacks when it
 * finishes.
 */
using System;
using System.Collections.Generic;
using Syvelix.BravaVo.Subscribe;

namespace Syvelix.BravaVo
{
	public class RestoreController
	{
		private RestoreFlow _restoreFlow;
		private RestoreCarrierFlowPopup _restoreCarrierFlowPopup;
		private RestoreKiwiFlow _restoreKiwiFlow;
	
		/// <summary>
		/// Location code "FR" selects RestoreKiwiFlow and any other location gets the carrier popup
		/// flow; the typed field left null shows which flow is in use.
		/// </summary>
		public RestoreController(string carrierSku, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate) {
			
			if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR")) {
				_restoreFlow = new RestoreKiwiFlow(carrierSku, flowTemplate);
				_restoreKiwiFlow = (RestoreKiwiFlow) _restoreFlow;
				_restoreCarrierFlowPopup = null;
			}			
			else {
				_restoreFlow = new RestoreCarrierFlowPopup(carrierSku, dddNineDigits, tryInterceptSMS, flowTemplate);
				_restoreKiwiFlow = null;
				_restoreCarrierFlowPopup = (RestoreCarrierFlowPopup) _restoreFlow;
			}
		}
		
		public bool IsValid() {
			return true;
		}				
		
		/// <summary>
		/// Callbacks are set before Start so events raised during the flow are handled here.
		/// </summary>
		public void Restore() {
			AddPopupActions();
			_restoreFlow.Start();
		}
		
		//called when restore finish on server
		private void PopupSuccess() {
			RemovePopupActions();
			
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			_restoreFlow.OnSubscribeSuccess();
		}
		
		//called when restore finish on server
		private void PopupFail(string error) {
			_restoreFlow.OnSubscribeError();
		}
		
		//called when pincode page finish
		private void PopupSuccessByPincode() {
			RemovePopupActions();
			
			SubscriptionManager.Instance.SetSubscribed(true, false);
			
			if(_restoreCarrierFlowPopup != null) {
				_restoreCarrierFlowPopup.OnSubscribeByPinCodeSuccess();
			}
		}
		
		//called when pincode page finish
		private void PopupFailByPincode() {
			if(_restoreCarrierFlowPopup != null) {
				_restoreCarrierFlowPopup.OnSubscribeByPinCodeError();
			}
		}
				
		/// <summary>
		/// Without the carrier flow, callbacks are detached only on success.
		/// </summary>
		private void AddPopupActions() {
			//from restore flow
			_restoreFlow.successEvent = PopupSuccess;
			_restoreFlow.failEvent = PopupFail;
						
			if(_restoreCarrierFlowPopup != null) {
				//only _restoreCarrierFlowPopup
				_restoreCarrierFlowPopup.successPinCodeEvent = PopupSuccessByPincode;
				_restoreCarrierFlowPopup.failPinCodeEvent = PopupFailByPincode;	
				_restoreCarrierFlowPopup.finishEvent = RemovePopupActions;
			}
		}
		
		private void RemovePopupActions() {
			_restoreFlow.successEvent = null;
			_restoreFlow.failEvent = null;
			
			if(_restoreCarrierFlowPopup != null) {
				_restoreCarrierFlowPopup.successPinCodeEvent = null;
				_restoreCarrierFlowPopup.failPinCodeEvent = null;
				_restoreCarrierFlowPopup.finishEvent = null;
			}
		}
	}
}
