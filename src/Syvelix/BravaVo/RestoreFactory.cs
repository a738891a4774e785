/*
 * Creates a RestoreController for the given carrier product, area-code list and popup template. It
 * returns null when the controller reports itself as not valid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class RestoreFactory
    {
        public RestoreFactory ()
        {
        }
        
        public static RestoreController CreateRestoreController (string carrierSku, List<string> dddNineDigits, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
            RestoreController restoreController = null;
            
            restoreController = new RestoreController(carrierSku, dddNineDigits, true, flowTemplate);
            
            // Callers must handle a null result, because a controller that fails its own IsValid
            // check is thrown away.
            return restoreController.IsValid() ? restoreController : null;
        }
    }
}
