/*
 * Moves to a wagon by number, using the first path segment after the root as the index.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WagonIndexAction : UrlSchemeAction
    {
        public WagonIndexAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;

            _type = ActionType.Character;
        }

        bool HasValidParameters() {
            int index;
            // The segment must parse as an int. "3" passes, while "abc" or an empty segment fails.
            return _parameters != null && _parameters.Length >= 2 && int.TryParse(_parameters[1], out index);
        }

        public override bool CanExecute()
        {
            return HasValidParameters() && HasNoPendingWindow() && HasNoScenarioConflict();
        }

        public override void Execute()
        {
            if (CanExecute())
            {
                // Parsing again is safe because CanExecute has just checked it with TryParse. An
                // index that parses but is out of range still goes to GoToWagon.
                LocomotiveController.GoToWagon(int.Parse(_parameters[1]));
            }
        }
    }
}
