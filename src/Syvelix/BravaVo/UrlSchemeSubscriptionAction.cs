/*
 * Opens the subscribe screen from a link, but only when no window is open and, for a launch link,
 * no scenario action is open.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class UrlSchemeSubscriptionAction : UrlSchemeAction
    {
        public UrlSchemeSubscriptionAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;
            
            // Type returns Settings for this action, so code that checks Type sees Settings.
            _type = ActionType.Settings;
        }

        public override bool CanExecute()
        {
            return HasNoPendingWindow() && HasNoScenarioConflict();
        }

        public override void Execute()
        {
            if (CanExecute())
            {
                WorldManager.ShowSubscribe();
            }
        }
    }
}
