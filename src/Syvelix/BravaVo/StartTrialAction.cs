/*
 * Grants a number of free subscription days, taken from a constructor argument or from the
 * "trial_days" context value. It is valid only when the count is positive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Syvelix.BravaVo
{
    public class StartTrialAction : ScenarioAction
    {
        private const string FreeDaysKey = "trial_days";

        private int _freeDays;
        
        public StartTrialAction(int freeDays)
        {
            _type = ActionType.StartTrial;
            _freeDays = freeDays;
        }

        public StartTrialAction(Dictionary<string, string> context)
        {
            _type = ActionType.StartTrial;
            // -1 is the sentinel for a missing key. A value that int.Parse rejects is logged, the
            // exception is swallowed, and the count stays -1, so IsValid is false.
            _freeDays = -1;
            if(context.ContainsKey(FreeDaysKey))
            {
                try
                {
                    _freeDays = int.Parse(context[FreeDaysKey]);
                }catch(Exception e)
                {
                    Debug.Log("Could not parse free days: " + e.Message);
                }
            }
        }

        public int FreeDays { get { return _freeDays; } }

        /// <summary>
        /// Zero, negative and unparsed counts are all rejected, and Execute adds days only when
        /// this returns true.
        /// </summary>
        public override bool IsValid()
        {
            return _freeDays > 0;
        }

        public override void Execute()
        {
			if(IsValid())
			{
	            SubscriptionManager.Instance.AddFreeDays(_freeDays);
			}
        }
    }
}
