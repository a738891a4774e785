/*
 * Subscribes by asking CarrierIAB to send an SMS for the given product. The single reply, success
 * or failure, is passed on through the base flow events.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class SubscriptionCarrierFlowSMS : SubscriptionFlow
    {
        string _sku;
        public SubscriptionCarrierFlowSMS(string sku)
        {
            _sku = sku;
        }

        public override void Start()
        {
            // The handlers are assigned before SendSMS, so a quick reply is not missed. They
            // replace any other handler held in those static slots.
            CarrierIABManager.smsSucceededEvent = SMSSent;
            CarrierIABManager.smsFailedEvent = SMSFail;

            CarrierIAB.SendSMS(_sku);
        }

        public void SMSSent()
        {
            RemoveSendSMSActions();
            successEvent.Fire();
        }

        public void SMSFail()
        {
            RemoveSendSMSActions();
            // The failure carries no detail, so failEvent receives an empty string.
            failEvent.Fire(string.Empty);
        }

        void RemoveSendSMSActions()
        {
            CarrierIABManager.smsSucceededEvent = null;
            CarrierIABManager.smsFailedEvent = null;
        }
    }
}
