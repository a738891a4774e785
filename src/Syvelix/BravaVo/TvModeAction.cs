/*
 * Plays a random video from a link, but only when no window is open.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class TvModeAction : UrlSchemeAction
    {
        public TvModeAction(string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;

            _type = ActionType.TvMode;
        }
        
        public override bool CanExecute ()
        {
            // Unlike most actions, this one skips the scenario check and looks only at the window
            // stack.
            return WindowsManager.Instance.GetStackSize() == 0;
        }

        public override void Execute()
        {
            if (CanExecute())
            {
                VideoManager.Instance.PlayRandom();
            }
        }
    }
}
