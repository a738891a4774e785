/*
 * Opens the feedback screen from a link, but only when no window is open and, for a launch link,
 * no scenario action is open.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class FeedbackAction : UrlSchemeAction
    {
        public FeedbackAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;

            _type = ActionType.Feedback;
        }

        public override bool CanExecute()
        {
            // Both conditions come from UrlSchemeAction and read shared state at the moment of the
            // call.
            return HasNoPendingWindow() && HasNoScenarioConflict();
        }

        public override void Execute()
        {
            if (CanExecute())
            {
                WindowsManager.Instance.ShowFeedbackScreen();
            }
        }
    }
}
