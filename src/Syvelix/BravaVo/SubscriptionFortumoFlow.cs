/*
 * Subscribes through FortumoManager, then registers the result with KiwiManager. If Fortumo is
 * unsupported, notSupportedEvent fires. On success the user is marked subscribed and a success
 * popup opens. Kiwi can later call FortumoSubscriptionFail, which undoes that state. For this
 * reason failEvent can follow an earlier successEvent.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class SubscriptionFortumoFlow : SubscriptionFlow
    {
        public Action<string> notSupportedEvent;

        string _sku;

        AbstractPopup _successPopup;

        public SubscriptionFortumoFlow (string sku)
        {
            // A fixed product id is the one later registered with KiwiManager.
            _sku = "com.syvelix.bravavo.fortumo.1";
        }

        public override void Start ()
        {
            // Callbacks are set before Subscribe, so a quick reply finds them.
            if (FortumoManager.Instance.IsSupported()) {
                FortumoManager.Instance.SubscriptionSuccess = FortumoSubscriptionSuccess;
                FortumoManager.Instance.SubscriptionFail = FortumoSubscriptionFail;
                FortumoManager.Instance.Subscribe();
            } else {
                FortumoSubscriptionNotSupported();
            }
        }

        public void RemoveFortumoCallbacks ()
        {
            FortumoManager.Instance.SubscriptionSuccess = null;
            FortumoManager.Instance.SubscriptionFail = null;
        }

        /// <summary>
        /// Setting KiwiManager.SubscriptionInvalid before RegisterSubscription lets a rejected
        /// registration go through the same failure path as a Fortumo failure.
        /// </summary>
        public void FortumoSubscriptionSuccess ()
        {
            RemoveFortumoCallbacks();
            SubscriptionManager.Instance.SetSubscribed(true, false);
            _successPopup = WindowsManager.Instance.ShowFortumoFRSuccessPopup(OnSuccessPopupClose);

            KiwiManager.Instance.SubscriptionInvalid = FortumoSubscriptionFail;
            KiwiManager.Instance.RegisterSubscription(_sku);

            successEvent.Fire();
        }

        /// <summary>
        /// The failure path resets every piece of success state. It clears both managers'
        /// callbacks, closes the success popup if still open, marks the user unsubscribed, shows
        /// the failure message and fires failEvent.
        /// </summary>
        public void FortumoSubscriptionFail ()
        {
            RemoveFortumoCallbacks();
            KiwiManager.Instance.SubscriptionInvalid = null;
            if (_successPopup != null) {
                _successPopup.Close();
                _successPopup = null;
            }
            SubscriptionManager.Instance.SetSubscribed(false, false);
            WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("KiwiSubscriptionFailedTitle"), LocationProvider.Instance.GetString("KiwiSubscriptionFailedMessage"), null);
            failEvent.Fire(string.Empty);
        }

        public void FortumoSubscriptionNotSupported ()
        {
            RemoveFortumoCallbacks();
            KiwiManager.Instance.SubscriptionInvalid = null;
            if (_successPopup != null) {
                _successPopup.Close();
                _successPopup = null;
            }
            notSupportedEvent.Fire(string.Empty);
        }

        /// <summary>
        /// The popup reference is cleared when the user closes the popup, so a later failure does
        /// not try to close it a second time.
        /// </summary>
        void OnSuccessPopupClose ()
        {
            _successPopup = null;
        }
    }
}
