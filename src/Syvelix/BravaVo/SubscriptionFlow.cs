/*
 * Base type for subscription flows. Start begins the flow, and subclasses report the result
 * through successEvent or through failEvent, which takes an error string.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public abstract class SubscriptionFlow
    {
        public Action successEvent;
        public Action<string> failEvent;

        public abstract void Start();
    }
}
