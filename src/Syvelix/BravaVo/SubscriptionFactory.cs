/*
 * Builds the subscription controller used by the app and returns null when the controller reports
 * itself as not valid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class SubscriptionFactory
    {
        public SubscriptionFactory ()
        {
        }

        public static SubscriptionController CreateSubscriptionController (string carrierSku, string googleSku, string parentalGate, List<string> dddNineDigits, string waitingTitle, string waitingMessage, bool isCarrierFlow, bool hasOptin, string optinTitle, string optinMessage, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate, String readHeader)
        {
            SubscriptionController subscriptionController = null;

            // The controller is always a SubscriptionControllerMidaLiaMX built from carrierSku,
            // waitingTitle, waitingMessage and flowTemplate.
            subscriptionController = new SubscriptionControllerMidaLiaMX(carrierSku, waitingTitle, waitingMessage, flowTemplate);
            
            return subscriptionController.IsValid() ? subscriptionController : null;
        }
    }
}
