/*
 * Base for scenario actions that are built from an action name and a string-to-string context.
 * BuildAction maps the name to a concrete subclass, each subclass sets _type and reads its own
 * keys from the context, and callers then check IsValid and call Execute.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public abstract class ScenarioAction
    {
        /// <summary>
        /// BuildAction compares names by their position in this array, so reordering it changes
        /// which class each name builds.
        /// </summary>
        public static string[] _actions =
                new string[] {"start_trial",
                              "native_subscription",
							  "show_subscription_popup",
                              "show_message_popup"
                             };

        public enum ActionType {StartTrial = 0,
                                ShowNativeSubscription = 1, 
                                ShowSubscriptionPopup = 2,
                                ShowMessagePopup = 3
                               }

        protected ActionType _type;

        /// <summary>
        /// Returns null for an unrecognised name, so callers must check the result. Native
        /// subscription passes an empty sku, which makes SubscriptionAction take the carrier sku
        /// from the context. For popups, an exact match on the "template" value picks the subclass,
        /// and a missing or unmatched template falls back to the white popup.
        /// </summary>
        public static ScenarioAction BuildAction(string action, Dictionary<string, string> context)
        {
            if(string.Equals(action, _actions[0]))
            {
                return new StartTrialAction(context);
            }
            else if(string.Equals(action, _actions[1]))
            {
                return new SubscriptionAction(context, string.Empty, true);
            }
            else if(string.Equals(action, _actions[2]))
            {
				string templateNameKey = ShowSubscriptionPopupAction.TemplateKey;
				if(context.ContainsKey(templateNameKey))
				{
					if(string.Equals(context[templateNameKey], ShowSubscriptionPopupAction.TemplatePurple))
					{
						return new ShowPurpleSubscriptionPopupAction(context);
					}
					else if(string.Equals(context[templateNameKey], ShowSubscriptionPopupAction.TemplateOrangeGooglePlay))
					{
						return new ShowOrangeGooglePlaySubscriptionPopupAction(context);
					}
					else if(string.Equals(context[templateNameKey], ShowSubscriptionPopupAction.TemplateOrangeFortumo))
					{
						return new ShowOrangeFortumoSubscriptionPopupAction(context);
					}
					else if(string.Equals(context[templateNameKey], ShowSubscriptionPopupAction.TemplateOrange))
					{
						return new ShowOrangeSubscriptionPopupAction(context);
					}
				} 
				return new ShowWhiteSubscriptionPopupAction(context);
            }
			Debug.LogWarning("Action: " + action + " not supported.");
            return null;
        }
        
        /// <summary>
        /// A missing key gives an empty string rather than null, so callers can test the result
        /// with IsNullOrEmpty.
        /// </summary>
        public static string ExtractFromContext(Dictionary<string, string> context, string key)
        {
            if(context.ContainsKey(key))
            {
                return context[key];
            }
            return string.Empty;
        }

        public ActionType Type { get { return _type; } }

        public abstract void Execute();
        public abstract bool IsValid();

    }
}
