/*
 * Parses app links and builds the matching action object. A link must use the "bravavo" scheme.
 * Its host names the action, and its path segments become the action's parameters. Callers check
 * CanExecute before calling Execute. Subclasses share the window-stack and scenario checks defined
 * here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public abstract class UrlSchemeAction
    {
        public enum ActionType
        {
            Home,
            TvMode,
            Subscription,
            Playground,
            Lullaby,
            Feedback,
            CountryByPass,
            Settings,
            PromoCode,
            Character,
            WagonIndex
        }

        private const string UrlSchemeKey = "bravavo";

        /// <summary>
        /// The result of System.Uri.Segments: index 0 is always "/" and later entries are path
        /// parts. Both are set by each subclass constructor.
        /// </summary>
        protected string[] _parameters;
        protected bool _launch;

        /// <summary>
        /// This table lists every recognised host. A host missing from it gives a null action.
        /// </summary>
        private static Dictionary<string, ActionType> _actions = new Dictionary<string, ActionType> {
            {"home", ActionType.Home},
            {"tvmode", ActionType.TvMode},
            {"subscription", ActionType.Subscription},
            {"playground", ActionType.Playground},
            {"lullaby", ActionType.Lullaby},
            {"feedback", ActionType.Feedback},
            {"country_bypass", ActionType.CountryByPass},
            {"settings", ActionType.Settings},
            {"promocode", ActionType.PromoCode},
            {"character", ActionType.Character},
            { "wagon_index", ActionType.WagonIndex}
        };

        protected ActionType _type;

        public abstract bool CanExecute();
        public abstract void Execute();

        public static UrlSchemeAction BuildAction(string url, bool launch)
        {
            try
            {
                System.Uri uri = new System.Uri(url);

                string[] actionPathSegments = uri.Segments;

                // The scheme must match "bravavo" exactly, and the host must be a key in _actions,
                // before the table is indexed.
                if ( string.Equals(uri.Scheme, UrlSchemeKey) && _actions.ContainsKey(uri.Host))
                {
                    ActionType actionType = _actions[uri.Host];

                    switch (actionType)
                    {
                        case ActionType.TvMode:
                            return new TvModeAction(actionPathSegments, launch);
                        case ActionType.Subscription:
                            return new UrlSchemeSubscriptionAction(actionPathSegments, launch);
                        case ActionType.Playground:
                            return new PlaygroundAction(actionPathSegments, launch);
                        case ActionType.Feedback:
                            return new FeedbackAction(actionPathSegments, launch);
                        case ActionType.Settings:
                            return new SettingsAction(actionPathSegments, launch);
                        case ActionType.PromoCode:
                            return new PromocodeAction(actionPathSegments, launch);
                        case ActionType.Character:
                            return new CharacterAction(actionPathSegments, launch);
                        case ActionType.WagonIndex:
                            return new WagonIndexAction(actionPathSegments, launch);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("Wrong url scheme: " + e.Message);
            }

            return null;
        }

        public ActionType Type { get { return _type; } }

        /// <summary>
        /// A link received while the app is running always passes. A launch link passes only when
        /// ScenarioManager reports no open action.
        /// </summary>
        protected bool HasNoScenarioConflict()
        {
            return !_launch || !ScenarioManager.Instance.HasOpenAction();
        }

        /// <summary>
        /// Any window on the WindowsManager stack blocks the action.
        /// </summary>
        protected bool HasNoPendingWindow()
        {
            return WindowsManager.Instance.GetStackSize() == 0;
        }
    }
}
