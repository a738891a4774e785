/*
 * Redeems a promo code taken from a link, with no window or scenario checks.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class PromocodeAction : UrlSchemeAction
    {
        public PromocodeAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;
            
            _type = ActionType.PromoCode;
        }

        public override bool CanExecute()
        {
            // Always returns true, so a redeem link runs even while a window or a scenario action
            // is open.
            return true;
        }

        public override void Execute()
        {
            // Index 1 is the first path segment after the root "/". A link with no path does
            // nothing.
            if (_parameters.Length > 1)
            {
                PromocodeUtils.RedeemCode(_parameters[1]);
            }
        }
    }
}
