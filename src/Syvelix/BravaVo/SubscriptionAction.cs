/*
 * Builds a subscription controller from context values at construction time, and Execute later
 * just calls Subscribe on it. The constructor also writes IsCarrierFlow and HasOptin on the shared
 * AnalyticsManager, so each new instance overwrites them, including those created for popup
 * buttons. The last one constructed wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public class SubscriptionAction : ScenarioAction
    {
		private const string DddNineDigitsKey = "ddd_nine_digits";
		private const string ExchangePaymentMethodTitleKey = "exchange_payment_method_title";
		private const string ExchangePaymentMethodMessageKey = "exchange_payment_method_message";
		private const string OptinMessageKey = "optin_message";
		private const string OptinTitleKey = "optin_title";
		private const string CarrierSkuKey = "product_carrier_sku";
		private const string GoogleSkuKey = "product_sku";
		private const string WaitingTitleKey = "waiting_title";
		private const string WaitingMessageKey = "waiting_message";
		private const string PaymentTypeKey = "payment_type";
		private const string FlowTemplateKey = "flow_template";
		//--- Templates
		private const string FlowTemplateBlue = "blue";
		private const string FlowTemplateOrange = "orange";
		//--- Parental gate word
		private const string ParentalGateKey = "parental_gate";
		private const string ReadHeaderKey = "read_header";
		

		//--- Payment methods
		private const string PaymentTypeGoogle = "payment_google";
		private const string PaymentTypeCarrier = "payment_carrier";


		private SubscriptionController _subscriptionController;

		public enum SubscriptionPopupFlowTemplate {Blue=0, Orange=1};

		private string _carrierSku;
		private List<string> _dddNineDigits;
		private string _googleSku;
		private SubscriptionPopupFlowTemplate _flowTemplate;
		private bool _hasOptin;
		private string _optinTitle;
		private string _optinMessage;
		private string _waitingTitle;
		private string _waitingMessage;
		private bool _isCarrierFlow;
		private string _parentalGate;
		private string _readHeader;

        private bool _nativeCall;

		public SubscriptionAction(Dictionary<string, string> context, string sku = "", bool nativeCall = false)
        {
			_nativeCall = nativeCall;
            _dddNineDigits = new List<string>();
            if(context.ContainsKey(DddNineDigitsKey))
            {
                // Splits on commas without trimming, so "11, 21" gives "11" and " 21". An empty
                // value gives a list holding one empty string.
                _dddNineDigits = new List<string>(context[DddNineDigitsKey].Split(new char[]{','}));
            }

			_optinTitle = ExtractFromContext(context, OptinTitleKey);
			_optinMessage = ExtractFromContext(context, OptinMessageKey);
			_parentalGate = ExtractFromContext(context, ParentalGateKey);

			// A non-empty sku argument overrides the context's carrier sku, and an empty one falls
			// back to "product_carrier_sku".
			if(string.IsNullOrEmpty(sku))
			{
				_carrierSku = ExtractFromContext(context, CarrierSkuKey);
			}
			else
			{
				_carrierSku = sku;
			}
			// The Google sku always comes from the context. In the popup path the copied context
			// has already set "product_sku" to the button sku, so both skus match.
			_googleSku = ExtractFromContext(context, GoogleSkuKey);

			_waitingTitle = ExtractFromContext(context, WaitingTitleKey);
			_waitingMessage = ExtractFromContext(context, WaitingMessageKey);
			// default
			_isCarrierFlow = true;
			string paymentType = ExtractFromContext(context, PaymentTypeKey);
			if(string.IsNullOrEmpty(paymentType) || string.Equals(paymentType, PaymentTypeGoogle))
			{
				_isCarrierFlow = false;
			}
			// Opt-in counts only when both its title and its message are non-empty.
			_hasOptin = !string.IsNullOrEmpty(_optinMessage) && !string.IsNullOrEmpty(_optinTitle);
			_flowTemplate = GetFlowTemplate(context);
			_readHeader = ExtractFromContext(context, ReadHeaderKey);

			// IsValid and Execute both depend on this result being non-null.
			_subscriptionController = SubscriptionFactory.CreateSubscriptionController(
													_carrierSku,
													_googleSku,
													_parentalGate,
			                                        _dddNineDigits,
													_waitingTitle,
													_waitingMessage,
													_isCarrierFlow,
													_hasOptin,
													_optinTitle,
													_optinMessage,
													_flowTemplate,
													_readHeader
													);
			AnalyticsManager.Instance.IsCarrierFlow = _isCarrierFlow;
			AnalyticsManager.Instance.HasOptin = _hasOptin;
        }

		public string CarrierSku { get { return _carrierSku; } }
		public List<string> DddNineDigits { get { return _dddNineDigits; } }
		public string GoogleSku { get { return _googleSku; } }
		public SubscriptionPopupFlowTemplate FlowTemplate { get { return _flowTemplate; } } 

        public override void Execute()
        {
			// A null controller makes Execute do nothing. For a native call, the banner event is
			// logged as "native" before subscribing.
			if(_subscriptionController != null)
			{
                if ( _nativeCall )
                {
				    AnalyticsManager.Instance.NativePopupFlow = true;
				    AnalyticsManager.Instance.LogEvent("show_subscription_banner", MixpanelTool.BuildShowSubscriptionBannerEvent("native", false), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, false);
                }
				_subscriptionController.Subscribe();
			}
        }

        public override bool IsValid()
        {
			return !(_subscriptionController == null);
        }


		public bool IsCarrier()
		{
			return _isCarrierFlow;
		}


		/// <summary>
		/// Only the exact value "orange" picks Orange; a missing or different value gives Blue.
		/// </summary>
		private SubscriptionPopupFlowTemplate GetFlowTemplate(Dictionary<string, string> context)
		{
			SubscriptionPopupFlowTemplate flowTemplate = SubscriptionPopupFlowTemplate.Blue;
			if (context.ContainsKey(FlowTemplateKey))
			{
				if (string.Equals(context[FlowTemplateKey], FlowTemplateOrange))
				{
					flowTemplate = SubscriptionPopupFlowTemplate.Orange;
				}
			}
			return flowTemplate;
		}
	}
}
