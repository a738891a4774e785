/*
 * Opens the settings screen from a link, but only when no window is open and, for a launch link,
 * no scenario action is open.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class SettingsAction : UrlSchemeAction
    {
        public SettingsAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;
            
            _type = ActionType.Settings;
        }

        public override bool CanExecute()
        {
            // This check is repeated inside Execute, so a call to Execute alone cannot bypass it.
            return HasNoPendingWindow() && HasNoScenarioConflict();
        }

        public override void Execute()
        {
            if (CanExecute())
            {
                WindowsManager.Instance.ShowSettingsScreen();
            }
        }
    }
}
